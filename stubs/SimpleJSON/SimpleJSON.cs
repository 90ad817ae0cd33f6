// Stand-in for SimpleJSON (JSON reader for Unity): JSON, JSONNode; parses for real with System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		// null for null, empty or malformed text
		public static JSONNode Parse(string text)
		{
			if (string.IsNullOrEmpty(text))
				return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(text))
					return new JSONNode(doc.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}
	}

	// One node kind for all: object members, array items or a scalar's text. A missing key or index reads as an empty node.
	public class JSONNode
	{
		static readonly JSONNode Missing = new JSONNode();
		readonly string text = "";
		readonly List<JSONNode> items = new List<JSONNode>();
		readonly Dictionary<string, JSONNode> members;

		JSONNode()
		{
		}

		internal JSONNode(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					members = new Dictionary<string, JSONNode>();
					foreach (JsonProperty p in e.EnumerateObject())
						items.Add(members[p.Name] = new JSONNode(p.Value));
					break;
				case JsonValueKind.Array:
					foreach (JsonElement c in e.EnumerateArray())
						items.Add(new JSONNode(c));
					break;
				case JsonValueKind.String:
					text = e.GetString();
					break;
				case JsonValueKind.Null:
					break;
				default:
					text = e.GetRawText();
					break;
			}
		}

		public JSONNode this[string key] => key != null && members != null && members.TryGetValue(key, out JSONNode n) ? n : Missing;
		public JSONNode this[int index] => index >= 0 && index < items.Count ? items[index] : Missing;
		public int Count => items.Count;
		public string Value => text;
		public double AsDouble => double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0;
		public int AsInt => (int)AsDouble;
		public bool AsBool => bool.TryParse(text, out bool b) ? b : AsDouble != 0;

		public static implicit operator string(JSONNode n) => n?.text;
	}
}
