// Stands in for SimpleJSON (JSONNode, JSONClass, JSONArray) as the analytics tracker uses it; parsing is handed to System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace ValviNia.Analytics.Tracker
{
    public abstract class JSONNode
    {
        public virtual JSONNode this[string key] => null;
        public virtual int Count => 0;
        public virtual string Value => "";

        private static readonly JsonSerializerOptions Plain = new JsonSerializerOptions {Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping};

        public static implicit operator JSONNode(string value) => new JSONData(value, true);

        internal static string Quote(string value) => JsonSerializer.Serialize(value, Plain);

        public static JSONNode Parse(string json)
        {
            using (var document = JsonDocument.Parse(json))
                return From(document.RootElement);
        }

        private static JSONNode From(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var node = new JSONClass();
                    foreach (var property in element.EnumerateObject())
                        node.Add(property.Name, From(property.Value));
                    return node;
                case JsonValueKind.Array:
                    var array = new JSONArray();
                    foreach (var item in element.EnumerateArray())
                        array.Add(From(item));
                    return array;
                case JsonValueKind.String:
                    return new JSONData(element.GetString(), true);
                default:
                    return new JSONData(element.GetRawText(), false);
            }
        }
    }

    public class JSONData : JSONNode
    {
        private readonly string _value;
        private readonly bool _quoted;

        public JSONData(string value, bool quoted)
        {
            _value = value;
            _quoted = quoted;
        }

        public override string Value => _value;

        public override string ToString() => _quoted ? Quote(_value) : _value;
    }

    public class JSONClass : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
    {
        private readonly List<KeyValuePair<string, JSONNode>> _items = new List<KeyValuePair<string, JSONNode>>();

        /// <summary>
        /// A missing key gives null here. SimpleJSON's JSONClass instead returns a lazy-creator
        /// node for a missing key, which compares equal to null but has an empty-string Value, so
        /// code that reads Value straight from a missing key works there and throws here.
        /// </summary>
        public override JSONNode this[string key] => _items.FirstOrDefault(x => x.Key == key).Value;
        public override int Count => _items.Count;

        public void Add(string key, JSONNode value)
        {
            _items.RemoveAll(x => x.Key == key);
            _items.Add(new KeyValuePair<string, JSONNode>(key, value));
        }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() =>
            "{" + string.Join(",", _items.Select(x => Quote(x.Key) + ":" + x.Value)) + "}";
    }

    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        private readonly List<JSONNode> _items = new List<JSONNode>();

        public override int Count => _items.Count;

        public void Add(JSONNode value) => _items.Add(value);

        public IEnumerator<JSONNode> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => "[" + string.Join(",", _items) + "]";
    }
}
