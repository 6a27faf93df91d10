/*
 * Damages nodes row by row from row 7 down to row 0. Run stores the group and callback, resets the
 * counter and starts a coroutine for row 7 with no delay. Each coroutine visualizes the nodes
 * whose item view sits in its row and then schedules the row above after 0.1 s. The chain ends
 * once the row index drops below 0. The callback fires once the finished count reaches the group's
 * node count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ValviNia.Game.Items.Model;
using UnityEngine;

namespace ValviNia.Game.Destructions.Patterns
{
    public class VerticalRollPattern : IDamagePattern
    {
        private readonly MonoView _monoView;
        private readonly Destroyer _destroyer;
        private readonly Field.Field.View _view;

        private DestroyGroup _group;
        /// <summary>
        /// Counts finished node visualizations across all rows of the run.
        /// </summary>
        private int _visualized;
        /// <summary>
        /// Callback and counter are fields, set afresh by Run, so an instance serves one run at a
        /// time.
        /// </summary>
        private event Action Callback;

        public VerticalRollPattern(Destroyer destroyer, MonoView monoView, Field.Field.View view)
        {
            _destroyer = destroyer;
            _monoView = monoView;
            _view = view;
        }

        public void Run(DestroyGroup group, Action callback = null)
        {
            Callback = callback;
            _group = group;
            _visualized = 0;
            // The run starts at row 7 with zero delay.
            StartVisualizeCoroutine(7, 0);
        }

        private IEnumerator VisualizeNext(int j, float delay)
        {
            yield return new WaitForSeconds(delay);

            // Ends the chain once rows 7 through 0 have each been handled.
            if (j < 0)
                yield break;

            // Nodes are picked by the row of their item view, not their cell. Nodes with no view
            // are never picked. The Where is evaluated lazily, during the foreach below.
            IEnumerable<DestroyNode> step = _group.Nodes
                .Where(node =>
                       {
                           Cell cell = node.CachedCell ?? node.Group.Nodes[0].CachedCell;
                           var v = _view[cell.Item];
                           return v != null && v.Position.J == j;
                       });

            foreach (DestroyNode node in step)
                _destroyer.VisualizeNodeDamage(node, () =>
                {
					// Uses >= against the whole group's node count, so the callback can run only
					// after that many finishes.
					if (++_visualized >= _group.Nodes.Count)
						if (Callback != null)
							Callback();
                }, 0.3f);

            // The row above starts after 0.1 s, without waiting for this row's animations.
            StartVisualizeCoroutine(j - 1, 0.1f);
        }

        private void StartVisualizeCoroutine(int j, float delay)
        {
            _monoView.StartCoroutine(VisualizeNext(j, delay));
        }
    }
}
