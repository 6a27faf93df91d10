/*
 * Fills an existing T instance from a parsed JSON object by reflection, undoing what DataWriter
 * produces. Each cached field and property is looked up by its prefs key. Its JSON value is
 * converted by recursion on the member's type: lists, dictionaries, arrays, key-value pairs,
 * nested ICryptedPrefsData records, enums, dates, Crypted and Obscured wrappers, types and plain
 * values. Custom attributes on the top-level member are passed down, so an EnumStoreTypeAttribute
 * also applies to enum elements inside collections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ValviNia.Data.JSON;

namespace Mitaro.Obscuring
{
    public class DataReader<T> : ObscuredPrefsDataHandler<T>
    {
        public DataReader(T data) : base(data)
        {
        }

        /// <summary>
        /// Members with no matching JSON key keep their current values, so data saved before a
        /// member existed still loads.
        /// </summary>
        public void ReadFromJson(JSON json)
        {
            foreach (var fieldInfo in CachedFields)
            {
                var prefsKey = GetPrefsKey(fieldInfo);
                if (!json.fields.ContainsKey(prefsKey))
                    continue;

                fieldInfo.SetValue(Data, GetValueForMember(fieldInfo.FieldType, json[prefsKey], fieldInfo.GetCustomAttributes(false)));
            }

            foreach (var propertyInfo in CachedProperties)
            {
                var prefsKey = GetPrefsKey(propertyInfo);
                if (!json.fields.ContainsKey(prefsKey))
                    continue;

                propertyInfo.SetValue(Data, GetValueForMember(propertyInfo.PropertyType, json[prefsKey], propertyInfo.GetCustomAttributes(false)), null);
            }
        }

        #region Private

        private object GetValueForMember(Type memberType, object @object, object[] customAttributes)
        {
            // string implements IEnumerable, so strings take the collection path and are sent back
            // at the string check below.
            if (memberType.GetInterfaces().Contains(typeof(IEnumerable)))
            {
                return GetValueForCollectionMember(memberType, @object, customAttributes);
            }
            return GetValueForNonCollectionMember(memberType, @object, customAttributes);
        }

        private object GetValueForCollectionMember(Type memberType, object @object, object[] customAttributes)
        {
            // JSON arrays are expected as List<object>. Any other shape gives an empty List or
            // Dictionary, or null for arrays.
            var list = @object as List<object>;

            if (memberType.IsGenericType)
            {
                var genericDef = memberType.GetGenericTypeDefinition();
                if (genericDef == typeof(List<>))
                {
                    var genArgument = memberType.GetGenericArguments()[0];
                    var targetListType = typeof(List<>).MakeGenericType(genArgument);
                    var targetList = (IList) Activator.CreateInstance(targetListType);

                    if (list == null)
                        return targetList;

                    foreach (var value in list)
                    {
                        targetList.Add(GetValueForMember(genArgument, value, customAttributes));
                    }
                    return targetList;
                }

                // Each entry is stored as a [key, value] list. A one-element entry gets a null
                // value, and entries that aren't lists are skipped.
                if (genericDef == typeof(Dictionary<,>))
                {
                    var genArguments = memberType.GetGenericArguments();
                    var targetDictionaryType = typeof(Dictionary<,>).MakeGenericType(genArguments);
                    var targetDictionary = (IDictionary) Activator.CreateInstance(targetDictionaryType);

                    if (list == null)
                        return targetDictionary;

                    foreach (var entry in list)
                    {
                        var pair = entry as List<object>;
                        if (pair == null)
                            continue;
                        var val = pair.Count > 1 ? GetValueForMember(genArguments[1], pair[1], customAttributes) : null;
                        targetDictionary.Add(GetValueForMember(genArguments[0], pair[0], customAttributes), val);
                    }
                    return targetDictionary;
                }

                // Generic collections other than List and Dictionary aren't read and get null.
                return null;
            }

            if (memberType == typeof(string))
            {
                return GetValueForNonCollectionMember(memberType, @object, customAttributes);
            }
            
            // Array
            var objects = @object as List<object>;
            // Arrays: GetElementType is null for non-array collections, so those give null as
            // well.
            var elementType = memberType.GetElementType();

            if (elementType == null || objects == null)
                return null;
            
            var targetArray = Array.CreateInstance(elementType, objects.Count);
            for (int i = 0; i < objects.Count; i++)
            {
                targetArray.SetValue(GetValueForMember(elementType, objects[i], customAttributes), i);
            }
            return targetArray;
        }

        private object GetValueForNonCollectionMember(Type memberType, object @object, object[] customAttributes)
        {
            // A nested record is stored as a JSON string, parsed here with a DataReader closed
            // over the member's type and written into a new instance.
            if (typeof(ICryptedPrefsData).IsAssignableFrom(memberType))
            {
                var data = Activator.CreateInstance(memberType);
                var deserializerType = typeof(DataReader<>).MakeGenericType(memberType);
                var method = deserializerType.GetMethod("ReadFromJson", BindingFlags.Instance | BindingFlags.Public);
                method.Invoke(Activator.CreateInstance(deserializerType, new[] {data}),
                    new object[] {new JSON(@object as string)});
                return data;
            }
            
            if (memberType == typeof(DateTime))
            {
                return Convert.ChangeType(DateTime.Parse(@object as string), memberType);
            }
            
            if (memberType.IsEnum)
            {
                // Without EnumStoreTypeAttribute, enums are read as numbers. With the Name store
                // type, the JSON holds the member name, for example "Red".
                var storeTypeAttribute = customAttributes.FirstOrDefault(c => c.GetType() == typeof(EnumStoreTypeAttribute)) as EnumStoreTypeAttribute;
                var storeType = storeTypeAttribute == null ? EnumStoreType.Value : storeTypeAttribute.StoreType;
                if (storeType == EnumStoreType.Name)
                {
                    var parsed = Enum.Parse(memberType, (string) @object);
                    return Enum.ToObject(memberType, parsed);
                }
                // Builds the enum from its stored number, which need not match a defined member.
                return Enum.ToObject(memberType, @object);
            }
            
            if (memberType == typeof(string))
            {
                return @object as string;
            }
            
            if (memberType == typeof(CryptedInt))
            {
                // The JSON number is converted to int and wrapped, and the same is done for float
                // below.
                var converted = Convert.ChangeType(@object, typeof (int));
                if (converted != null)
                    return new CryptedInt { Value = (int)converted};
            }
            
            if (memberType == typeof(ObscuredFloat))
            {
                var converted = Convert.ChangeType(@object, typeof (float));
                if (converted != null)
                    return new ObscuredFloat { Value = (float)converted};
            }
            
            if (memberType == typeof(ObscuredString))
            {
                return new ObscuredString { Value = (string)Convert.ChangeType(@object, typeof(string))};
            }

            // Pairs use the same [key, value] list layout as dictionary entries.
            if (memberType.IsGenericType)
            {
                var genericDef = memberType.GetGenericTypeDefinition();
                if (genericDef != null && genericDef == typeof (KeyValuePair<,>))
                {
                    var genArguments = memberType.GetGenericArguments();
                    var pair = @object as List<object>;
                    if (pair == null)
                        return null;
                    var key = GetValueForMember(genArguments[0], pair[0], customAttributes);
                    var val = pair.Count > 1 ? GetValueForMember(genArguments[1], pair[1], customAttributes) : null;
                    return Activator.CreateInstance(memberType, key, val);
                }
            }

            if (memberType == typeof(Type))
            {
                var type = @object.ToString();
                // Finds the type by full name only among the types of this reader's own assembly;
                // a name that isn't found gives null.
                return base.GetType().Assembly.GetTypes().FirstOrDefault(x => x.FullName == type);
            }

            // Other values, such as numbers and bools, are converted to the member type (the
            // underlying type of a nullable one) and may throw if the JSON type does not fit.
            return Convert.ChangeType(@object, Nullable.GetUnderlyingType(memberType) ?? memberType);
        }

        #endregion
    }
}
