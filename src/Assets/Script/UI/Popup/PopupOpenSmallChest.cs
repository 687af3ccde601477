/*
 * Shows the item won from a small chest, plays the opening animation and closes itself when it
 * ends. Awake adds start and end events to the animator's clips. Init sets the sprite and amount,
 * then starts the clip. The end event starts a coroutine that closes this popup once it is on top.
 */
using AFramework;
using DunkMaster;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupOpenSmallChest : PopupBase
{
    public Image ItemImage;
    public Text ItemAmount;

    /// <summary>
    /// This list is static so that each clip receives its events once. Without the check below,
    /// every new instance would add the events to the same clip assets again.
    /// </summary>
    private static List<AnimationClip> sAnimCache = new List<AnimationClip>();
    public Animator PopupAnimator;

    private WaitForEndOfFrame mWaitTime = new WaitForEndOfFrame();

    private void Awake()
    {
        foreach (var clip in PopupAnimator.runtimeAnimatorController.animationClips)
        {
            if (sAnimCache.Contains(clip))
            {
                continue;
            }

            sAnimCache.Add(clip);
            AnimationEvent startEvent = new AnimationEvent();

            startEvent.time = 0.0f;
            startEvent.functionName = "OnAnimationStart";
            startEvent.stringParameter = clip.name;

            AnimationEvent endEvent = new AnimationEvent();
            endEvent.time = clip.length;
            endEvent.functionName = "OnAnimationComplete";
            endEvent.stringParameter = clip.name;

            clip.AddEvent(startEvent);
            clip.AddEvent(endEvent);
        }
    }

    public override void Init(object[] initParams)
    {
        base.Init(initParams);
        ItemImage.sprite = SingletonMono<UIGlobalInfo>.instance.NormalBoosterRewardSprites[(int)initParams[0]];
        ItemAmount.text = ((int)initParams[1]).ToString();

        PopupAnimator.Play(Animator.StringToHash("OpenSmallChest"));
        Singleton<AchievementManager>.instance.AchievementAdd(AchievementIndex.OpenChest);
    }

    private void OnAnimationStart(string animationName)
    {

    }

    private void OnAnimationComplete(string animationName)
    {
        if (animationName == "OpenSmallChest")
        {
            StartCoroutine(CRTryAutoClose());
        }
    }

    private IEnumerator CRTryAutoClose()
    {
        // PopSelf fails while another popup sits above this one, so the close is retried every
        // frame until this popup is on top.
        while (!PopSelf())
        {
            yield return mWaitTime;
        }
    }
}
