/*
 * Jitters the object's local position at random each frame while the shake time runs, then puts it
 * back where it stood.
 */
using AFramework;
using UnityEngine;

namespace DunkMaster
{
	/// <summary>Shakes the object it is on (the camera) around where it stood.</summary>
	public class CameraShake : SingletonMono<CameraShake>
	{
		float mAmount;
		float mTimeLeft;
		Vector3 mOrigin;

		public void Shake(float amount, float duration)
		{
			// The rest position is taken only when no shake is running, so a shake started
			// mid-shake doesn't keep an offset as its origin.
			if (!IsShaking())
				mOrigin = transform.localPosition;
			mAmount = amount;
			mTimeLeft = duration;
		}

		public bool IsShaking()
		{
			return mTimeLeft > 0;
		}

		void Update()
		{
			if (!IsShaking())
				return;

			mTimeLeft -= Time.deltaTime;
			// On the frame the time runs out the object snaps back to the origin exactly.
			if (IsShaking())
				transform.localPosition = mOrigin + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0) * mAmount;
			else
				transform.localPosition = mOrigin;
		}
	}
}
