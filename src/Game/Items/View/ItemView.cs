/*
 * A pooled view for one field item. The pool hides each spawned view at scale zero and sets it up
 * from its Item, and Appear later makes it visible. Explode plays the explode animation and can
 * run a callback part-way through it. When the animation ends, the view raises NeedRelease, and
 * the pool's handler takes the view off the field, releases the model item and despawns the view.
 */
using System;
using System.Collections;
using ValviNia.Extensions;
using ValviNia.Game.Field;
using ValviNia.Game.Items.Model;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace ValviNia.Game.Items.View
{
    public class ItemView : MonoBehaviour
    {
        [Inject]
        protected Animator Animator;

        [Inject]
        protected Animation Animation;

        [Inject]
        private SpriteRenderer _sprite;

        protected event Action<ItemView> NeedRelease;

        public Item Item { get; private set; }

        public Coords Position { get; set; }

        public ItemType Type { get; set; }


        public void AnimateIdle()
        {
            // Without this check, calling the method before the Animator is initialized would fire
            // the trigger too early; with it, the call does nothing.
            if (Animator.isInitialized)
            {
                Animator.SetTrigger("Idle");
            }
        }

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }

        public ItemView SetPosition(Coords coords)
        {
            Position = coords;
            return this;
        }

        /// <summary>
        /// breakAnimationOn is a normalized time of the explode state, so 0.5 runs the callback
        /// halfway through. The default -1 passes on the first frame that is read outside a
        /// transition.
        /// </summary>
        public void Explode(Action callback = null, float breakAnimationOn = -1)
        {
            StartCoroutine(AnimateExplosion(callback, breakAnimationOn));
        }

        /// <summary>
        /// With no subscriber, for example on a view not spawned from a pool, nothing is released.
        /// </summary>
        public virtual void RequestRelease()
        {
            if (NeedRelease != null)
            {
                NeedRelease(this);
            }
        }

        /// <summary>
        /// This undoes Hide, which the pool applies on spawn, so a view stays invisible until it is
        /// called.
        /// </summary>
        public ItemView Appear()
        {
            transform.SetScale(1);
            _sprite.SetAlpha(1);
            SetActive(true);
            return this;
        }

        protected virtual IEnumerator AnimateExplosion(Action callback, float breakAnimationOn)
        {
            Animator.SetTrigger("Explode");

            var fired = false;
            while (true)
            {
                yield return new WaitForEndOfFrame();
                // During a transition the current state may still be the previous one, and its
                // normalized time could fire the callback or the release too early.
                if (Animator.IsInTransition(0))
                {
                    continue;
                }
                var state = Animator.GetCurrentAnimatorStateInfo(0);
                var normalized = state.normalizedTime;
                // The normalized time stays past the threshold on later frames, so fired limits
                // the callback to one call.
                if (normalized >= breakAnimationOn && callback != null && !fired)
                {
                    fired = true;
                    callback();
                }
                // A value of 1 means the state has played once through, so the view asks to be
                // released and the coroutine ends.
                if (normalized >= 1)
                {
                    RequestRelease();
                    yield break;
                }
            }
        }

        public void SetLocalPosition(Vector3 position)
        {
            transform.localPosition = position;
        }

        protected virtual void Initialize(Item item)
        {
            Item = item;
            SetPosition(Item.Position);
            SetLocalPosition(Item.Position.GetLocalPosition());
        }

        private void Hide()
        {
            transform.SetScale(0);
        }

        public class Pool : MonoMemoryPool<Item, ItemView>
        {
            private readonly Field.Field.View _view;

            public Pool(Field.Field.View view)
            {
                _view = view;
            }

            protected override void OnSpawned(ItemView item)
            {
                base.OnSpawned(item);
                // The handler is added on spawn and removed on despawn, so a reused view never
                // gets it twice.
                item.NeedRelease += OnNeedRelease;
                item.Hide();
            }

            protected override void OnDespawned(ItemView item)
            {
                base.OnDespawned(item);
                item.NeedRelease -= OnNeedRelease;
            }

            protected override void Reinitialize(Item item, ItemView view)
            {
                base.Reinitialize(item, view);
                view.Initialize(item);
            }

            private void OnNeedRelease(ItemView item)
            {
                // The view is taken off the field before the pool recycles it. Its model item goes
                // back only now, after the explosion, so no new view is made for it meanwhile.
                _view.RemoveItem(item);
                item.Item.RequestRelease();
                Despawn(item);
            }
        }
    }
}
