using System;
using System.Collections.Generic;
using System.Linq;
using ValviNia.Game.Field;
using ValviNia.Game.Items.Model;
using ValviNia.Game.Signals;

namespace ValviNia.Game.Combinations
{
    /// <summary>
    /// Turns board state into combinations and fires CombinationsFound for every non-empty result,
    /// so callers get both the return value and the signal.
    /// </summary>
    public class Combinator
    {
        private readonly ValviNia.Game.Signals.CombinationsFound _combinationsFound;
        private readonly ValviNia.Game.Field.Field _field;
        private ValviNia.Game.Items.Model.Item _firstSwapItem;
        private ValviNia.Game.Items.Model.Item _secondSwapItem;

        public Combinator(ValviNia.Game.Field.Field field, ValviNia.Game.Signals.CombinationsFound combinationsFound)
        {
            this._field = field;
            this._combinationsFound = combinationsFound;
        }

        public ValviNia.Game.Combinations.CombinationsContainer FindAllSuperItems()
        {
            ValviNia.Game.Combinations.CombinationsContainer container = new ValviNia.Game.Combinations.CombinationsContainer();
            System.Collections.Generic.List<ValviNia.Game.Items.Model.Cell> cells = this._field.AllSuperItems();
            if (cells.Count > 0)
            {
                container.Add(ValviNia.Game.Combinations.CombinationType.Simple, new ValviNia.Game.Combinations.Combination { Cells = cells });
            }

            if (!container.IsEmpty())
            {
                this._combinationsFound.Fire(container);
            }

            return container;
        }

        public ValviNia.Game.Combinations.CombinationsContainer FindSimpleCombinations()
        {
            ValviNia.Game.Combinations.CombinationsContainer container = this.FindFiguresInCombinations(this.FindInLine(ValviNia.Game.Combinations.CombinationDirection.Horizontal), this.FindInLine(ValviNia.Game.Combinations.CombinationDirection.Vertical));
            if (!container.IsEmpty())
            {
                this._combinationsFound.Fire(container);
            }

            return container;
        }

        public ValviNia.Game.Combinations.CombinationsContainer FindCombinationsAfterSwap(ValviNia.Game.Items.Model.Item firstItem, ValviNia.Game.Items.Model.Item secondItem)
        {
            // Remembered so that AddItemsToContainer can centre a run on a swapped piece; the
            // values stay until the next swap.
            this._firstSwapItem = firstItem;
            this._secondSwapItem = secondItem;

            // Tries the pair in both orders because FindSuperCombinations only handles the first
            // cell's super type; the second call runs only when the first returns null.
            ValviNia.Game.Combinations.CombinationsContainer combinations = this.FindSuperCombinations(this._field[firstItem.Position], this._field[secondItem.Position]) ?? this.FindSuperCombinations(this._field[secondItem.Position], this._field[firstItem.Position]);
            // An empty or null special result falls back to plain line matching, which still uses
            // the remembered swap items to choose centres.
            if (combinations == null || combinations.IsEmpty())
            {
                return this.FindSimpleCombinations();
            }

            this._combinationsFound.Fire(combinations);
            return combinations;
        }

