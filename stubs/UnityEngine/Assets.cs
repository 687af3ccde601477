// Stand-in for Unity's Resources and JsonUtility. ScriptableObjects load from
// Resources/<path>.json beside the binaries (one instance per path), prefabs are what the start
// registered under their path, art that no file holds is a blank placeholder. JsonUtility follows
// Unity's rules through Newtonsoft.Json: public and [SerializeField] fields, no properties,
// [NonSerialized] skipped, field initialisers kept where the JSON has no value.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> sLoaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            var asset = Host.FindAsset(path);
            if (asset is GameObject prefab) return typeof(T) == typeof(GameObject) ? (T)(Object)prefab : prefab.GetComponent<T>();
            if (asset is T found) return found;
            if (sLoaded.TryGetValue(typeof(T).Name + ":" + path, out var cached)) return (T)cached;
            // Sprite and AudioClip give a new blank object for any path, where Unity gives null
            // for an asset that does not exist.
            Object loaded = null;
            if (typeof(ScriptableObject).IsAssignableFrom(typeof(T)))
            {
                var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
                if (!File.Exists(file)) return null;
                loaded = (Object)Activator.CreateInstance(typeof(T), true);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), loaded);
            }
            else if (typeof(T) == typeof(Sprite) || typeof(T) == typeof(AudioClip))
                loaded = (Object)Activator.CreateInstance(typeof(T));
            if (loaded == null) return null;
            loaded.name = Path.GetFileName(path);
            sLoaded[typeof(T).Name + ":" + path] = loaded;
            return (T)loaded;
        }
    }

    public static class JsonUtility
    {
        class UnityFields : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                // Fields holding a UnityEngine.Object are left out; Unity's JsonUtility writes
                // them as instance IDs.
                return Cloner.SerializedFields(type).Where(f => !typeof(Object).IsAssignableFrom(f.FieldType)).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        static readonly JsonSerializerSettings sSettings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFields(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj, sSettings); }
        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, sSettings); }
        public static void FromJsonOverwrite(string json, object objectToOverwrite) { JsonConvert.PopulateObject(json, objectToOverwrite, sSettings); }
    }
}
