/*
 * Offers a permanent booster for diamonds. Init reads the booster type from its first parameter,
 * stores it, and sets the description, diamond price and icon. The buy button later reads that
 * stored type, so Init must run before a purchase.
 */
using AFramework;
using DunkMaster;
using UnityEngine.UI;

public class PopupBossFail : PopupBase
{
    public Text DescriptionText;
    public Image IconImage;
    public Button BuyButton;
    public Text GoldBuyText;
    public Text DiamondBuyText;
    public Text MoneyBuyText;
    public Button CloseButton;

    private GameData.ForeverBoosterType mType;

    private void Awake()
    {
        CloseButton.onClick.AddListener(() =>
        {
            Pop();
        });

        BuyButton.onClick.AddListener(() =>
        {
            // If UseDiamond succeeds, the booster is granted and the popup closes. Otherwise the
            // diamond shop is pushed on top, leaving this popup open beneath it.
            if (Singleton<GameData>.instance.UseDiamond(GameData.sBuyForeverBoosterPrice))
            {
                Singleton<GameData>.instance.BuyForeverBooster(mType);
                Pop();
            }
            else
            {
                SingletonMono<PopupManager>.instance.Push("PopupBuyDiamond", null);
            }
        });
    }

    public override void Init(object[] initParams)
    {
        base.Init(initParams);

        // All three price labels are hidden first because the popup instance is reused; only the
        // diamond label is shown again below.
        GoldBuyText.gameObject.SetActive(false);
        DiamondBuyText.gameObject.SetActive(false);
        MoneyBuyText.gameObject.SetActive(false);

        mType = (GameData.ForeverBoosterType)initParams[0];
        switch (mType)
        {
            case GameData.ForeverBoosterType.x2BossTime:
                DescriptionText.text = "Wanna?\nMake Boss lifetime X2 longer!";
                break;
            case GameData.ForeverBoosterType.x2Score:
                DescriptionText.text = "Wanna?\nDouble score forever!";
                break;
        }

        DiamondBuyText.gameObject.SetActive(true);
        DiamondBuyText.text = GameData.sBuyForeverBoosterPrice.ToString();
        IconImage.sprite = SingletonMono<UIGlobalInfo>.instance.ForeverBoosterRewardSprites[(int)mType];
    }
}