        private ValviNia.Game.Combinations.CombinationsContainer FindSuperCombinations(ValviNia.Game.Items.Model.Cell firstCell, ValviNia.Game.Items.Model.Cell secondCell)
        {
            ValviNia.Game.Items.Model.ISuperable firstItem = firstCell.Item as ValviNia.Game.Items.Model.ISuperable;
            ValviNia.Game.Items.Model.ISuperable secondItem = secondCell.Item as ValviNia.Game.Items.Model.ISuperable;

            if (firstItem == null || secondItem == null)
            {
                return null;
            }

            // Two SuperLong pieces are checked before the switch because that pairing clears the
            // whole board and ignores colour.
            if (firstItem.SuperType == ValviNia.Game.Items.Model.SuperType.SuperLong && secondItem.SuperType == ValviNia.Game.Items.Model.SuperType.SuperLong)
            {
                return this.GetItemsForTwoSuperLong();
            }

            switch (firstItem.SuperType)
            {
                case ValviNia.Game.Items.Model.SuperType.SuperLong:
                    {
                        // SuperLong swapped with a piece that has no colour produces nothing, so
                        // the caller falls back to simple matching.
                        ValviNia.Game.Items.Model.IColorable colorable = secondCell.Item as ValviNia.Game.Items.Model.IColorable;
                        if (colorable != null)
                        {
                            switch (secondItem.SuperType)
                            {
                                case ValviNia.Game.Items.Model.SuperType.Simple:
                                    return this.GetAllItemsSameColor(firstCell, colorable.Color);
                                case ValviNia.Game.Items.Model.SuperType.HLong:
                                case ValviNia.Game.Items.Model.SuperType.VLong:
                                case ValviNia.Game.Items.Model.SuperType.Cross:
                                    return this.GetAllItemsSameColorAndChangeSuperType(firstCell, colorable.Color, secondItem.SuperType);
                            }
                        }
                        return null;
                    }
                case ValviNia.Game.Items.Model.SuperType.Cross:
                    {
                        switch (secondItem.SuperType)
                        {
                            case ValviNia.Game.Items.Model.SuperType.Cross:
                                return this.GetDoubleSquare(firstCell, secondCell);
                            case ValviNia.Game.Items.Model.SuperType.HLong:
                                return this.GetSquareAndChangeSuperType(firstCell, ValviNia.Game.Items.Model.SuperType.HLong);
                            case ValviNia.Game.Items.Model.SuperType.VLong:
                                return this.GetSquareAndChangeSuperType(firstCell, ValviNia.Game.Items.Model.SuperType.VLong);
                        }
                        return null;
                    }
                case ValviNia.Game.Items.Model.SuperType.HLong:
                    {
                        switch (secondItem.SuperType)
                        {
                            case ValviNia.Game.Items.Model.SuperType.HLong:
                            case ValviNia.Game.Items.Model.SuperType.VLong:
                                return this.GetHorizontalAndVertical(firstCell, secondCell, ValviNia.Game.Items.Model.SuperType.HLong);
                        }
                        return null;
                    }
                case ValviNia.Game.Items.Model.SuperType.VLong:
                    {
                        switch (secondItem.SuperType)
                        {
                            case ValviNia.Game.Items.Model.SuperType.HLong:
                            case ValviNia.Game.Items.Model.SuperType.VLong:
                                return this.GetHorizontalAndVertical(firstCell, secondCell, ValviNia.Game.Items.Model.SuperType.VLong);
                        }
                        return null;
                    }
            }
            return null;
        }

        /// <summary>
        /// Forces the two long pieces to point in different directions: if both are HLong the
        /// second becomes VLong, and the reverse for VLong, so the blast forms a row and a column.
        /// </summary>
        private ValviNia.Game.Combinations.CombinationsContainer GetHorizontalAndVertical(ValviNia.Game.Items.Model.Cell firstCell, ValviNia.Game.Items.Model.Cell secondCell, ValviNia.Game.Items.Model.SuperType type)
        {
            ValviNia.Game.Combinations.Combination combination = new ValviNia.Game.Combinations.Combination();
            ValviNia.Game.Items.Model.ISuperable secondItem = secondCell.Item as ValviNia.Game.Items.Model.ISuperable;
            if (secondItem == null)
            {
                return null;
            }
            switch (type)
            {
                case ValviNia.Game.Items.Model.SuperType.HLong:
                    if (secondItem.SuperType == ValviNia.Game.Items.Model.SuperType.HLong)
                    {
                        secondItem.SetSuperType(ValviNia.Game.Items.Model.SuperType.VLong);
                    }
                    break;
                case ValviNia.Game.Items.Model.SuperType.VLong:
                    if (secondItem.SuperType == ValviNia.Game.Items.Model.SuperType.VLong)
                    {
                        secondItem.SetSuperType(ValviNia.Game.Items.Model.SuperType.HLong);
                    }
                    break;
            }
            combination.Center = firstCell;
            combination.Cells.Add(secondCell);
            ValviNia.Game.Combinations.CombinationsContainer container = new ValviNia.Game.Combinations.CombinationsContainer();
            container.Add(ValviNia.Game.Combinations.CombinationType.SwapTwoLong, combination);
            return container;
        }

