// Stands in for OpenIAB's OnePF.JSON reader of the payment configuration; parsing is handed to System.Text.Json.
using System.Linq;
using System.Text.Json;

namespace OnePF
{
    public class JSON
    {
        private readonly JsonElement _element;

        public JSON(string json)
        {
            _element = JsonDocument.Parse(json).RootElement;
        }

        private JSON(JsonElement element)
        {
            _element = element;
        }

        public T[] ToArray<T>(string fieldName) =>
            _element.GetProperty(fieldName).EnumerateArray().Select(x => (T) (object) new JSON(x)).ToArray();

        public string ToString(string fieldName) =>
            _element.TryGetProperty(fieldName, out var value) ? value.ToString() : null;

        public float ToFloat(string fieldName) =>
            _element.TryGetProperty(fieldName, out var value) ? float.Parse(value.ToString(), System.Globalization.CultureInfo.InvariantCulture) : 0f;
    }
}
