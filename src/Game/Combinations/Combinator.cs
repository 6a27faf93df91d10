/*
 * Finds matches on the game field and groups them into a CombinationsContainer keyed by
 * CombinationType. It fires the CombinationsFound signal whenever a search returns a non-empty
 * container. After a swap, FindCombinationsAfterSwap first tries the rules for a pair of super
 * items and falls back to scanning the whole field. The scan builds runs of three or more
 * same-coloured items in FindInLine, then FindFiguresInCombinations merges crossing runs into
 * crosses and sorts the rest by length. The two swapped items are kept in fields and steer which
 * cell AddItemsToContainer picks as a combination's center.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValviNia.Game.Field;
using ValviNia.Game.Items.Model;
using ValviNia.Game.Signals;

namespace ValviNia.Game.Combinations
{
    public class Combinator
    {
        private readonly CombinationsFound _combinationsFound;
        private readonly Field.Field _field;
        /// <summary>
        /// These fields hold the last pair passed to FindCombinationsAfterSwap and are never
        /// cleared. A later FindSimpleCombinations call still prefers these items as centers while
        /// they sit in a run.
        /// </summary>
        private Item _firstSwapItem;
        private Item _secondSwapItem;

        public Combinator(Field.Field field, CombinationsFound combinationsFound)
        {
            _field = field;
            _combinationsFound = combinationsFound;
        }

        /// <summary>
        /// Gathers every super item on the field into one Simple combination with no Center; the
        /// signal fires only when at least one was found.
        /// </summary>
        public CombinationsContainer FindAllSuperItems()
        {
            CombinationsContainer container = new CombinationsContainer();
            List<Cell> cells = _field.AllSuperItems();
            if (cells.Count > 0)
            {
                container.Add(CombinationType.Simple, new Combination { Cells = cells });
            }

            if (!container.IsEmpty())
            {
                _combinationsFound.Fire(container);
            }

            return container;
        }

        public CombinationsContainer FindSimpleCombinations()
        {
            CombinationsContainer container = FindFiguresInCombinations(FindInLine(CombinationDirection.Horizontal), FindInLine(CombinationDirection.Vertical));
            if (!container.IsEmpty())
            {
                _combinationsFound.Fire(container);
            }

            return container;
        }

        public CombinationsContainer FindCombinationsAfterSwap(Item firstItem, Item secondItem)
        {
            // The pair is stored before any search so AddItemsToContainer can center simple runs
            // on the moved items.
            _firstSwapItem = firstItem;
            _secondSwapItem = secondItem;

            // Tries the pair in both orders because each rule is written for one order. For
            // example, Simple then SuperLong gives null, and the second call, SuperLong then
            // Simple, gives the same-colour clear. Cells are looked up by the items' current
            // positions.
            CombinationsContainer combinations = FindSuperCombinations(_field[firstItem.Position], _field[secondItem.Position]) ?? FindSuperCombinations(_field[secondItem.Position], _field[firstItem.Position]);
            // When neither order matches a rule, the swap is judged as an ordinary move; that path
            // fires the signal itself.
            if (combinations == null || combinations.IsEmpty())
            {
                return FindSimpleCombinations();
            }

            _combinationsFound.Fire(combinations);
            return combinations;
        }

        /// <summary>
        /// Returns null when either item is not ISuperable or the ordered pair matches no rule,
        /// which lets the caller retry in the other order.
        /// </summary>
        private CombinationsContainer FindSuperCombinations(Cell firstCell, Cell secondCell)
        {
            ISuperable firstItem = firstCell.Item as ISuperable;
            ISuperable secondItem = secondCell.Item as ISuperable;

            if (firstItem == null || secondItem == null)
            {
                return null;
            }

            // This is checked before the switch because the SuperLong case below needs a coloured
            // partner.
            if (firstItem.SuperType == SuperType.SuperLong && secondItem.SuperType == SuperType.SuperLong)
            {
                return GetItemsForTwoSuperLong();
            }

            switch (firstItem.SuperType)
            {
                case SuperType.SuperLong:
                    {
                        IColorable colorable = secondCell.Item as IColorable;
                        if (colorable != null)
                        {
                            switch (secondItem.SuperType)
                            {
                                case SuperType.Simple:
                                    return GetAllItemsSameColor(firstCell, colorable.Color);
                                case SuperType.HLong:
                                case SuperType.VLong:
                                case SuperType.Cross:
                                    return GetAllItemsSameColorAndChangeSuperType(firstCell, colorable.Color, secondItem.SuperType);
                            }
                        }
                        return null;
                    }
                case SuperType.Cross:
                    {
                        // Cross plus Cross takes both 3x3 squares; Cross plus a long item turns
                        // the Simple items in one square into that long type.
                        switch (secondItem.SuperType)
                        {
                            case SuperType.Cross:
                                return GetDoubleSquare(firstCell, secondCell);
                            case SuperType.HLong:
                                return GetSquareAndChangeSuperType(firstCell, SuperType.HLong);
                            case SuperType.VLong:
                                return GetSquareAndChangeSuperType(firstCell, SuperType.VLong);
                        }
                        return null;
                    }
                case SuperType.HLong:
                    {
                        // Two long items of either direction form a SwapTwoLong pair; the first
                        // item's type is passed on so the partner can be turned perpendicular to
                        // it.
                        switch (secondItem.SuperType)
                        {
                            case SuperType.HLong:
                            case SuperType.VLong:
                                return GetHorizontalAndVertical(firstCell, secondCell, SuperType.HLong);
                        }
                        return null;
                    }
                case SuperType.VLong:
                    {
                        switch (secondItem.SuperType)
                        {
                            case SuperType.HLong:
                            case SuperType.VLong:
                                return GetHorizontalAndVertical(firstCell, secondCell, SuperType.VLong);
                        }
                        return null;
                    }
            }
            return null;
        }

        /// <summary>
        /// Makes the partner the opposite direction of type, so the pair covers one line each way.
        /// HLong with HLong turns the second item to VLong; HLong with VLong leaves it as it is.
        /// The first cell is the Center and the second is the only member of Cells.
        /// </summary>
        private CombinationsContainer GetHorizontalAndVertical(Cell firstCell, Cell secondCell, SuperType type)
        {
            Combination combination = new Combination();
            ISuperable secondItem = secondCell.Item as ISuperable;
            if (secondItem == null)
            {
                return null;
            }
            switch (type)
            {
                case SuperType.HLong:
                    if (secondItem.SuperType == SuperType.HLong)
                    {
                        secondItem.SetSuperType(SuperType.VLong);
                    }
                    break;
                case SuperType.VLong:
                    if (secondItem.SuperType == SuperType.VLong)
                    {
                        secondItem.SetSuperType(SuperType.HLong);
                    }
                    break;
            }
            combination.Center = firstCell;
            combination.Cells.Add(secondCell);
            CombinationsContainer container = new CombinationsContainer();
            container.Add(CombinationType.SwapTwoLong, combination);
            return container;
        }

        /// <summary>
        /// Only Simple super items in the square change type; items already super or not ISuperable
        /// stay as they are. The Center is not part of Cells.
        /// </summary>
        private CombinationsContainer GetSquareAndChangeSuperType(Cell center, SuperType type)
        {
            List<Cell> cells = GetSquare(center);
            Combination combination = new Combination { Center = center, Cells = cells };
            foreach (Cell cell in cells)
            {
                ISuperable superItem = cell.Item as ISuperable;
                if (superItem != null && superItem.SuperType == SuperType.Simple)
                {
                    superItem.SetSuperType(type);
                }
            }
            CombinationsContainer container = new CombinationsContainer();
            container.Add(CombinationType.Simple, combination);
            return container;
        }

        /// <summary>
        /// Distinct drops cells the two squares share. For neighbouring centers at (5,5) and (5,6)
        /// away from the edges, each square has 8 cells and they share 4, giving 12 cells. Those 12
        /// include both centers, since each center lies in the other's square.
        /// </summary>
        private CombinationsContainer GetDoubleSquare(Cell firstItem, Cell secondItem)
        {
            IEnumerable<Cell> cells = GetSquare(firstItem).Concat(GetSquare(secondItem)).Distinct();
            Combination combination = new Combination { Center = firstItem, Cells = cells.ToList() };
            CombinationsContainer container = new CombinationsContainer();
            container.Add(CombinationType.Simple, combination);
            return container;
        }

        /// <summary>
        /// Returns up to eight neighbours of center, clipped at the field edges, so a corner gives
        /// 3. The position comes from center.Item, so the center cell must hold an item. The outer
        /// check with 0 only tests whether i is in range, skipping that whole line.
        /// </summary>
        private List<Cell> GetSquare(Cell center)
        {
            List<Cell> cells = new List<Cell>();
            Coords coords = center.Item.Position;
            for (int i = coords.I - 1; i <= coords.I + 1; i++)
            {
                if (!Field.Field.AreCoordsCorrect(i, 0))
                {
                    continue;
                }
                for (int j = coords.J - 1; j <= coords.J + 1; j++)
                {
                    if (!Field.Field.AreCoordsCorrect(i, j) || _field[i, j] == center)
                    {
                        continue;
                    }
                    cells.Add(_field[i, j]);
                }
            }
            return cells;
        }

        /// <summary>
        /// Reads back the single combination GetAllItemsSameColor just stored under SwapSuperLong.
        /// It turns every ISuperable cell in it into the partner's super type and flags the
        /// container with Candypocalypse.
        /// </summary>
        private CombinationsContainer GetAllItemsSameColorAndChangeSuperType(Cell center, ItemColor color, SuperType type)
        {
            CombinationsContainer container = GetAllItemsSameColor(center, color);
            List<Cell> cells = container.Combinations[CombinationType.SwapSuperLong][0].Cells;
            foreach (Cell cell in cells)
            {
                ISuperable superableItem = cell.Item as ISuperable;
                if (superableItem == null)
                {
                    continue;
                }
                superableItem.SetSuperType(type);
            }
            container.Candypocalypse = true;
            return container;
        }

        /// <summary>
        /// Collects every cell the field reports for the colour, minus the SuperLong's own cell,
        /// which becomes the Center.
        /// </summary>
        private CombinationsContainer GetAllItemsSameColor(Cell center, ItemColor color)
        {
            Combination combination = new Combination { Center = center };
            combination.Cells.AddRange(_field.GetSameColor(color));
            combination.Cells.Remove(center);

            CombinationsContainer container = new CombinationsContainer();
            container.Add(CombinationType.SwapSuperLong, combination);
            return container;
        }

        private CombinationsContainer GetItemsForTwoSuperLong()
        {
            CombinationsContainer container = new CombinationsContainer();
            container.Add(CombinationType.SwapDoubleSuperLong, new Combination { Cells = _field.GetAllCells() });
            return container;
        }

        /// <summary>
        /// Returns each run of three or more consecutive same-coloured cells along one direction.
        /// Horizontal walks i with j fixed, and Vertical walks j with i fixed. Both loops run to
        /// the larger field dimension and skip coordinates the field rejects, so a non-square field
        /// is still covered. list holds the open run and is reused, which is why
        /// TryCommitCombination stores a copy.
        /// </summary>
        private List<List<Cell>> FindInLine(CombinationDirection direction)
        {
            List<List<Cell>> cells = new List<List<Cell>>();
            ItemColor color = ItemColor.None;
            int iterations = Math.Max(Constants.FIELD_HEIGHT, Constants.FIELD_WIDTH);
            for (int j = 0; j < iterations; j++)
            {
                List<Cell> list = new List<Cell>();
                for (int i = 0; i < iterations; i++)
                {
                    Cell cell;
                    switch (direction)
                    {
                        case CombinationDirection.Horizontal:
                            {
                                if (!Field.Field.AreCoordsCorrect(i, j)) continue;
                                cell = _field[i, j];
                                break;
                            }
                        case CombinationDirection.Vertical:
                            {
                                if (!Field.Field.AreCoordsCorrect(j, i)) continue;
                                cell = _field[j, i];
                                break;
                            }
                        default:
                            throw new ArgumentOutOfRangeException(nameof(direction), direction, null);
                    }

                    // An empty cell ends the open run and resets the colour, so the next item
                    // starts a new run.
                    if (cell.Item == null)
                    {
                        TryCommitCombination(list, cells);
                        color = ItemColor.None;
                    }
                    else
                    {
                        IColorable colorable = cell.Item as IColorable;
                        // An item that is not IColorable is skipped without being added and
                        // without ending the open run.
                        if (colorable == null)
                            continue;
                        // A new colour ends the open run. ItemColor.None never matches, so such
                        // items form runs of one and are never committed. Example: R R R G G
                        // commits the three R at the first G, and the two G are dropped at the end
                        // of the line.
                        if (colorable.Color != color || colorable.Color == ItemColor.None)
                        {
                            TryCommitCombination(list, cells);
                            color = colorable.Color;
                        }
                        list.Add(cell);
                    }
                }
                TryCommitCombination(list, cells);
                color = ItemColor.None;
            }
            return cells;
        }

        /// <summary>
        /// Merges crossing runs into Cross combinations and classifies the rest by length. Runs are
        /// compared by reference, since List&lt;Cell&gt; has no value equality. checkedCombos marks
        /// horizontal runs already absorbed into an earlier cross so they are not scored again.
        /// </summary>
        private CombinationsContainer FindFiguresInCombinations(List<List<Cell>> horizontalLists, List<List<Cell>> verticalLists)
        {
            CombinationsContainer container = new CombinationsContainer();
            List<List<Cell>> checkedCombos = new List<List<Cell>>();
            List<List<Cell>> toRemove = new List<List<Cell>>();
            foreach (List<Cell> combination in horizontalLists)
            {
                if (checkedCombos.Contains(combination))
                {
                    continue;
                }
                bool isCross = false;
                Cell center = null;
                toRemove.Clear();
                foreach (Cell cell in combination)
                {
                    List<List<Cell>> intersections = verticalLists.Where(list => list.Contains(cell)).ToList();
                    foreach (List<Cell> intersection in intersections)
                    {
                        // A run of five or more in either direction never forms a cross. The
                        // vertical run then stays in verticalLists and is scored alone, so the
                        // shared cell sits in both combinations.
                        if (combination.Count >= 5 || intersections.Any(list => list.Count >= 5))
                        {
                            break;
                        }
                        // Other horizontal runs on this vertical run join the cross.
                        foreach (Cell c in intersection)
                        {
                            IEnumerable<List<Cell>> intersectedCombinations = horizontalLists.Where(list => list.Contains(c));
                            foreach (List<Cell> intersectedCombination in intersectedCombinations)
                            {
                                if (!checkedCombos.Contains(intersectedCombination))
                                {
                                    checkedCombos.Add(intersectedCombination);
                                    toRemove.Add(intersectedCombination);
                                }
                            }
                        }
                        // Only the first vertical run found for each cell is taken. center is
                        // overwritten by each later cell that meets a vertical run, so the last
                        // such cell wins.
                        isCross = true;
                        center = cell;
                        if (!toRemove.Contains(intersection))
                        {
                            toRemove.Add(intersection);
                        }
                        break;
                    }
                }
                // Vertical runs used in a cross are removed here so the vertical pass at the end
                // does not score them again. toRemove holds the runs of this cross only.
                verticalLists.RemoveAll(combination1 => toRemove.Contains(combination1));
                if (isCross)
                {
                    // The cross is the union of every gathered run, including the current
                    // horizontal one, without the center and without duplicates. An L made of a
                    // three-cell horizontal run and a three-cell vertical run sharing a corner
                    // gives that corner as Center and four Cells.
                    List<Cell> cells = combination.FindAll(cell => cell != center);
                    foreach (List<Cell> comb in toRemove)
                    {
                        cells.AddRange(comb.FindAll(cell => cell != center && !cells.Contains(cell)));
                    }
                    Combination item = new Combination { Center = center, Cells = cells };
                    // When the center is not a Simple item, each Simple cell is swapped in turn
                    // with the current center. The Center ends as the last Simple cell in the
                    // list, and the old center stays among Cells. With no Simple cell, nothing
                    // changes.
                    if ((item.Center.Item as ISuperable) == null || (item.Center.Item as ISuperable).SuperType != SuperType.Simple)
                    {
                        for (int i = 0; i < item.Cells.Count; i++)
                        {
                            Cell cell = item.Cells[i];
                            if ((cell.Item as ISuperable) == null || (cell.Item as ISuperable).SuperType != SuperType.Simple)
                            {
                                continue;
                            }
                            item.Cells[i] = item.Center;
                            item.Center = cell;
                        }
                    }
                    container.Add(CombinationType.Cross, item);
                }
                else
                {
                    // Length picks the type: 3 gives Simple, 4 gives HLong, and 5 or more gives
                    // SwapLongAndSuper.
                    if (combination.Count < 4)
                    {
                        AddItemsToContainer(combination, container, CombinationType.Simple);
                    }
                    else
                    {
                        AddItemsToContainer(combination, container, combination.Count < 5 ? CombinationType.HLong : CombinationType.SwapLongAndSuper);
                    }
                }
            }
            // Only vertical runs not used in a cross remain here; they follow the same length
            // rules, use VLong and are marked Vertical.
            foreach (List<Cell> combination in verticalLists)
            {
                if (combination.Count < 4)
                {
                    AddItemsToContainer(combination, container, CombinationType.Simple, true);
                }
                else
                {
                    AddItemsToContainer(combination, container, combination.Count < 5 ? CombinationType.VLong : CombinationType.SwapLongAndSuper, true);
                }
            }
            return container;
        }

        /// <summary>
        /// Picks the Center in this order: the cell holding the first swapped item, then the
        /// second, then index Count / 2, which is 1 for three cells and 2 for four. A non-Simple
        /// center is replaced by the first Simple cell in the run. If none exists and the center is
        /// a super item, the combination is filed as SwapTwoLong instead of type.
        /// </summary>
        private void AddItemsToContainer(List<Cell> cells, CombinationsContainer container, CombinationType type, bool vertical = false)
        {
            Cell center = cells.FirstOrDefault(cell => cell.Item == _firstSwapItem) ?? cells.FirstOrDefault(cell => cell.Item == _secondSwapItem) ?? cells[cells.Count / 2];
            if (center.Item as ISuperable == null || (center.Item as ISuperable).SuperType != SuperType.Simple)
            {
                foreach (Cell cell in cells)
                {
                    if (cell.Item as ISuperable == null || (cell.Item as ISuperable).SuperType != SuperType.Simple)
                    {
                        continue;
                    }
                    center = cell;
                    break;
                }
            }
            Combination combination = new Combination { Center = center, Cells = cells.FindAll((item) => item != center), Vertical = vertical };
            bool twoLongCombination = (center.Item as ISuperable) != null && (center.Item as ISuperable).SuperType != SuperType.Simple;
            container.Add(twoLongCombination ? CombinationType.SwapTwoLong : type, combination);
        }

        /// <summary>
        /// Stores a copy of a run of three or more and always empties the working list, so shorter
        /// runs are dropped.
        /// </summary>
        private void TryCommitCombination(ICollection<Cell> combination, ICollection<List<Cell>> combinations)
        {
            if (combination.Count >= 3)
            {
                combinations.Add(combination.ToList());
            }
            combination.Clear();
        }
    }
}
