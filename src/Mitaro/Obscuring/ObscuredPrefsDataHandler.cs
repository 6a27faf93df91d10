/*
 * Base for classes that read or write one instance of T. The reflection lookups run once per
 * closed type T in static initializers, and every handler of that T shares them. Subclasses get
 * each member's key through GetPrefsKey.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Mitaro.Obscuring
{
    /// <summary>
    /// The stored members of T are its instance fields and properties, public or not, that carry
    /// [PrefsField].
    /// </summary>
    public abstract class ObscuredPrefsDataHandler<T>
    {
        /// <summary>
        /// Static is not included, so static fields and properties of T are never picked up, even
        /// with PrefsField.
        /// </summary>
        private const BindingFlags MEMBERS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private static readonly FieldInfo[] _fields = typeof(T).GetFields(MEMBERS)
            .Where(f => f.IsDefined(typeof(PrefsFieldAttribute), false)).ToArray();
        private static readonly PropertyInfo[] _properties = typeof(T).GetProperties(MEMBERS)
            .Where(p => p.IsDefined(typeof(PrefsFieldAttribute), false)).ToArray();

        protected readonly T Data;

        protected ObscuredPrefsDataHandler(T data)
        {
            Data = data;
        }

        protected IEnumerable<FieldInfo> CachedFields
        {
            get { return _fields; }
        }

        protected IEnumerable<PropertyInfo> CachedProperties
        {
            get { return _properties; }
        }

        protected string GetPrefsKey(MemberInfo memberInfo)
        {
            // Delegates to the GetPrefsKey extension on MemberInfo, so all subclasses build keys
            // the same way.
            return memberInfo.GetPrefsKey();
        }
    }
}
