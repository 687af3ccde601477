/*
 * A settings popup whose buttons flip the SoundManager's music and sound flags. Each label is
 * rewritten from the manager's current state after every toggle and on each Init, so the text
 * always reads back what the manager holds.
 */
using AFramework;
using DunkMaster;
using UnityEngine.UI;

public class PopupSetting : PopupBase
{
    public Button MusicButton;
    public Text MusicText;
    public Button SoundButton;
    public Text SoundText;
    public Button CloseButton;

    private void Awake()
    {
        CloseButton.onClick.AddListener(Pop);

        MusicButton.onClick.AddListener(() =>
        {
            SingletonMono<SoundManager>.instance.MusicOn = !SingletonMono<SoundManager>.instance.MusicOn;
            UpdateUI();
        });

        SoundButton.onClick.AddListener(() =>
        {
            SingletonMono<SoundManager>.instance.SoundOn = !SingletonMono<SoundManager>.instance.SoundOn;
            UpdateUI();
        });
    }

    public override void Init(object[] initParams)
    {
        base.Init(initParams);
        UpdateUI();
    }

    void UpdateUI()
    {
        MusicText.text = SingletonMono<SoundManager>.instance.MusicOn ? "Music On" : "Music Off";
        SoundText.text = SingletonMono<SoundManager>.instance.SoundOn ? "Sound On" : "Sound Off";
    }
}
