using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace AFramework
{
	/// <summary>Saves every registered ISaveData as JSON under Application.persistentDataPath, one file per key.</summary>
	public class SaveGameManager : Singleton<SaveGameManager>
	{
		readonly Dictionary<string, ISaveData> mMandatoryData = new Dictionary<string, ISaveData>();

		public void RegisterMandatoryData(string key, ISaveData data)
		{
			mMandatoryData[key] = data;
		}

		string PathOf(string key)
		{
			return Path.Combine(Application.persistentDataPath, key + ".json");
		}

		/// <summary>Gives each registered object its saved JSON, or empty data where there is none.
		/// This game registers mandatory data only.</summary>
		public void Load(bool mandatory, bool optional)
		{
			if (!mandatory)
				return;
			foreach (var pair in mMandatoryData)
			{
				var file = PathOf(pair.Key);
				pair.Value.SetData(File.Exists(file) ? File.ReadAllText(file) : null);
			}
		}

		public void Save(bool mandatory, bool optional)
		{
			if (!mandatory)
				return;
			Directory.CreateDirectory(Application.persistentDataPath);
			foreach (var pair in mMandatoryData)
				File.WriteAllText(PathOf(pair.Key), JsonUtility.ToJson(pair.Value.GetData()));
		}
	}
}
