/*
 * Shows hit points as a clamped fill bar with display text; a negative current value blanks the
 * text instead.
 */
using AFramework;
using AFramework.UI;
using UnityEngine;
using UnityEngine.UI;

namespace DunkMaster
{
    public class HPBar : UIBehaviour
    {
        public Image FillBar;
        public Text HPText;

        public void UpdateValue(BigInteger currentHp, BigInteger maxHp)
        {
            FillBar.fillAmount = Mathf.Clamp01((currentHp / maxHp).ToFloat());
            if (currentHp < 0)
                HPText.text = string.Empty;
            else
                HPText.text = currentHp.ToDisplayString(false);
        }
    }
}