        /// <summary>
        /// Clears the 3x3 block around the cross and upgrades each Simple piece in it to the given
        /// line type; pieces that are already special keep their type.
        /// </summary>
        private ValviNia.Game.Combinations.CombinationsContainer GetSquareAndChangeSuperType(ValviNia.Game.Items.Model.Cell center, ValviNia.Game.Items.Model.SuperType type)
        {
            System.Collections.Generic.List<ValviNia.Game.Items.Model.Cell> cells = this.GetSquare(center);
            ValviNia.Game.Combinations.Combination combination = new ValviNia.Game.Combinations.Combination { Center = center, Cells = cells };
            foreach (ValviNia.Game.Items.Model.Cell cell in cells)
            {
                ValviNia.Game.Items.Model.ISuperable superItem = cell.Item as ValviNia.Game.Items.Model.ISuperable;
                if (superItem != null && superItem.SuperType == ValviNia.Game.Items.Model.SuperType.Simple)
                {
                    superItem.SetSuperType(type);
                }
            }
            ValviNia.Game.Combinations.CombinationsContainer container = new ValviNia.Game.Combinations.CombinationsContainer();
            container.Add(ValviNia.Game.Combinations.CombinationType.Simple, combination);
            return container;
        }

        private ValviNia.Game.Combinations.CombinationsContainer GetDoubleSquare(ValviNia.Game.Items.Model.Cell firstItem, ValviNia.Game.Items.Model.Cell secondItem)
        {
            // Distinct removes cells shared by the two overlapping 3x3 squares. Two adjacent
            // centres give 8 + 8 cells with overlaps removed, and each centre appears in the
            // other's square.
            System.Collections.Generic.IEnumerable<ValviNia.Game.Items.Model.Cell> cells = this.GetSquare(firstItem).Concat(this.GetSquare(secondItem)).Distinct();
            ValviNia.Game.Combinations.Combination combination = new ValviNia.Game.Combinations.Combination { Center = firstItem, Cells = cells.ToList() };
            ValviNia.Game.Combinations.CombinationsContainer container = new ValviNia.Game.Combinations.CombinationsContainer();
            container.Add(ValviNia.Game.Combinations.CombinationType.Simple, combination);
            return container;
        }

        /// <summary>
        /// Returns the up to eight neighbours of the centre, clipped at the board edges. A corner
        /// cell gives 3 and an interior cell gives 8. The centre itself is left out.
        /// </summary>
        private System.Collections.Generic.List<ValviNia.Game.Items.Model.Cell> GetSquare(ValviNia.Game.Items.Model.Cell center)
        {
            System.Collections.Generic.List<ValviNia.Game.Items.Model.Cell> cells = new System.Collections.Generic.List<ValviNia.Game.Items.Model.Cell>();
            ValviNia.Game.Items.Model.Coords coords = center.Item.Position;
            for (int i = coords.I - 1; i <= coords.I + 1; i++)
            {
                // Skips a whole row when that row index is off the board, using column 0 as the
                // probe.
                if (!ValviNia.Game.Field.Field.AreCoordsCorrect(i, 0))
                {
                    continue;
                }
                for (int j = coords.J - 1; j <= coords.J + 1; j++)
                {
                    if (!ValviNia.Game.Field.Field.AreCoordsCorrect(i, j) || this._field[i, j] == center)
                    {
                        continue;
                    }
                    cells.Add(this._field[i, j]);
                }
            }
            return cells;
        }

        private ValviNia.Game.Combinations.CombinationsContainer GetAllItemsSameColorAndChangeSuperType(ValviNia.Game.Items.Model.Cell center, ValviNia.Game.Items.Model.ItemColor color, ValviNia.Game.Items.Model.SuperType type)
        {
            ValviNia.Game.Combinations.CombinationsContainer container = this.GetAllItemsSameColor(center, color);
            // Depends on GetAllItemsSameColor always adding exactly one SwapSuperLong combination,
            // so index 0 exists.
            System.Collections.Generic.List<ValviNia.Game.Items.Model.Cell> cells = container.Combinations[ValviNia.Game.Combinations.CombinationType.SwapSuperLong][0].Cells;
            foreach (ValviNia.Game.Items.Model.Cell cell in cells)
            {
                ValviNia.Game.Items.Model.ISuperable superableItem = cell.Item as ValviNia.Game.Items.Model.ISuperable;
                if (superableItem == null)
                {
                    continue;
                }
                superableItem.SetSuperType(type);
            }
            container.Candypocalypse = true;
            return container;
        }

