// Stand-in for MiniJSON's Json class, handing the work on to System.Text.Json. Deserialize gives
// Dictionary<string, object>, List<object>, string, long (a number without '.', 'e' or 'E' that
// fits), double, bool or null; text that is not JSON gives null. Serialize writes dictionaries as
// objects (keys by ToString), lists and arrays as arrays, strings and chars as strings, bools, null,
// every numeric type as a number (a float by its own shortest form, so 0.1f is 0.1 and 1f is 1),
// and anything else as the string of its ToString().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json))
				{
					return ToObject(doc.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object ToObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var dict = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject()) dict[p.Name] = ToObject(p.Value);
					return dict;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (JsonElement item in e.EnumerateArray()) list.Add(ToObject(item));
					return list;
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					string raw = e.GetRawText();
					long l;
					if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return l;
					return e.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		public static string Serialize(object obj)
		{
			using (var stream = new MemoryStream())
			{
				using (var writer = new Utf8JsonWriter(stream))
				{
					Write(writer, obj);
				}
				return System.Text.Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		static void Write(Utf8JsonWriter w, object value)
		{
			switch (value)
			{
				case null: w.WriteNullValue(); break;
				case string s: w.WriteStringValue(s); break;
				case char c: w.WriteStringValue(c.ToString()); break;
				case bool b: w.WriteBooleanValue(b); break;
				case IDictionary dict:
					w.WriteStartObject();
					foreach (DictionaryEntry entry in dict)
					{
						w.WritePropertyName(entry.Key.ToString());
						Write(w, entry.Value);
					}
					w.WriteEndObject();
					break;
				case IList list:
					w.WriteStartArray();
					foreach (object item in list) Write(w, item);
					w.WriteEndArray();
					break;
				case float f: w.WriteRawValue(f.ToString("R", CultureInfo.InvariantCulture), true); break;
				case double d: w.WriteRawValue(d.ToString("R", CultureInfo.InvariantCulture), true); break;
				case decimal m: w.WriteRawValue(Convert.ToDouble(m).ToString("R", CultureInfo.InvariantCulture), true); break;
				case sbyte _: case byte _: case short _: case ushort _: case int _: case uint _: case long _: case ulong _:
					w.WriteRawValue(Convert.ToString(value, CultureInfo.InvariantCulture), true);
					break;
				default: w.WriteStringValue(value.ToString()); break;
			}
		}
	}
}
