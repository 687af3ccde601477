/*
 * Sells two diamond packs through in-app purchase. Both buttons and both price labels look up
 * fixed entries in the shop tab config and pass each entry's Id to IAPManager. Init shows the
 * store's local price when there is one, and otherwise the config's requirement value.
 */
using AFramework;
using DunkMaster;
using UnityEngine.UI;

public class PopupBuyDiamond : PopupBase
{
    public Button CloseButton;
    public Button[] BuyButton;
    public Text[] MoneyBuyText;

    /// <summary>
    /// These are indices into ShopTabConfig.Data. Slot 0 of BuyButton and MoneyBuyText belongs to
    /// the small pack, and slot 1 to the big pack.
    /// </summary>
    private int SmallPackId = 3;
    private int BigPackId = 7;

    private void Awake()
    {
        CloseButton.onClick.AddListener(Pop);

        BuyButton[0].onClick.AddListener(() =>
        {
            ShopItemConfig item = SingletonMono<GameManager>.instance.ShopTabConfig.Data[SmallPackId];
            SingletonMono<IAPManager>.instance.PurchaseItem(item.Id);
        });
        BuyButton[1].onClick.AddListener(() =>
        {
            ShopItemConfig item = SingletonMono<GameManager>.instance.ShopTabConfig.Data[BigPackId];
            SingletonMono<IAPManager>.instance.PurchaseItem(item.Id);
        });
    }

    public override void Init(object[] initParams)
    {
        base.Init(initParams);

        ShopItemConfig smallItem = SingletonMono<GameManager>.instance.ShopTabConfig.Data[SmallPackId];
        ShopItemConfig BigItem = SingletonMono<GameManager>.instance.ShopTabConfig.Data[BigPackId];

        IAPManager.IAPPackageInfo package = SingletonMono<IAPManager>.instance.FindPackage(smallItem.Id);
        // A store price is used only when it is longer than one character. For example, a null
        // package or a price of "9" falls back to the config text.
        if (package != null && package.LocalPrice != null && package.LocalPrice.Length > 1)
        {
            MoneyBuyText[0].text = package.LocalCurrency + package.LocalPrice;
        }
        else
        {
            MoneyBuyText[0].text = smallItem.RequirementValue;
        }

        package = SingletonMono<IAPManager>.instance.FindPackage(BigItem.Id);
        if (package != null && package.LocalPrice != null && package.LocalPrice.Length > 1)
        {
            MoneyBuyText[1].text = package.LocalCurrency + package.LocalPrice;
        }
        else
        {
            MoneyBuyText[1].text = BigItem.RequirementValue;
        }
    }
}
