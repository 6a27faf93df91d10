/*
 * Creates a new tile for each requested field cell and shows it at a given local position. The
 * constructor takes a map from field coordinates to view positions. UpdateModel spawns and colors
 * the model tiles and keys them by view position. UpdateView builds their views at those positions
 * and spaces out fall sounds by row.
 */
using System;
using System.Collections.Generic;
using ValviNia.Game.Items.Model;
using ValviNia.Game.Field;
using ValviNia.Game.Items.View;
using ValviNia.SoundFX;
using UnityEngine;

namespace ValviNia.Game.Operations
{
    public class SpawnOperation : Operation
    {
        private readonly Dictionary<Coords, Vector3> _coords;
        private readonly Generator _generator;
        private readonly Operator _operator;
        /// <summary>
        /// Keyed by view position, so two cells mapped to the same Vector3 make Add throw.
        /// </summary>
        private readonly Dictionary<Vector3, Item> _spawnedItems = new Dictionary<Vector3, Item>();

        public SpawnOperation(Dictionary<Coords, Vector3> coords, Generator generator, Operator @operator)
        {
            _coords = coords;
            _generator = generator;
            _operator = @operator;
        }

        public override void UpdateModel()
        {
            _operator.AddToVisualization(this);
            foreach (var pair in _coords)
            {
                var item = _generator.SpawnModel(ItemType.Tile, pair.Key);
                _spawnedItems.Add(pair.Value, item);

                if (item is IColorable colorable)
                    colorable.SetColor((ItemColor) UnityEngine.Random.Range(0, 6));
            }
        }

        public override void UpdateView(Action callback = null)
        {
            var index = 0;
            // One flag per J index. Only the first item met for each J plays a sound, and each
            // played sound is delayed 0.1 s more than the last: 0, then 0.1, then 0.2.
            var soundPlayedInLine = new bool[Constants.FIELD_HEIGHT];
            foreach (var pair in _spawnedItems)
            {
                var j = pair.Value.Position.J;
                if (!soundPlayedInLine[j])
                {
                    Sounds.PlayWithDelay(Track.Name.ItemFall, index++ * 0.1f);
                    soundPlayedInLine[j] = true;
                }
                
                _generator.SpawnView(pair.Value).Appear().SetLocalPosition(pair.Key);
            }

            // Both callbacks fire as soon as the views are spawned; nothing here waits on Appear.
            FireFinalCallback();

            callback?.Invoke();
        }

        public class Factory : Zenject.Factory<Dictionary<Coords, Vector3>, SpawnOperation>
        {
        }
    }
}
