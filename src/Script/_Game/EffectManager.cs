/*
 * Ties visual feedback to the rage level. Awake subscribes to the game manager's rage event and
 * applies the None state at once. Each change then sets the speed of every hand animator and the
 * camera bloom intensity.
 */
using UnityEngine;
using AFramework;
namespace DunkMaster
{
	public class EffectManager : MonoBehaviour
	{
        public Animator[] HandEffects;
        BloomEffect mBloomEffect;

        GameObject DollarParticleObj;
        float ParticleTimer = 0f;
        bool SpawnFX = false;
        void Awake()
        {
            DollarParticleObj = Resources.Load<GameObject>("Prefabs/Dollar_Particle");
            // A BloomEffect must be on the main camera, since OnRageChange writes to it on every
            // call.
            mBloomEffect = Camera.main.GetComponent<BloomEffect>();
            SingletonMono<GameManager>.instance.EventOnRageChanged += OnRageChange;
            OnRageChange(RageType.None);

        }

        void OnRageChange(RageType _rage)
        {
            // These are the fallbacks for any rage value the switch does not list: speed 0.1 and
            // bloom 0.
            float speed = 0.1f;
            SpawnFX = _rage >= RageType.High;

            // The threshold stays at 1 for every level. Only the intensity changes, from 0 at None
            // up to 0.8 at Ultra.
            float bloomThres = 1f;
            float bloomInten = 0;

            switch (_rage)
            {
                case RageType.None:
                    speed = 0.3f;
                    bloomInten = 0;
                    break;
                case RageType.Low:
                    speed = 0.4f;
                    bloomInten = 0.4f;
                    break;
                case RageType.Medium:
                    speed = 0.7f;
                    bloomInten = 0.6f;
                    break;
                case RageType.High:
                    speed = 1f;
                    bloomInten = 0.7f;
                    break;
                case RageType.Ultra:
                    speed = 1.4f;
                    bloomInten = 0.8f;
                    break;
            }

            for (int i = 0; i < HandEffects.Length; i++)
            {
                HandEffects[i].speed = speed;
            }
            mBloomEffect.threshold = bloomThres;
            mBloomEffect.intensity = bloomInten;
        }

    }
}
