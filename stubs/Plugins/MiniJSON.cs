// Stand-in for MiniJSON's Json: it hands on to System.Text.Json. Deserialize gives
// Dictionary<string, object>, List<object>, string, long, double, bool or null, as MiniJSON does.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		// Lists and arrays (byte[] too) become JSON arrays, as in MiniJSON.
		public static string Serialize (object obj) {
			return JsonSerializer.Serialize (Plain (obj));
		}

		static object Plain (object obj) {
			if (obj is IDictionary d) {
				var copy = new Dictionary<string, object> ();
				foreach (DictionaryEntry e in d) copy [e.Key.ToString ()] = Plain (e.Value);
				return copy;
			}
			if (obj is IList list) return list.Cast<object> ().Select (Plain).ToList ();
			return obj;
		}

		public static object Deserialize (string json) {
			try {
				using (JsonDocument doc = JsonDocument.Parse (json)) return Convert (doc.RootElement);
			} catch (JsonException) {
				return null;
			}
		}

		static object Convert (JsonElement e) {
			switch (e.ValueKind) {
			case JsonValueKind.Object: return e.EnumerateObject ().ToDictionary (p => p.Name, p => Convert (p.Value));
			case JsonValueKind.Array: return e.EnumerateArray ().Select (Convert).ToList ();
			case JsonValueKind.String: return e.GetString ();
			case JsonValueKind.Number: return e.TryGetInt64 (out long l) ? (object)l : e.GetDouble ();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
			}
		}
	}
}
