// Stand-in for SimpleJSON (the JSONNode / JSONArray / JSONClass / JSONData version). Not the real
// plug-in: the parsing and writing are handed to Newtonsoft.Json; the nodes behave as SimpleJSON's do.
// A missing key or index gives a node that equals null and reads as "" / 0 / false, and assigning to
// it adds it to its parent. Values keep their text, so AsInt and AsFloat read numbers whether the
// file holds them as numbers or as numeric strings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public class JSONNode
    {
        public virtual JSONNode this[int aIndex] { get { return null; } set { } }
        public virtual JSONNode this[string aKey] { get { return null; } set { } }
        public virtual string Value { get { return ""; } set { } }
        public virtual int Count { get { return 0; } }
        public virtual IEnumerable<JSONNode> Childs { get { yield break; } }
        public virtual void Add(string aKey, JSONNode aItem) { }
        public void Add(JSONNode aItem) { Add("", aItem); }

        public virtual int AsInt
        {
            get
            {
                if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return i;
                // A number written with a fraction is cut toward zero here: "2.7" gives 2 and
                // "-2.7" gives -2. SimpleJSON's own AsInt returns 0 for any text that int.TryParse
                // rejects.
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (int)d : 0;
            }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }
        public virtual float AsFloat
        {
            get { return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0f; }
            set { Value = value.ToString("R", CultureInfo.InvariantCulture); }
        }
        public virtual bool AsBool
        {
            // Besides "true" and "false" in any case, any text other than empty and "0" reads as
            // true here, so "0" gives false and "no" gives true. SimpleJSON's own AsBool treats
            // "0" as true, like any other non-empty text.
            get { return bool.TryParse(Value, out bool b) ? b : !string.IsNullOrEmpty(Value) && Value != "0"; }
            set { Value = value ? "true" : "false"; }
        }

        /// <summary>The node written as JSON text.</summary>
        public override string ToString() { return ToToken().ToString(Formatting.None); }

        internal virtual JToken ToToken() { return JValue.CreateNull(); }

        /// <summary>The JSON text as nodes; null for empty or malformed text.</summary>
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON)) return null;
            try
            {
                using (var reader = new JsonTextReader(new System.IO.StringReader(aJSON)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Decimal })
                    return FromToken(JToken.ReadFrom(reader));
            }
            catch (JsonReaderException)
            {
                // Malformed text gives null here instead of an exception. SimpleJSON's own parser
                // throws on some malformed text, such as unbalanced brackets.
                return null;
            }
        }

        internal static JSONNode FromToken(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var obj = new JSONClass();
                    foreach (var p in ((JObject)token).Properties()) obj.Add(p.Name, FromToken(p.Value));
                    return obj;
                case JTokenType.Array:
                    var array = new JSONArray();
                    foreach (var item in (JArray)token) array.Add(FromToken(item));
                    return array;
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return new JSONData(null, JTokenType.Null);
                case JTokenType.Boolean:
                    return new JSONData((bool)token ? "true" : "false", JTokenType.Boolean);
                case JTokenType.Integer:
                case JTokenType.Float:
                    return new JSONData(Convert.ToString(((JValue)token).Value, CultureInfo.InvariantCulture), JTokenType.Float);
                default:
                    return new JSONData(Convert.ToString(((JValue)token).Value, CultureInfo.InvariantCulture), JTokenType.String);
            }
        }

        public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }

        /// <summary>A missing node (and JSON null) equals null, as in SimpleJSON.</summary>
        public static bool operator ==(JSONNode a, object b)
        {
            if (b == null && (ReferenceEquals(a, null) || a is JSONLazyCreator || (a is JSONData d && d.IsNull))) return true;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
        public override bool Equals(object obj) { return ReferenceEquals(this, obj); }
        public override int GetHashCode() { return base.GetHashCode(); }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> m_List = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get { return aIndex < 0 || aIndex >= m_List.Count ? new JSONLazyCreator(this) : m_List[aIndex]; }
            set
            {
                if (aIndex < 0 || aIndex >= m_List.Count) m_List.Add(value);
                else m_List[aIndex] = value;
            }
        }
        public override JSONNode this[string aKey] { get { return new JSONLazyCreator(this); } set { m_List.Add(value); } }
        public override int Count { get { return m_List.Count; } }
        public override IEnumerable<JSONNode> Childs { get { return m_List.ToArray(); } }
        public override void Add(string aKey, JSONNode aItem) { m_List.Add(aItem); }
        internal override JToken ToToken() { return new JArray(m_List.Select(n => n.ToToken())); }
    }

    public class JSONClass : JSONNode
    {
        readonly List<KeyValuePair<string, JSONNode>> m_Dict = new List<KeyValuePair<string, JSONNode>>();

        int IndexOf(string key) { return m_Dict.FindIndex(p => p.Key == key); }

        public override JSONNode this[string aKey]
        {
            get { int i = IndexOf(aKey); return i < 0 ? new JSONLazyCreator(this, aKey) : m_Dict[i].Value; }
            set { Add(aKey, value); }
        }
        public override JSONNode this[int aIndex]
        {
            get { return aIndex < 0 || aIndex >= m_Dict.Count ? null : m_Dict[aIndex].Value; }
            set { if (aIndex >= 0 && aIndex < m_Dict.Count) m_Dict[aIndex] = new KeyValuePair<string, JSONNode>(m_Dict[aIndex].Key, value); }
        }
        public override int Count { get { return m_Dict.Count; } }
        public override IEnumerable<JSONNode> Childs { get { return m_Dict.Select(p => p.Value).ToArray(); } }

        public override void Add(string aKey, JSONNode aItem)
        {
            if (string.IsNullOrEmpty(aKey)) aKey = Guid.NewGuid().ToString();
            int i = IndexOf(aKey);
            if (i >= 0) m_Dict[i] = new KeyValuePair<string, JSONNode>(aKey, aItem);
            else m_Dict.Add(new KeyValuePair<string, JSONNode>(aKey, aItem));
        }

        internal override JToken ToToken()
        {
            var obj = new JObject();
            foreach (var p in m_Dict) obj[p.Key] = p.Value == null ? JValue.CreateNull() : p.Value.ToToken();
            return obj;
        }
    }

    /// <summary>A value: its text, and what it was in the JSON text (string, number, bool or null).</summary>
    public class JSONData : JSONNode
    {
        string m_Data;
        JTokenType m_Type;

        public JSONData(string aData) : this(aData, JTokenType.String) { }
        public JSONData(int aData) : this(aData.ToString(CultureInfo.InvariantCulture), JTokenType.Float) { }
        public JSONData(float aData) : this(aData.ToString("R", CultureInfo.InvariantCulture), JTokenType.Float) { }
        public JSONData(bool aData) : this(aData ? "true" : "false", JTokenType.Boolean) { }
        internal JSONData(string aData, JTokenType type) { m_Data = aData; m_Type = aData == null ? JTokenType.Null : type; }

        internal bool IsNull { get { return m_Type == JTokenType.Null; } }

        public override string Value
        {
            get { return m_Data ?? "null"; }
            set { m_Data = value; m_Type = value == null ? JTokenType.Null : JTokenType.String; }
        }

        internal override JToken ToToken()
        {
            switch (m_Type)
            {
                case JTokenType.Null: return JValue.CreateNull();
                case JTokenType.Boolean: return new JValue(AsBool);
                case JTokenType.Float:
                    if (long.TryParse(m_Data, NumberStyles.Integer, CultureInfo.InvariantCulture, out long l)) return new JValue(l);
                    if (decimal.TryParse(m_Data, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal m)) return new JValue(m);
                    return new JValue(m_Data);
                default: return new JValue(m_Data);
            }
        }
    }

    /// <summary>What a missing key or index gives: empty, equal to null; assigning to it adds it to its parent.</summary>
    internal class JSONLazyCreator : JSONNode
    {
        JSONNode m_Node;
        readonly string m_Key;

        public JSONLazyCreator(JSONNode aNode) { m_Node = aNode; }
        public JSONLazyCreator(JSONNode aNode, string aKey) { m_Node = aNode; m_Key = aKey; }

        void Set(JSONNode aVal)
        {
            if (m_Key == null) m_Node.Add(aVal);
            else m_Node.Add(m_Key, aVal);
            m_Node = null;
        }

        public override JSONNode this[int aIndex]
        {
            get { return new JSONLazyCreator(this); }
            set { var tmp = new JSONArray(); tmp.Add(value); Set(tmp); }
        }
        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this, aKey); }
            set { var tmp = new JSONClass(); tmp.Add(aKey, value); Set(tmp); }
        }
        public override void Add(string aKey, JSONNode aItem)
        {
            JSONNode tmp = string.IsNullOrEmpty(aKey) ? new JSONArray() : (JSONNode)new JSONClass();
            tmp.Add(aKey, aItem);
            Set(tmp);
        }
        public override string Value { get { return ""; } set { Set(new JSONData(value)); } }
        public override int AsInt { get { return 0; } set { Set(new JSONData(value)); } }
        public override float AsFloat { get { return 0f; } set { Set(new JSONData(value)); } }
        public override bool AsBool { get { return false; } set { Set(new JSONData(value)); } }
        public override string ToString() { return ""; }
        internal override JToken ToToken() { return JValue.CreateNull(); }
    }

    public static class JSON
    {
        public static JSONNode Parse(string aJSON) { return JSONNode.Parse(aJSON); }
    }
}
