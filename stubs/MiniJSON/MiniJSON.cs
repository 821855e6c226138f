// Stand-in for the MiniJSON that ships with XUPorter (namespace XUPorterJSON; the library is not available here):
// System.Text.Json parses, and the result is turned into MiniJSON's shapes: Hashtable for an object, ArrayList for
// an array, double for a number, string, bool, null. Text that is not JSON gives null, as MiniJSON does.
using System.Collections;
using System.Text.Json;

namespace XUPorterJSON
{
	public class MiniJSON
	{
		public static object jsonDecode(string json)
		{
			if (string.IsNullOrEmpty(json)) return null;
			json = json.TrimStart('\uFEFF');
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json))
					return Convert(doc.RootElement);
			}
			catch (JsonException) { return null; }
		}

		static object Convert(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var table = new Hashtable();
					foreach (JsonProperty p in e.EnumerateObject()) table[p.Name] = Convert(p.Value);
					return table;
				case JsonValueKind.Array:
					var list = new ArrayList();
					foreach (JsonElement item in e.EnumerateArray()) list.Add(Convert(item));
					return list;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}
}
