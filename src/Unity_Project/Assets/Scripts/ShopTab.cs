/*
 * Shop tab of the main menu that, on Start, creates one item view per entry in the game manager's
 * shop config and keeps them up to date. UpdateUI is subscribed to diamond changes and to
 * successful IAP inventory queries, so every item's RefreshUI runs when the balance or store data
 * changes. Both close buttons deselect the main menu tab.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AFramework;
using AFramework.UI;

namespace DunkMaster
{
    public class ShopTab : UIBehaviour
    {
        public Button FullCloseButton;
        public Button CloseButton;

        public ShopTabContent ShopItemPrefab;
        public GameObject ShopTabContentHolder;

        List<ShopTabContent> mShopTabContentList = new List<ShopTabContent>();

        void Start()
        {
            InitUI();
        }

        public void InitUI()
        {
            Singleton<GameData>.instance.EventOnDiamondChange += UpdateUI;

            SingletonMono<IAPManager>.instance.EventOnQueryInventorySucceeded += UpdateUI;

            FullCloseButton.onClick.AddListener(() =>
            {
                SingletonUI<MainMenu>.instance.SelectTab(MainMenu.TabIndex.None);
            });

            CloseButton.onClick.AddListener(() =>
            {
                SingletonUI<MainMenu>.instance.SelectTab(MainMenu.TabIndex.None);
            });

            ShopConfig config = SingletonMono<GameManager>.instance.ShopTabConfig;

            for (int i = 0, imax = config.Data.Count; i < imax; ++i)
            {
                ShopTabContent shopTabContentInstance = Instantiate<ShopTabContent>(ShopItemPrefab, ShopTabContentHolder.transform);
                // Activated explicitly so each clone is visible even if the template was already
                // inactive.
                shopTabContentInstance.gameObject.SetActive(true);
                shopTabContentInstance.Init(config.Data[i]);
                mShopTabContentList.Add(shopTabContentInstance);
            }

            // The template is hidden after cloning so it never appears as an extra item in the
            // holder.
            ShopItemPrefab.gameObject.SetActive(false);

            // Initial refresh so items show current data before any event fires.
            UpdateUI();
        }

        void UpdateUI()
        {
            for (int i = 0, imax = mShopTabContentList.Count; i < imax; ++i)
            {
                mShopTabContentList[i].RefreshUI();
            }
        }
    }
}
