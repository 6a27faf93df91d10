/*
 * A FromCenterPattern for cross-shaped super items. It plays the CrossExplode sound, queues every
 * node of a group as a single step, and explodes each item with a flash and four two-sided
 * explosion lines.
 */
using ValviNia.Game.Explosions;
using ValviNia.Game.Items.View;
using ValviNia.Game.Field;

namespace ValviNia.Game.Destructions.Patterns
{
    public class SquareFromCenterPattern : FromCenterPattern
    {
        public SquareFromCenterPattern(Destroyer destroyer, MonoView monoView, ExplosionLine.Pool explosionLines,
            ExplosionFlash.Pool flashes, Field.Field.View view) : 
            base(destroyer, monoView, explosionLines, flashes, view) {}

        protected override SoundFX.Track.Name Track { get { return SoundFX.Track.Name.CrossExplode; } }

        protected override void Explode(ItemView item)
        {
            // Effects are parented to the item's parent, placing them in the same container as the
            // item rather than under the item itself.
            var parent = item.transform.parent;

            var flash = Flashes.Spawn();
            flash.transform.SetParent(parent);
            flash.Launch(item.Position);

            var line = ExplosionLines.Spawn();
            line.transform.SetParent(parent);
            // Four lines at 0, -45, -90 and 45 degrees, each launched two-sided, cover 45-degree
            // steps around the item.
            line.LaunchTwoSide(item.Position, 0f);

            line = ExplosionLines.Spawn();
            line.transform.SetParent(parent);
            line.LaunchTwoSide(item.Position, -45f);

            line = ExplosionLines.Spawn();
            line.transform.SetParent(parent);
            line.LaunchTwoSide(item.Position, -90f);

            line = ExplosionLines.Spawn();
            line.transform.SetParent(parent);
            line.LaunchTwoSide(item.Position, 45f);
        }

        protected override void FindSteps(DestroyGroup group)
        {
            // Every node goes into the same step, so the whole group is handled together.
            Steps.Enqueue(group.Nodes);
        }
    }
}
