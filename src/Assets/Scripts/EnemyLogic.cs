/*
 * Runs one enemy that takes tap damage and, through animation-end callbacks, reports its defeat to
 * the level manager. Awake adds start and end events to each animator clip once, so
 * OnAnimationComplete receives clip names. Init resets HP and plays "BasketMove", and the enemy
 * becomes targetable only when that clip ends. ApplyDamage lowers HP and raises a tap meter.
 * Update drains the meter, steps a 0–4 range that shows the fire effect at 3 and above, counts
 * down boss time and reports damage per second to achievements.
 */
using System.Collections.Generic;
using UnityEngine;
using AFramework;
using GameOption;
using DG.Tweening;

namespace DunkMaster
{
	public class EnemyLogic : MonoBehaviour
	{
		/// <summary>
		/// Set by Init; max and current are built as separate instances from the same argument, and
		/// current HP then falls in ApplyDamage.
		/// </summary>
		BigInteger mMaxHp;
		BigInteger mCurrentHp;
		BigInteger mReward;
		bool mIsBoss;
		bool mCanTarget;
		float mRemainBossTime;
		/// <summary>
		/// Static, so it is shared by every enemy; Init sets it to 60 or 30 each time a boss
		/// starts.
		/// </summary>
		static float BossMaxTime = 30f;

		public bool CanTarget { get { return mCanTarget; } }
		public BigInteger CurrentHp { get { return mCurrentHp; } }
		public BigInteger MaxHp { get { return mMaxHp; } }
		public BigInteger Reward { get { return mReward; } }
		public bool IsBoss { get { return mIsBoss; } }
		/// <summary>
		/// True for a non-boss whose GameObject name contains "boss" in any case; the die handler
		/// uses the same name test.
		/// </summary>
		public bool IsMiniBoss { get { return !mIsBoss && name.ToLower ().Contains ("boss"); } }
		public float RemainBossTime { get { return mRemainBossTime; } }

		/// <summary>
		/// Clips are shared between instances, so this static list makes sure each clip gets its
		/// events only once; adding them again would make each callback fire more than once.
		/// </summary>
		static List<AnimationClip> sAnimCache = new List<AnimationClip>();

		Animator mAnimator;
		/// <summary>
		/// The meter drains 0.3 per unscaled second and each ApplyDamage call adds 0.15.
		/// </summary>
		float progressBarDecreaseSpeed = 0.3f;
		float progressBarTapFillValue = 0.15f;

