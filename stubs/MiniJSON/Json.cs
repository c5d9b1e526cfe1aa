// Stand-in for the MiniJSON script's Json class (written fresh from MiniJSON's documented behaviour): JSON text to and from plain values, parsed and written by Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiniJSON
{
	public static class Json
	{
		/// <summary>
		/// Parses JSON text into a Dictionary&lt;string, object&gt; (object), List&lt;object&gt;
		/// (array), long (integer), double (number with a fraction or exponent, or an integer too
		/// large for long), string, bool or null. Strings stay strings (dates are not parsed). Gives
		/// null for null or malformed text.
		/// </summary>
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (var reader = new JsonTextReader(new StringReader(json)))
				{
					reader.DateParseHandling = DateParseHandling.None;
					reader.FloatParseHandling = FloatParseHandling.Double;
					JToken token = JToken.ReadFrom(reader);
					// Anything but whitespace after the value makes the text malformed.
					while (reader.Read())
						if (reader.TokenType != JsonToken.Comment) return null;
					return ToPlain(token);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object ToPlain(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					var dict = new Dictionary<string, object>();
					foreach (JProperty p in ((JObject)token).Properties()) dict[p.Name] = ToPlain(p.Value);
					return dict;
				case JTokenType.Array:
					var list = new List<object>();
					foreach (JToken item in (JArray)token) list.Add(ToPlain(item));
					return list;
				case JTokenType.Integer:
					object v = ((JValue)token).Value;
					if (v is BigInteger big) return (double)big;
					return Convert.ToInt64(v, CultureInfo.InvariantCulture);
				case JTokenType.Float: return Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture);
				case JTokenType.Boolean: return (bool)((JValue)token).Value;
				case JTokenType.Null:
				case JTokenType.Undefined: return null;
				default: return Convert.ToString(((JValue)token).Value, CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// Writes an IDictionary as a JSON object (keys as strings), any other IEnumerable (arrays,
		/// lists) as an array, strings and chars as strings, bool, numbers, null; anything else as
		/// the string of its ToString().
		/// </summary>
		public static string Serialize(object obj)
		{
			var text = new StringWriter(CultureInfo.InvariantCulture);
			using (var writer = new JsonTextWriter(text))
			{
				writer.Formatting = Formatting.None;
				Write(writer, obj, 0);
			}
			return text.ToString();
		}

		const int MaxDepth = 256;

		static void Write(JsonTextWriter writer, object value, int depth)
		{
			if (depth > MaxDepth) throw new InvalidOperationException("Json.Serialize: nesting too deep (a cycle?)");
			switch (value)
			{
				case null: writer.WriteNull(); return;
				case string s: writer.WriteValue(s); return;
				case char c: writer.WriteValue(c.ToString()); return;
				case bool b: writer.WriteValue(b); return;
				case float f: writer.WriteValue(f); return;
				case double d: writer.WriteValue(d); return;
				case decimal m: writer.WriteValue(m); return;
				case sbyte _: case byte _: case short _: case ushort _: case int _: case long _:
					writer.WriteValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
					return;
				case uint ui: writer.WriteValue(ui); return;
				case ulong ul: writer.WriteValue(ul); return;
				case IDictionary dict:
					writer.WriteStartObject();
					foreach (DictionaryEntry e in dict)
					{
						writer.WritePropertyName(Convert.ToString(e.Key, CultureInfo.InvariantCulture));
						Write(writer, e.Value, depth + 1);
					}
					writer.WriteEndObject();
					return;
				case IEnumerable list:
					writer.WriteStartArray();
					foreach (object item in list) Write(writer, item, depth + 1);
					writer.WriteEndArray();
					return;
				default:
					writer.WriteValue(Convert.ToString(value, CultureInfo.InvariantCulture));
					return;
			}
		}
	}
}
