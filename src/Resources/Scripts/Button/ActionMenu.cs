/*
 * Drives the in-game action overlay. Start hooks the boss enter and exit buttons to LevelManager
 * and parks three banner images off screen. ShowKillFX and ShowNewLevelFX slide those banners
 * across by moving their local X. Each banner moves from ±1000 to 0 and holds there, then leaves
 * on the far side. The kill banner uses mOnKillFX so only one kill animation runs at a time. The
 * new-level banners wait until no popup is showing.
 */
using AFramework;
using DG.Tweening;
using DunkMaster;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DunkMaster
{
    public class ActionMenu : SingletonUI<ActionMenu>
    {
        public HPBar HPInfo;
        public BossTimer BossTimerInfo;
        public Text LevelProgressText;
        public Image LevelProgressImage;
        public Button EnterBoss;
        public Button ExitBoss;
        public Image TextImage;
        public Image NewImage;
        public Image LevelImage;
        public Sprite[] EncourageTextSprites;
        /// <summary>
        /// True while a kill banner animation is running. It is set in ShowKillFX and cleared by
        /// the sequence's OnComplete, so kill calls made during the animation are dropped.
        /// </summary>
        private bool mOnKillFX = false;

        // Start is called before the first frame update
        void Start()
        {
            EnterBoss.onClick.AddListener(() =>
            {
                SingletonMono<LevelManager>.instance.OnEnterBoss();
            });

            ExitBoss.onClick.AddListener(() =>
            {
                SingletonMono<LevelManager>.instance.OnExitBoss(true);
            });

            // The banners start outside the visible area, so they do not show until an animation
            // brings them in.
            var textLocalPos = TextImage.transform.localPosition;
            textLocalPos.x = -1000;
            TextImage.transform.localPosition = textLocalPos;
            var newPos = NewImage.transform.localPosition;
            newPos.x = -1000;
            NewImage.transform.localPosition = newPos;
            var levelPos = LevelImage.transform.localPosition;
            levelPos.x = 1000;
            LevelImage.transform.localPosition = levelPos;
        }

        public void ShowKillFX()
        {
            if (mOnKillFX)
            {
                return;
            }

            // Picks a random encouragement sprite. The int overload of Random.Range excludes the
            // max, so every index in the array can be chosen.
            TextImage.sprite = EncourageTextSprites[UnityEngine.Random.Range(0, EncourageTextSprites.Length)];
            TextImage.preserveAspect = true;

            // The banner is reset to the left edge each time, so every kill animation starts from
            // the same place.
            var currPos = TextImage.transform.localPosition;
            currPos.x = -1000;
            TextImage.transform.localPosition = currPos;
            mOnKillFX = true;
            var animation = DOTween.Sequence();
            // The animation takes 1.5 s in total. It slides in over 0.5 s, then the second tween
            // to the same X acts as a 0.5 s pause, then it slides out to +1000 over 0.5 s.
            animation.Append(TextImage.transform.DOLocalMoveX(0, 0.5f).SetEase(Ease.OutBack))
                .Append(TextImage.transform.DOLocalMoveX(0, 0.5f))
                .Append(TextImage.transform.DOLocalMoveX(1000, 0.5f).SetEase(Ease.InBack)).OnComplete(() => {
                    mOnKillFX = false;
                });
        }

        public void ShowNewLevelFX()
        {
            // Unity cannot start a coroutine on an inactive GameObject, so the new-level effect is
            // skipped while the menu is hidden.
            if (gameObject.activeSelf)
            {
                StartCoroutine(CRShowNewLevelFX());
            }
        }

        IEnumerator CRShowNewLevelFX()
        {
            // Polls every frame and starts only after PopupManager reports no popup is open, so
            // the banners do not play behind a popup.
            yield return new WaitUntil(() => !SingletonMono<PopupManager>.instance.IsShow());

            var newPos = NewImage.transform.localPosition;
            newPos.x = -1000;
            NewImage.transform.localPosition = newPos;
            var levelPos = LevelImage.transform.localPosition;
            levelPos.x = 1000;
            LevelImage.transform.localPosition = levelPos;

            // The two banners move in mirror image. NewImage enters from the left and exits right.
            // LevelImage enters from the right and exits left. Both run for 1.5 s at the same
            // time. There is no guard flag here, so repeated calls overlap.
            var newImageAnimation = DOTween.Sequence();
            newImageAnimation
                .Append(NewImage.transform.DOLocalMoveX(0, 0.5f).SetEase(Ease.OutBack))
                .Append(NewImage.transform.DOLocalMoveX(0, 0.5f))
                .Append(NewImage.transform.DOLocalMoveX(1000, 0.5f).SetEase(Ease.InBack));

            var levelImageAnimation = DOTween.Sequence();
            levelImageAnimation
                .Append(LevelImage.transform.DOLocalMoveX(0, 0.5f).SetEase(Ease.OutBack))
                .Append(LevelImage.transform.DOLocalMoveX(0, 0.5f))
                .Append(LevelImage.transform.DOLocalMoveX(-1000, 0.5f).SetEase(Ease.InBack));
        }
    }
}
