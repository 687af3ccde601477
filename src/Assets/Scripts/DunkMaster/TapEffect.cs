/*
 * A pooled particle effect that is placed at the world point under a screen tap and played. When
 * it finishes it returns to its pool.
 */
using AFramework;
using UnityEngine;

namespace DunkMaster
{
	/// <summary>A pooled particle effect where the player tapped.</summary>
	public class TapEffect : PooledParticleObject
	{
		static TapEffect sPrefab;

		public static void InitCache(int count)
		{
			sPrefab = Resources.Load<TapEffect>("Prefabs/TapEffect");
			ObjectPool.CachePool(sPrefab, count);
		}

		public static void CreateTapEffect(Vector2 screenPos)
		{
			var effect = (TapEffect)ObjectPool.GetPool(sPrefab).GetObject();
			var pos = Camera.main.ScreenToWorldPoint(screenPos);
			// Puts the effect on the z = 0 plane whatever the camera's depth.
			pos.z = 0;
			effect.transform.position = pos;
			effect.StartEffect();
		}
	}
}
