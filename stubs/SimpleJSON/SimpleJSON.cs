// Replacement of the SimpleJSON library (no registry serves it): only what the game calls, with
// the parsing handed to System.Text.Json.
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON) => new JSONNode(JsonDocument.Parse(aJSON).RootElement.Clone());
    }

    public class JSONNode
    {
        protected readonly JsonElement element;

        public JSONNode(JsonElement element)
        {
            this.element = element;
        }

        public JSONNode this[string aKey] =>
            new JSONNode(element.ValueKind == JsonValueKind.Object && element.TryGetProperty(aKey, out var value) ? value : default);

        public JSONNode this[int aIndex] => new JSONNode(element[aIndex]);

        public JSONArray AsArray => new JSONArray(element);

        /// <summary>A string or number gives its text, a JSON null "null", an object its JSON.</summary>
        public static implicit operator string(JSONNode d) => d.element.ValueKind switch
        {
            JsonValueKind.String => d.element.GetString(),
            JsonValueKind.Undefined => null,
            _ => d.element.GetRawText(),
        };
    }

    public class JSONArray : JSONNode
    {
        public JSONArray(JsonElement element) : base(element)
        {
        }

        public int Count => element.GetArrayLength();
    }
}
