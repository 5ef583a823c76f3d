// Stand-in for SimpleJSON: the JSONNode the game reads and writes, over System.Text.Json.Nodes.
// A missing key or index reads as an empty node (AsInt 0, AsFloat 0) that creates itself, and the
// objects or arrays above it, once a value is set on it.
using System.Globalization;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
	public class JSONNode
	{
		JsonNode json;
		readonly JSONNode parent;
		readonly string key;  // where this node sits in its parent: a key,
		readonly int index;   // or, when key is null, an index

		JSONNode(JsonNode value, JSONNode parent, string key, int index)
		{
			this.json = value;
			this.parent = parent;
			this.key = key;
			this.index = index;
		}

		public static JSONNode Parse(string aJSON)
		{
			return new JSONNode(JsonNode.Parse(aJSON), null, null, 0);
		}

		public JSONNode this[string aKey]
		{
			get
			{
				JsonObject o = json as JsonObject;
				JsonNode child;
				return new JSONNode(o != null && o.TryGetPropertyValue(aKey, out child) ? child : null, this, aKey, 0);
			}
			set { this[aKey].Set(value == null ? null : value.json?.DeepClone()); }
		}

		public JSONNode this[int aIndex]
		{
			get
			{
				JsonArray a = json as JsonArray;
				return new JSONNode(a != null && aIndex >= 0 && aIndex < a.Count ? a[aIndex] : null, this, null, aIndex);
			}
			set { this[aIndex].Set(value == null ? null : value.json?.DeepClone()); }
		}

		public int Count
		{
			get
			{
				if (json is JsonArray)
					return ((JsonArray)json).Count;
				if (json is JsonObject)
					return ((JsonObject)json).Count;
				return 0;
			}
		}

		public int AsInt
		{
			get { return (int)AsDouble(); }
			set { Set(JsonValue.Create(value)); }
		}

		public float AsFloat
		{
			get { return (float)AsDouble(); }
			set { Set(JsonValue.Create(value)); }
		}

		double AsDouble()
		{
			JsonValue v = json as JsonValue;
			double d;
			int i;
			float f;
			string s;
			if (v == null)
				return 0;
			if (v.TryGetValue(out d))
				return d;
			if (v.TryGetValue(out i)) // values this node set hold the type they were set with
				return i;
			if (v.TryGetValue(out f))
				return f;
			if (v.TryGetValue(out s) && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				return d;
			return 0;
		}

		// Puts the new value in this node's place, creating the parent containers that are missing.
		void Set(JsonNode newValue)
		{
			if (parent != null)
			{
				if (key != null)
				{
					if (!(parent.json is JsonObject))
						parent.Set(new JsonObject());
					parent.json[key] = newValue;
				}
				else
				{
					if (!(parent.json is JsonArray))
						parent.Set(new JsonArray());
					JsonArray a = (JsonArray)parent.json;
					while (a.Count <= index)
						a.Add(null);
					a[index] = newValue;
				}
			}
			json = newValue;
		}

		public override string ToString()
		{
			return json == null ? "" : json.ToJsonString();
		}
	}
}
