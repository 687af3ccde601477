/*
 * Shows one booster's state on a button and lets the player spend it. InitUI binds the booster
 * type and the click handler. Each frame, Update polls BoosterManager and shows either the
 * booster's remaining active time or its remaining count.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using AFramework;
using AFramework.UI;

namespace DunkMaster {
    public class BoostButton : UIBehaviour {
        public Text TimeText;
        public Text AmountText;
        private ActionBoosterType mType;
        private Button mButton;
        /// <summary>
        /// Must run before Update gets past the Inited check, because the else branch uses mButton.
        /// A click spends the booster and locks the button; only Update unlocks it.
        /// </summary>
        public void InitUI(ActionBoosterType type)
        {
            mType = type;
            mButton = GetComponent<Button>();
            mButton.onClick.AddListener(delegate ()
            {
                SingletonMono<BoosterManager>.instance.UseBooster(mType);
                mButton.interactable = false;
            });
        }

        void Update()
        {
            if (!SingletonMono<BoosterManager>.instance.Inited)
            {
                return;
            }

            var time = SingletonMono<BoosterManager>.instance.BoosterRemainTime(mType);
            // While a booster runs, interactable is left untouched, so a clicked button stays
            // locked until the time reaches zero.
            if (time > 0)
            {
                TimeText.gameObject.SetActive(true);
                AmountText.gameObject.SetActive(false);
                TimeText.text = Utility.TimeFormat(time);
            }
            else
            {
                TimeText.gameObject.SetActive(false);
                AmountText.gameObject.SetActive(true);
                AmountText.text = string.Format("x{0}", SingletonMono<BoosterManager>.instance.GetBoosterRemain(mType));
                if (SingletonMono<BoosterManager>.instance.GetBoosterRemain(mType) > 0)
                {
                    mButton.interactable = true;
                    mButton.image.material = null;
                }
                else
                {
                    mButton.interactable = false;
                    mButton.image.material = SingletonUI<MainMenu>.instance.UIGrayScaleMaterial;
                }
            }
        }
    }
}
