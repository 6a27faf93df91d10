/*
 * Lets a field or property carry an EnumStoreType choice, Value or Name, which is read back
 * through StoreType.
 */
using System;

namespace Mitaro.Obscuring
{
    public enum EnumStoreType
    {
        Value,
        Name
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class EnumStoreTypeAttribute : Attribute
    {
        public readonly EnumStoreType StoreType;

        public EnumStoreTypeAttribute(EnumStoreType storeType)
        {
            StoreType = storeType;
        }
    }
}
