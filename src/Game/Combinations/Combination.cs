/*
 * Holds one matched combination: its center cell, whether it is vertical and its member cells, and
 * ToString prints the center followed by each cell.
 */
using System.Collections.Generic;
using System.Text;
using ValviNia.Game.Items.Model;

namespace ValviNia.Game.Combinations
{
    public class Combination
    {
        public Cell Center;
        public bool Vertical;
        public List<Cell> Cells = new List<Cell>();

        public Combination()
        {
        }

        public override string ToString()
        {
           StringBuilder stringBuilder = new StringBuilder(Center + ": ");
            foreach (var cell in Cells)
            {
                stringBuilder.Append(cell + " ");
            }
            return stringBuilder.ToString();
        }
    }
}
