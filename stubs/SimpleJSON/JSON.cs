// Stands in for SimpleJSON's JSON: Parse reads JSON text into nodes, handing the reading on to System.Text.Json.
using System;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>
        /// The text's root node, or null for empty text. Malformed text throws, as SimpleJSON does;
        /// trailing commas and comments are let through.
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON))
            {
                return null;
            }

            JsonDocumentOptions options = new JsonDocumentOptions();
            options.AllowTrailingCommas = true;
            options.CommentHandling = JsonCommentHandling.Skip;

            try
            {
                using (JsonDocument doc = JsonDocument.Parse(aJSON.TrimStart('\uFEFF'), options))
                {
                    return Convert(doc.RootElement);
                }
            }
            catch (JsonException e)
            {
                throw new Exception("JSON Parse: " + e.Message, e);
            }
        }

        private static JSONNode Convert(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONClass obj = new JSONClass();
                    // A repeated key keeps its last value.
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        obj.Add(property.Name, Convert(property.Value));
                    }
                    return obj;
                case JsonValueKind.Array:
                    JSONArray array = new JSONArray();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        array.Add(Convert(item));
                    }
                    return array;
                case JsonValueKind.String:
                    return new JSONData(element.GetString());
                case JsonValueKind.Number:
                    return new JSONData(element.GetRawText(), JSONNode.Kind.Number);
                case JsonValueKind.True:
                    return new JSONData(true);
                case JsonValueKind.False:
                    return new JSONData(false);
                default:
                    return new JSONData("", JSONNode.Kind.Null);
            }
        }
    }
}