		private void Awake ()
		{
			mAnimator = GetComponent<Animator> ();

			foreach(var clip in mAnimator.runtimeAnimatorController.animationClips)
			{
				if (sAnimCache.Contains (clip))
					continue;

				sAnimCache.Add (clip);

				// An event at time 0 and one at clip.length pass the clip name to the handlers
				// below, which is how the switch in OnAnimationComplete tells clips apart.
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

			// Looked up by the child-name prefix "CampFire"; it stays hidden until the range step
			// reaches 3.
			FireFX = transform.FindDeepChildWithStartName("CampFire").gameObject;
			FireFX.SetActive(false);
		}

		/// <summary>
		/// _direction is multiplied into the x scale, so its sign mirrors the enemy; for example,
		/// scale.x -2 with direction 1 gives 2.
		/// </summary>
		public void Init ( int _direction, BigInteger _maxHp, BigInteger _reward, bool _boss )
		{
			mIsBoss = _boss;
			mReward = _reward;
			mMaxHp = new BigInteger (_maxHp);
			mCurrentHp = new BigInteger (_maxHp);

			mAnimator.Play (Animator.StringToHash ("BasketMove"));
			SingletonUI<ActionMenu>.instance.HPInfo.UpdateValue (mCurrentHp, mMaxHp);
			
			var scale = transform.localScale;
			scale.x = Mathf.Abs(scale.x) * _direction;

			transform.localScale = scale;

			// Stays false until the "BasketMove" clip completes.
			mCanTarget = false;

			if (mIsBoss)
			{
				// The boss gets 60 seconds if the x2BossTime forever booster is owned, otherwise
				// 30.
				BossMaxTime = Singleton<GameData>.instance.IsBoughtForeverBooster(GameData.ForeverBoosterType.x2BossTime)? 60:30;
				mRemainBossTime = BossMaxTime;
			}
		}


		float fillAmount;

		private void Update()
		{
			// While paused, the boss timer, the meter decay and the damage-rate sampling all stop.
			if (SingletonMono<GameManager>.instance.IsPauseAction)
				return;

			
			if (mIsBoss)
			{
				mRemainBossTime -= Time.deltaTime;
				SingletonUI<ActionMenu>.instance.BossTimerInfo.UpdateValue (mRemainBossTime, BossMaxTime);

				if (mRemainBossTime <= 0 && mCurrentHp > 0 )
				{
					mCanTarget = false;
					SingletonMono<LevelManager>.instance.OnExitBoss (true);
				}
			}

			// The floor of 0.07 matches the fire-down test below, so the meter can only drop to
			// step 0 by resting at the floor.
			fillAmount = Mathf.Clamp(fillAmount, 0.07f, 1f);
				
			// When rising, the checks run from the top threshold down, so one frame can jump
			// several steps; for example, fill 0.8 at step 1 goes straight to step 3.
			if (prevFillAmount < fillAmount) // fire up
			{
				if (fillAmount >= 1 && rangeStep < 4)
				{
					prevRangeStep = rangeStep;
					rangeStep = 4;
				}
				else if (fillAmount >= 0.75f && rangeStep < 3)
				{
					prevRangeStep = rangeStep;
					rangeStep = 3;
				}
				else if (fillAmount >= 0.5f && rangeStep < 2)
				{
					prevRangeStep = rangeStep;
					rangeStep = 2;
				}
				else if (fillAmount >= 0.25f && rangeStep < 1)
				{
					prevRangeStep = rangeStep;
					rangeStep = 1;
				}
			}
			else //Fire down
			{
				// When falling, the meter moves down one step per frame, and only below the lower
				// edge of its band, with step 1 held until the floor.
				if (fillAmount <= 0.07f && rangeStep == 1)
				{
					prevRangeStep = rangeStep;
					rangeStep = 0;
				}
				else if (fillAmount < 0.25f && rangeStep == 2)
				{
					prevRangeStep = rangeStep;
					rangeStep = 1;
				}
				else if (fillAmount < 0.5f && rangeStep == 3)
				{
					prevRangeStep = rangeStep;
					rangeStep = 2;
				}
				else if (fillAmount < 0.75f && rangeStep == 4)
				{
					prevRangeStep = rangeStep;
					rangeStep = 3;
				}

			}
				
			// The branches above left prevRangeStep at the old step, so any step change lands here
			// once and switches the fire effect on at steps 3 and 4.
			if (prevRangeStep != rangeStep)
			{
				prevRangeStep = rangeStep;
					
				FireFX.SetActive (rangeStep >= 3);
			}
				
			// This stores the value before decay; next frame a tap makes the fill exceed it and
			// counts as rising, otherwise the fill is lower or equal and counts as falling.
			prevFillAmount = fillAmount;

			fillAmount -= progressBarDecreaseSpeed * Time.unscaledDeltaTime;

			// Shared static sampling on scaled time: at 2 seconds or more the total is divided by
			// the elapsed time and reported, for example 400 over 2 s gives 200, and the counter
			// restarts at 1 with the divided total carried on.
			sSecondCount += Time.deltaTime;
			if (sSecondCount >= 2)
			{
				sTotalDamage /= sSecondCount;
				sSecondCount = 1f;
				Singleton<AchievementManager>.instance.AchievementSet (AchievementIndex.TapPower, sTotalDamage);
			}
		}

		static BigInteger sTotalDamage = 0;
		static float sSecondCount = 0f;


		/// <summary>
		/// The damage is doubled when the x2Score booster is owned, added to the shared tally and
		/// subtracted from HP; at zero or below, targeting stops and "BasketDie" plays, and the
		/// level manager is told only when that clip ends.
		/// </summary>
		public void ApplyDamage ( BigInteger _damage )
		{		
			fillAmount += progressBarTapFillValue;

			var dmg = _damage * (Singleton<GameData>.instance.IsBoughtForeverBooster (GameData.ForeverBoosterType.x2Score) ? 2f : 1f);
			sTotalDamage += dmg;
			
			mCurrentHp -= dmg;
			SingletonUI<ActionMenu>.instance.HPInfo.UpdateValue (mCurrentHp, mMaxHp);

			if (mCurrentHp <= 0)
			{
				mCanTarget = false;
				mAnimator.Play (Animator.StringToHash ("BasketDie"));
			}
		}


		int rangeStep;
		int prevRangeStep;
		float prevFillAmount;
		GameObject FireFX;

		/// <summary>
		/// Empty, but it gives the start event added in Awake a method to call.
		/// </summary>
		protected void OnAnimationStart( string animationName )
		{
		}

		protected void OnAnimationComplete( string animationName )
		{
			switch( animationName )
			{
				case "BasketMove":
					{
						mCanTarget = true;
						break;
					}

				case "BasketDie":
					{
						// The achievement checks below classify the kill as a boss, a mini-boss by
						// name, or neither.
						SingletonMono<LevelManager>.instance.OnEnemyDead (this);
						Singleton<AchievementManager>.instance.AchievementAdd (AchievementIndex.DefeatEnemy, 1);

						if (mIsBoss)
							Singleton<AchievementManager>.instance.AchievementAdd (AchievementIndex.DefeatBoss, 1);
						else if (name.ToLower ().Contains ("boss"))
							Singleton<AchievementManager>.instance.AchievementAdd (AchievementIndex.DefeatMiniBoss, 1);
						break;
					}
			}
		}
	}

}
