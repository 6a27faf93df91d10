/*
 * Defines the attributes that mark a data class or its members for storage in CryptedPrefs. Both
 * inherit a naming choice (an id or a custom name) from PrefsBaseAttribute, which
 * MemberInfoExtensions.GetPrefsKey turns into the stored key. Only the class-level attribute says
 * whether the whole record is AES-encrypted.
 */
using System;

namespace Mitaro.Obscuring
{
    [AttributeUsage(AttributeTargets.Class)]
    public class PrefsDataAttribute : PrefsBaseAttribute
    {
        /// <summary>
        /// Stays false unless a constructor that takes isObscured sets it. CryptedDataHolder reads
        /// it to choose between plain JSON and an encrypted record.
        /// </summary>
        public readonly bool IsObscured;

        public PrefsDataAttribute() { }

        public PrefsDataAttribute(int id) : base(id) { }

        public PrefsDataAttribute(string customName) : base(customName) { }

        public PrefsDataAttribute(bool isObscured)
        {
            IsObscured = isObscured;
        }

        public PrefsDataAttribute(int id, bool isObscured) : base(id)
        {
            IsObscured = isObscured;
        }

        public PrefsDataAttribute(string customName, bool isObscured) : base(customName)
        {
            IsObscured = isObscured;
        }
    }
    
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class PrefsFieldAttribute : PrefsBaseAttribute
    {
        public PrefsFieldAttribute() { }

        public PrefsFieldAttribute(int id) : base(id) { }

        public PrefsFieldAttribute(string customName) : base(customName) { }
    }
}
