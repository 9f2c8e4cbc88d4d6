// Stand-in for MiniJSON (the single-file JSON helper): hands on to System.Text.Json; objects come back as Hashtable, arrays as ArrayList, numbers as double.
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.Json;

/// <summary>
/// JsonDecode parses the whole text with JsonDocument, and ToObject rebuilds each element
/// recursively. JsonEncode walks the value with Write, which turns dictionaries into objects and
/// other enumerables into arrays. Write checks strings before enumerables, so a string never
/// becomes an array. Any type it does not know is written as its ToString text.
/// </summary>
public class MiniJSON
{
	// Null when the text is not JSON.
	public static object JsonDecode(string json)
	{
		if (json == null)
		{
			return null;
		}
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
				Hashtable table = new Hashtable();
				foreach (JsonProperty p in e.EnumerateObject())
				{
					table[p.Name] = ToObject(p.Value);
				}
				return table;
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach (JsonElement item in e.EnumerateArray())
				{
					list.Add(ToObject(item));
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

	public static string JsonEncode(object json)
	{
		using (MemoryStream stream = new MemoryStream())
		{
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream))
			{
				Write(writer, json);
			}
			return Encoding.UTF8.GetString(stream.ToArray());
		}
	}

	static void Write(Utf8JsonWriter writer, object value)
	{
		if (value == null)
		{
			writer.WriteNullValue();
		}
		else if (value is string || value is char || value is Enum)
		{
			writer.WriteStringValue(value.ToString());
		}
		else if (value is bool)
		{
			writer.WriteBooleanValue((bool)value);
		}
		else if (value is float)
		{
			writer.WriteNumberValue((float)value);
		}
		else if (value is double)
		{
			writer.WriteNumberValue((double)value);
		}
		else if (value is decimal)
		{
			writer.WriteNumberValue((decimal)value);
		}
		else if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long)
		{
			writer.WriteNumberValue(Convert.ToInt64(value));
		}
		else if (value is ulong)
		{
			writer.WriteNumberValue((ulong)value);
		}
		else if (value is IDictionary)
		{
			writer.WriteStartObject();
			foreach (DictionaryEntry entry in (IDictionary)value)
			{
				writer.WritePropertyName(entry.Key.ToString());
				Write(writer, entry.Value);
			}
			writer.WriteEndObject();
		}
		else if (value is IEnumerable)
		{
			writer.WriteStartArray();
			foreach (object item in (IEnumerable)value)
			{
				Write(writer, item);
			}
			writer.WriteEndArray();
		}
		else
		{
			writer.WriteStringValue(value.ToString());
		}
	}
}
