/*
 * Turns found combinations, or a plain list of cells, into DestroyGroup trees. Each cell is
 * claimed at most once per build through _alreadyDamagedCells, which NewGroup and DivideIntoGroups
 * clear at the start, so the first group to reach a cell owns it. A cell holding a super item
 * becomes a node with a nested group covering that item's reach: row, column, square or a random
 * colour. Recursion expands that reach further when those cells hold super items too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValviNia.Game.Combinations;
using ValviNia.Game.Field;
using ValviNia.Game.Items.Model;
using Zenject;

namespace ValviNia.Game.Destructions
{
    public class GroupMaker
    {
        private readonly Field.Field _field;

        /// <summary>
        /// Shared across the recursion of one build, so overlapping combinations and chained super
        /// items damage each cell only once.
        /// </summary>
        private List<Cell> _alreadyDamagedCells = new List<Cell>();
        public GroupMaker(Field.Field field)
        {
            _field = field;
        }

        public DestroyGroup NewGroup(List<Cell> cells)
        {
            // Empty or null input throws instead of returning an empty group.
            if (cells == null || cells.Count <= 0) 
                throw new ArgumentOutOfRangeException("cells", "Cells is null or has count of 0");
            _alreadyDamagedCells.Clear();
            var group = new DestroyGroup();
            AddCellsToGroup(cells, group);
            return group;
        }

        public List<DestroyGroup> DivideIntoGroups(CombinationsContainer container)
        {
            // Puts combinations that create super items first (HLong, VLong, SuperLong, Cross), so
            // they claim their cells before simpler combinations that overlap them. OrderBy is
            // stable, so the other keys keep their enumeration order.
            var types = container.Combinations.Keys.ToList().OrderBy(key =>
            {
                switch (key)
                {
                    case CombinationType.HLong:
                    case CombinationType.VLong:
                    case CombinationType.SuperLong:
                    case CombinationType.Cross:
                        return 0;
                    default:
                        return 1;
                }
            });
            _alreadyDamagedCells.Clear();
            // A group that claimed nothing, because all its cells were taken earlier, is dropped.
            return types.SelectMany(key => container.Combinations[key].Select(combination =>
            {
                return CombinationToGroup(key, combination);
            }).Where(group => group.CellChangedSuperType != null || group.Nodes.Count > 0)).ToList();
        }

        private void AddCellsToGroup(List<Cell> cells, DestroyGroup group, 
            bool asChangingSuperType = false, bool asSimple = false)
        {
            foreach (var cell in cells)
            {
                AddCellToGroup(cell, group, asChangingSuperType, asSimple);
            }
        }

        private void AddCellToGroup(Cell cell, DestroyGroup group, 
            bool asChangingSuperType = false, bool asSimple = false)
        {
            if (cell == null) return;
            // A claimed cell is skipped entirely, including as a super-type target.
            if (_alreadyDamagedCells.Contains(cell)) return;

            if (asChangingSuperType)
            { 
                // The center of a super-creating combination is not damaged. It is only recorded
                // as the cell that receives the new super type, and it is claimed so no other
                // group destroys it.
                group.CellChangedSuperType = cell;
                _alreadyDamagedCells.Add(cell);
            }
            else
            {
                var node = new DestroyNode();

                if (asSimple) AddCellToNode(cell, node);
                else
                {
                    var superable = cell.Item as ISuperable;
                    if (superable != null)
                    {
                        // Simple super items are just damaged. Every other listed super type
                        // builds a nested group whose pattern matches its shape.
                        switch (superable.SuperType)
                        {
                            case SuperType.Simple:
                                AddCellToNode(cell, node);
                                break;
                            case SuperType.HLong:
                                node.Group = new DestroyGroup { Type = GroupType.HorizontalFromCenter };
                                // The super cell is added first as a plain node, which claims it.
                                // When its own row is added next, the cell is skipped and cannot
                                // set itself off again.
                                AddCellToGroup(cell, node.Group, false, true);
                                // Row cells that hold super items recurse. For example, an HLong
                                // hitting a VLong in its row nests a VerticalFromCenter group
                                // inside, and each cell is still damaged once.
                                AddCellsToGroup(_field.GetHorizontalLine(cell), node.Group);
                                break;
                            case SuperType.VLong:
                                node.Group = new DestroyGroup { Type = GroupType.VerticalFromCenter };
                                AddCellToGroup(cell, node.Group, false, true);
                                AddCellsToGroup(_field.GetVerticalLine(cell), node.Group);
                                break;
                            case SuperType.Cross:
                                node.Group = new DestroyGroup { Type = GroupType.SquareFromCenter };
                                AddCellToGroup(cell, node.Group, false, true);
                                AddCellsToGroup(_field.GetSquare(cell), node.Group);
                                break;
                            case SuperType.SuperLong:
                                node.Group = new DestroyGroup { Type = GroupType.SuperLong};
                                AddCellToGroup(cell, node.Group, false, true);
                                AddCellsToGroup(_field.GetRandomColor(), node.Group);
                                break;
                        }
                    }
                    else AddCellToNode(cell, node);
                }

                // Skips the node when nothing was attached, such as for a super type the switch
                // does not handle.
                if (node.Group == null && node.Cell == null) return;
                group.Nodes.Add(node);
            }
        }

        private DestroyGroup CombinationToGroup(CombinationType type, Combination combination)
        {
            switch (type)
            {
                case CombinationType.Simple:
                    // Simple: the center is damaged plainly, but super items among the other cells
                    // still go off.
                    return FillGroup(new DestroyGroup(), combination, false, false, true);
                case CombinationType.SwapTwoLong:
                    // Swap of two long items: the center's super item is set off as well.
                    return FillGroup(new DestroyGroup(), combination, false, false, false);
                case CombinationType.HLong:
                case CombinationType.VLong:
                case CombinationType.SuperLong:
                case CombinationType.Cross:
                    return FillGroup(new DestroyGroup
                    {
                        TargetSuperType = (SuperType)type,
                        Type = GroupType.MoveToCenter,
                    }, combination, true);
                case CombinationType.SwapSuperLong:
                    // Defaults: the center is damaged plainly, the other cells expand their super
                    // items, and the group uses the SuperLong pattern.
                    return FillGroup(new DestroyGroup { Type = GroupType.SuperLong }, combination);
                case CombinationType.SwapDoubleSuperLong:
                    return FillGroup(new DestroyGroup(), combination);
                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }
        }

        private DestroyGroup FillGroup(DestroyGroup group, Combination combination,
            bool asChangingSuperType = false, bool asSimple = false, bool centerAsSimple = true)
        {
            // The center is added before the rest, so it is claimed first even if it also appears
            // in Cells.
            AddCellToGroup(combination.Center, group, asChangingSuperType, centerAsSimple);
            AddCellsToGroup(combination.Cells, group, false, asSimple);
            return group;
        }

        private void AddCellToNode(Cell cell, DestroyNode node)
        {
            if (_alreadyDamagedCells.Contains(cell)) return;
            node.Cell = cell;
            _alreadyDamagedCells.Add(cell);
        }
    }
}
