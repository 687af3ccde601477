using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace AFramework
{
	/// <summary>Runs one tutorial at a time, one step per step-end action (one where none are given).
	/// A step ends on the player's next action (EndStep), which is passed to the step's action.</summary>
	public class TutorialManager : SingletonMono<TutorialManager>, ISaveData
	{
		public enum TutorialPart
		{
			TutorialPart_App_ForceTap,
			TutorialPart_Game_ForceSwipe,
			TutorialPart_Booster_AutoTap,
			TutorialPart_Game_Death,
		}

		/// <summary>Start: a tutorial is about to begin (before its begin action); StartTutorial: it has begun.</summary>
		public enum ETutorialEventTrigger
		{
			Start,
			StartTutorial,
			CompleteTutorial,
		}

		[Serializable]
		public class TutorialSaveData
		{
			public int SAVE_VERSION = 1;
			public List<int> Completed = new List<int>();
		}

		public Action<int, ETutorialEventTrigger> OnTutorialEvent;

		TutorialSaveData mData;
		int mCurrent = -1;
		int mStep;
		Action mEndAction;
		Action<object[]>[] mStepEndActions;

		public bool OnTutorial { get { return mCurrent >= 0; } }

		public bool IsOnTutorial()
		{
			return OnTutorial;
		}

		public bool IsCompleteTutorial(int id)
		{
			return mData.Completed.Contains(id);
		}

		public void TriggerTutorial(int id, Action customBeginAction = null, Action customEndAction = null, Action<object[]>[] stepEndActions = null)
		{
			if (OnTutorial || IsCompleteTutorial(id))
				return;

			mCurrent = id;
			mStep = 0;
			mEndAction = customEndAction;
			mStepEndActions = stepEndActions;

			Notify(id, ETutorialEventTrigger.Start);
			if (customBeginAction != null)
				customBeginAction();
			Notify(id, ETutorialEventTrigger.StartTutorial);
		}

		/// <summary>Ends the current step with the player's input; the last step completes the tutorial.</summary>
		public void EndStep(params object[] input)
		{
			if (!OnTutorial)
				return;

			int id = mCurrent;
			int stepCount = mStepEndActions == null || mStepEndActions.Length == 0 ? 1 : mStepEndActions.Length;
			var action = mStepEndActions != null && mStep < mStepEndActions.Length ? mStepEndActions[mStep] : null;
			bool last = ++mStep >= stepCount;
			if (last)
			{
				mCurrent = -1;
				mData.Completed.Add(id);
			}

			if (action != null)
				action(input);

			if (last)
			{
				if (mEndAction != null)
					mEndAction();
				Notify(id, ETutorialEventTrigger.CompleteTutorial);
			}
		}

		void Notify(int id, ETutorialEventTrigger trigger)
		{
			if (OnTutorialEvent != null)
				OnTutorialEvent(id, trigger);
		}

		public object GetData()
		{
			return mData;
		}

		public void RegisterSaveData()
		{
			Singleton<SaveGameManager>.instance.RegisterMandatoryData("tutorial", this);
		}

		public void SetData(string data)
		{
			if (string.IsNullOrEmpty(data))
				mData = new TutorialSaveData();
			else
				mData = JsonUtility.FromJson<TutorialSaveData>(data);
		}
	}

	public static class Tutorial
	{
		/// <summary>Tutorials of the menus: ids of the same list as TutorialManager.TutorialPart, after them.</summary>
		public enum EType
		{
			UpgradeDamage = (int)TutorialManager.TutorialPart.TutorialPart_Game_Death + 1,
			UnlockArtifact,
		}
	}

	/// <summary>Ends the current tutorial step when its button is clicked.</summary>
	[RequireComponent(typeof(Button))]
	public class TutorialButton : MonoBehaviour
	{
		void Awake()
		{
			GetComponent<Button>().onClick.AddListener(() => SingletonMono<TutorialManager>.instance.EndStep());
		}
	}
}
