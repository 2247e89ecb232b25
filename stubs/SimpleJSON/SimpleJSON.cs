// SimpleJSON replacement: a small real JSON parser with the few JSONNode members that src/ calls (GetMovieData in Energy.cs).
// A missing key or index gives a null node: it converts to a null string, has Count 0, and indexing it gives null again,
// so that jsonNode[moviename].Count is 0 for a part of the text that has no such movie.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public class JSONNode
    {
        enum Kind { Null, Bool, Number, String, Array, Object }

        Kind kind;
        string text;                          // a string's value, a number's text, "true" or "false"
        List<JSONNode> items;                 // an array's items
        Dictionary<string, JSONNode> fields;  // an object's fields

        static readonly JSONNode Missing = new JSONNode { kind = Kind.Null };

        /// <summary>
        /// Read-only here, while SimpleJSON's indexers also set values. A missing key or index
        /// gives the one shared Missing node, where SimpleJSON gives a lazy node that adds itself
        /// when assigned.
        /// </summary>
        public JSONNode this[string key] =>
            kind == Kind.Object && fields.TryGetValue(key, out var node) ? node : Missing;

        public JSONNode this[int index] =>
            kind == Kind.Array && index >= 0 && index < items.Count ? items[index] : Missing;

        public int Count => kind == Kind.Array ? items.Count : kind == Kind.Object ? fields.Count : 0;

        public static implicit operator string(JSONNode node) =>
            node == null || node.kind == Kind.Null ? null
            : node.kind == Kind.Array || node.kind == Kind.Object ? node.ToString() : node.text;

        // The node as JSON text (what Debug.Log(jsonNode) prints).
        public override string ToString()
        {
            switch (kind)
            {
                case Kind.Null: return "null";
                case Kind.String: return Quote(text);
                case Kind.Array: return "[" + string.Join(",", items) + "]";
                case Kind.Object:
                    var parts = new List<string>();
                    foreach (var f in fields) parts.Add(Quote(f.Key) + ":" + f.Value.ToString());
                    return "{" + string.Join(",", parts) + "}";
                default: return text;
            }
        }

        static string Quote(string s)
        {
            var sb = new StringBuilder("\"");
            foreach (char c in s)
            {
                if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                else if (c == '\n') sb.Append("\\n");
                else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                else sb.Append(c);
            }
            return sb.Append('"').ToString();
        }

        // Empty or blank text gives the null node; text that is not JSON throws a FormatException.
        public static JSONNode Parse(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return Missing;
            int pos = 0;
            JSONNode node = ParseValue(json, ref pos);
            SkipSpace(json, ref pos);
            if (pos < json.Length) throw Error(json, pos, "end of text");
            return node;
        }

        static JSONNode ParseValue(string s, ref int pos)
        {
            SkipSpace(s, ref pos);
            if (pos >= s.Length) throw Error(s, pos, "a value");
            char c = s[pos];
            if (c == '{')
            {
                var node = new JSONNode { kind = Kind.Object, fields = new Dictionary<string, JSONNode>() };
                pos++;
                SkipSpace(s, ref pos);
                if (Peek(s, pos) == '}') { pos++; return node; }
                while (true)
                {
                    SkipSpace(s, ref pos);
                    if (Peek(s, pos) != '"') throw Error(s, pos, "a key");
                    string key = ParseString(s, ref pos);
                    SkipSpace(s, ref pos);
                    Expect(s, ref pos, ':');
                    node.fields[key] = ParseValue(s, ref pos);
                    SkipSpace(s, ref pos);
                    if (Peek(s, pos) == ',') { pos++; continue; }
                    Expect(s, ref pos, '}');
                    return node;
                }
            }
            if (c == '[')
            {
                var node = new JSONNode { kind = Kind.Array, items = new List<JSONNode>() };
                pos++;
                SkipSpace(s, ref pos);
                if (Peek(s, pos) == ']') { pos++; return node; }
                while (true)
                {
                    node.items.Add(ParseValue(s, ref pos));
                    SkipSpace(s, ref pos);
                    if (Peek(s, pos) == ',') { pos++; continue; }
                    Expect(s, ref pos, ']');
                    return node;
                }
            }
            if (c == '"') return new JSONNode { kind = Kind.String, text = ParseString(s, ref pos) };
            if (Word(s, ref pos, "true")) return new JSONNode { kind = Kind.Bool, text = "true" };
            if (Word(s, ref pos, "false")) return new JSONNode { kind = Kind.Bool, text = "false" };
            if (Word(s, ref pos, "null")) return new JSONNode { kind = Kind.Null };
            if (c == '-' || char.IsDigit(c))
            {
                int start = pos;
                pos++;
                while (pos < s.Length && (char.IsDigit(s[pos]) || "+-.eE".IndexOf(s[pos]) >= 0)) pos++;
                string number = s.Substring(start, pos - start);
                if (!double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                    throw Error(s, start, "a number");
                return new JSONNode { kind = Kind.Number, text = number };
            }
            throw Error(s, pos, "a value");
        }

        static string ParseString(string s, ref int pos)
        {
            var sb = new StringBuilder();
            pos++;   // the opening quote
            while (pos < s.Length)
            {
                char c = s[pos++];
                if (c == '"') return sb.ToString();
                if (c != '\\') { sb.Append(c); continue; }
                if (pos >= s.Length) break;
                char e = s[pos++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 't': sb.Append('\t'); break;
                    case 'r': sb.Append('\r'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        if (pos + 4 > s.Length || !int.TryParse(s.Substring(pos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out int code))
                            throw Error(s, pos, "four hex digits");
                        sb.Append((char)code);
                        pos += 4;
                        break;
                    default: sb.Append(e); break;   // \" \\ \/
                }
            }
            throw Error(s, pos, "a closing quote");
        }

        static char Peek(string s, int pos) => pos < s.Length ? s[pos] : '\0';

        static void SkipSpace(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
        }

        static void Expect(string s, ref int pos, char c)
        {
            if (Peek(s, pos) != c) throw Error(s, pos, "'" + c + "'");
            pos++;
        }

        static bool Word(string s, ref int pos, string word)
        {
            if (string.CompareOrdinal(s, pos, word, 0, word.Length) != 0) return false;
            pos += word.Length;
            return true;
        }

        static FormatException Error(string s, int pos, string expected) =>
            new FormatException("JSON: expected " + expected + " at " + pos + " in: " + s);
    }
}
