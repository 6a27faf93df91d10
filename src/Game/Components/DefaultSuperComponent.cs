/*
 * Drives the item's Animator from its super type. Initialize sets the type to Simple and plays the
 * spawn animation. SetSuperType only stores a new value, and it reaches the Animator on the next
 * RefreshGraphics. Enabling the object replays spawn with the integer parameter set to 0.
 */
using System.Collections;
using ValviNia.Game.Components.Interfaces;
using ValviNia.Game.Items.Model;
using UnityEngine;
using Zenject;

namespace ValviNia.Game.Components
{
    public class DefaultSuperComponent : MonoBehaviour, ISuperComponent
    {
        public SuperType SuperType { get; private set; }

        [Inject] private Animator _animator;

        public void Initialize()
        {
            SuperType = SuperType.Simple;
            RefreshGraphics();
        }

        public void SetSuperType(SuperType type)
        {
            SuperType = type;
        }

        public void RefreshGraphics()
        {
            // Unity cannot start a coroutine on an inactive GameObject, so the refresh is skipped
            // instead of failing.
            if (!gameObject.activeInHierarchy || !gameObject.activeSelf) return;
            StartCoroutine(SetAnimation());
        }

        private void OnEnable()
        {
            StartCoroutine(SetAnimation(true));
        }

        private IEnumerator SetAnimation(bool reset = false)
        {
            // Waits for one end of frame for the injected animator. After that wait it is used if
            // it is not null, whatever isInitialized reports.
            if (_animator == null || !_animator.isInitialized)
            {
                yield return new WaitForEndOfFrame();
            }

            if (_animator == null) yield break;

            _animator.SetInteger("SuperType", reset ? 0 : (int) SuperType);
            _animator.SetTrigger("Spawn");
        }
    }
}
