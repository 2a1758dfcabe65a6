// Stand-in for the SimpleJSON library the game calls: only the members the game uses, written from
// its callers. Parsing and writing are handed on to System.Text.Json (JsonDocument, Utf8JsonWriter).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        static readonly JsonDocumentOptions Options = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip,
        };

        /// <summary>
        /// Parses JSON text into a tree of nodes. Null or blank text gives a missing node (every
        /// read on it gives null, false, 0 or an empty array); malformed text throws JsonException.
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON))
            {
                return JSONValue.Missing;
            }
            using (JsonDocument document = JsonDocument.Parse(aJSON, Options))
            {
                return FromElement(document.RootElement);
            }
        }

        static JSONNode FromElement(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONClass obj = new JSONClass();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        obj[property.Name] = FromElement(property.Value);
                    }
                    return obj;
                case JsonValueKind.Array:
                    JSONArray array = new JSONArray();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        array.Add(FromElement(item));
                    }
                    return array;
                case JsonValueKind.String:
                    return new JSONValue(JSONValue.Kind.String, element.GetString());
                case JsonValueKind.Number:
                    return new JSONValue(JSONValue.Kind.Number, element.GetRawText());
                case JsonValueKind.True:
                    return new JSONValue(JSONValue.Kind.Bool, "true");
                case JsonValueKind.False:
                    return new JSONValue(JSONValue.Kind.Bool, "false");
                default:
                    return new JSONValue(JSONValue.Kind.Null, null);
            }
        }
    }

    /// <summary>
    /// Any JSON value. Reads never throw: a missing key or index gives a missing node whose string
    /// is null, AsBool false, AsInt 0 and AsArray an empty array. Writes go only to JSONClass
    /// (string indexer) and JSONArray (Add, int indexer); on other nodes they throw.
    /// </summary>
    public abstract class JSONNode
    {
        internal JSONNode() { }

        public virtual JSONNode this[string aKey]
        {
            get { return JSONValue.Missing; }
            set { throw new InvalidOperationException("Not a JSON object: " + this); }
        }

        public virtual JSONNode this[int aIndex]
        {
            get { return JSONValue.Missing; }
            set { throw new InvalidOperationException("Not a JSON array: " + this); }
        }

        public virtual int Count { get { return 0; } }

        public virtual void Add(JSONNode aItem)
        {
            throw new InvalidOperationException("Not a JSON array: " + this);
        }

        /// <summary>The text of a string, number ("2") or bool ("true"); null for anything else.</summary>
        public virtual string Value { get { return null; } }

        public bool AsBool
        {
            get { bool result; return bool.TryParse(Value, out result) && result; }
        }

        public int AsInt
        {
            get
            {
                int result;
                if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                {
                    return result;
                }
                double number;
                if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out number)
                    && number >= int.MinValue && number <= int.MaxValue)
                {
                    return (int)number;
                }
                return 0;
            }
        }

        /// <summary>This node if it is an array, otherwise a new empty array.</summary>
        public JSONArray AsArray
        {
            get { return this as JSONArray ?? new JSONArray(); }
        }

        internal abstract void WriteTo(Utf8JsonWriter writer);

        /// <summary>Compact JSON text.</summary>
        public override string ToString()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                JsonWriterOptions options = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options))
                {
                    WriteTo(writer);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static implicit operator string(JSONNode d)
        {
            return d == null ? null : d.Value;
        }

        public static implicit operator JSONNode(string s)
        {
            return new JSONValue(s == null ? JSONValue.Kind.Null : JSONValue.Kind.String, s);
        }

        /// <summary>Reference equality, except that a missing node also equals null.</summary>
        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (b == null) return a is JSONValue v && v.kind == JSONValue.Kind.Missing;
            if (ReferenceEquals(a, null)) return b is JSONValue w && w.kind == JSONValue.Kind.Missing;
            return false;
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> items = new List<JSONNode>();

        /// <summary>Out-of-range reads give a missing node; out-of-range writes append.</summary>
        public override JSONNode this[int aIndex]
        {
            get { return aIndex >= 0 && aIndex < items.Count ? items[aIndex] : JSONValue.Missing; }
            set
            {
                if (aIndex >= 0 && aIndex < items.Count) items[aIndex] = value ?? JSONValue.Null;
                else Add(value);
            }
        }

        public override int Count { get { return items.Count; } }

        public override void Add(JSONNode aItem)
        {
            items.Add(aItem ?? JSONValue.Null);
        }

        internal override void WriteTo(Utf8JsonWriter writer)
        {
            writer.WriteStartArray();
            foreach (JSONNode item in items) item.WriteTo(writer);
            writer.WriteEndArray();
        }
    }

    public class JSONClass : JSONNode
    {
        // Keeps the keys in the order they were first set, so ToString writes them in that order.
        readonly OrderedDictionary<string, JSONNode> members = new OrderedDictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode result;
                return aKey != null && members.TryGetValue(aKey, out result) ? result : JSONValue.Missing;
            }
            set { members[aKey] = value ?? JSONValue.Null; }
        }

        public override int Count { get { return members.Count; } }

        internal override void WriteTo(Utf8JsonWriter writer)
        {
            writer.WriteStartObject();
            foreach (KeyValuePair<string, JSONNode> member in members)
            {
                writer.WritePropertyName(member.Key);
                member.Value.WriteTo(writer);
            }
            writer.WriteEndObject();
        }
    }

    /// <summary>A string, number, bool, JSON null, or a missing key or index.</summary>
    internal sealed class JSONValue : JSONNode
    {
        internal enum Kind { Missing, Null, String, Number, Bool }

        internal static readonly JSONValue Missing = new JSONValue(Kind.Missing, null);
        internal static readonly JSONValue Null = new JSONValue(Kind.Null, null);

        internal readonly Kind kind;
        readonly string text;

        internal JSONValue(Kind kind, string text)
        {
            this.kind = kind;
            this.text = text;
        }

        public override string Value { get { return text; } }

        internal override void WriteTo(Utf8JsonWriter writer)
        {
            switch (kind)
            {
                case Kind.String: writer.WriteStringValue(text); break;
                case Kind.Number: writer.WriteRawValue(text); break;
                case Kind.Bool: writer.WriteBooleanValue(text == "true"); break;
                default: writer.WriteNullValue(); break;
            }
        }
    }
}
