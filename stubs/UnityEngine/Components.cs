// Stand-in for Unity's rendering-side components and assets: Sprite, Material, Renderer,
// SpriteRenderer, MeshRenderer, Camera, Canvas, ParticleSystem, Animator with its clips and
// AnimationEvents, AudioClip, AudioSource. Nothing is drawn or heard; what the game reads and times is kept.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Placeholder art: a named blank picture.</summary>
    public class Sprite : Object { }
    public class AudioClip : Object { }
    public class Material : Object { }

    public class Renderer : Component
    {
        public Material material;
        public bool enabled = true;
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        static Camera sMain;
        public static Camera main
        {
            get
            {
                // Takes the first active, enabled camera; Unity's Camera.main is the first enabled
                // camera tagged MainCamera.
                if (sMain == null || !sMain.isActiveAndEnabled) sMain = Host.Active<Camera>().FirstOrDefault();
                return sMain;
            }
        }

        /// <summary>Orthographic camera looking down z: screen pixels to world units.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // Assumes an orthographic camera with no rotation and keeps p.z as the world z; Unity
            // takes p.z as the distance in front of the camera.
            float unit = orthographicSize * 2f / Screen.height;
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, p.z);
        }
    }

    public class Canvas : Behaviour { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool mute;
        [NonSerialized] bool mPlaying;
        public void Play() { mPlaying = clip != null; }
        /// <summary>
        /// Plays nothing and records nothing; Unity plays the clip once.
        /// </summary>
        public void PlayOneShot(AudioClip oneShot) { }
    }

    public class ParticleSystem : Component
    {
        public float duration = 1f;
        [NonSerialized] float mLeft;
        [NonSerialized] bool mPlaying;
        public bool isStopped { get { return !mPlaying; } }
        /// <summary>
        /// isStopped turns true after duration seconds of ticks; Unity waits until emission ends
        /// and the last particle has died.
        /// </summary>
        public void Play() { mPlaying = true; mLeft = duration; }
        internal void Tick(float dt)
        {
            if (!mPlaying) return;
            mLeft -= dt;
            if (mLeft <= 0) mPlaying = false;
        }
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
    }

    public class AnimationClip : Object
    {
        public float length;
        [NonSerialized] internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
        public void AddEvent(AnimationEvent evt) { events.Add(evt); events.Sort((a, b) => a.time.CompareTo(b.time)); }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    /// <summary>Plays one clip at a time, firing its events by method name on the object's scripts.</summary>
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        [NonSerialized] AnimationClip mClip;
        [NonSerialized] float mTime;
        [NonSerialized] bool mFresh;

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name) h = (h ^ c) * 16777619;
                return h;
            }
        }

        public void Play(string stateName) { Play(StringToHash(stateName)); }

        public void Play(int stateNameHash)
        {
            var clip = runtimeAnimatorController?.animationClips.FirstOrDefault(c => StringToHash(c.name) == stateNameHash);
            if (clip == null) { Debug.LogWarning("Animator: no state " + stateNameHash + " on " + name); return; }
            if (clip == mClip && mTime < clip.length) return;
            mClip = clip;
            mTime = 0;
            mFresh = true;
        }

        internal void Tick(float dt)
        {
            if (mClip == null || (!mFresh && mTime >= mClip.length)) return;
            float from = mTime;
            mTime = Math.Min(mClip.length, mTime + dt * speed);
            var clip = mClip;
            foreach (var e in clip.events.ToList())
            {
                bool due = mFresh ? e.time >= from && e.time <= mTime : e.time > from && e.time <= mTime;
                if (due && mClip == clip) SendMessage(e.functionName, e.stringParameter);
            }
            if (mClip == clip) mFresh = false;
        }
    }
}
