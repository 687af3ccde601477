// Stand-in for the Spine runtime and its Unity plug-in (Spine, Spine.Unity,
// Spine.Unity.Modules.AttachmentTools), written from the game's calls. A SkeletonAnimation's
// AnimationState advances with timeScale and fires Start (when an animation is set), the
// animation's events at their times, and Complete at its end. Skeleton data (animations with
// durations and events, slots, skins and attachments) is placeholder data that the start builds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Spine
{
    public class ExposedList<T>
    {
        public T[] Items = new T[0];
        /// <summary>
        /// Count is always Items.Length, and Add copies the whole array; Spine's ExposedList keeps
        /// spare capacity, so its Items can be longer than Count.
        /// </summary>
        public int Count { get { return Items.Length; } }
        public void Add(T item) { Items = Items.Concat(new[] { item }).ToArray(); }
    }

    public class EventData
    {
        public EventData(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public class Event
    {
        public EventData data;
        public float Time;
        public Event(float time, EventData data) { Time = time; this.data = data; }
        public EventData Data { get { return data; } }
    }

    public abstract class Timeline { }

    public class EventTimeline : Timeline
    {
        public Event[] Events;
        public EventTimeline(params Event[] events) { Events = events; }
    }

    public class Animation
    {
        public string name;
        public float duration;
        public ExposedList<Timeline> timelines = new ExposedList<Timeline>();
        public Animation(string name, float duration, params Event[] events)
        {
            this.name = name;
            this.duration = duration;
            if (events.Length > 0) timelines.Add(new EventTimeline(events));
        }
        public string Name { get { return name; } }
        internal IEnumerable<Event> Events { get { return timelines.Items.OfType<EventTimeline>().SelectMany(t => t.Events); } }
    }

    public class Attachment
    {
        public Attachment(string name) { Name = name; }
        public string Name { get; private set; }
        /// <summary>The picture the attachment draws (a Sprite after GetRemappedClone).</summary>
        public object RendererObject;
    }

    public class SlotData
    {
        public string Name;
        public string AttachmentName;
        public SlotData(string name, string attachmentName) { Name = name; AttachmentName = attachmentName; }
    }

    public class Skin
    {
        readonly Dictionary<(int, string), Attachment> mAttachments = new Dictionary<(int, string), Attachment>();
        public Skin(string name) { Name = name; }
        public string Name { get; private set; }
        public void SetAttachment(int slotIndex, string name, Attachment attachment) { mAttachments[(slotIndex, name)] = attachment; }
        public Attachment GetAttachment(int slotIndex, string name) { return mAttachments.TryGetValue((slotIndex, name), out var a) ? a : null; }
        internal IEnumerable<KeyValuePair<(int, string), Attachment>> Entries { get { return mAttachments; } }
    }

    public class SkeletonData
    {
        public List<SlotData> Slots = new List<SlotData>();
        public List<Skin> Skins = new List<Skin>();
        public List<Animation> Animations = new List<Animation>();
        public Skin FindSkin(string name) { return Skins.FirstOrDefault(s => s.Name == name); }
        public Animation FindAnimation(string name) { return Animations.FirstOrDefault(a => a.name == name); }
        public int FindSlotIndex(string name) { return Slots.FindIndex(s => s.Name == name); }
    }

    public class Slot
    {
        public SlotData Data;
        public Attachment Attachment;
    }

    public class Skeleton
    {
        public SkeletonData data;
        public Skin skin;
        public List<Slot> Slots = new List<Slot>();

        public Skeleton(SkeletonData data)
        {
            this.data = data;
            foreach (var s in data.Slots) Slots.Add(new Slot { Data = s });
            for (int i = 0; i < Slots.Count; i++)
                if (Slots[i].Data.AttachmentName != null) Slots[i].Attachment = GetAttachment(i, Slots[i].Data.AttachmentName);
        }

        public SkeletonData Data { get { return data; } }
        public int FindSlotIndex(string slotName) { return data.FindSlotIndex(slotName); }
        public Slot FindSlot(string slotName) { int i = FindSlotIndex(slotName); return i < 0 ? null : Slots[i]; }

        public Attachment GetAttachment(int slotIndex, string attachmentName)
        {
            Attachment a = skin?.GetAttachment(slotIndex, attachmentName);
            return a ?? data.FindSkin("default")?.GetAttachment(slotIndex, attachmentName);
        }

        public void SetAttachment(string slotName, string attachmentName)
        {
            int index = FindSlotIndex(slotName);
            if (index < 0) throw new Exception("Slot not found: " + slotName);
            Attachment attachment = null;
            if (attachmentName != null)
            {
                attachment = GetAttachment(index, attachmentName);
                if (attachment == null) throw new Exception("Attachment not found: " + attachmentName + ", for slot: " + slotName);
            }
            Slots[index].Attachment = attachment;
        }

        /// <summary>Sets the skin; slots showing an attachment of the same name take the new skin's.</summary>
        public void SetSkin(Skin newSkin)
        {
            foreach (var e in newSkin.Entries)
            {
                var slot = Slots[e.Key.Item1];
                if (slot.Attachment != null && slot.Attachment.Name == e.Key.Item2) slot.Attachment = e.Value;
            }
            skin = newSkin;
        }
    }

    public delegate void TrackEntryDelegate(TrackEntry trackEntry);
    public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

    public class TrackEntry
    {
        public Animation animation;
        public bool loop;
        public float trackTime;
        public Animation Animation { get { return animation; } }
    }

    public class AnimationState
    {
        readonly SkeletonData mData;
        TrackEntry mCurrent;
        public float TimeScale = 1f;

        public event TrackEntryDelegate Start, Complete;
        public event TrackEntryEventDelegate Event;

        public AnimationState(SkeletonData data) { mData = data; }

        /// <summary>
        /// Only track 0 exists here: any other index gives null, and SetAnimation puts every
        /// animation on track 0. Spine keeps a separate entry for each track.
        /// </summary>
        public TrackEntry GetCurrent(int trackIndex) { return trackIndex == 0 ? mCurrent : null; }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var animation = mData.FindAnimation(animationName);
            if (animation == null) throw new ArgumentException("Animation not found: " + animationName);
            mCurrent = new TrackEntry { animation = animation, loop = loop };
            Start?.Invoke(mCurrent);
            return mCurrent;
        }

        public void ClearTracks() { mCurrent = null; }

        /// <summary>
        /// Events and Complete fire during Update, and there is no Apply step; Spine's Update only
        /// advances time, and Apply raises them.
        /// </summary>
        public void Update(float delta)
        {
            var entry = mCurrent;
            if (entry == null) return;
            float duration = entry.animation.duration;
            float from = entry.trackTime;
            if (!entry.loop && from >= duration) return;
            float to = from + delta * TimeScale;
            entry.trackTime = to;
            foreach (var e in entry.animation.Events.OrderBy(e => e.Time))
            {
                float at = e.Time;
                bool due = entry.loop && duration > 0
                    ? Math.Floor((to - at) / duration) > Math.Floor((from - at) / duration) || (from == 0 && at == 0)
                    : (from == 0 ? at >= 0 : at > from) && at <= to;
                if (!due) continue;
                Event?.Invoke(entry, e);
                if (mCurrent != entry) return;
            }
            bool complete = duration <= 0 || (entry.loop ? Math.Floor(to / duration) > Math.Floor(from / duration) : to >= duration);
            if (complete) Complete?.Invoke(entry);
        }
    }
}

namespace Spine.Unity
{
    [AttributeUsage(AttributeTargets.Field)] public class SpineAnimation : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SpineSlot : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SpineAttachment : Attribute { }

    public class SkeletonDataAsset : UnityEngine.ScriptableObject
    {
        [NonSerialized] public SkeletonData skeletonData;
        /// <summary>
        /// Returns the data the start placed in skeletonData and ignores quiet; Spine's asset reads
        /// its data from its skeleton JSON and atlas files.
        /// </summary>
        public SkeletonData GetSkeletonData(bool quiet) { return skeletonData; }
    }

    public class SkeletonAnimation : UnityEngine.MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public float timeScale = 1f;
        public bool loop;
        [UnityEngine.SerializeField] string _animationName;
        [NonSerialized] Skeleton mSkeleton;
        [NonSerialized] AnimationState mState;

        public Skeleton skeleton { get { Initialize(); return mSkeleton; } }
        public AnimationState state { get { Initialize(); return mState; } }

        /// <summary>The animation playing on track 0; set before the first use, the one it starts with.</summary>
        public string AnimationName
        {
            get { var e = state.GetCurrent(0); return e == null ? null : e.animation.name; }
            set
            {
                _animationName = value;
                // Before the state exists, only the name is kept. After that, a null or empty name
                // makes SetAnimation throw, where Spine's setter clears track 0.
                if (mState != null) mState.SetAnimation(0, value, loop);
            }
        }

        void Initialize()
        {
            // The skeleton and state are built on first use of skeleton or state, not in Awake as
            // in Spine.
            if (mState != null) return;
            var data = skeletonDataAsset.GetSkeletonData(false);
            mSkeleton = new Skeleton(data);
            mState = new AnimationState(data);
            if (!string.IsNullOrEmpty(_animationName)) mState.SetAnimation(0, _animationName, loop);
        }

        void Update() { Update(UnityEngine.Time.deltaTime); }

        public void Update(float deltaTime) { state.Update(deltaTime * timeScale); }
    }
}

namespace Spine.Unity.Modules.AttachmentTools
{
    public static class AttachmentCloneExtensions
    {
        /// <summary>A copy of the attachment that draws the given sprite.</summary>
        public static Attachment GetRemappedClone(this Attachment o, UnityEngine.Sprite sprite, UnityEngine.Material sourceMaterial,
            bool premultiplyAlpha = true, bool cloneMeshAsLinked = true, bool useOriginalRegionSize = false)
        {
            // Only the name and sprite carry over, and the material and the three flags are
            // ignored; the Spine tool builds a new region from the sprite.
            if (o == null) return null;
            return new Attachment(o.Name) { RendererObject = sprite };
        }
    }
}
