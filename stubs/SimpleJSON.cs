// Stand-in for SimpleJSON: JSON.Parse and JSONNode over System.Text.Json.Nodes.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public static class JSON
    {
        static readonly JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

        public static JSONNode Parse(string json) =>
            string.IsNullOrWhiteSpace(json) ? null : new JSONNode(JsonNode.Parse(json, null, options), null, null, -1);
    }

    // A node remembers where it sits (parent + key or index), so a missing node can be created when written to.
    public class JSONNode
    {
        JsonNode node;
        readonly JSONNode parent;
        readonly string key;
        readonly int index;

        internal JSONNode(JsonNode node, JSONNode parent, string key, int index)
        {
            this.node = node;
            this.parent = parent;
            this.key = key;
            this.index = index;
        }

        /// <summary>
        /// A missing key gives a non-null node here, so comparing it with null is false, unlike
        /// SimpleJSON, whose missing nodes compare equal to null.
        /// </summary>
        public JSONNode this[string aKey] =>
            new JSONNode(node is JsonObject o && o.TryGetPropertyValue(aKey, out JsonNode v) ? v : null, this, aKey, -1);

        public JSONNode this[int aIndex] =>
            new JSONNode(node is JsonArray a && aIndex >= 0 && aIndex < a.Count ? a[aIndex] : null, this, null, aIndex);

        public int Count => node is JsonArray a ? a.Count : node is JsonObject o ? o.Count : 0;

        public int AsInt
        {
            get {
                if (node is not JsonValue v) return 0;
                if (v.TryGetValue(out int i)) return i;
                if (v.TryGetValue(out double d)) return (int)d;
                if (v.TryGetValue(out string s) && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return (int)d;
                return 0;
            }
            set => Set(JsonValue.Create(value));
        }

        public bool AsBool
        {
            get {
                if (node is not JsonValue v) return false;
                if (v.TryGetValue(out bool b)) return b;
                if (v.TryGetValue(out double d)) return d != 0;
                if (v.TryGetValue(out string s)) return bool.TryParse(s, out b) ? b : s.Length > 0;
                return false;
            }
            set => Set(JsonValue.Create(value));
        }

        void Set(JsonNode value)
        {
            node = value;
            if (parent == null) return;
            JsonNode container = parent.Container(key != null);
            if (container is JsonObject o) {
                o[key] = value;
            } else {
                var a = (JsonArray)container;
                while (a.Count <= index) a.Add(null);
                a[index] = value;
            }
        }

        // The parent's underlying object or array, created (and written into its own parent) if missing.
        JsonNode Container(bool wantObject)
        {
            if (wantObject ? node is JsonObject : node is JsonArray) return node;
            Set(wantObject ? new JsonObject() : new JsonArray());
            return node;
        }

        public override string ToString() => node == null ? "" : node.ToJsonString();
    }
}
