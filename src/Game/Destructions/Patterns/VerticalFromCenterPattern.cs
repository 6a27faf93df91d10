/*
 * Spreads a vertical destruction outward row by row from the first node's row. FindSteps builds
 * one wave per row distance, and Explode draws a flash plus a line down the whole column of the
 * center item.
 */
using System.Collections.Generic;
using ValviNia.Game.Explosions;
using ValviNia.Game.Items.Model;
using ValviNia.Game.Items.View;
using ValviNia.SoundFX;
using UnityEngine;

namespace ValviNia.Game.Destructions.Patterns
{
    public class VerticalFromCenterPattern : FromCenterPattern
    {
        public VerticalFromCenterPattern(Destroyer destroyer, 
                                         MonoView monoView,
                                         ExplosionLine.Pool explosionLines,
            ExplosionFlash.Pool flashes, Field.Field.View view) : base(destroyer, monoView, explosionLines, flashes, view)
        {
        }

        protected override Track.Name Track
        {
            get { return ValviNia.SoundFX.Track.Name.VerticalExplode;}
        }

        protected override void FindSteps(DestroyGroup group)
        {
            // The center is row J of the first node's cell.
            int index = group.Nodes[0].CachedCell.Position.J;
            // For example, with index 4 and i = 1, the wave holds rows 3 and 5. Distances run up
            // to FIELD_HEIGHT - 1.
            for (int i = 0; i < Constants.FIELD_HEIGHT; i++)
            {
                var nodes = new List<DestroyNode>();
                foreach (DestroyNode n in group.Nodes)
                {
                    // A node without a cached cell uses the cell of its group's first node.
                    Cell cell = n.CachedCell ?? n.Group.Nodes[0].CachedCell;
                    if (cell.Position.J != index - i && cell.Position.J != index + i)
                        continue;
                    nodes.Add(n);
                }
                // Only non-empty waves are queued, so each one later reports back to finish.
                if (nodes.Count > 0) Steps.Enqueue(nodes);
            }
        }

        protected override void Explode(ItemView item)
        {
            Transform parent = item.transform.parent;
            ExplosionFlash flash = Flashes.Spawn();
            flash.transform.SetParent(parent);
            flash.Launch(item.Position);
            ExplosionLine line = ExplosionLines.Spawn();
            line.transform.SetParent(parent);
            line.LaunchVertical(item.Position.I);
        }
    }
}
