using AFramework;
using UnityEngine;

namespace DunkMaster
{
	/// <summary>Reads the pointer on the play area (not under a popup or an open tab): a press shoots,
	/// a held pointer keeps the Autotap booster going, a vertical drag is a swipe. During a tutorial
	/// the player's action ends the tutorial step instead, with the drag amount and the position.</summary>
	public class ActionPhaseTouch : SingletonMono<ActionPhaseTouch>
	{
		/// <summary>Pixels of vertical drag that make a swipe.</summary>
		public const float SwipeDistance = 100f;

		bool mPressed;
		Vector2 mPressPos;

		public bool IsHold { get { return mPressed; } }

		public Vector2 LastTouchPos { get; private set; }

		void Update()
		{
			if (Input.GetMouseButtonDown(0) && !SingletonMono<GameManager>.instance.IsPauseAction)
			{
				mPressed = true;
				mPressPos = LastTouchPos = Input.mousePosition;
				if (!SingletonMono<TutorialManager>.instance.OnTutorial)
					SingletonMono<GameManager>.instance.OnNormalTouch(LastTouchPos);
			}

			if (!mPressed)
				return;

			LastTouchPos = Input.mousePosition;
			if (Input.GetMouseButton(0))
				return;

			mPressed = false;
			float swipe = LastTouchPos.y - mPressPos.y;
			if (SingletonMono<TutorialManager>.instance.OnTutorial)
				SingletonMono<TutorialManager>.instance.EndStep(swipe, LastTouchPos);
			else if (Mathf.Abs(swipe) >= SwipeDistance)
				OnTutorialSwipe(swipe);
		}

		/// <summary>Carries a swipe out: up opens the upgrade menu.</summary>
		public void OnTutorialSwipe(float amount)
		{
			if (amount >= SwipeDistance && SingletonUI<MainMenu>.instance.CurrentTab == MainMenu.TabIndex.None)
				SingletonUI<MainMenu>.instance.SelectTab(MainMenu.TabIndex.MCTab);
		}
	}
}