        private ValviNia.Game.Combinations.CombinationsContainer GetAllItemsSameColor(ValviNia.Game.Items.Model.Cell center, ValviNia.Game.Items.Model.ItemColor color)
        {
            ValviNia.Game.Combinations.Combination combination = new ValviNia.Game.Combinations.Combination { Center = center };
            combination.Cells.AddRange(this._field.GetSameColor(color));
            // The SuperLong piece is the centre, so it is taken out of the target list even though
            // it does not normally share the colour.
            combination.Cells.Remove(center);

            ValviNia.Game.Combinations.CombinationsContainer container = new ValviNia.Game.Combinations.CombinationsContainer();
            container.Add(ValviNia.Game.Combinations.CombinationType.SwapSuperLong, combination);
            return container;
        }

        private ValviNia.Game.Combinations.CombinationsContainer GetItemsForTwoSuperLong()
        {
            ValviNia.Game.Combinations.CombinationsContainer container = new ValviNia.Game.Combinations.CombinationsContainer();
            container.Add(ValviNia.Game.Combinations.CombinationType.SwapDoubleSuperLong, new ValviNia.Game.Combinations.Combination { Cells = this._field.GetAllCells() });
            return container;
        }

        /// <summary>
        /// Splits every row (Horizontal) or column (Vertical) into runs of at least 3 same-coloured
        /// pieces. The loop bounds cover both board dimensions, and AreCoordsCorrect filters out
        /// cells that fall outside.
        /// </summary>
        private System.Collections.Generic.List<System.Collections.Generic.List<ValviNia.Game.Items.Model.Cell>> FindInLine(ValviNia.Game.Combinations.CombinationDirection direction)
        {
            System.Collections.Generic.List<System.Collections.Generic.List<ValviNia.Game.Items.Model.Cell>> cells = new System.Collections.Generic.List<System.Collections.Generic.List<ValviNia.Game.Items.Model.Cell>>();
            ValviNia.Game.Items.Model.ItemColor color = ValviNia.Game.Items.Model.ItemColor.None;
            int iterations = Math.Max(8, 7);
            for (int j = 0; j < iterations; j++)
            {
                System.Collections.Generic.List<ValviNia.Game.Items.Model.Cell> list = new System.Collections.Generic.List<ValviNia.Game.Items.Model.Cell>();
                for (int i = 0; i < iterations; i++)
                {
                    ValviNia.Game.Items.Model.Cell cell;
                    switch (direction)
                    {
                        case ValviNia.Game.Combinations.CombinationDirection.Horizontal:
                            {
                                if (!ValviNia.Game.Field.Field.AreCoordsCorrect(i, j)) continue;
                                cell = this._field[i, j];
                                break;
                            }
                        case ValviNia.Game.Combinations.CombinationDirection.Vertical:
                            {
                                if (!ValviNia.Game.Field.Field.AreCoordsCorrect(j, i)) continue;
                                cell = this._field[j, i];
                                break;
                            }
                        default:
                            throw new System.ArgumentOutOfRangeException(nameof(direction), direction, null);
                    }

                    // An empty cell breaks a run.
                    if (cell.Item == null)
                    {
                        this.TryCommitCombination(list, cells);
                        color = ValviNia.Game.Items.Model.ItemColor.None;
                    }
                    else
                    {
                        ValviNia.Game.Items.Model.IColorable colorable = cell.Item as ValviNia.Game.Items.Model.IColorable;
                        // A piece with no colour is skipped without ending the run, so matching
                        // colours on either side of it still join into one run.
                        if (colorable == null)
                            continue;
                        // ItemColor.None never continues a run, so uncoloured pieces cannot match
                        // each other.
                        if (colorable.Color != color || colorable.Color == ValviNia.Game.Items.Model.ItemColor.None)
                        {
                            this.TryCommitCombination(list, cells);
                            color = colorable.Color;
                        }
                        list.Add(cell);
                    }
                }
                // Flushes the run that reaches the end of the line, and resets the colour so runs
                // never carry over from one line to the next.
                this.TryCommitCombination(list, cells);
                color = ValviNia.Game.Items.Model.ItemColor.None;
            }
            return cells;
        }

