using System;
using AFramework;
using UnityEngine;

namespace DunkMaster
{
	/// <summary>A thrown ball. It scores once, falling through the enemy basket's trigger with its
	/// DamageHolder; a ball without one (money rain, a dunk) only shows. Balls come from a pool.</summary>
	[RequireComponent(typeof(Rigidbody2D))]
	public class Ball : PooledObject
	{
		public const float LifeTime = 3f;

		/// <summary>The cached balls' colliders, which the basket's net (Cloth) reacts to.</summary>
		public static SphereCollider[] sClothColliderCache = new SphereCollider[0];
		static Ball sPrefab;

		[NonSerialized]
		public Damage DamageHolder;
		public Rigidbody2D MyBody2D { get; private set; }

		float mLifeTime;
		bool mScored;

		public static void InitCache(int count)
		{
			sPrefab = Resources.Load<Ball>("Prefabs/Ball");
			sClothColliderCache = Cache(sPrefab, count);
		}

		/// <summary>Pools count balls and returns their colliders.</summary>
		protected static SphereCollider[] Cache(Ball prefab, int count)
		{
			ObjectPool.CachePool(prefab, count);
			var balls = new PooledObject[count];
			// Every ball is taken before any is returned, so the pool hands out count distinct
			// balls and the array holds each collider once.
			for (int i = 0; i < count; i++)
				balls[i] = ObjectPool.GetPool(prefab).GetObject();
			foreach (var ball in balls)
				ball.ReturnToPool();
			return Array.ConvertAll(balls, x => x.GetComponent<SphereCollider>());
		}

		/// <summary>A ball from the pool in the current skin, at rest; kinematic balls do not fall.</summary>
		public static Ball CreateObject(bool kinematic, float gravityScale)
		{
			var ball = Spawn(sPrefab, SingletonMono<BallSkinManager>.instance.GetCurrentMainBallSprite());
			ball.MyBody2D.isKinematic = kinematic;
			ball.MyBody2D.gravityScale = gravityScale;
			return ball;
		}

		protected static Ball Spawn(Ball prefab, Sprite sprite)
		{
			var ball = (Ball)ObjectPool.GetPool(prefab).GetObject();
			// A pooled ball keeps the last throw's damage, scored flag, lifetime and speed, so
			// each is reset before reuse.
			ball.DamageHolder = null;
			ball.mScored = false;
			ball.mLifeTime = LifeTime;
			ball.MyBody2D.velocity = Vector2.zero;
			ball.GetComponent<SpriteRenderer>().sprite = sprite;
			return ball;
		}

		void Awake()
		{
			MyBody2D = GetComponent<Rigidbody2D>();
		}

		void Update()
		{
			mLifeTime -= Time.deltaTime;
			if (mLifeTime <= 0)
				ReturnToPool();
		}

		void OnTriggerEnter2D(Collider2D other)
		{
			// A ball scores only while falling (vertical speed at most zero), through a trigger
			// under an EnemyLogic, and only once.
			if (mScored || DamageHolder == null || MyBody2D.velocity.y > 0
				|| !other.isTrigger || other.GetComponentInParent<EnemyLogic>() == null)
				return;

			mScored = true;
			SingletonMono<GameManager>.instance.OnDealDamage(DamageHolder.DamageValue);
			FlyingDamage.CreateObject(DamageHolder.DamageValue.ToDisplayString(), transform.position, DamageHolder.IsCrit);
		}
	}
}
