/*
 * Each constructor sets at most one of Id and CustomName. The parameterless one leaves Id at -1
 * and CustomName null.
 */
using System;

namespace Mitaro.Obscuring
{
    /// <summary>
    /// Id -1 means no id; see MemberInfoExtensions.GetPrefsKey.
    /// </summary>
    public class PrefsBaseAttribute : Attribute
    {
        public readonly int Id = -1;
        public readonly string CustomName;

        public PrefsBaseAttribute() { }

        public PrefsBaseAttribute(int id)
        {
            Id = id;
        }

        public PrefsBaseAttribute(string customName)
        {
            CustomName = customName;
        }
    }
}