        /// <summary>
        /// Merges a horizontal run with a crossing vertical run into one Cross figure (L, T or +).
        /// Runs that do not cross are classified by length: 3 is Simple, 4 is HLong or VLong, and 5
        /// or more is SwapLongAndSuper.
        /// </summary>
        private ValviNia.Game.Combinations.CombinationsContainer FindFiguresInCombinations(System.Collections.Generic.List<System.Collections.Generic.List<ValviNia.Game.Items.Model.Cell>> horizontalLists, System.Collections.Generic.List<System.Collections.Generic.List<ValviNia.Game.Items.Model.Cell>> verticalLists)
        {
            ValviNia.Game.Combinations.CombinationsContainer container = new ValviNia.Game.Combinations.CombinationsContainer();
            System.Collections.Generic.List<System.Collections.Generic.List<ValviNia.Game.Items.Model.Cell>> checkedCombos = new System.Collections.Generic.List<System.Collections.Generic.List<ValviNia.Game.Items.Model.Cell>>();
            System.Collections.Generic.List<System.Collections.Generic.List<ValviNia.Game.Items.Model.Cell>> toRemove = new System.Collections.Generic.List<System.Collections.Generic.List<ValviNia.Game.Items.Model.Cell>>();
            foreach (System.Collections.Generic.List<ValviNia.Game.Items.Model.Cell> combination in horizontalLists)
            {
                // Skips horizontal runs already reached through a shared vertical run, so a
                // cluster is counted once.
                if (checkedCombos.Contains(combination))
                {
                    continue;
                }
                bool isCross = false;
                ValviNia.Game.Items.Model.Cell center = null;
                toRemove.Clear();
                foreach (ValviNia.Game.Items.Model.Cell cell in combination)
                {
                    List<List<ValviNia.Game.Items.Model.Cell>> intersections = verticalLists.Where(list => list.Contains(cell)).ToList();
                    foreach (List<ValviNia.Game.Items.Model.Cell> intersection in intersections)
                    {
                        // A run of 5 or more in either direction takes priority over a cross, so
                        // the crossing vertical run is left to be scored on its own.
                        if (combination.Count >= 5 || intersections.Any(list => list.Count >= 5))
                        {
                            break;
                        }
                        // Other horizontal runs on this vertical run join the cross.
                        foreach (ValviNia.Game.Items.Model.Cell c in intersection)
                        {
                            IEnumerable<List<ValviNia.Game.Items.Model.Cell>> intersectedCombinations = horizontalLists.Where(list => list.Contains(c));
                            foreach (List<ValviNia.Game.Items.Model.Cell> intersectedCombination in intersectedCombinations)
                            {
                                if (!checkedCombos.Contains(intersectedCombination))
                                {
                                    checkedCombos.Add(intersectedCombination);
                                    toRemove.Add(intersectedCombination);
                                }
                            }
                        }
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
                    List<ValviNia.Game.Items.Model.Cell> cells = combination.FindAll(cell => cell != center);
                    foreach (List<ValviNia.Game.Items.Model.Cell> comb in toRemove)
                    {
                        cells.AddRange(comb.FindAll(cell => cell != center && !cells.Contains(cell)));
                    }
                    ValviNia.Game.Combinations.Combination item = new ValviNia.Game.Combinations.Combination { Center = center, Cells = cells };
                    // A special piece cannot become the centre, because the centre is the cell the
                    // new piece is created on. The centre is therefore swapped with a Simple
                    // member. Each Simple cell found takes the centre role in turn, so the last
                    // Simple cell ends up as the centre.
                    if ((item.Center.Item as ValviNia.Game.Items.Model.ISuperable) == null || (item.Center.Item as ValviNia.Game.Items.Model.ISuperable).SuperType != ValviNia.Game.Items.Model.SuperType.Simple)
                    {
                        for (int i = 0; i < item.Cells.Count; i++)
                        {
                            ValviNia.Game.Items.Model.Cell cell = item.Cells[i];
                            if ((cell.Item as ValviNia.Game.Items.Model.ISuperable) == null || (cell.Item as ValviNia.Game.Items.Model.ISuperable).SuperType != ValviNia.Game.Items.Model.SuperType.Simple)
                            {
                                continue;
                            }
                            item.Cells[i] = item.Center;
                            item.Center = cell;
                        }
                    }
                    container.Add(ValviNia.Game.Combinations.CombinationType.Cross, item);
                }
                else
                {
                    if (combination.Count < 4)
                    {
                        this.AddItemsToContainer(combination, container, ValviNia.Game.Combinations.CombinationType.Simple);
                    }
                    else
                    {
                        this.AddItemsToContainer(combination, container, combination.Count < 5 ? ValviNia.Game.Combinations.CombinationType.HLong : ValviNia.Game.Combinations.CombinationType.SwapLongAndSuper);
                    }
                }
            }
            foreach (System.Collections.Generic.List<ValviNia.Game.Items.Model.Cell> combination in verticalLists)
            {
                if (combination.Count < 4)
                {
                    this.AddItemsToContainer(combination, container, ValviNia.Game.Combinations.CombinationType.Simple, true);
                }
                else
                {
                    this.AddItemsToContainer(combination, container, combination.Count < 5 ? ValviNia.Game.Combinations.CombinationType.VLong : ValviNia.Game.Combinations.CombinationType.SwapLongAndSuper, true);
                }
            }
            return container;
        }

        private void AddItemsToContainer(System.Collections.Generic.List<ValviNia.Game.Items.Model.Cell> cells, ValviNia.Game.Combinations.CombinationsContainer container, ValviNia.Game.Combinations.CombinationType type, bool vertical = false)
        {
            // The centre is preferred in this order: the first swapped item, then the second, then
            // the middle cell. For example, a run of 4 without either swapped item uses index 2.
            ValviNia.Game.Items.Model.Cell center = cells.FirstOrDefault(cell => cell.Item == this._firstSwapItem) ?? cells.FirstOrDefault(cell => cell.Item == this._secondSwapItem) ?? cells[cells.Count / 2];
            // If that centre is special, the first Simple piece in the run is used instead.
            if (center.Item as ValviNia.Game.Items.Model.ISuperable == null || (center.Item as ValviNia.Game.Items.Model.ISuperable).SuperType != ValviNia.Game.Items.Model.SuperType.Simple)
            {
                foreach (ValviNia.Game.Items.Model.Cell cell in cells)
                {
                    if (cell.Item as ValviNia.Game.Items.Model.ISuperable == null || (cell.Item as ValviNia.Game.Items.Model.ISuperable).SuperType != ValviNia.Game.Items.Model.SuperType.Simple)
                    {
                        continue;
                    }
                    center = cell;
                    break;
                }
            }
            ValviNia.Game.Combinations.Combination combination = new ValviNia.Game.Combinations.Combination { Center = center, Cells = cells.FindAll((item) => item != center), Vertical = vertical };
            // If no Simple piece exists, the run is made only of special pieces and is reported as
            // SwapTwoLong instead of the given type.
            bool twoLongCombination = (center.Item as ValviNia.Game.Items.Model.ISuperable) != null && (center.Item as ValviNia.Game.Items.Model.ISuperable).SuperType != ValviNia.Game.Items.Model.SuperType.Simple;
            container.Add(twoLongCombination ? ValviNia.Game.Combinations.CombinationType.SwapTwoLong : type, combination);
        }

        private void TryCommitCombination(System.Collections.Generic.ICollection<ValviNia.Game.Items.Model.Cell> combination, System.Collections.Generic.ICollection<System.Collections.Generic.List<ValviNia.Game.Items.Model.Cell>> combinations)
        {
            if (combination.Count >= 3)
            {
                // Copies the list because the same buffer is cleared and reused for the next run.
                combinations.Add(combination.ToList());
            }
            combination.Clear();
        }
    }
}
