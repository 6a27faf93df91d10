/*
 * Spreads a horizontal destruction outward column by column from the first node's column.
 * FindSteps builds one wave per column distance, and Explode draws a flash plus a line across the
 * whole row of the center item.
 */
using System.Collections.Generic;
using ValviNia.Game.Explosions;
using ValviNia.Game.Items.Model;
using ValviNia.Game.Items.View;
using ValviNia.SoundFX;
using UnityEngine;

namespace ValviNia.Game.Destructions.Patterns
{
    public class HorizontalFromCenterPattern : FromCenterPattern
    {
        public HorizontalFromCenterPattern(Destroyer destroyer, MonoView monoView,
            ExplosionLine.Pool explosionLines, ExplosionFlash.Pool flashes, Field.Field.View view)
            : base(destroyer, monoView, explosionLines, flashes, view)
        {
        }

        protected override Track.Name Track
        {
            get { return ValviNia.SoundFX.Track.Name.HorizontalExplode; }
        }

        protected override void FindSteps(DestroyGroup group)
        {
            int index = group.Nodes[0].CachedCell.Position.I;
            // i is the distance from the center, and i = 0 takes only the center column. For
            // example, with index 3 and i = 2, the wave holds columns 1 and 5.
            for (int i = 0; i < Constants.FIELD_WIDTH; i++)
            {
                //find nodes with i column
                var nodes = new List<DestroyNode>();
                foreach (DestroyNode n in group.Nodes)
                {
                    // A node without a cached cell uses the cell of its own group's first node.
                    Cell cell = n.CachedCell ?? n.Group.Nodes[0].CachedCell;
                    if (cell.Position.I != index - i && cell.Position.I != index + i)
                        continue;
                    nodes.Add(n);
                }
                // Empty distances are skipped, so every queued wave has nodes and later reports
                // back to finish.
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
            // The line is placed on the item's row J and spans the field width.
            line.LaunchHorizontal(item.Position.J);
        }
    }
}
