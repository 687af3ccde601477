/*
 * Turns press-and-hold into repeated clicks: EventTrigger entries added at Start track whether the
 * pointer is held, and while held and interactable, Update invokes the button's onClick once per
 * RateTime.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
[RequireComponent(typeof(EventTrigger))]
public class HoldButton : MonoBehaviour
{
    public float RateTime = 0.15f;
    bool mOnHold;
    float mHoldingTime;

    private void Start()
    {
        var PointerUpEntry = new EventTrigger.Entry();
        PointerUpEntry.eventID = EventTriggerType.PointerUp;
        PointerUpEntry.callback.AddListener((eventData) => { mOnHold = false; });
        GetComponent<EventTrigger>().triggers.Add(PointerUpEntry);

        var PointerExitEntry = new EventTrigger.Entry();
        PointerExitEntry.eventID = EventTriggerType.PointerExit;
        // Leaving the button counts as release, so dragging off stops the repeats.
        PointerExitEntry.callback.AddListener((eventData) => { mOnHold = false; });
        GetComponent<EventTrigger>().triggers.Add(PointerExitEntry);

        var PointerDownEntry = new EventTrigger.Entry();
        PointerDownEntry.eventID = EventTriggerType.PointerDown;
        // Resetting the timer puts the first repeat RateTime after the press.
        PointerDownEntry.callback.AddListener((eventData) => { mOnHold = true; mHoldingTime = 0; });
        GetComponent<EventTrigger>().triggers.Add(PointerDownEntry);
    }

    void Update()
    {
        if (!mOnHold)
        {
            return;
        }

        if (!GetComponent<Button>().interactable)
        {
            return;
        }

        mHoldingTime += Time.deltaTime;
        if(mHoldingTime >= RateTime)
        {
            // Subtracting keeps the remainder: a 0.2 s frame with RateTime 0.15 leaves 0.05 toward
            // the next click. At most one click fires per frame.
            mHoldingTime -= RateTime;
            GetComponent<Button>().onClick.Invoke();
        }
    }
}
