/*
 * Holds one set of destruction nodes plus an optional cell whose item becomes a super item. Damage
 * applies the super-type change first, then damages each node, and nodes can recurse into nested
 * groups.
 */
using System.Collections.Generic;
using System.Text;
using ValviNia.Game.Items.Model;

namespace ValviNia.Game.Destructions
{
    public class DestroyGroup
    {
        public Cell CellChangedSuperType = null;
        public Cell CachedChangedCell = null;
        public SuperType TargetSuperType = SuperType.Simple;
        public GroupType Type;
        public List<DestroyNode> Nodes = new List<DestroyNode>();
        
        public override string ToString()
        {
            var builder = new StringBuilder();
            foreach (var node in Nodes)
            {
                // Lists one indented node per line.
                builder.Append("  " + node + "\n");
            }
            return builder.ToString();
        }

        public void Damage()
        {
            if (TargetSuperType != SuperType.Simple) ChangeSuperType();
            foreach (var node in Nodes)
            {
                node.Damage();
            }
        }

        private void ChangeSuperType()
        {
            if (CellChangedSuperType == null) return;
            // Copies the cell before it changes. Destroyer reads CachedChangedCell after the
            // animation to release the bottom item.
            CachedChangedCell = new Cell(CellChangedSuperType);
            var superable = CellChangedSuperType.Item as ISuperable;
            if (superable == null) return;
            superable.SetSuperType(TargetSuperType);
            // Damages the changed cell with true, whereas plain nodes pass false.
            CellChangedSuperType.Damage(true);
        }
    }
}
