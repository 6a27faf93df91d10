/*
 * A pooled flash effect. Launch places it at the given cell, two units further along negative z,
 * restarts the object and starts a coroutine. The coroutine waits until the animator's layer-0
 * state finishes one cycle and then raises NeedRelease. Pool subscribes to that event on spawn and
 * unsubscribes on despawn, so each spawned flash despawns itself after one play.
 */
using System;
using System.Collections;
using ValviNia.Game.Items.Model;
using UnityEngine;
using Zenject;

namespace ValviNia.Game.Explosions
{
    public class ExplosionFlash : MonoBehaviour
    {
        [Inject] private Animator _animation;
        private event Action<ExplosionFlash> NeedRelease;

        public void Launch(Coords coords)
        {
            // Switching the object off and on again lets the animator start its clip over on
            // reuse.
            gameObject.SetActive(false);
            transform.localPosition = coords.GetLocalPosition() - new Vector3(0, 0, 2);
            gameObject.SetActive(true);
            StartCoroutine(WaitForEnd());
        }

        private IEnumerator WaitForEnd()
        {
            while (true)
            {
                // A normalizedTime of 1 or more means the current state has played through once.
                if (_animation.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) break;
                yield return new WaitForEndOfFrame();
            }

            if (NeedRelease != null)
                NeedRelease(this);
        }

        public class Pool : MonoMemoryPool<ExplosionFlash>
        {
            protected override void OnSpawned(ExplosionFlash item)
            {
                // Paired with the unsubscribe in OnDespawned, so a reused flash holds one handler
                // at a time.
                item.NeedRelease += OnNeedRelease;
                base.OnSpawned(item);
            }

            protected override void OnDespawned(ExplosionFlash item)
            {
                item.NeedRelease -= OnNeedRelease;
                base.OnDespawned(item);
            }

            private void OnNeedRelease(ExplosionFlash explosionFlash)
            {
                Despawn(explosionFlash);
            }
        }
    }
}
