/*
 * Pulses a button every RateTime seconds while it is interactable, scaling it up and fading its
 * FadeImage child, each tween yoyoing back within Duration.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ButtonFX : MonoBehaviour
{
    public float RateTime;
    public float Duration;


    IEnumerator Start()
    {
        while (true)
        {
            yield return new WaitForSeconds(RateTime);
            if (GetComponent<Button>().interactable == true)
            {
                // Two yoyo loops of half Duration make one out-and-back pulse.
                transform.DOScale(1.15f, Duration / 2f).SetLoops(2, LoopType.Yoyo);
                transform.Find("FadeImage").GetComponent<Image>().DOFade(0.8f, Duration / 2f).SetLoops(2, LoopType.Yoyo);
            }
        }
    }
}
