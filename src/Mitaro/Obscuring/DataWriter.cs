/*
 * Turns the members of a T instance into a serialized JSON object by reflection, in the shape
 * DataReader expects. Each cached field and property that isn't null is stored under its prefs
 * key. Its value is mapped by recursion on the declared type: lists and arrays become JSON arrays,
 * dictionary entries and key-value pairs become [key, value] arrays, and nested ICryptedPrefsData
 * records become serialized JSON strings. Enums become numbers or are passed through, wrappers are
 * unwrapped to their values, and everything else is passed through.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ValviNia.Data.JSON;

namespace Mitaro.Obscuring
{
    public class DataWriter<T> : ObscuredPrefsDataHandler<T>
    {
        public DataWriter(T data) : base(data)
        {
        }

        public string GetSerializedJson()
        {
            var json = new JSON();
            foreach (var field in CachedFields)
            {
                var obj = field.GetValue(Data);

                // Null members are left out of the JSON, so on reading they keep whatever the
                // target instance already holds.
                if (obj == null)
                    continue;

                json.fields.Add(GetPrefsKey(field), GetJsonObjectForMember(field.FieldType, obj, field.GetCustomAttributes(false)));
            }

            foreach (var property in CachedProperties)
            {
                var obj = property.GetValue(Data, null);

                if(obj == null)
                    continue;

                json.fields.Add(GetPrefsKey(property), GetJsonObjectForMember(property.PropertyType, obj, property.GetCustomAttributes(false)));
            }

            return json.Serialized;
        }

        private object GetJsonObjectForMember(Type memberType, object value, object[] customAttributes)
        {
            if (memberType.GetInterfaces().Contains(typeof(IEnumerable)))
            {
                return GetJsonObjectForCollectionMember(memberType, value, customAttributes);
            }
            return GetJsonObjectForNonCollectionMember(memberType, value, customAttributes);
        }

        private object GetJsonObjectForCollectionMember(Type memberType, object collectionValue, object[] customAttributes)
        {
            var collection = new List<object>();

            if (memberType.IsGenericType)
            {
                var genericDef = memberType.GetGenericTypeDefinition();
                if (genericDef == typeof(List<>))
                {
                    var genericArgument = memberType.GetGenericArguments()[0];
                    // Null items are dropped, so a list with nulls reads back shorter; the element
                    // type comes from the declared List type.
                    collection.AddRange(((IEnumerable)collectionValue).Cast<object>().Where(value => value != null).Select(value => GetJsonObjectForMember(genericArgument, value, customAttributes)));
                    return collection;
                }

                if (genericDef == typeof(Dictionary<,>))
                {
                    // Each entry becomes a [key, value] list. The entry type is taken from the
                    // runtime KeyValuePair, so its generic arguments are the dictionary's.
                    foreach (var entry in ((IEnumerable) collectionValue))
                    {
                        var list = new List<object>();
                        var entryType = entry.GetType();
                        var genArguments = entryType.GetGenericArguments();
                        var keyProperty = entryType.GetProperty("Key");
                        var valProperty = entryType.GetProperty("Value");
                        object key = null, val = null;
                        if (keyProperty != null)
                        {
                            key = keyProperty.GetValue(entry, null);
                        }
                        if (valProperty != null)
                        {
                            val = valProperty.GetValue(entry, null);
                        }
                        list.Add(GetJsonObjectForMember(genArguments[0], key, customAttributes));
                        // A null value is left out, giving a one-element list; DataReader turns
                        // that back into a null value.
                        if (val != null)
                        {
                            list.Add(GetJsonObjectForMember(genArguments[1], val, customAttributes));
                        }
                        collection.Add(list);
                    }
                    return collection;
                }

                // Generic collections other than List and Dictionary are written as null.
                return null;
            }

            if (memberType == typeof(string))
            {
                return GetJsonObjectForNonCollectionMember(memberType, collectionValue, customAttributes);
            }
            
            // Arrays: elements are mapped with the array's element type, and null elements are
            // dropped.
            collection.AddRange(((IEnumerable)collectionValue).Cast<object>().Where(value => value != null).Select(value => GetJsonObjectForMember(memberType.GetElementType(), value, customAttributes)));
            return collection;
        }

        private object GetJsonObjectForNonCollectionMember(Type memberType, object value, object[] customAttributes)
        {
            if (typeof(ICryptedPrefsData).IsAssignableFrom(memberType))
            {
                var writerType = typeof(DataWriter<>).MakeGenericType(memberType);
                var method = writerType.GetMethod("GetSerializedJson", BindingFlags.Instance | BindingFlags.Public);
                // A nested record is written with its own DataWriter, and the serialized JSON
                // string is stored as this member's value.
                return method.Invoke(Activator.CreateInstance(typeof(DataWriter<>).MakeGenericType(memberType), value), null);
            }
            
            if (memberType.IsEnum)
            {
                var storeTypeAttribute = customAttributes.FirstOrDefault(c => c.GetType() == typeof(EnumStoreTypeAttribute)) as EnumStoreTypeAttribute;
                var storeType = storeTypeAttribute == null ? EnumStoreType.Value : storeTypeAttribute.StoreType;
                // Value form: the enum is turned into its name and parsed back to get its number,
                // for example Color.Red = 2 gives 2. Name form: the enum object is passed on
                // unchanged for the JSON library to write.
                return storeType == EnumStoreType.Name ? value : Convert.ToInt32(Enum.Parse(memberType, Convert.ToString(value)));
            }
            
            if (memberType == typeof(CryptedInt))
            {
                return ((CryptedInt)value).Value;
            }
            
            if (memberType == typeof(ObscuredFloat))
            {
                return ((ObscuredFloat)value).Value;
            }
            
            if (memberType == typeof(ObscuredString))
            {
                return ((ObscuredString)value).Value;
            }

            // Written in the same [key, value] layout as dictionary entries, with a null value
            // left out.
            if (memberType.IsGenericType)
            {
                var genericDef = memberType.GetGenericTypeDefinition();
                if (genericDef != null && genericDef == typeof (KeyValuePair<,>))
                {
                    var list = new List<object>();
                    var pairType = value.GetType();
                    var genArguments = pairType.GetGenericArguments();
                    var keyProperty = pairType.GetProperty("Key");
                    var valProperty = pairType.GetProperty("Value");
                    object key = null, val = null;
                    if (keyProperty != null)
                    {
                        key = keyProperty.GetValue(value, null);
                    }
                    if (valProperty != null)
                    {
                        val = valProperty.GetValue(value, null);
                    }
                    list.Add(GetJsonObjectForMember(genArguments[0], key, customAttributes));
                    if (val != null)
                    {
                        list.Add(GetJsonObjectForMember(genArguments[1], val, customAttributes));
                    }
                    return list;
                }
            }

            // Other values, such as numbers, strings, bools and dates, are passed to the JSON
            // library as they are.
            return value;
        }
    }
}
