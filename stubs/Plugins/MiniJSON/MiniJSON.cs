// Stand-in of MiniJSON (JSON plug-in, single-class form): MiniJSON, reading and writing JSON
// through System.Text.Json. Objects are Hashtables, arrays ArrayLists, numbers doubles.
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class MiniJSON
{
	/// <summary>
	/// Parses JSON text into Hashtable, ArrayList, double, string, bool or null; null when the
	/// text is not valid JSON.
	/// </summary>
	public static object JsonDecode(string json)
	{
		if (string.IsNullOrEmpty(json))
		{
			return null;
		}
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				return _Read(doc.RootElement);
			}
		}
		catch (JsonException)
		{
			return null;
		}
	}

	/// <summary>
	/// Writes dictionaries as objects, lists as arrays, numbers, strings, booleans and null;
	/// any other value is written as its string.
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
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach (JsonElement item in e.EnumerateArray())
				{
					list.Add(_Read(item));
				}
				return list;
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				return e.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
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
		else if (value is string || value is char)
		{
			writer.WriteStringValue(value.ToString());
		}
		else if (value is bool)
		{
			writer.WriteBooleanValue((bool)value);
		}
		else if (value is IDictionary)
		{
			writer.WriteStartObject();
			foreach (DictionaryEntry entry in (IDictionary)value)
			{
				writer.WritePropertyName(entry.Key.ToString());
				_Write(writer, entry.Value);
			}
			writer.WriteEndObject();
		}
		else if (value is IEnumerable)
		{
			writer.WriteStartArray();
			foreach (object item in (IEnumerable)value)
			{
				_Write(writer, item);
			}
			writer.WriteEndArray();
		}
		else if (value is double || value is float || value is decimal)
		{
			writer.WriteNumberValue(Convert.ToDouble(value));
		}
		else if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long)
		{
			writer.WriteNumberValue(Convert.ToInt64(value));
		}
		else if (value is ulong)
		{
			writer.WriteNumberValue((ulong)value);
		}
		else
		{
			writer.WriteStringValue(value.ToString());
		}
	}
}
