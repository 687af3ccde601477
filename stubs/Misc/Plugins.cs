// Stand-ins for small outside pieces the game names: spacepuppy's SerializableDictionaryBase
// (a dictionary that JsonUtility saves), the Facebook SDK namespace (MCConfig imports it and
// uses nothing), and the BloomEffect camera image effect (nothing is drawn here; it keeps its values).
using System;
using System.Collections.Generic;

namespace com.spacepuppy.Collections
{
    [Serializable]
    public class SerializableDictionaryBase<TKey, TValue> : Dictionary<TKey, TValue> { }
}

namespace Facebook.Unity
{
    public static class FB { }
}

public class BloomEffect : UnityEngine.MonoBehaviour
{
    public float threshold = 1f;
    public float intensity;
}
