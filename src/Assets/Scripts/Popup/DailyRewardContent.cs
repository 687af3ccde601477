/*
 * Holds references to one daily reward entry's image, claim marker, amount and day text.
 */
using UnityEngine;
using UnityEngine.UI;
using AFramework.UI;
using DG.Tweening;

public class DailyRewardContent : UIBehaviour
{

    public Image RewardImage;

    public GameObject ClaimObj;

    public Text RewardAmount;

    public Text DayText;
}
