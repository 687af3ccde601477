using AFramework;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DunkMaster
{
	/// <summary>A pooled number that floats up from where damage was dealt.</summary>
	public class FlyingDamage : PooledObject
	{
		public const float LifeTime = 0.8f;

		static FlyingDamage sPrefab;

		public Text DamageText;

		public static void InitCache(int count)
		{
			sPrefab = Resources.Load<FlyingDamage>("Prefabs/FlyingDamage");
			ObjectPool.CachePool(sPrefab, count);
		}

		/// <summary>Critical hits show larger, in red, with a "!".</summary>
		public static FlyingDamage CreateObject(string text, Vector3 worldPos, bool isCrit)
		{
			var damage = (FlyingDamage)ObjectPool.GetPool(sPrefab).GetObject();
			damage.DamageText.text = isCrit ? text + "!" : text;
			damage.DamageText.color = isCrit ? new Color(1, 0.2f, 0.2f) : Color.white;
			damage.transform.position = worldPos;
			damage.transform.localScale = Vector3.one * (isCrit ? 1.5f : 1f);
			damage.transform.DOMoveY(worldPos.y + 1f, LifeTime).OnComplete(damage.ReturnToPool);
			return damage;
		}
	}
}
