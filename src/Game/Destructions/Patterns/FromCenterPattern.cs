/*
 * Base for damage patterns that spread outward from a center in waves. Run has the subclass fill
 * Steps with waves of nodes, explodes the changed cell's bottom item, fires the center effect on
 * the first node's item and queues the sound. It then starts a coroutine chain that dequeues one
 * wave per delay and visualizes each node's damage. Each wave reports back once all its nodes are
 * done. After the last wave reports, the changed cell's item has its super type reapplied and the
 * caller's callback runs. Steps lives on the instance, so an instance serves one run at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ValviNia.Game.Explosions;
using ValviNia.Game.Items.Model;
using ValviNia.Game.Items.View;
using ValviNia.SoundFX;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace ValviNia.Game.Destructions.Patterns
{
    public abstract class FromCenterPattern : IDamagePattern
    {
        protected readonly ExplosionLine.Pool ExplosionLines;
        protected readonly ExplosionFlash.Pool Flashes;

        private readonly Field.Field.View _view;
        private readonly MonoView _monoView;
        private readonly Destroyer _destroyer;

        /// <summary>
        /// Each entry is one wave whose nodes are visualized together. FindSteps fills it and
        /// VisualizeNextStep drains it.
        /// </summary>
        protected Queue<List<DestroyNode>> Steps = new Queue<List<DestroyNode>>();

        protected FromCenterPattern(Destroyer destroyer, MonoView monoView,
            ExplosionLine.Pool explosionLines, ExplosionFlash.Pool flashes, Field.Field.View view)
        {
            _destroyer = destroyer;
            _monoView = monoView;
            ExplosionLines = explosionLines;
            Flashes = flashes;
            _view = view;
        }

        protected abstract void Explode(ItemView item);

        protected virtual Track.Name Track {get { return ValviNia.SoundFX.Track.Name.None; }}

        protected abstract void FindSteps(DestroyGroup group);

        public void Run(DestroyGroup group, Action callback = null)
        {
            FindSteps(group);
            // The changed cell's bottom item explodes before any wave starts.
            if (group.CachedChangedCell != null) _view[group.CachedChangedCell.Bottom].Explode();
            Explode(_view[group.Nodes[0].CachedCell.Item]);
            int passed = 0;
            // The count is captured now because the coroutines shrink Steps as they dequeue waves.
            int count = Steps.Count;
            Action finish = () =>
            {
                // finish is called once per wave, when every node of that wave is done, and only
                // the last call gets past this check. For example, with 3 waves the third call
                // raises passed to 3.
                if (++passed < count) return;
                if (group.CachedChangedCell != null)
                {
                    var superable = _view[group.CachedChangedCell.Item] as ISuperable;
                    if (superable != null) superable.SetSuperType(superable.SuperType);
                }
                if (callback != null) callback();
            };
            
            Sounds.MatchSound.Add(Track);
            
            // The first wave starts 0.02 s after Run, and each later wave starts 0.02 s after the
            // one before.
            _monoView.StartCoroutine(VisualizeNextStep(0.02f, finish));
        }

        private IEnumerator VisualizeNextStep(float delay, Action callback)
        {
            yield return new WaitForSeconds(delay);
            // Stops the chain once every wave has been dequeued.
            if (Steps.Count <= 0)
                yield break;
            List<DestroyNode> step = Steps.Dequeue();
            int visualized = 0;
            foreach (DestroyNode node in step)
            {
                _destroyer.VisualizeNodeDamage(node, () =>
                {
                    if (++visualized == step.Count)
                        if (callback != null)
                            callback();
                }, 0.3f);
            }
            // The next wave is scheduled without waiting for this wave's animations, so waves
            // overlap and are offset only by the delay.
            _monoView.StartCoroutine(VisualizeNextStep(delay, callback));
        }
    }
}
