/*
 * Holds the board model as a flat array of cells, each with an item slot and a bottom slot, and
 * answers queries over it: lookups by column and row, whole-board lists, same-colour sets, lines,
 * the 3x3 neighbourhood and whether any run of three exists. Items enter through AddItem and
 * AddBottom. They leave when an ItemChanged signal reports them dead; Initialize subscribes to
 * that signal and Dispose unsubscribes. The nested View maps each model item to its ItemView so
 * callers can reach an item's visual from the model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValviNia.Game.Items.Model;
using ValviNia.Game.Items.View;
using ValviNia.Game.Signals;
using Zenject;

namespace ValviNia.Game.Field
{
    public class Field : IInitializable, IDisposable
    {
        private const int FIELD_SIZE = 56;

        private readonly ItemChanged _itemChanged;
        /// <summary>
        /// Row-major storage: the cell at column i and row j sits at index j * FIELD_WIDTH + i.
        /// </summary>
        private Cell[] _cells;

        public Cell this[Coords coords]
        {
            // Both indexers compute the same index and neither checks bounds, so callers test with
            // AreCoordsCorrect first where coordinates may leave the board.
            get { return _cells[coords.J * Constants.FIELD_WIDTH + coords.I]; }
        }

        public Cell this[int i, int j]
        {
            get { return _cells[j * Constants.FIELD_WIDTH + i]; }
        }

        public Field(ItemChanged itemChanged)
        {
            _itemChanged = itemChanged;
            _cells = new Cell[FIELD_SIZE];

            for (int i = 0; i < FIELD_SIZE; i++)
            {
                // Inverse of the indexer mapping: j is the row and i - j * FIELD_WIDTH is the
                // column, so with a width of 5, index 12 gives column 2 of row 2.
                var j = i / Constants.FIELD_WIDTH;
                _cells[i] = new Cell(i - j * Constants.FIELD_WIDTH, j);
            }
        }

        public static bool AreCoordsCorrect(int i, int j)
        {
            // Bounds come from FIELD_WIDTH and FIELD_HEIGHT, not from FIELD_SIZE.
            return i >= 0 && i < Constants.FIELD_WIDTH && j >= 0 && j < Constants.FIELD_HEIGHT;
        }

        public void Clear()
        {
            // Asks each item and bottom to release itself; the cells are not emptied here, since
            // only RemoveItem clears a slot.
            foreach (var cell in _cells)
            {
                if (cell.Item != null) cell.Item.RequestRelease();
                if (cell.Bottom != null) cell.Bottom.RequestRelease();
            }
        }

        public void Initialize()
        {
            _itemChanged.Listen(OnItemChanged);
        }

        public void Dispose()
        {
            _itemChanged.Unlisten(OnItemChanged);
        }

        /// <summary>
        /// Scans every cell; because CheckCellForCombinations looks only toward lower columns and
        /// rows, each run of three is detected from its cell with the larger index.
        /// </summary>
        public bool HasCombinations()
        {
            for (var i = 0; i < Constants.FIELD_WIDTH; i++)
            {
                for (var j = 0; j < Constants.FIELD_HEIGHT; j++)
                {
                    if (CheckCellForCombinations(i, j)) return true;
                }
            }
            return false;
        }

        public List<Cell> GetAllCells()
        {
            return _cells.ToList();
        }

        public List<Item> GetAllItems()
        {
            return _cells.Select(cell => cell.Item).Where(item => item != null).ToList();
        }

        public List<Item> GetAllItemsAndBottoms()
        {
            // Each cell contributes its item before its bottom, and empty slots are dropped.
            return _cells.SelectMany(cell => new[] { cell.Item, cell.Bottom}).Where(item => item != null).ToList();
        }

        public List<Cell> AllSuperItems()
        {
            return _cells.Where(cell =>
            {
                // Cells whose item does not implement ISuperable are skipped, as are those whose
                // SuperType is Simple.
                var superable = cell.Item as ISuperable;
                return superable != null && superable.SuperType != SuperType.Simple;
            }).ToList();
        }
        
        public List<Cell> GetRandomColor()
        {
            // UnityEngine.Random.Range with int arguments excludes the upper bound, so the value
            // cast to ItemColor is 0 to 5.
            return GetSameColor((ItemColor)UnityEngine.Random.Range(0, 6));
        }

        public List<Cell> GetSameColor(Cell cell)
        {
            var item = cell.Item as IColorable;

            // A cell without a colourable item yields an empty list instead of matching some
            // colour.
            return item == null ? new List<Cell>() : GetSameColor(item.Color);
        }

        public List<Cell> GetSameColor(ItemColor color)
        {
            return _cells
                .Where(cell =>
                {
                    var item = cell.Item as IColorable;
                    return item != null && item.Color == color;
                }).ToList();
        }

        /// <summary>
        /// Returns the other occupied cells in the column of cell's item; cell.Item must be
        /// non-null because its Position picks the column, and cell itself and empty cells are left
        /// out.
        /// </summary>
        public List<Cell> GetVerticalLine(Cell cell)
        {
            var cells = new List<Cell>();

            var i = cell.Item.Position.I;

            for (var j = 0; j < Constants.FIELD_HEIGHT; j++)
            {
                var found = this[i, j];
                if (found.Item == null || found == cell) continue;

                cells.Add(found);
            }

            return cells;
        }

        /// <summary>
        /// Same as GetVerticalLine, along the row of cell's item.
        /// </summary>
        public List<Cell> GetHorizontalLine(Cell cell)
        {
            var cells = new List<Cell>();

            var j = cell.Item.Position.J;

            for (var i = 0; i < Constants.FIELD_WIDTH; i++)
            {
                var found = this[i, j];
                if (found.Item == null || found == cell) continue;

                cells.Add(found);
            }

            return cells;
        }

        public List<Cell> GetSquare(Cell cell)
        {
            var item = cell.Item;

            var cells = new List<Cell>();

            // Walks the 3x3 block around the item; for an item at (0, 0) only columns 0 and 1 and
            // rows 0 and 1 pass the bounds checks, giving at most three neighbours.
            for (var i = item.Position.I - 1; i <= item.Position.I + 1; i++)
            {
                // Drops whole columns that are off the board before the inner loop; row 0 serves
                // only to test the column.
                if (!AreCoordsCorrect(i, 0)) continue;

                for (var j = item.Position.J - 1; j <= item.Position.J + 1; j++)
                {
                    if (!AreCoordsCorrect(i, j)) continue;

                    var found = this[i, j].Item;
                    if (found == null || found == item) continue;

                    // The cell is found again through the neighbour's own Position, so this relies
                    // on each item's Position matching the cell that holds it.
                    cells.Add(this[found.Position.I, found.Position.J]);
                }
            }

            return cells;
        }

        public void AddItem(Item item)
        {
            this[item.Position].Item = item;
        }

        public void AddBottom(Item item)
        {
            this[item.Position].Bottom = item;
        }

        /// <summary>
        /// The two cells' items trade places; both cells must hold an item, and the cells written
        /// are those named by the items' Position values, which this method does not change.
        /// </summary>
        public void Switch(Coords first, Coords second)
        {
            var firstItem = this[first].Item;
            var secondItem = this[second].Item;

            this[firstItem.Position].Item = secondItem;
            this[secondItem.Position].Item = firstItem;
        }

        private void RemoveItem(Item item)
        {
            var cell = this[item.Position.I, item.Position.J];

            // Each slot is cleared only if it still holds this very item, so a different item
            // already placed in the cell is kept.
            if (cell.Item == item) cell.Item = null;
            if (cell.Bottom == item) cell.Bottom = null;
        }

        private void OnItemChanged(Item item)
        {
            // Only dead items leave the model; other changes are ignored here.
            if (item.Dead) RemoveItem(item);
        }

        /// <summary>
        /// Counts how many of the cell and the two cells before it in each direction share the
        /// first item's colour. The cell itself always counts at s = 0, so a count of three means
        /// (i, j), (i, j-1), (i, j-2) or (i, j), (i-1, j), (i-2, j) all match.
        /// </summary>
        private bool CheckCellForCombinations(int i, int j)
        {
            var first = this[i, j].Item as IColorable;
            if (first == null) return false;

            var countVerticalNearby = 0;
            var countHorizontalNearby = 0;

            for (var s = 0; s < 3; s++)
            {
                if (AreCoordsCorrect(i, j - s))
                {
                    var verticalNearby = this[i, j - s].Item as IColorable;
                    // An empty or colourless cell is not counted, so its direction cannot reach
                    // three, while the other direction goes on.
                    if (verticalNearby != null && first.Color == verticalNearby.Color) countVerticalNearby++;
                }

                if (AreCoordsCorrect(i - s, j))
                {
                    var horizontalNearby = this[i - s, j].Item as IColorable;
                    if (horizontalNearby != null && first.Color == horizontalNearby.Color) countHorizontalNearby++;
                }

                // Each count rises by at most one per step, so this can only pass at s = 2.
                if (countHorizontalNearby >= 3 || countVerticalNearby >= 3) return true;
            }

            return false;
        }

        /// <summary>
        /// Registry from model items to their views, filled by AddItem or the setter and read
        /// through the indexer.
        /// </summary>
        public class View : IInitializable
        {
            private Dictionary<Item, ItemView> _items = new Dictionary<Item, ItemView>();

            public ItemView this[Item item]
            {
                get
                {
                    // A missing item is logged and yields null instead of throwing, so callers
                    // must handle null.
                    if (_items.ContainsKey(item)) return _items[item];
                    UnityEngine.Debug.Log("No " + item + " view");
                    return null;
                }

                // The setter adds or overwrites, whereas AddItem rejects an item that is already
                // present.
                set { _items[item] = value; }
            }

            public void Initialize()
            {
                // Replaces the dictionary, dropping any views registered before Initialize runs.
                _items = new Dictionary<Item, ItemView>();
            }

            public void AddItem(ItemView item)
            {
                // Dictionary.Add throws if the view's item is already registered.
                _items.Add(item.Item, item);
            }

            public void RemoveItem(ItemView item)
            {
                _items.Remove(item.Item);
            }
        }
    }
}
