/*
 * Looks for one swap that would produce a match, returning the two items' positions or null when
 * none exists. Each item is tried against its orthogonal neighbours, first by the super-item
 * rules. It is then tried by temporarily swapping the pair in the field and counting same-coloured
 * items around the moved item. Every trial swap is undone before returning, so the field is left
 * as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValviNia.Game.Field;
using ValviNia.Game.Items.Model;
using ValviNia.Game.Signals;
using UnityEngine;

namespace ValviNia.Game.Combinations
{
    public class MovesFinder
    {
        private readonly Field.Field _field;

        public MovesFinder(Field.Field field)
        {
            _field = field;
        }

        /// <summary>
        /// Stops at the first item with a valid neighbour; the list holds that item's position
        /// first and the partner's second.
        /// </summary>
        public List<Coords> Find()
        {
            List<Item> items = _field.GetAllItems();
            foreach (Item item in items)
            {
                var checkedItem = CheckMovesForItem(item);
                if (checkedItem == null)
                {
                    continue;
                }
                return new List<Coords> { item.Position, checkedItem.Position };
            }
            return null;
        }

        private Item CheckMovesForItem(Item item)
        {
            return CheckSuperMovesForItem(item) ?? CheckSimpleMovesForItem(item);
        }

        private Item CheckSimpleMovesForItem(Item item)
        {
            List<Item> nearbyItems = GetCross(item);
            return nearbyItems.FirstOrDefault(nearbyItem => CheckCrossForCombination(nearbyItem, item));
        }

        /// <summary>
        /// Swaps the pair, then checks whether item, now at the neighbour's old coords, lines up
        /// with same-coloured items within two cells. The cell at coords counts without a lookup.
        /// Example: item is red, coords.I is 4, and i of 2 and 3 hold red items; the count goes 1,
        /// 2, 3 and the method returns true. The partner's new spot is covered when Find reaches
        /// the partner.
        /// </summary>
        private bool CheckCrossForCombination(Item nearbyItem, Item item)
        {
            if (item as ISuperable != null && (item as ISuperable).SuperType == SuperType.SuperLong)
            {
                return false;
            }

            if (item as ISuperable != null && (item as ISuperable).SuperType == SuperType.SuperLong)
            {
                return false;
            }
            
            Coords coords = nearbyItem.Position;
            SwapItemsToCheckCombinations(nearbyItem, item);

            IColorable colorableItem = item as IColorable;
            if (colorableItem == null)
            {
                SwapItemsToCheckCombinations(nearbyItem, item);
                return false;
            }

            ItemColor color = colorableItem.Color;
            int itemsCount = 0;
            for (int i = coords.I - 2; i <= coords.I + 2; i++)
            {
                if (coords.I == i || IsCorrectSameColorItem(i, coords.J, color))
                {
                    itemsCount ++;
                }
                else
                {
                    itemsCount = 0;
                }
                if (itemsCount != 3)
                {
                    continue;
                }
                SwapItemsToCheckCombinations(nearbyItem, item);
                return true;
            }

            for (int j = coords.J - 2; j <= coords.J + 2; j++)
            {
                if (coords.J == j || IsCorrectSameColorItem(coords.I, j, color))
                {
                    itemsCount ++;
                }
                else
                {
                    itemsCount = 0;
                }
                if (itemsCount != 3)
                {
                    continue;
                }
                SwapItemsToCheckCombinations(nearbyItem, item);
                return true;
            }
            SwapItemsToCheckCombinations(nearbyItem, item);

            return false;
        }

        /// <summary>
        /// Out-of-range coords, SuperLong items, and empty or non-colourable cells never count
        /// toward a line.
        /// </summary>
        private bool IsCorrectSameColorItem(int i, int j, ItemColor color)
        {
            if (!Field.Field.AreCoordsCorrect(i, j))
            {
                return false;
            }

            if (_field[i, j].Item as ISuperable != null && (_field[i, j].Item as ISuperable).SuperType == SuperType.SuperLong)
            {
                return false;
            }

            IColorable colorableItem = _field[i, j].Item as IColorable;
            if (colorableItem == null)
            {
                return false;
            }
            return colorableItem.Color == color;
        }

        /// <summary>
        /// Exchanges both the cell contents and the items' Position values, addressing the cells by
        /// the old positions before they change; a second call restores the original state.
        /// </summary>
        private void SwapItemsToCheckCombinations(Item firstItem, Item secondItem)
        {
            _field[firstItem.Position].Item = secondItem;
            _field[secondItem.Position].Item = firstItem;

            Coords coords = firstItem.Position;
            firstItem.Position = secondItem.Position;
            secondItem.Position = coords;
        }

        /// <summary>
        /// Scans the 3x3 block but keeps only cells sharing i or j, so at most four orthogonal
        /// neighbours are returned, without empty cells or the item itself.
        /// </summary>
        private List<Item> GetCross(Item item)
        {
            List<Item> items = new List<Item>();
            for (int i = item.Position.I - 1; i <= item.Position.I + 1; i++)
            {
                if (!Field.Field.AreCoordsCorrect(i, 0))
                {
                    continue;
                }
                for (int j = item.Position.J - 1; j <= item.Position.J + 1; j++)
                {
                    if (!Field.Field.AreCoordsCorrect(i, j))
                        continue;
                    
                    if (!(i == item.Position.I || j == item.Position.J))
                    {
                        continue;
                    }
                    var foundItem = _field[i, j].Item;
                    if (foundItem == null || foundItem == item)
                    {
                        continue;
                    }
                    items.Add(foundItem);
                }
            }
            return items;
        }

        /// <summary>
        /// Simple and non-superable items have no super move. A SuperLong pairs with a random
        /// neighbour; the int Random.Range excludes its upper bound, so the index is always valid.
        /// Other super items need a neighbour that is itself a non-Simple super item.
        /// </summary>
        private Item CheckSuperMovesForItem(Item item)
        {
            var superItem = item as ISuperable;
            if (superItem == null || superItem.SuperType == SuperType.Simple)
            {
                return null;
            }
            if (superItem.SuperType == SuperType.SuperLong)
            {
                var items = GetCross(item);
                return items.Count == 0 ? null : items[UnityEngine.Random.Range(0, items.Count)];
            }
            List<Item> nearbyItems = GetCross(item);
            return nearbyItems.FirstOrDefault(baseItem =>
            {
                var superableItem = baseItem as ISuperable;
                if (superableItem == null)
                {
                    return false;
                }
                return superableItem.SuperType != SuperType.Simple;
            });
        }
    }
}
