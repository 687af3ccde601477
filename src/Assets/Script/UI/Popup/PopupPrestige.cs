/*
 * Confirms a prestige reset and shows the bonus artifact count from ArtifactManager. Confirm
 * closes the popup before running the prestige; skip only closes it.
 */
using AFramework;
using DunkMaster;
using UnityEngine.UI;

public class PopupPrestige : PopupBase
{
    public Text AmountText;
    public Button SkipButton;
    public Button ConfirmButton;

    private void Awake()
    {
        SkipButton.onClick.AddListener(() =>
        {
            Pop();
        });

        ConfirmButton.onClick.AddListener(() =>
        {
            Pop();
            Singleton<ArtifactManager>.instance.DoPrestige();
        });
    }

    public override void Init(object[] initParams)
    {
        base.Init(initParams);
        AmountText.text = Singleton<ArtifactManager>.instance.GetPrestigeBonusArtifact().ToString();
    }
}
