/*
 * A popup that shows a main ball's sprite and name, found by the ball index passed to Init.
 */
using AFramework;
using DunkMaster;
using UnityEngine.UI;

public class PopupUnlockBall : PopupBase
{
    public Image BallImage;
    public Text NameText;
    public Button CloseButton;

    private void Awake()
    {
        CloseButton.onClick.AddListener(Pop);
    }

    public override void Init(object[] initParams)
    {
        base.Init(initParams);

        // initParams[0] must be a boxed int, and a record with that Index must exist in the main
        // ball config.
        int index = (int)initParams[0];
        BallImage.sprite = SingletonMono<BallSkinManager>.instance.GetMainBallSprite(index);
        NameText.text = SingletonMono<BallSkinManager>.instance.GetMainBallConfig().Record.Find(x => x.Index == index).Name;
    }
}
