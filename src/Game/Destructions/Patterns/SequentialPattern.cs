/*
 * Damages nodes one at a time. Run copies the group's nodes into a queue. A chain of coroutines
 * then dequeues one node every 0.02 s and starts its damage visualization without waiting for it.
 * When the queue is empty, the changed cell's item has its super type reapplied and the callback
 * runs. So the callback follows the start of the last node, not the end of its animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ValviNia.Extensions;
using ValviNia.Game.Items.Model;
using ValviNia.Game.Items.View;
using UnityEngine;

namespace ValviNia.Game.Destructions.Patterns
{
    public class SequentialPattern : IDamagePattern
    {
        private readonly MonoView _monoView;
        private readonly Field.Field.View _view;
        private readonly Destroyer _destroyer;
        private Queue<DestroyNode> _nodes;

        public SequentialPattern(Destroyer destroyer, MonoView monoView, Field.Field.View view)
        {
            _destroyer = destroyer;
            _monoView = monoView;
            _view = view;
        }

        public void Run(DestroyGroup group, Action callback = null)
        {
            // The queue lives on the instance, so an instance serves one run at a time.
            _nodes = group.Nodes.ToQueue();
            _monoView.StartCoroutine(VisualizeNext(0.02f, () =>
            {
                if (group.CachedChangedCell != null)
                {
                    var superable = _view[group.CachedChangedCell.Item] as ISuperable;
                    if (superable != null) superable.SetSuperType(superable.SuperType);
                }
                if (callback != null) callback();
            }));
        }

        private IEnumerator VisualizeNext(float delay, Action callback)
        {
            yield return new WaitForSeconds(delay);
            // An empty group reaches this branch after the first delay and calls the callback at
            // once.
            if (_nodes.Count <= 0)
            {
                if (callback != null)
                    callback();
                yield break;
            }
            // A null callback means this node's finish is not tracked.
            _destroyer.VisualizeNodeDamage(_nodes.Dequeue(), null);
            _monoView.StartCoroutine(VisualizeNext(delay, callback));
        }
    }
}
