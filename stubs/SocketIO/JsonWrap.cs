// Stand-in for the JSON wrapper that goes with socket.io for Unity (written fresh from its documented behaviour): wraps a plain JSON value (Dictionary<string, object>, List<object>, string, long, double, bool or null) and turns it to and from JSON text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

public class JsonWrap
{
	// The wrapped value: Dictionary<string, object>, List<object>, string, long, double, bool or null
	// (numbers read from text are long when integral and double otherwise).
	public object Value { get; private set; }

	JsonWrap(object value)
	{
		Value = value;
	}

	public static JsonWrap Create(Dictionary<string, object> dic)
	{
		return new JsonWrap(dic);
	}

	// The value as an object, or null when it is not one.
	public Dictionary<string, object> AsObject()
	{
		return Value as Dictionary<string, object>;
	}

	// The value as an array, or null when it is not one.
	public List<object> AsArray()
	{
		return Value as List<object>;
	}

	// A plain value (or a JsonWrap) as an object, or null when it is not one.
	public static Dictionary<string, object> AsObject(object source)
	{
		JsonWrap wrap = source as JsonWrap;
		if (wrap != null)
		{
			return wrap.AsObject();
		}
		return source as Dictionary<string, object>;
	}

	// The value as JSON text.
	public override string ToString()
	{
		return ToJson(Value);
	}

	// ---- JSON text (used by the socket) ----

	internal static JsonWrap Wrap(object value)
	{
		return new JsonWrap(value);
	}

	// Reads one JSON value; throws JsonException on malformed text.
	internal static object ParseValue(string json)
	{
		using (var reader = new JsonTextReader(new StringReader(json)))
		{
			reader.DateParseHandling = DateParseHandling.None;
			reader.FloatParseHandling = FloatParseHandling.Double;
			if (!reader.Read())
			{
				throw new JsonReaderException("empty JSON text");
			}
			object value = ReadValue(reader);
			if (reader.Read())
			{
				throw new JsonReaderException("text after the JSON value");
			}
			return value;
		}
	}

	static object ReadValue(JsonTextReader reader)
	{
		switch (reader.TokenType)
		{
			case JsonToken.StartObject:
				var dic = new Dictionary<string, object>();
				while (true)
				{
					Next(reader);
					if (reader.TokenType == JsonToken.EndObject)
					{
						return dic;
					}
					string key = (string)reader.Value;
					Next(reader);
					// A repeated key keeps its last value, as JavaScript does.
					dic[key] = ReadValue(reader);
				}
			case JsonToken.StartArray:
				var list = new List<object>();
				while (true)
				{
					Next(reader);
					if (reader.TokenType == JsonToken.EndArray)
					{
						return list;
					}
					list.Add(ReadValue(reader));
				}
			case JsonToken.Integer:
				if (reader.Value is long)
				{
					return reader.Value;
				}
				// Larger than a long: kept as a double.
				return Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
			case JsonToken.Float:
				return Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
			case JsonToken.String:
			case JsonToken.Boolean:
				return reader.Value;
			case JsonToken.Null:
			case JsonToken.Undefined:
				return null;
			case JsonToken.Comment:
				Next(reader);
				return ReadValue(reader);
			default:
				throw new JsonReaderException("unexpected JSON token " + reader.TokenType);
		}
	}

	static void Next(JsonTextReader reader)
	{
		do
		{
			if (!reader.Read())
			{
				throw new JsonReaderException("unexpected end of JSON text");
			}
		} while (reader.TokenType == JsonToken.Comment);
	}

	// Writes a plain value as JSON: dictionaries as objects, other sequences as arrays, numbers,
	// strings, booleans and null; anything else is left to Newtonsoft.Json.
	internal static string ToJson(object value)
	{
		var sw = new StringWriter(CultureInfo.InvariantCulture);
		using (var writer = new JsonTextWriter(sw))
		{
			writer.Formatting = Formatting.None;
			Write(writer, value);
		}
		return sw.ToString();
	}

	static void Write(JsonTextWriter writer, object value)
	{
		if (value == null)
		{
			writer.WriteNull();
			return;
		}
		JsonWrap wrap = value as JsonWrap;
		if (wrap != null)
		{
			Write(writer, wrap.Value);
			return;
		}
		if (value is string s)
		{
			writer.WriteValue(s);
			return;
		}
		if (value is bool b)
		{
			writer.WriteValue(b);
			return;
		}
		if (value is Enum)
		{
			writer.WriteValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
			return;
		}
		if (value is IDictionary dic)
		{
			writer.WriteStartObject();
			foreach (DictionaryEntry e in dic)
			{
				writer.WritePropertyName(Convert.ToString(e.Key, CultureInfo.InvariantCulture));
				Write(writer, e.Value);
			}
			writer.WriteEndObject();
			return;
		}
		if (value is IEnumerable seq)
		{
			writer.WriteStartArray();
			foreach (object item in seq)
			{
				Write(writer, item);
			}
			writer.WriteEndArray();
			return;
		}
		// Numbers, chars and the rest: Newtonsoft.Json writes them in their plain JSON form.
		if (value is IConvertible)
		{
			writer.WriteValue(value);
			return;
		}
		JsonSerializer.CreateDefault().Serialize(writer, value);
	}
}
