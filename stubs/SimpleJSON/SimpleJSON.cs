// A plain stand-in for the JSON library that the game's scripts use (namespace SimpleJSON): JSON
// text parsing and writing, nodes for objects, arrays and values, and saving to and loading from
// a binary file tagged by JSONBinaryTag (src/SimpleJSON/JSONBinaryTag.cs). Written from its
// callers only.
//
// Values are kept and written as JSON strings. An unquoted literal (true, false, null, a number)
// is read as a value whose Value is its text. Reading a key that is not there gives a node that
// equals null, whose Value is "", AsInt 0, AsBool false and AsObject/AsArray null.

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SimpleJSON {

	public static class JSON {
		public static JSONNode Parse(string text) {
			return new JSONParser(text).ParseDocument();
		}
	}

	public class JSONNode : IEnumerable<JSONNode> {

		public virtual JSONNode this[string key] {
			get { return new JSONMissing(); }
			// Assigning a key through a node that is not an object is dropped here, so
			// node["a"]["b"] = x stores nothing when "a" is absent; the library's node for a
			// missing key instead adds the new object to its parent when assigned to.
			set { }
		}

		public virtual JSONNode this[int index] {
			get { return new JSONMissing(); }
		}

		public virtual string Value {
			get { return ""; }
		}

		public virtual int Count {
			get { return 0; }
		}

		public int AsInt {
			get {
				int result;
				int.TryParse(Value, out result);
				return result;
			}
		}

		/// <summary>
		/// Text that bool.TryParse rejects, such as "1" or "yes", gives false here, while the
		/// library gives true for any non-empty text it cannot parse as a boolean.
		/// </summary>
		public bool AsBool {
			get {
				bool result;
				bool.TryParse(Value, out result);
				return result;
			}
		}

		public JSONClass AsObject {
			get { return this as JSONClass; }
		}

		public JSONArray AsArray {
			get { return this as JSONArray; }
		}

		protected virtual IEnumerable<JSONNode> Children {
			get { yield break; }
		}

		public IEnumerator<JSONNode> GetEnumerator() {
			return Children.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		public override string ToString() {
			return Quote(Value);
		}

		public static implicit operator JSONNode(string value) {
			return new JSONData(value);
		}

		/// <summary>
		/// A missing node equals null; other nodes are equal only to themselves.
		/// </summary>
		public static bool operator ==(JSONNode a, object b) {
			if (b == null)
				return ReferenceEquals(a, null) || a is JSONMissing;
			if (ReferenceEquals(a, null))
				return b is JSONMissing;
			return ReferenceEquals(a, b);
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

		protected static string Quote(string text) {
			var sb = new StringBuilder("\"");
			foreach (char c in text) {
				switch (c) {
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < ' ')
							sb.Append("\\u").Append(((int)c).ToString("x4"));
						else
							sb.Append(c);
						break;
				}
			}
			return sb.Append('"').ToString();
		}

		// Binary form: a JSONBinaryTag byte, then the count and the children for an array, the
		// count and each key with its child for an object, or the string for a value.

		public virtual void Serialize(BinaryWriter writer) {
			// Every value is written under the plain Value tag as its string, while the library
			// writes a value that reads back exactly as an int, float, double or bool under that
			// type's own tag.
			writer.Write((byte)JSONBinaryTag.Value);
			writer.Write(Value);
		}

		public static JSONNode Deserialize(BinaryReader reader) {
			var tag = (JSONBinaryTag)reader.ReadByte();
			switch (tag) {
				case JSONBinaryTag.Array: {
					int count = reader.ReadInt32();
					var array = new JSONArray();
					for (int i = 0; i < count; i++)
						array.Add(Deserialize(reader));
					return array;
				}
				case JSONBinaryTag.Class: {
					int count = reader.ReadInt32();
					var obj = new JSONClass();
					for (int i = 0; i < count; i++) {
						string key = reader.ReadString();
						obj[key] = Deserialize(reader);
					}
					return obj;
				}
				case JSONBinaryTag.Value:
					return new JSONData(reader.ReadString());
				// Only the Array, Class and Value tags are read here, and any other tag throws,
				// while the library also reads its int, double, bool and float value tags.
				default:
					throw new Exception("Unsupported JSON binary tag: " + tag);
			}
		}

		/// <summary>
		/// Creates the folder when it is missing.
		/// </summary>
		public void SaveToFile(string path) {
			Directory.CreateDirectory(new FileInfo(path).Directory.FullName);
			using (var writer = new BinaryWriter(File.Create(path))) {
				Serialize(writer);
			}
		}

		public static JSONNode LoadFromFile(string path) {
			using (var reader = new BinaryReader(File.OpenRead(path))) {
				return Deserialize(reader);
			}
		}
	}

	/// <summary>
	/// An object; keys keep the order in which they were first set.
	/// </summary>
	public class JSONClass : JSONNode {
		private readonly List<string> keys = new List<string>();
		private readonly Dictionary<string, JSONNode> values = new Dictionary<string, JSONNode>();

		public override JSONNode this[string key] {
			get {
				JSONNode node;
				if (values.TryGetValue(key, out node))
					return node;
				return new JSONMissing();
			}
			set {
				if (!values.ContainsKey(key))
					keys.Add(key);
				values[key] = value;
			}
		}

		public override int Count {
			get { return keys.Count; }
		}

		protected override IEnumerable<JSONNode> Children {
			get {
				foreach (string key in keys)
					yield return values[key];
			}
		}

		public override string ToString() {
			var sb = new StringBuilder("{");
			for (int i = 0; i < keys.Count; i++) {
				if (i > 0)
					sb.Append(',');
				sb.Append(Quote(keys[i])).Append(':').Append(values[keys[i]].ToString());
			}
			return sb.Append('}').ToString();
		}

		public override void Serialize(BinaryWriter writer) {
			writer.Write((byte)JSONBinaryTag.Class);
			writer.Write(keys.Count);
			foreach (string key in keys) {
				writer.Write(key);
				values[key].Serialize(writer);
			}
		}
	}

	public class JSONArray : JSONNode {
		private readonly List<JSONNode> items = new List<JSONNode>();

		public void Add(JSONNode item) {
			items.Add(item);
		}

		public override JSONNode this[int index] {
			get {
				if (index >= 0 && index < items.Count)
					return items[index];
				return new JSONMissing();
			}
		}

		public override int Count {
			get { return items.Count; }
		}

		protected override IEnumerable<JSONNode> Children {
			get { return items; }
		}

		public override string ToString() {
			var sb = new StringBuilder("[");
			for (int i = 0; i < items.Count; i++) {
				if (i > 0)
					sb.Append(',');
				sb.Append(items[i].ToString());
			}
			return sb.Append(']').ToString();
		}

		public override void Serialize(BinaryWriter writer) {
			writer.Write((byte)JSONBinaryTag.Array);
			writer.Write(items.Count);
			foreach (var item in items)
				item.Serialize(writer);
		}
	}

	/// <summary>
	/// A value, kept as its text.
	/// </summary>
	public class JSONData : JSONNode {
		private readonly string value;

		public JSONData(string value) {
			this.value = value;
		}

		public override string Value {
			get { return value; }
		}
	}

	/// <summary>
	/// What reading a missing key gives: a node that equals null.
	/// </summary>
	public class JSONMissing : JSONNode {
	}

	class JSONParser {
		private readonly string text;
		private int pos;

		public JSONParser(string text) {
			this.text = text;
		}

		public JSONNode ParseDocument() {
			JSONNode node = ParseNode();
			SkipWhitespace();
			if (pos < text.Length)
				throw Error("Unexpected text after the end");
			return node;
		}

		JSONNode ParseNode() {
			SkipWhitespace();
			if (pos >= text.Length)
				throw Error("Unexpected end");
			switch (text[pos]) {
				case '{': return ParseObject();
				case '[': return ParseArray();
				case '"': return new JSONData(ParseString());
				default: return ParseLiteral();
			}
		}

		JSONClass ParseObject() {
			var obj = new JSONClass();
			pos++;
			SkipWhitespace();
			if (Peek() == '}') {
				pos++;
				return obj;
			}
			while (true) {
				SkipWhitespace();
				if (Peek() != '"')
					throw Error("Expected a key");
				string key = ParseString();
				SkipWhitespace();
				Expect(':');
				obj[key] = ParseNode();
				SkipWhitespace();
				if (Peek() == ',') {
					pos++;
					continue;
				}
				Expect('}');
				return obj;
			}
		}

		JSONArray ParseArray() {
			var array = new JSONArray();
			pos++;
			SkipWhitespace();
			if (Peek() == ']') {
				pos++;
				return array;
			}
			while (true) {
				array.Add(ParseNode());
				SkipWhitespace();
				if (Peek() == ',') {
					pos++;
					continue;
				}
				Expect(']');
				return array;
			}
		}

		string ParseString() {
			var sb = new StringBuilder();
			pos++;
			while (true) {
				if (pos >= text.Length)
					throw Error("Unterminated string");
				char c = text[pos++];
				if (c == '"')
					return sb.ToString();
				if (c != '\\') {
					sb.Append(c);
					continue;
				}
				if (pos >= text.Length)
					throw Error("Unterminated string");
				char e = text[pos++];
				switch (e) {
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u':
						if (pos + 4 > text.Length)
							throw Error("Bad \\u escape");
						sb.Append((char)Convert.ToInt32(text.Substring(pos, 4), 16));
						pos += 4;
						break;
					default: sb.Append(e); break; // \" \\ \/
				}
			}
		}

		JSONData ParseLiteral() {
			int start = pos;
			while (pos < text.Length && ",:{}[]\" \t\r\n".IndexOf(text[pos]) < 0)
				pos++;
			if (pos == start)
				throw Error("Unexpected character '" + text[pos] + "'");
			return new JSONData(text.Substring(start, pos - start));
		}

		void SkipWhitespace() {
			while (pos < text.Length && char.IsWhiteSpace(text[pos]))
				pos++;
		}

		char Peek() {
			return pos < text.Length ? text[pos] : '\0';
		}

		void Expect(char c) {
			if (Peek() != c)
				throw Error("Expected '" + c + "'");
			pos++;
		}

		Exception Error(string message) {
			return new FormatException(message + " at position " + pos + " of JSON text");
		}
	}

}
