// Stand-in for the SimpleJSON library (its old API with JSONClass): nodes by key and by insertion index,
// values as strings, parsing through System.Text.Json and ToString() as JSON text.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
    public partial class JSONNode
    {
        public virtual string Value { get => ""; set { } }
        public virtual int Count => 0;
        public virtual JSONNode this[string key] { get => new JSONNode(); set { } }
        public virtual JSONNode this[int index] { get => new JSONNode(); set { } }
        public virtual void Add(string key, JSONNode item) { }
        public virtual void Add(JSONNode item) => Add("", item);

        public JSONClass AsObject => this as JSONClass;
        public JSONArray AsArray => this as JSONArray;
        public int AsInt => int.TryParse(Value, out int v) ? v : 0;

        public static implicit operator JSONNode(string s) => new JSONData(s);
        public static implicit operator string(JSONNode n) => n?.Value;

        public override string ToString() => JsonSerializer.Serialize(Value);

        public static JSONNode Parse(string text)
        {
            using JsonDocument doc = JsonDocument.Parse(text);
            return From(doc.RootElement);
        }

        static JSONNode From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONClass c = new JSONClass();
                    foreach (JsonProperty p in e.EnumerateObject()) c.Add(p.Name, From(p.Value));
                    return c;
                case JsonValueKind.Array:
                    JSONArray a = new JSONArray();
                    foreach (JsonElement x in e.EnumerateArray()) a.Add(From(x));
                    return a;
                case JsonValueKind.String: return new JSONData(e.GetString());
                case JsonValueKind.Null: return new JSONData("null");
                default: return new JSONData(e.GetRawText());
            }
        }
    }

    public partial class JSONData : JSONNode
    {
        string data;
        public JSONData(string s) { data = s; }
        public override string Value { get => data; set => data = value; }
    }

    public partial class JSONClass : JSONNode
    {
        readonly List<KeyValuePair<string, JSONNode>> items = new List<KeyValuePair<string, JSONNode>>();
        public override int Count => items.Count;
        public override JSONNode this[string key]
        {
            // A missing key gives a new empty node tied to nothing, so assigning into it is lost;
            // SimpleJSON instead gives a lazy creator that adds itself under that key once written
            // to.
            get { int i = items.FindIndex(p => p.Key == key); return i < 0 ? new JSONNode() : items[i].Value; }
            set { int i = items.FindIndex(p => p.Key == key); if (i < 0) items.Add(new(key, value)); else items[i] = new(key, value); }
        }
        public override JSONNode this[int index]
        {
            get => index >= 0 && index < items.Count ? items[index].Value : new JSONNode();
            set => items[index] = new(items[index].Key, value);
        }
        public override void Add(string key, JSONNode item) => this[key] = item;
        public override string ToString() => "{" + string.Join(",", items.Select(p => JsonSerializer.Serialize(p.Key) + ":" + p.Value.ToString())) + "}";
    }

    public partial class JSONArray : JSONNode
    {
        readonly List<JSONNode> items = new List<JSONNode>();
        public override int Count => items.Count;
        public override JSONNode this[int index]
        {
            get => index >= 0 && index < items.Count ? items[index] : new JSONNode();
            // An index out of range throws here, where SimpleJSON's JSONArray appends the value
            // instead.
            set => items[index] = value;
        }
        public override void Add(string key, JSONNode item) => items.Add(item);
        public override string ToString() => "[" + string.Join(",", items) + "]";
    }
}
