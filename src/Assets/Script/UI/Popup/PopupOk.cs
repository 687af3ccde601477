/*
 * Shows a title and a message passed as the first two Init parameters, both strings, with an OK
 * button that closes the topmost popup.
 */
using AFramework;
using UnityEngine.UI;

public class PopupOk : PopupBase
{
    public Text TitleText;
    public Text MessageText;
    public Button OkButton;

    private void Awake()
    {
        OkButton.onClick.AddListener(() =>
        {
            Pop();
        });
    }

    public override void Init(object[] initParams)
    {
        base.Init(initParams);

        TitleText.text = (string)initParams[0];
        MessageText.text = (string)initParams[1];
    }
}
