// Stand-in of MiniJSON (JSON plug-in, single-class form): MiniJSON, reading and writing JSON
// through System.Text.Json. Objects are Hashtables; the game stores objects of strings.
using System.Collections;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class MiniJSON
{
	/// <summary>
	/// Parses JSON text into Hashtable, string or null; null for empty text.
	/// </summary>
	public static object JsonDecode(string json)
	{
		if (string.IsNullOrEmpty(json))
		{
			return null;
		}
		using (JsonDocument doc = JsonDocument.Parse(json))
		{
			return _Read(doc.RootElement);
		}
	}

	/// <summary>
	/// Writes dictionaries as objects (their keys as strings), strings and null.
	/// </summary>
	public static string JsonEncode(object json)
	{
		using (MemoryStream stream = new MemoryStream())
		{
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
			{
				_Write(writer, json);
			}
			return Encoding.UTF8.GetString(stream.ToArray());
		}
	}

	static object _Read(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				Hashtable table = new Hashtable();
				foreach (JsonProperty p in e.EnumerateObject())
				{
					table[p.Name] = _Read(p.Value);
				}
				return table;
			case JsonValueKind.String:
				return e.GetString();
			default:
				return null;
		}
	}

	static void _Write(Utf8JsonWriter writer, object value)
	{
		if (value == null)
		{
			writer.WriteNullValue();
		}
		else if (value is string)
		{
			writer.WriteStringValue((string)value);
		}
		else
		{
			writer.WriteStartObject();
			foreach (DictionaryEntry entry in (IDictionary)value)
			{
				writer.WritePropertyName(entry.Key.ToString());
				_Write(writer, entry.Value);
			}
			writer.WriteEndObject();
		}
	}
}
