// Stand-in for the SimpleJSON library: a small JSON tree with lazy nodes for missing keys, written from its callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON {
	public class JSONNode {
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		public virtual JSONNode this[string key] {
			get { return new JSONLazyCreator(null, key, -1); }
			set { }
		}

		public virtual JSONNode this[int index] {
			get { return new JSONLazyCreator(null, null, index); }
			set { }
		}

		public virtual int Count { get { return 0; } }

		// The bare text of the node: the value of a string or number, null for a JSON null or a missing node.
		public virtual string Value { get { return ToString(); } }

		// Sets the node to a string (quoted) or number (not quoted) value; only value and lazy nodes take it.
		internal virtual void Set(string value, bool quoted) { }

		internal virtual bool IsNull { get { return false; } }

		public int AsInt {
			get {
				string v = Value;
				int i;
				double d;
				if (int.TryParse(v, NumberStyles.Integer, Inv, out i)) return i;
				if (double.TryParse(v, NumberStyles.Float, Inv, out d)) return (int)d;
				return 0;
			}
			set { Set(value.ToString(Inv), false); }
		}

		public float AsFloat {
			get {
				float f;
				return float.TryParse(Value, NumberStyles.Float, Inv, out f) ? f : 0f;
			}
			set { Set(value.ToString("R", Inv), false); }
		}

		public override string ToString() {
			StringBuilder sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}

		internal virtual void Write(StringBuilder sb) { }

		internal static JSONNode Stored(JSONNode n) {
			return (n is null || n is JSONLazyCreator) ? new JSONData(null, false) : n;
		}

		public static implicit operator string(JSONNode n) {
			return n is null ? null : n.Value;
		}

		public static implicit operator JSONNode(string s) {
			return new JSONData(s, s != null);
		}

		/// <summary>
		/// Two data nodes compare equal here when their text and quoting match, and a JSON null
		/// equals null. SimpleJSON's own == compares nodes by reference, apart from a missing node
		/// against null.
		/// </summary>
		public static bool operator ==(JSONNode a, object b) {
			if (ReferenceEquals(a, b)) return true;
			bool aNull = a is null || a.IsNull;
			JSONNode bn = b as JSONNode;
			bool bNull = b is null || (bn is not null && bn.IsNull);
			if (aNull || bNull) return aNull && bNull;
			JSONData ad = a as JSONData, bd = b as JSONData;
			return ad is not null && bd is not null && ad.quoted == bd.quoted && ad.value == bd.value;
		}

		public static bool operator !=(JSONNode a, object b) {
			return !(a == b);
		}

		public override bool Equals(object obj) {
			return this == obj;
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		public static JSONNode Parse(string text) {
			if (text == null || text.Trim().Length == 0) return null;
			int pos = 0;
			JSONNode n = ParseValue(text, ref pos);
			SkipWhite(text, ref pos);
			if (pos < text.Length) throw new FormatException("JSON: unexpected '" + text[pos] + "' at " + pos);
			return n;
		}

		static void SkipWhite(string s, ref int pos) {
			while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
		}

		static JSONNode ParseValue(string s, ref int pos) {
			SkipWhite(s, ref pos);
			if (pos >= s.Length) throw new FormatException("JSON: unexpected end");
			char c = s[pos];
			if (c == '{') {
				JSONClass obj = new JSONClass();
				pos++;
				SkipWhite(s, ref pos);
				if (pos < s.Length && s[pos] == '}') { pos++; return obj; }
				while (true) {
					SkipWhite(s, ref pos);
					string key = pos < s.Length && s[pos] == '"' ? ParseString(s, ref pos) : ParseToken(s, ref pos);
					SkipWhite(s, ref pos);
					Expect(s, ref pos, ':');
					obj[key] = ParseValue(s, ref pos);
					SkipWhite(s, ref pos);
					if (pos < s.Length && s[pos] == ',') { pos++; continue; }
					Expect(s, ref pos, '}');
					return obj;
				}
			}
			if (c == '[') {
				JSONArray arr = new JSONArray();
				pos++;
				SkipWhite(s, ref pos);
				if (pos < s.Length && s[pos] == ']') { pos++; return arr; }
				while (true) {
					arr[arr.Count] = ParseValue(s, ref pos);
					SkipWhite(s, ref pos);
					if (pos < s.Length && s[pos] == ',') { pos++; continue; }
					Expect(s, ref pos, ']');
					return arr;
				}
			}
			if (c == '"') return new JSONData(ParseString(s, ref pos), true);
			string tok = ParseToken(s, ref pos);
			if (tok == "null") return new JSONData(null, false);
			double d;
			bool number = tok == "true" || tok == "false" || double.TryParse(tok, NumberStyles.Float, Inv, out d);
			return new JSONData(tok, !number);
		}

		static void Expect(string s, ref int pos, char c) {
			if (pos >= s.Length || s[pos] != c) throw new FormatException("JSON: expected '" + c + "' at " + pos);
			pos++;
		}

		static string ParseToken(string s, ref int pos) {
			int start = pos;
			while (pos < s.Length && ",:]}".IndexOf(s[pos]) < 0 && !char.IsWhiteSpace(s[pos])) pos++;
			if (pos == start) throw new FormatException("JSON: unexpected character at " + pos);
			return s.Substring(start, pos - start);
		}

		static string ParseString(string s, ref int pos) {
			StringBuilder sb = new StringBuilder();
			pos++;
			while (true) {
				if (pos >= s.Length) throw new FormatException("JSON: unterminated string");
				char c = s[pos++];
				if (c == '"') return sb.ToString();
				if (c != '\\') { sb.Append(c); continue; }
				if (pos >= s.Length) throw new FormatException("JSON: unterminated string");
				char e = s[pos++];
				switch (e) {
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u':
						sb.Append((char)int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber, Inv));
						pos += 4;
						break;
					default: sb.Append(e); break;
				}
			}
		}

		internal static void WriteString(StringBuilder sb, string v) {
			sb.Append('"');
			foreach (char c in v) {
				switch (c) {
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
	}

	// An object: keys kept in the order they were first set.
	public class JSONClass : JSONNode {
		readonly List<string> keys = new List<string>();
		readonly Dictionary<string, JSONNode> values = new Dictionary<string, JSONNode>();

		public JSONClass() { }

		public override JSONNode this[string key] {
			get {
				JSONNode n;
				return values.TryGetValue(key, out n) ? n : new JSONLazyCreator(this, key, -1);
			}
			set {
				if (!values.ContainsKey(key)) keys.Add(key);
				values[key] = Stored(value);
			}
		}

		public override JSONNode this[int index] {
			get { return index >= 0 && index < keys.Count ? values[keys[index]] : base[index]; }
			set { if (index >= 0 && index < keys.Count) values[keys[index]] = Stored(value); }
		}

		public override int Count { get { return keys.Count; } }

		public string getKeyAt(int index) {
			return keys[index];
		}

		// Merges the keys of a parsed object into this one; its keys win over existing ones.
		public void AppendParse(string text) {
			JSONClass other = Parse(text) as JSONClass;
			if (other == null) return;
			foreach (string k in other.keys) this[k] = other.values[k];
		}

		internal override void Write(StringBuilder sb) {
			sb.Append('{');
			for (int i = 0; i < keys.Count; i++) {
				if (i > 0) sb.Append(',');
				WriteString(sb, keys[i]);
				sb.Append(':');
				values[keys[i]].Write(sb);
			}
			sb.Append('}');
		}
	}

	public class JSONArray : JSONNode {
		readonly List<JSONNode> list = new List<JSONNode>();

		public override JSONNode this[int index] {
			get { return index >= 0 && index < list.Count ? list[index] : new JSONLazyCreator(this, null, index); }
			set {
				if (index < 0) return;
				while (list.Count < index) list.Add(new JSONData(null, false));
				if (index == list.Count) list.Add(Stored(value));
				else list[index] = Stored(value);
			}
		}

		public override int Count { get { return list.Count; } }

		internal override void Write(StringBuilder sb) {
			sb.Append('[');
			for (int i = 0; i < list.Count; i++) {
				if (i > 0) sb.Append(',');
				list[i].Write(sb);
			}
			sb.Append(']');
		}
	}

	// A string, number, boolean or (value null) JSON null.
	public class JSONData : JSONNode {
		internal string value;
		internal bool quoted;

		public JSONData(string value, bool quoted) {
			this.value = value;
			this.quoted = quoted && value != null;
		}

		public override string Value { get { return value; } }

		internal override bool IsNull { get { return value == null; } }

		internal override void Set(string v, bool q) {
			value = v;
			quoted = q && v != null;
		}

		/// <summary>
		/// Numbers, booleans and null are written bare here, while SimpleJSON's JSONData writes
		/// every value inside quotes.
		/// </summary>
		internal override void Write(StringBuilder sb) {
			if (value == null) sb.Append("null");
			else if (quoted) WriteString(sb, value);
			else sb.Append(value);
		}
	}

	// What a missing key or index gives: equals null, reads as null or 0; writing through it creates
	// the objects and arrays on the way up to the existing node it came from.
	public class JSONLazyCreator : JSONNode {
		readonly JSONNode parent;
		readonly string key;
		readonly int index;

		public JSONLazyCreator(JSONNode parent, string key, int index) {
			this.parent = parent;
			this.key = key;
			this.index = index;
		}

		public override JSONNode this[string k] {
			get { return new JSONLazyCreator(this, k, -1); }
			set {
				JSONClass c = new JSONClass();
				c[k] = value;
				Attach(c);
			}
		}

		public override JSONNode this[int i] {
			get { return new JSONLazyCreator(this, null, i); }
			set {
				JSONArray a = new JSONArray();
				a[i] = value;
				Attach(a);
			}
		}

		public override string Value { get { return null; } }

		internal override bool IsNull { get { return true; } }

		internal override void Set(string v, bool q) {
			Attach(new JSONData(v, q));
		}

		void Attach(JSONNode n) {
			if (parent is JSONLazyCreator) {
				JSONNode c = key != null ? new JSONClass() : new JSONArray();
				PutInto(c, n);
				((JSONLazyCreator)parent).Attach(c);
			} else if (parent is not null) {
				PutInto(parent, n);
			}
		}

		void PutInto(JSONNode c, JSONNode n) {
			if (key != null) c[key] = n;
			else c[index] = n;
		}

		public override string ToString() {
			return string.Empty;
		}
	}

	public static class JSON {
		public static JSONNode Parse(string text) {
			return JSONNode.Parse(text);
		}
	}
}
