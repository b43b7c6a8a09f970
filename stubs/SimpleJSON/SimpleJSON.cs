// Stand-in for the SimpleJSON library: JSON nodes (object, array, value), a parser and a compact writer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text) { return JSONNode.Parse(text); }
    }

    /// <summary>
    /// Any JSON value. A missing key, and a JSON null, compare equal to null; reading them gives
    /// 0, false or "" (a string cast gives null), and writing through a missing key creates it.
    /// </summary>
    public abstract class JSONNode
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public virtual JSONNode this[string key] { get { return new JSONLazy(null, key); } set { } }
        public virtual JSONNode this[int index] { get { return new JSONLazy(null, null); } set { } }
        public virtual int Count { get { return 0; } }
        public virtual string Value { get { return ""; } set { } }
        internal virtual bool IsNull { get { return false; } }

        public virtual JSONArray AsArray { get { return this as JSONArray; } }
        public virtual JSONClass AsObject { get { return this as JSONClass; } }

        public virtual double AsDouble
        {
            get { double d; return double.TryParse(Value, NumberStyles.Float, Inv, out d) ? d : 0; }
            set { Set(value.ToString("R", Inv), JSONData.Kind.Number); }
        }
        public virtual int AsInt
        {
            get { int i; return int.TryParse(Value, NumberStyles.Integer, Inv, out i) ? i : (int)AsDouble; }
            set { Set(value.ToString(Inv), JSONData.Kind.Number); }
        }
        public virtual float AsFloat
        {
            get { return (float)AsDouble; }
            set { Set(value.ToString("R", Inv), JSONData.Kind.Number); }
        }
        public virtual bool AsBool
        {
            // SimpleJSON's AsBool takes any non-empty text other than "false" as true, but here
            // only "true" or a non-zero number is true: "yes" and "0" both read as false in this
            // stub, while in SimpleJSON both read as true.
            get { string v = Value; return string.Equals(v, "true", StringComparison.OrdinalIgnoreCase) || AsDouble != 0; }
            set { Set(value ? "true" : "false", JSONData.Kind.Bool); }
        }

        /// <summary>Replaces this value in place (values, missing keys); containers ignore it.</summary>
        internal virtual void Set(string value, JSONData.Kind kind) { }

        public virtual IEnumerator<JSONNode> GetEnumerator() { yield break; }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }
        internal abstract void Write(StringBuilder sb);

        public static implicit operator JSONNode(string s) { return s == null ? new JSONData(null, JSONData.Kind.Null) : new JSONData(s, JSONData.Kind.String); }
        public static implicit operator JSONNode(int n) { return new JSONData(n.ToString(Inv), JSONData.Kind.Number); }
        public static implicit operator JSONNode(float n) { return new JSONData(n.ToString("R", Inv), JSONData.Kind.Number); }
        public static implicit operator JSONNode(double n) { return new JSONData(n.ToString("R", Inv), JSONData.Kind.Number); }
        public static implicit operator JSONNode(bool b) { return new JSONData(b ? "true" : "false", JSONData.Kind.Bool); }
        public static implicit operator string(JSONNode d) { return IsNullish(d) ? null : d.Value; }

        static bool IsNullish(JSONNode n) { return ReferenceEquals(n, null) || n.IsNull; }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            string s = b as string;
            if (s != null)
                return !ReferenceEquals(a, null) && (a is JSONData) && (a.IsNull ? s == "null" : a.Value == s);
            if (ReferenceEquals(b, null) || b is JSONNode) return IsNullish(a) && IsNullish(b as JSONNode);
            return false;
        }
        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
        public override bool Equals(object obj) { return this == obj; }
        public override int GetHashCode() { return base.GetHashCode(); }

        // ---- writer ----
        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        // ---- parser ----
        /// <summary>Parses JSON text. Empty or blank text gives null; malformed text throws FormatException.</summary>
        public static JSONNode Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            int pos = 0;
            JSONNode result = ParseValue(text, ref pos);
            SkipSpace(text, ref pos);
            if (pos < text.Length) throw Error(text, pos);
            return result;
        }

        static Exception Error(string text, int pos)
        {
            return new FormatException("JSON parse error at position " + pos);
        }

        static void SkipSpace(string t, ref int p)
        {
            while (p < t.Length && char.IsWhiteSpace(t[p])) p++;
        }

        static void Expect(string t, ref int p, char c)
        {
            SkipSpace(t, ref p);
            if (p >= t.Length || t[p] != c) throw Error(t, p);
            p++;
        }

        static JSONNode ParseValue(string t, ref int p)
        {
            SkipSpace(t, ref p);
            if (p >= t.Length) throw Error(t, p);
            char c = t[p];
            if (c == '{')
            {
                JSONClass obj = new JSONClass();
                p++;
                SkipSpace(t, ref p);
                if (p < t.Length && t[p] == '}') { p++; return obj; }
                while (true)
                {
                    SkipSpace(t, ref p);
                    if (p >= t.Length || t[p] != '"') throw Error(t, p);
                    string key = ParseString(t, ref p);
                    Expect(t, ref p, ':');
                    obj[key] = ParseValue(t, ref p);
                    SkipSpace(t, ref p);
                    if (p < t.Length && t[p] == ',') { p++; continue; }
                    Expect(t, ref p, '}');
                    return obj;
                }
            }
            if (c == '[')
            {
                JSONArray arr = new JSONArray();
                p++;
                SkipSpace(t, ref p);
                if (p < t.Length && t[p] == ']') { p++; return arr; }
                while (true)
                {
                    arr.Add(ParseValue(t, ref p));
                    SkipSpace(t, ref p);
                    if (p < t.Length && t[p] == ',') { p++; continue; }
                    Expect(t, ref p, ']');
                    return arr;
                }
            }
            if (c == '"') return new JSONData(ParseString(t, ref p), JSONData.Kind.String);
            int start = p;
            while (p < t.Length && (char.IsLetterOrDigit(t[p]) || t[p] == '-' || t[p] == '+' || t[p] == '.')) p++;
            string word = t.Substring(start, p - start);
            if (word == "true" || word == "false") return new JSONData(word, JSONData.Kind.Bool);
            if (word == "null") return new JSONData(null, JSONData.Kind.Null);
            double d;
            if (word.Length > 0 && (char.IsDigit(word[0]) || word[0] == '-') && char.IsDigit(word[word.Length - 1])
                && double.TryParse(word, NumberStyles.Float, Inv, out d))
                return new JSONData(word, JSONData.Kind.Number);
            // Any other bare word throws here, as in {"a":yes}, while SimpleJSON's parser reads
            // unquoted text as a string value.
            throw Error(t, start);
        }

        static string ParseString(string t, ref int p)
        {
            p++; // opening quote
            StringBuilder sb = new StringBuilder();
            while (true)
            {
                if (p >= t.Length) throw Error(t, p);
                char c = t[p++];
                if (c == '"') return sb.ToString();
                if (c != '\\') { sb.Append(c); continue; }
                if (p >= t.Length) throw Error(t, p);
                char e = t[p++];
                switch (e)
                {
                    case '"': case '\\': case '/': sb.Append(e); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        int code;
                        if (p + 4 > t.Length || !int.TryParse(t.Substring(p, 4), NumberStyles.HexNumber, Inv, out code))
                            throw Error(t, p);
                        sb.Append((char)code);
                        p += 4;
                        break;
                    default: throw Error(t, p - 1);
                }
            }
        }
    }

    /// <summary>A string, number, true/false or null.</summary>
    public class JSONData : JSONNode
    {
        internal enum Kind { String, Number, Bool, Null }
        string _value;
        Kind _kind;

        internal JSONData(string value, Kind kind) { _value = value; _kind = kind; }

        internal override bool IsNull { get { return _kind == Kind.Null; } }
        public override string Value
        {
            get { return _value ?? ""; }
            set { Set(value, value == null ? Kind.Null : Kind.String); }
        }
        internal override void Set(string value, Kind kind) { _value = value; _kind = kind; }

        // A JSON null read as a list or object reads as an empty one.
        public override JSONArray AsArray { get { return IsNull ? new JSONArray() : null; } }
        /// <summary>
        /// The empty container that this and AsArray above make for a JSON null is new and not
        /// attached, so whatever is added to it is not stored in the parent; in SimpleJSON a value
        /// node read this way gives null.
        /// </summary>
        public override JSONClass AsObject { get { return IsNull ? new JSONClass() : null; } }

        internal override void Write(StringBuilder sb)
        {
            if (_kind == Kind.String) WriteString(sb, _value);
            else if (_kind == Kind.Null) sb.Append("null");
            else if (_kind == Kind.Bool) sb.Append(_value);
            else
            {
                double d;
                bool finite = double.TryParse(_value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && !double.IsNaN(d) && !double.IsInfinity(d);
                sb.Append(finite ? _value : "null");
            }
        }
    }

    /// <summary>A JSON object; keys keep their first insertion order.</summary>
    public class JSONClass : JSONNode
    {
        readonly Dictionary<string, JSONNode> _dict = new Dictionary<string, JSONNode>();
        readonly List<string> _keys = new List<string>();

        public override JSONNode this[string key]
        {
            get { JSONNode n; return _dict.TryGetValue(key, out n) ? n : new JSONLazy(this, key); }
            set
            {
                if (!_dict.ContainsKey(key)) _keys.Add(key);
                _dict[key] = ReferenceEquals(value, null) ? new JSONData(null, JSONData.Kind.Null) : value;
            }
        }
        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < _keys.Count ? _dict[_keys[index]] : new JSONLazy(null, null); }
            set { if (index >= 0 && index < _keys.Count) this[_keys[index]] = value; }
        }
        public override int Count { get { return _keys.Count; } }

        public void Add(string key, JSONNode node) { this[key] = node; }
        public IEnumerable<string> GetKeys() { return new List<string>(_keys); }

        public override IEnumerator<JSONNode> GetEnumerator()
        {
            foreach (string k in new List<string>(_keys)) yield return _dict[k];
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < _keys.Count; i++)
            {
                if (i > 0) sb.Append(',');
                WriteString(sb, _keys[i]);
                sb.Append(':');
                _dict[_keys[i]].Write(sb);
            }
            sb.Append('}');
        }
    }

    /// <summary>A JSON array.</summary>
    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> _list = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < _list.Count ? _list[index] : new JSONLazy(this, null); }
            set
            {
                JSONNode v = ReferenceEquals(value, null) ? new JSONData(null, JSONData.Kind.Null) : value;
                if (index >= 0 && index < _list.Count) _list[index] = v; else _list.Add(v);
            }
        }
        public override int Count { get { return _list.Count; } }

        public void Add(JSONNode node) { this[-1] = node; }

        public override IEnumerator<JSONNode> GetEnumerator()
        {
            foreach (JSONNode n in _list.ToArray()) yield return n;
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < _list.Count; i++)
            {
                if (i > 0) sb.Append(',');
                _list[i].Write(sb);
            }
            sb.Append(']');
        }
    }

    /// <summary>
    /// What a missing key or index reads as. Equal to null and empty; assigning through it (a value,
    /// a child key, or reading it AsArray/AsObject) creates it in its parent.
    /// </summary>
    internal sealed class JSONLazy : JSONNode
    {
        JSONNode _parent;
        readonly string _key;
        JSONNode _made;

        internal JSONLazy(JSONNode parent, string key) { _parent = parent; _key = key; }

        internal override bool IsNull { get { return true; } }

        void Attach(JSONNode node)
        {
            _made = node;
            JSONLazy lazyParent = _parent as JSONLazy;
            JSONNode parent = !ReferenceEquals(lazyParent, null) ? lazyParent.MakeObject() : _parent;
            if (parent is JSONClass) parent[_key] = node;
            else if (parent is JSONArray) ((JSONArray)parent).Add(node);
        }

        JSONNode MakeObject()
        {
            if (!(_made is JSONClass)) Attach(new JSONClass());
            return _made;
        }

        public override JSONNode this[string key]
        {
            get { return !ReferenceEquals(_made, null) ? _made[key] : new JSONLazy(this, key); }
            set { MakeObject()[key] = value; }
        }
        public override string Value
        {
            get { return !ReferenceEquals(_made, null) ? _made.Value : ""; }
            set { Set(value, value == null ? JSONData.Kind.Null : JSONData.Kind.String); }
        }
        internal override void Set(string value, JSONData.Kind kind)
        {
            if (_made is JSONData) _made.Set(value, kind); else Attach(new JSONData(value, kind));
        }
        public override JSONArray AsArray
        {
            get { if (!(_made is JSONArray)) Attach(new JSONArray()); return (JSONArray)_made; }
        }
        public override JSONClass AsObject { get { return (JSONClass)MakeObject(); } }

        internal override void Write(StringBuilder sb) { sb.Append("null"); }
    }
}
