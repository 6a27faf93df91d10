/*
 * One destruction step: a cell to damage, a nested group to run, or both. The cell is copied
 * before damage so its previous contents stay reachable for the visuals.
 */
using ValviNia.Game.Items.Model;

namespace ValviNia.Game.Destructions
{
    public class DestroyNode
    {
        public Cell CachedCell = null;
        public Cell Cell = null;
        public DestroyGroup Group = null;

        public void Damage()
        {
            if (Cell != null)
            {
                CachedCell = new Cell(Cell);
                Cell.Damage(false);
            }
            if (Group != null) Group.Damage();
        }
    }
}
