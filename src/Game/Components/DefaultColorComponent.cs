/*
 * Stores an item's colour and shows it through the Animator by setting the Color integer and
 * firing the Spawn trigger.
 */
using System.Collections;
using System.Collections.Generic;
using ValviNia.Game.Components.Interfaces;
using ValviNia.Game.Items.Model;
using UnityEngine;
using ValviNia.Game.Signals;
using Zenject;

namespace ValviNia.Game.Components
{
    public class DefaultColorComponent : MonoBehaviour, IColorComponent, IComponent
    {
        [Inject]
        private Animator _animator;
        
        public ItemColor Color { get; private set; }
        public void Initialize()
        {
            Color = ItemColor.None;
        }

        public void SetColor(ItemColor color)
        {
            Color = color;

            // Unity cannot start a coroutine on an inactive object, so while inactive only the
            // value is stored and OnEnable plays it later.
            if (gameObject.activeInHierarchy && gameObject.activeSelf)
            {
                StartCoroutine(SetAnimation(false));
                return;
            }
        }

        private void OnEnable()
        {
            StartCoroutine(SetAnimation());
        }

        private IEnumerator SetAnimation(bool waitForFrame = true)
        {
            // The call from OnEnable waits until the end of the frame before touching the
            // Animator, while SetColor applies at once.
            if (waitForFrame)
            {
                yield return new WaitForEndOfFrame();
            }

            _animator.SetInteger("Color", (int)Color);
            _animator.SetTrigger("Spawn");
        }
    }
}
