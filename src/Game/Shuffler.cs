/*
 * Shuffles the field by randomly permuting the positions of its current items and writing each
 * item into its new cell.
 */
using System.Collections.Generic;
using System.Linq;
using ValviNia.Game.Items.Model;
using UnityEngine;

namespace ValviNia.Game
{
    public class Shuffler
    {
        private readonly Field.Field _field;

        public Shuffler(Field.Field field)
        {
            _field = field;
        }

        public List<Item> Shuffle()
        {
            var items = _field.GetAllItems();
            var coords = items.Select(item => item.Position).ToList();
            // Fisher–Yates: the int Random.Range excludes its max, so rand runs from i to Count -
            // 1.
            for(var i = 0; i < items.Count; i++)
            {
                var rand = Random.Range(i, items.Count);
                var tmp = coords[rand];
                coords[rand] = coords[i];
                coords[i] = tmp;
            }

            // The positions are a permutation of the old ones, so every occupied cell receives
            // exactly one item.
            for (var i = 0; i < items.Count; i++)
            {
                var item = items[i];
                item.SetPosition(coords[i]);
                _field[item.Position].Item = item;
            }

            return items;
        }
    }
}
