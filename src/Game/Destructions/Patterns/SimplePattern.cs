/*
 * Damages all nodes of a group at once. It explodes the changed cell's bottom item if there is
 * one, starts every node's visualization with 0.3, and calls the callback when the last one
 * reports done.
 */
using System;
using System.Collections.Generic;
using ValviNia.Game.Items.Model;
using ValviNia.Game.Items.View;
using UnityEngine;

namespace ValviNia.Game.Destructions.Patterns
{
    public class SimplePattern : IDamagePattern
    {
        private readonly Destroyer _destroyer;
        private readonly Field.Field.View _view;

        public SimplePattern(Destroyer destroyer, Field.Field.View view)
        {
            _destroyer = destroyer;
            _view = view;
        }

        public void Run(DestroyGroup group, Action callback = null)
        {
            int visualized = 0;
            List<DestroyNode> nodes = group.Nodes;

            if (group.CachedChangedCell != null && group.CachedChangedCell.Bottom != null)
                _view[group.CachedChangedCell.Bottom].Explode();

            foreach (DestroyNode node in nodes)
                _destroyer.VisualizeNodeDamage(node, () =>
                {
                    // The callback runs only when every node has reported. An empty list starts
                    // nothing, so no report comes.
                    if (++visualized == nodes.Count)
                        if (callback != null)
                            callback();
                }, 0.3f);
        }
    }
}
