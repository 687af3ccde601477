/*
 * Base for popups driven by PopupManager: Pop closes the topmost popup, while PopSelf closes this
 * one only if it is topmost.
 */
using AFramework;
using AFramework.UI;
using UnityEngine;

public class PopupBase : UIBehaviour
{
    public bool UniquePopup = true;
    [System.NonSerialized] [HideInInspector] public string PopupIdentifier;
    public virtual void Init(object[] initParams)
    {
    }

    public void Pop()
    {
        SingletonMono<PopupManager>.instance.PopTop();
    }

    public bool PopSelf()
    {
        return SingletonMono<PopupManager>.instance.PopSelf(this);
    }
}
