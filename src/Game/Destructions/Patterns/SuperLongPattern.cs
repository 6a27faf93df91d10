/*
 * Fires from the first node's item to each other node. It spawns a flash at the first item,
 * visualizes the first node and queues the sound. For every other node, it spawns a line stretched
 * from the first item to that node's item and visualizes that node. The callback is tied to the
 * other nodes and fires after nodes.Count - 1 of them finish. With a single node, it is handed to
 * the first node's visualization instead.
 */
using System;
using System.Collections.Generic;
using ValviNia.Game.Explosions;
using ValviNia.Game.Items.Model;
using ValviNia.Game.Items.View;
using ValviNia.SoundFX;
using UnityEngine;

namespace ValviNia.Game.Destructions.Patterns
{
    public class SuperLongPattern : IDamagePattern
    {
        private readonly ExplosionLine.Pool _explosionLines;
        private readonly Field.Field.View _view;
        private readonly Destroyer _destroyer;
        private readonly ExplosionFlash.Pool _flashes;

        public SuperLongPattern(ExplosionLine.Pool explosionLines, Destroyer destroyer, ExplosionFlash.Pool flashes, Field.Field.View view)
        {
            _explosionLines = explosionLines;
            _destroyer = destroyer;
            _flashes = flashes;
            _view = view;
        }

        public void Run(DestroyGroup group, Action callback = null)
        {
            int visualized = 0;
            List<DestroyNode> nodes = group.Nodes;

            // A node without a cached cell uses the cell of its group's first node.
            Cell c = nodes[0].CachedCell ?? nodes[0].Group.Nodes[0].CachedCell;
            ItemView fromV = _view[c.Item];
            Transform tr = fromV.transform.parent;

            ExplosionFlash flash = _flashes.Spawn();
            flash.transform.SetParent(tr);
            flash.Launch(fromV.Position);
            
            // With one node nothing else would report, so the callback goes here. Otherwise the
            // first node's finish is not tracked.
            _destroyer.VisualizeNodeDamage(nodes[0], nodes.Count == 1 ? callback : null, 0.3f);
            Sounds.MatchSound.Add(Track.Name.SuperlongExplode);
            
            for (int i = 1; i < nodes.Count; i++)
            {
                DestroyNode node = nodes[i];
                Cell cell = node.CachedCell ?? node.Group.Nodes[0].CachedCell;
                ItemView v = _view[cell.Item];
                ExplosionLine line = _explosionLines.Spawn();
                // Each line takes the parent of its target item so that both share one local
                // space.
                line.transform.SetParent(v.transform.parent);
                line.Launch(fromV.Position, v.Position);
                _destroyer.VisualizeNodeDamage(node, () =>
                {
                    // For example, with 5 nodes there are 4 lines, and the fourth finish calls the
                    // callback.
                    if (++visualized != nodes.Count - 1)
                        return;
                    if (callback != null)
                        callback();
                }, 0.3f);
            }
        }
    }
}
