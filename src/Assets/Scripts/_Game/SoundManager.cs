/*
 * Keeps two AudioSources on its own object, one looping for music and one for one-shot effects,
 * and loads each clip from Resources by the enum value's name, e.g. Sounds/Music/MENU. The on/off
 * flags live in the saved data, so SetData must run before any property or Play call reads mData.
 */
using System;
using AFramework;
using UnityEngine;

namespace DunkMaster
{
	/// <summary>Plays the music and the sound effects; music and sound on/off are saved.</summary>
	public class SoundManager : SingletonMono<SoundManager>, ISaveData
	{
		public enum SOUND_MUSIC
		{
			MENU,
		}

		public enum SOUND_SFX
		{
			UPGRADE,
		}

		[Serializable]
		public class SoundSaveData
		{
			public int SAVE_VERSION = 1;
			public bool MusicOn = true;
			public bool SoundOn = true;
		}

		SoundSaveData mData;
		AudioSource mMusicSource;
		AudioSource mSFXSource;

		public object GetData()
		{
			return mData;
		}

		public void RegisterSaveData()
		{
			Singleton<SaveGameManager>.instance.RegisterMandatoryData("sound", this);
		}

		public void SetData(string data)
		{
			if (string.IsNullOrEmpty(data))
				mData = new SoundSaveData();
			else
				mData = JsonUtility.FromJson<SoundSaveData>(data);
		}

		void Awake()
		{
			mMusicSource = gameObject.AddComponent<AudioSource>();
			mMusicSource.loop = true;
			mSFXSource = gameObject.AddComponent<AudioSource>();
		}

		public bool MusicOn
		{
			get { return mData.MusicOn; }
			set
			{
				mData.MusicOn = value;
				// Music is muted rather than stopped, so turning it back on resumes the same clip.
				// SoundOn has no such effect and only gates later PlaySFX calls.
				mMusicSource.mute = !value;
			}
		}

		public bool SoundOn
		{
			get { return mData.SoundOn; }
			set { mData.SoundOn = value; }
		}

		public void PlayMusic(SOUND_MUSIC music)
		{
			mMusicSource.clip = Resources.Load<AudioClip>("Sounds/Music/" + music);
			mMusicSource.mute = !mData.MusicOn;
			mMusicSource.Play();
		}

		public void PlaySFX(SOUND_SFX sfx)
		{
			if (mData.SoundOn)
				mSFXSource.PlayOneShot(Resources.Load<AudioClip>("Sounds/SFX/" + sfx));
		}
	}
}
