// Stand-in for the game server's MessagePack coding (written fresh from the client's MiniMessagePack and ObjectPacker wire formats): plain values to and from MessagePack through the MessagePack package.
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using MessagePack;

namespace GameServer
{
	public static class MsgPack
	{
		// null → nil; string → str; bool; any integer → its smallest form; float → float32;
		// double → float64; byte[] → bin; IDictionary → map; other IEnumerable → array.
		public static byte[] Pack(object value)
		{
			var buffer = new ArrayBufferWriter<byte>();
			var writer = new MessagePackWriter(buffer);
			Write(ref writer, value);
			writer.Flush();
			return buffer.WrittenSpan.ToArray();
		}

		static void Write(ref MessagePackWriter writer, object o)
		{
			switch (o)
			{
				case null: writer.WriteNil(); return;
				case string s: writer.Write(s); return;
				case bool b: writer.Write(b); return;
				case byte[] bytes: writer.Write(bytes); return;
				case float f: writer.Write(f); return;
				case double d: writer.Write(d); return;
				case ulong ul: writer.Write(ul); return;
				case uint ui: writer.Write(ui); return;
				case int or long or short or byte or sbyte or ushort:
					writer.Write(Convert.ToInt64(o, CultureInfo.InvariantCulture)); return;
				case Enum e: writer.Write(Convert.ToInt64(e, CultureInfo.InvariantCulture)); return;
				case IDictionary dict:
					writer.WriteMapHeader(dict.Count);
					foreach (DictionaryEntry entry in dict)
					{
						Write(ref writer, entry.Key);
						Write(ref writer, entry.Value);
					}
					return;
				case IEnumerable seq:
					var items = new List<object>();
					foreach (object item in seq) items.Add(item);
					writer.WriteArrayHeader(items.Count);
					foreach (object item in items) Write(ref writer, item);
					return;
			}
			throw new ArgumentException("cannot pack a " + o.GetType().FullName);
		}

		// map → Dictionary<string, object> (in wire order); array → List<object>; integer → long;
		// float → double; str → string; bin → byte[]. Throws on bytes that are not MessagePack.
		public static object Unpack(byte[] data)
		{
			var reader = new MessagePackReader(new ReadOnlyMemory<byte>(data));
			object value = Read(ref reader, 0);
			return value;
		}

		static object Read(ref MessagePackReader reader, int depth)
		{
			if (depth > 64) throw new FormatException("nesting too deep");
			switch (reader.NextMessagePackType)
			{
				case MessagePackType.Nil: reader.ReadNil(); return null;
				case MessagePackType.Boolean: return reader.ReadBoolean();
				case MessagePackType.Integer:
					if (reader.NextCode == MessagePackCode.UInt64) return (long)Math.Min(reader.ReadUInt64(), long.MaxValue);
					return reader.ReadInt64();
				case MessagePackType.Float: return reader.ReadDouble();
				case MessagePackType.String: return reader.ReadString();
				case MessagePackType.Binary: return reader.ReadBytes()?.ToArray();
				case MessagePackType.Array:
				{
					int count = reader.ReadArrayHeader();
					var list = new List<object>(count);
					for (int i = 0; i < count; i++) list.Add(Read(ref reader, depth + 1));
					return list;
				}
				case MessagePackType.Map:
				{
					int count = reader.ReadMapHeader();
					var dict = new Dictionary<string, object>(count);
					for (int i = 0; i < count; i++)
					{
						string key = Convert.ToString(Read(ref reader, depth + 1), CultureInfo.InvariantCulture) ?? "";
						dict[key] = Read(ref reader, depth + 1);
					}
					return dict;
				}
				default: throw new FormatException("unsupported MessagePack code " + reader.NextCode);
			}
		}
	}
}
