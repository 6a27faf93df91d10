/*
 * Collects every ParticleSystem on this object and its children once at Awake. Play clears and
 * restarts each one, so every replay begins from an empty state.
 */
using UnityEngine;

namespace ValviNia.Ambient
{
    public class ParticleEffect : MonoBehaviour
    {
        private ParticleSystem[] _particles;

        public void Play()
        {
            foreach (var particle in _particles)
            {
                particle.Clear();
                particle.Play();
            }
        }

        private void Awake()
        {
            _particles = GetComponentsInChildren<ParticleSystem>();
        }
    }
}
