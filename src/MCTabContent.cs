/*
 * Holds inspector-assigned references to one tab entry's icon, texts, progress image and upgrade
 * button, with no logic.
 */
using UnityEngine;
using UnityEngine.UI;

using AFramework;
using AFramework.UI;

public class MCTabContent : UIBehaviour
{
    public Image IconImage;
    public Text LevelText;
    public Text NameText;
    public Text DescriptionText;
    public Image ProgressImage;
    public Button UpgradeButton;
    public Text PriceText;
}
