/*
 * Drives a singleton Spine character that plays an idle animation and, once a cooldown has passed,
 * plays a random move animation when the current one finishes. Awake stores the skeleton component
 * and the first deadline; the Complete handler set in Start then reads and resets that deadline.
 * SetupPos places the character according to a map name.
 */
using UnityEngine;

public class Chim : AFramework.SingletonMono<Chim>
{
    [Spine.Unity.SpineAnimation()]
    public string IdleAnim;
    [Spine.Unity.SpineAnimation()]
    public string[] MoveAnims;

    private Spine.Unity.SkeletonAnimation mSkeletonAnimation;

    public float MoveCooldownTime = 6;
    float mNextMove;
    // Use this for initialization
    void Awake()
    {
        mSkeletonAnimation = GetComponent<Spine.Unity.SkeletonAnimation>();
        mNextMove = Time.time + MoveCooldownTime;
    }

    void Start()
    {
        // Each finished non-looping animation chooses the next one, so the chain keeps itself
        // running.
        mSkeletonAnimation.state.Complete += delegate (Spine.TrackEntry entry)
        {
            if (mNextMove < Time.time)
            {
                mSkeletonAnimation.state.SetAnimation(0, MoveAnims[Random.Range(0, MoveAnims.Length)], false);
                // With the default value of 6, the next move comes between 5 and 7 seconds later.
                mNextMove = Time.time + Random.Range(MoveCooldownTime - 1, MoveCooldownTime + 1);
            }
            else
            {
                mSkeletonAnimation.state.SetAnimation(0, IdleAnim, false);
            }
        };
        mSkeletonAnimation.state.SetAnimation(0, IdleAnim, false);
    }

    public void SetupPos(string mapName)
    {
        switch (mapName)
        {
            case "Map1":
                transform.position = new Vector3(-1.55f, 4.07f, 5f);
                break;
            case "Map2":
                transform.position = new Vector3(2.39f, 4.58f, 5f);
                break;
            case "Map3":
                transform.position = new Vector3(-0.38f, 3.25f, 5f);
                break;
            case "Map4":
                transform.position = new Vector3(1.84f, 4f, 5f);
                break;
            // An unrecognized name leaves the position unchanged.
            default:
                Debug.LogError("Unknow map");
                break;
        }
    }
}
