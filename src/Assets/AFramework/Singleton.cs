using UnityEngine;

namespace AFramework
{
	/// <summary>A plain class made once, on first use.</summary>
	public class Singleton<T> where T : class, new()
	{
		static T sInstance;

		public static T instance
		{
			get
			{
				if (sInstance == null)
					sInstance = new T();
				return sInstance;
			}
		}
	}

	/// <summary>The scene's T, or a new object holding a T when the scene has none.</summary>
	public class SingletonMono<T> : MonoBehaviour where T : MonoBehaviour
	{
		static T sInstance;

		public static T instance
		{
			get { return SingletonFinder.Find(ref sInstance); }
		}
	}

	public class SingletonUI<T> : UI.UIBehaviour where T : UI.UIBehaviour
	{
		static T sInstance;

		public static T instance
		{
			get { return SingletonFinder.Find(ref sInstance); }
		}
	}

	static class SingletonFinder
	{
		public static T Find<T>(ref T cached) where T : MonoBehaviour
		{
			if (cached == null)
			{
				cached = Object.FindObjectOfType<T>(true);
				if (cached == null)
					cached = new GameObject(typeof(T).Name).AddComponent<T>();
			}
			return cached;
		}
	}

	public interface ISaveData
	{
		object GetData();
		void SetData(string data);
		void RegisterSaveData();
	}
}
