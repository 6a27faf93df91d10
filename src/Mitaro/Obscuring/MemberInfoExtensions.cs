/*
 * Works out the key a field, property or class is stored under. The member's name is used unless a
 * PrefsBaseAttribute gives a custom name or an id.
 */
using System.Reflection;

namespace Mitaro.Obscuring
{
    public static class MemberInfoExtensions
    {
        public static string GetPrefsKey(this MemberInfo memberInfo)
        {
            // Only the first PrefsBaseAttribute declared directly on the member is used; inherited
            // attributes are ignored.
            var attributes = memberInfo.GetCustomAttributes(typeof(PrefsBaseAttribute), false);
            if (attributes.Length == 0)
            {
                return memberInfo.Name;
            }
            var attribute = attributes[0] as PrefsBaseAttribute;
            if (attribute == null)
            {
                return memberInfo.Name;
            }
            // A custom name wins over an id when both are set.
            if (!string.IsNullOrEmpty(attribute.CustomName))
            {
                return attribute.CustomName;
            }
            if (attribute.Id != -1)
            {
                // The id is appended to the name. For example, a field Coins with id 3 is stored
                // as "Coins3".
                return memberInfo.Name + attribute.Id;
            }
            return memberInfo.Name;
        }
    }
}
