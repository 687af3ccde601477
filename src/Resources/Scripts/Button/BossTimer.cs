/*
 * Shows a boss countdown as a fill bar plus one-decimal text; a negative time empties the bar and
 * shows 0.
 */
using AFramework;
using AFramework.UI;
using UnityEngine;
using UnityEngine.UI;

namespace DunkMaster
{
    public class BossTimer : UIBehaviour
    {
        public Image TimerBarFill;
        public Text TimerText;

        public void UpdateValue(float currentTime, float maxTime)
        {
            // With 2.5 of 10 seconds left, the bar fills 0.25 and the text reads 2.5.
            TimerBarFill.fillAmount = Mathf.Clamp01(currentTime / maxTime);
            if (currentTime < 0)
                TimerText.text = "0";
            else
                TimerText.text = currentTime.ToString("F1");
        }
    }
}
