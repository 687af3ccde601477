/*
 * Keeps one pool of inactive instances per prefab in a static map: GetPool makes it on first
 * request, and CachePool instantiates until a given number are free. GetObject pops a free
 * instance or instantiates a new one and activates it. Each instance remembers its pool, so
 * ReturnToPool deactivates it and pushes it back, while an object with no pool is destroyed. The
 * particle variant plays its system and returns itself once the system has stopped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AFramework
{
	/// <summary>Instances of one prefab, made ahead and reused.</summary>
	public class ObjectPool
	{
		static readonly Dictionary<PooledObject, ObjectPool> sPools = new Dictionary<PooledObject, ObjectPool>();

		readonly PooledObject mPrefab;
		readonly Stack<PooledObject> mFree = new Stack<PooledObject>();

		ObjectPool(PooledObject prefab)
		{
			mPrefab = prefab;
		}

		public static ObjectPool GetPool(PooledObject prefab)
		{
			ObjectPool pool;
			if (!sPools.TryGetValue(prefab, out pool))
				sPools[prefab] = pool = new ObjectPool(prefab);
			return pool;
		}

		public static void CachePool(PooledObject prefab, int count)
		{
			var pool = GetPool(prefab);
			// Starts from the number already free, so repeated calls only top up to count.
			for (int i = pool.mFree.Count; i < count; i++)
				pool.Return(pool.Create());
		}

		PooledObject Create()
		{
			var obj = Object.Instantiate(mPrefab);
			obj.Pool = this;
			return obj;
		}

		public PooledObject GetObject()
		{
			var obj = mFree.Count > 0 ? mFree.Pop() : Create();
			obj.gameObject.SetActive(true);
			return obj;
		}

		internal void Return(PooledObject obj)
		{
			obj.gameObject.SetActive(false);
			// A second return of the same object is not pushed twice, so GetObject can't hand one
			// instance out twice.
			if (!mFree.Contains(obj))
				mFree.Push(obj);
		}
	}

	public class PooledObject : MonoBehaviour
	{
		internal ObjectPool Pool;

		public void ReturnToPool()
		{
			if (Pool != null)
				Pool.Return(this);
			else
				Destroy(gameObject);
		}
	}

	/// <summary>A pooled particle effect that goes back to its pool when it has played.</summary>
	[RequireComponent(typeof(ParticleSystem))]
	public class PooledParticleObject : PooledObject
	{
		public void StartEffect()
		{
			var particle = GetComponent<ParticleSystem>();
			particle.Play();
			StartCoroutine(CRReturnWhenStopped(particle));
		}

		IEnumerator CRReturnWhenStopped(ParticleSystem particle)
		{
			yield return new WaitUntil(() => particle.isStopped);
			ReturnToPool();
		}
	}
}
