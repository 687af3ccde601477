/*
 * Pet balls keep a pool apart from Ball's, because the hiding static members load their own
 * prefab. InitCache must run before CreateObject, which spawns with the dog's weapon sprite and
 * turns on physics with a gravity scale of 4.
 */
using AFramework;
using UnityEngine;

namespace DunkMaster
{
	/// <summary>The dog's ball: a Ball of its own pool, showing the dog's weapon.</summary>
	public class PetBall : Ball
	{
		public const float GravityScale = 4f;

		public new static SphereCollider[] sClothColliderCache = new SphereCollider[0];
		static PetBall sPrefab;

		public new static void InitCache(int count)
		{
			sPrefab = Resources.Load<PetBall>("Prefabs/PetBall");
			sClothColliderCache = Cache(sPrefab, count);
		}

		public static PetBall CreateObject()
		{
			var ball = (PetBall)Spawn(sPrefab, SingletonMono<Cat>.instance.GetCurrentWeaponSprite());
			ball.MyBody2D.isKinematic = false;
			ball.MyBody2D.gravityScale = GravityScale;
			return ball;
		}
	}
}
