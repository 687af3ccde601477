/*
 * Runs a clickable chest that shows up on a timer, plays a reward video when tapped and grants a
 * random booster. Awake hooks tutorial starts, adds animation callbacks once per clip and hides
 * the chest with a full cooldown. Update eases the sprite tint and, when allowed, counts down; at
 * zero UpdateFairy flips between shown and hidden, with the collider's enabled flag serving as the
 * visible state. The cooldown restarts only when the disappear clip completes or the chest is
 * force-hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using AFramework;
using GameOption;

namespace DunkMaster
{
	public class FairyChest : SingletonMono<FairyChest>, IPointerClickHandler
	{
		static List<AnimationClip> sAnimCache = new List<AnimationClip>();

		Animator mAnimator;
		Collider2D mCollider;
		float mCurrentCooldown;
		SpriteRenderer mChestImage;

		/// <summary>
		/// Seconds spent hidden before the chest appears; FairyLiveTime is the number of seconds it
		/// stays visible.
		/// </summary>
		public float FairyCooldown = 300;
		public float FairyLiveTime = 60;

		/// <summary>
		/// Brightness multiplier: SetColorTarget sets the target and Update eases mCurrentColor
		/// toward it.
		/// </summary>
		float mColorTarget = 1f;
		float mCurrentColor = 1f;

		/// <summary>
		/// The countdown only runs while this is true.
		/// </summary>
		public bool FairyStatus { get; set; }

		private void Awake ()
		{
			SingletonMono<TutorialManager>.instance.OnTutorialEvent += OnTutorial;
			mAnimator = GetComponent<Animator> ();
			mCollider = GetComponent<Collider2D> ();
			mChestImage = GetComponentInChildren<SpriteRenderer> ();

			foreach(var clip in mAnimator.runtimeAnimatorController.animationClips)
			{
				// A static cache so shared clips get their events once for all instances.
				if (sAnimCache.Contains (clip))
					continue;

				sAnimCache.Add (clip);

				var animEvent1 = new AnimationEvent();
				animEvent1.time = 0;
				animEvent1.functionName = "OnAnimationStart";
				animEvent1.stringParameter = clip.name;

				var animEvent2 = new AnimationEvent();
				animEvent2.time = clip.length;
				animEvent2.functionName = "OnAnimationComplete";
				animEvent2.stringParameter = clip.name;

				clip.AddEvent( animEvent1 );
				clip.AddEvent( animEvent2 );
			}

			ForceHide ();
		}

		private void Update()
		{
			if (!Mathf.Approximately (mCurrentColor, mColorTarget))
			{
				// Eases toward the target at about 4 per second, scales the white RGB and resets
				// alpha to 1; for example, a target of 0.5 gives mid-grey.
				mCurrentColor = Mathf.Lerp (mCurrentColor, mColorTarget, Time.deltaTime * 4f);
				var color = Color.white;
				color *= mCurrentColor;
				color.a = 1f;
				mChestImage.color = color;
			}

			// The countdown is frozen when the status is off, the game is paused, a tutorial is
			// running or the highest level is below 4.
			if (!FairyStatus || SingletonMono<GameManager>.instance.IsPauseAction || SingletonMono<TutorialManager>.instance.IsOnTutorial() ||
				SingletonMono<LevelManager>.instance.GetHighestLevel() < 4)
				return;

			if (mCurrentCooldown > 0) 
			{
				mCurrentCooldown -= Time.deltaTime;
				if (mCurrentCooldown <= 0) 
				{
					// While hiding, the timer sits at or below zero, so this fires once until the
					// disappear clip resets it.
					UpdateFairy (!mCollider.enabled);
				}
			}
		}

		public void SetColorTarget ( float c )
		{
			mColorTarget = c;
		}

		void ForceHide()
		{
			// Hides at once, with no clip, and restarts the full cooldown.
			mCollider.enabled = false;
			for (int j = 0; j < transform.childCount; j++)
				transform.GetChild (j).gameObject.SetActive (false);
			
			mCurrentCooldown = FairyCooldown;
		}

		void OnTutorial ( int _id, TutorialManager.ETutorialEventTrigger _type )
		{
			if (_type == TutorialManager.ETutorialEventTrigger.Start)
				ForceHide ();
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (SingletonMono<GameManager>.instance.CheckInternet (true) && SingletonMono<GameManager>.instance.CheckAds (true)) 
			{
				SingletonMono<AdsManager>.instance.ShowVideo ( (result) => 
					{
						if (result == AdsManager.AdsVideoEndError.None) 
						{
							// The integer Random.Range excludes its upper bound, so the result is
							// one of booster types 0 to 3.
							var boosterType = (ActionBoosterType)UnityEngine.Random.Range (0, 4);
							// The artifact multiplier is rounded to a count, for example 1.5 gives
							// 2.
							int quantity = Mathf.RoundToInt (Singleton<ArtifactManager>.instance.GetTotalMultiplier (ArtifactManager.ArtifactBonusType.xChestReward));

							SingletonMono<BoosterManager>.instance.BuyBooster (boosterType, quantity, ItemGainReason.Ads);

							SingletonMono<PopupManager>.instance.Push ("PopupOpenSmallChest", boosterType, quantity);

							// The chest is hidden only after a video ends without error.
							ForceHide ();
						}	
					}
				);
			}

		}

		void UpdateFairy ( bool _enable )
		{
			// Returns early when the state is unchanged, so the appear or disappear clip is not
			// replayed.
			if (_enable == mCollider.enabled)
				return;
			
			mCollider.enabled = _enable;

			if (_enable) 
			{
				for (int j = 0; j < transform.childCount; j++)
					transform.GetChild (j).gameObject.SetActive (_enable);

				mAnimator.Play ( Animator.StringToHash ( "FairyChestAppear" ) );

				mCurrentCooldown = FairyLiveTime;

				//fix fairy position
				var pos = transform.position;
				// Puts the chest on the side given by the level direction; for example, x -3 with
				// direction 1 becomes 3.
				pos.x = Mathf.Abs (pos.x) * SingletonMono<LevelManager>.instance.CurrentDirection;
				transform.position = pos;
			}
			else 
			{
				mAnimator.Play ( Animator.StringToHash ( "FairyChestDisappear" ) );
			}
		}


		void OnAnimationStart( string animeName )
		{
		}

		void OnAnimationComplete( string animeName )
		{
			// Children are hidden here, after the clip ends, rather than in UpdateFairy, so the
			// disappear animation stays visible while it plays.
			if (animeName == "FairyChestDisappear") {
				for (int j = 0; j < transform.childCount; j++)
					transform.GetChild (j).gameObject.SetActive (false);

				mCurrentCooldown = FairyCooldown;
			} 
		}
	}
}
