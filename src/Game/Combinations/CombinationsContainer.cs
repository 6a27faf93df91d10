/*
 * Gathers combinations grouped by CombinationType. It also counts, per color, how many
 * combinations have a colored center, and records whether any combination was vertical.
 */
using System.Collections.Generic;
using ValviNia.Game.Destructions;
using ValviNia.Game.Items.Model;

namespace ValviNia.Game.Combinations
{
    public class CombinationsContainer
    {
        public Dictionary<CombinationType, List<Combination>> Combinations =
            new Dictionary<CombinationType, List<Combination>>();

        /// <summary>
        /// The constructor seeds six colors so that Add can increment through the indexer. A center
        /// color outside these six, other than None, would make the indexer throw
        /// KeyNotFoundException.
        /// </summary>
        public Dictionary<ItemColor, int> Colors = new Dictionary<ItemColor, int>();

        public bool VerticalPresents = false;
        public bool Candypocalypse = false;

        public CombinationsContainer()
        {
            Colors.Add(ItemColor.Red, 0);
            Colors.Add(ItemColor.Blue, 0);
            Colors.Add(ItemColor.Green, 0);
            Colors.Add(ItemColor.Purple, 0);
            Colors.Add(ItemColor.Orange, 0);
            Colors.Add(ItemColor.Yellow, 0);
        }

        public int Count { get; private set; }

        public void Add(CombinationType type, Combination combination)
        {
            // Count rises for every added combination, including those without a colored center,
            // so IsEmpty reflects additions rather than color tallies.
            Count++;

            if (combination.Center != null)
            {
                var colorable = combination.Center.Item as IColorable;
                if (colorable != null && colorable.Color != ItemColor.None)
                {
                    Colors[colorable.Color]++;
                }
            }

            // Once set, VerticalPresents stays true, because Add never clears it.
            if (combination.Vertical)
            {
                VerticalPresents = true;
            }

            // A list is created the first time a type is added, so types with no combinations have
            // no key.
            if (!Combinations.ContainsKey(type))
            {
                Combinations.Add(type, new List<Combination>());
            }
            Combinations[type].Add(combination);
        }

        public bool IsEmpty()
        {
            return Count <= 0;
        }
    }
}
