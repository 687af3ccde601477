/*
 * Tab button view exposing background, icon and new-badge images, plus the Button on the same
 * object, cached in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using AFramework.UI;

public class TabButton : UIBehaviour
{
    public Image BGImage;
    public Image Icon;
    public Image NewIcon;
    [HideInInspector]
    public Button _Button;

    void Awake()
    {
        _Button = GetComponent<Button>();
    }
}
