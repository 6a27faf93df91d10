/*
 * Asset mapping enum values to sprites: each item names its enum type's full name and an integer
 * ID. Initialize stores the asset as the static instance and groups the items by enum type. After
 * that, Get returns the sprite for an enum value.
 */
namespace ValviNia.Sprites
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using Zenject;

    public class SpriteCollection : ScriptableObject, IInitializable
    {
        public List<CollectionItem> Sprites = new List<CollectionItem>();
        public List<string> UsedEnums = new List<string>();

        private static SpriteCollection _instance;
        private readonly Dictionary<string, Dictionary<int, Sprite>> _collection = new Dictionary<string, Dictionary<int, Sprite>>();

        public static Sprite Get<TEnum>(TEnum type) where TEnum : struct, IConvertible
        {
            // Needs Initialize first, since _instance is set only there.
            return _instance.GetInternal(type);
        }

        public void Save()
        {
        }

        public void Initialize()
        {
            _instance = this;

            Init();
        }

        private void Init()
        {
            foreach (var key in UsedEnums)
            {
                // Only types listed in UsedEnums get a table; two items with the same type and ID
                // make ToDictionary throw.
                _collection[key] = Sprites.Where(x => x.EnumType == key).ToDictionary(x => x.ID, x => x.Sprite);
            }
        }

        private Sprite GetInternal<TEnum>(TEnum type) where TEnum : struct, IConvertible
        {
            // Unlisted enum types give null. For listed types the value's ID must exist; for
            // example, a value whose underlying number is 3 looks up ID 3.
            if (!UsedEnums.Contains(typeof(TEnum).FullName))
            {
                return null;
            }

            return _collection[typeof(TEnum).FullName][Convert.ToInt32(type)];
        }
    }

    [Serializable]
    public class CollectionItem
    {
        public string EnumType;
        public Sprite Sprite;
        public int ID;
    }
}
