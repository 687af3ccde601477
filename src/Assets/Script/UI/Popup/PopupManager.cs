/*
 * Keeps a stack of open popups and a pool of closed popups for each identifier. Push takes an
 * instance from the pool, or instantiates the prefab at Resources path
 * Prefabs/UI/Popup/<identifier>, then activates it, stacks it and calls Init. PopTop deactivates
 * the top popup and returns it to the pool under its PopupIdentifier. Instances are therefore
 * reused and never destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using AFramework;

public class PopupManager : SingletonMono<PopupManager>
{
    private Stack<PopupBase> mOpenedPopupStack = new Stack<PopupBase>();
    private Dictionary<string, Stack<PopupBase>> mPopupCache = new Dictionary<string, Stack<PopupBase>>();

    public void Push(string identifier, params object[] initParams)
    {
        if (!mPopupCache.ContainsKey(identifier))
        {
            mPopupCache[identifier] = new Stack<PopupBase>();
            var popup = Instantiate(Resources.Load<PopupBase>($"Prefabs/UI/Popup/{identifier}"), this.transform);
            popup.PopupIdentifier = identifier;
            mPopupCache[identifier].Push(popup);
        }
        else if (mPopupCache[identifier].Count <= 0)
        {
            var popup = Instantiate(Resources.Load<PopupBase>($"Prefabs/UI/Popup/{identifier}"), this.transform);
            popup.PopupIdentifier = identifier;
            mPopupCache[identifier].Push(popup);
        }

        // Init runs after the popup is stacked, so a popup that calls Pop inside Init closes
        // itself. SetAsLastSibling then draws it above earlier popups.
        PopupBase curPopup = mPopupCache[identifier].Pop();
        curPopup.gameObject.SetActive(true);
        mOpenedPopupStack.Push(curPopup);

        curPopup.Init(initParams);
        curPopup.transform.SetAsLastSibling();
    }

    public bool IsShow()
    {
        return mOpenedPopupStack.Count > 0;
    }

    public void PopAllPopup()
    {
        while (mOpenedPopupStack.Count > 0)
        {
            PopTop();
        }
    }

    public void PopTop()
    {
        if (mOpenedPopupStack.Count <= 0)
        {
            return;
        }

        PopupBase curPopup = mOpenedPopupStack.Pop();
        curPopup.gameObject.SetActive(false);
        mPopupCache[curPopup.PopupIdentifier].Push(curPopup);
    }

    public bool PopSelf(PopupBase selfPopup)
    {
        // An empty stack counts as success, so a loop that retries PopSelf ends.
        if (mOpenedPopupStack.Count <= 0)
        {
            return true;
        }

        PopupBase curPopup = mOpenedPopupStack.Peek();
        if (curPopup == selfPopup)
        {
            PopTop();
            return true;
        }

        return false;
    }
}
