// Stand-in for MiniMessagePack's MiniMessagePacker (written fresh from MiniMessagePack's documented behaviour): MessagePack bytes to and from plain values, encoded by the MessagePack package.
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using MessagePack;

namespace MiniMessagePack
{
	/// <summary>
	/// Packs plain values as MessagePack and unpacks them back.
	/// Pack: null → nil; bool; any integer type, char and enums → integer (smallest form); float →
	/// float32; double and decimal → float64; string → str (UTF-8); byte[] → bin; IDictionary → map
	/// (keys packed by the same rules); any other IEnumerable (arrays, lists) → array.
	/// Unpack: map → Dictionary&lt;string, object&gt; (keys as strings); array → List&lt;object&gt;;
	/// integer → long (ulong above long.MaxValue); float32 → float; float64 → double; str → string;
	/// bin → byte[]; nil → null; bool → bool. Only the first value is read: bytes after it are
	/// ignored.
	/// </summary>
	public class MiniMessagePacker
	{
		public byte[] Pack(object o)
		{
			var buffer = new ByteBuffer();
			var writer = new MessagePackWriter(buffer);
			Write(ref writer, o, 0);
			writer.Flush();
			return buffer.ToArray();
		}

		public object Unpack(byte[] buf)
		{
			var reader = new MessagePackReader(new ReadOnlyMemory<byte>(buf));
			return Read(ref reader);
		}

		const int MaxDepth = 256;

		static void Write(ref MessagePackWriter writer, object o, int depth)
		{
			if (depth > MaxDepth) throw new InvalidOperationException("MiniMessagePacker: nesting too deep (a cycle?)");
			switch (o)
			{
				case null: writer.WriteNil(); return;
				case string s: writer.Write(s); return;
				case bool b: writer.Write(b); return;
				case byte[] bytes: writer.Write(bytes); return;
				case float f: writer.Write(f); return;
				case double d: writer.Write(d); return;
				case decimal m: writer.Write((double)m); return;
				case char c: writer.Write(c); return;
				case ulong ul: writer.Write(ul); return;
				case IDictionary dict:
					writer.WriteMapHeader(dict.Count);
					foreach (DictionaryEntry e in dict)
					{
						Write(ref writer, e.Key, depth + 1);
						Write(ref writer, e.Value, depth + 1);
					}
					return;
				case ICollection col:
					writer.WriteArrayHeader(col.Count);
					foreach (object item in col) Write(ref writer, item, depth + 1);
					return;
				case IEnumerable seq:
					var items = new List<object>();
					foreach (object item in seq) items.Add(item);
					Write(ref writer, items, depth);
					return;
			}
			if (o is Enum || o is sbyte || o is byte || o is short || o is ushort || o is int || o is uint || o is long)
			{
				writer.Write(Convert.ToInt64(o));
				return;
			}
			throw new ArgumentException("MiniMessagePacker cannot pack a " + o.GetType().FullName);
		}

		static object Read(ref MessagePackReader reader)
		{
			switch (reader.NextMessagePackType)
			{
				case MessagePackType.Nil:
					reader.ReadNil();
					return null;
				case MessagePackType.Boolean:
					return reader.ReadBoolean();
				case MessagePackType.Integer:
					if (reader.NextCode == MessagePackCode.UInt64)
					{
						ulong u = reader.ReadUInt64();
						if (u > long.MaxValue) return u;
						return (long)u;
					}
					return reader.ReadInt64();
				case MessagePackType.Float:
					if (reader.NextCode == MessagePackCode.Float32) return reader.ReadSingle();
					return reader.ReadDouble();
				case MessagePackType.String:
					return reader.ReadString();
				case MessagePackType.Binary:
					return reader.ReadBytes()?.ToArray();
				case MessagePackType.Array:
				{
					int count = reader.ReadArrayHeader();
					var list = new List<object>(count);
					for (int i = 0; i < count; i++) list.Add(Read(ref reader));
					return list;
				}
				case MessagePackType.Map:
				{
					int count = reader.ReadMapHeader();
					var dict = new Dictionary<string, object>(count);
					for (int i = 0; i < count; i++)
					{
						object key = Read(ref reader);
						object value = Read(ref reader);
						dict[KeyString(key)] = value;
					}
					return dict;
				}
				default:
					throw new FormatException("MiniMessagePacker: unsupported MessagePack code 0x" + reader.NextCode.ToString("x2"));
			}
		}

		static string KeyString(object key)
		{
			if (key == null) return string.Empty;
			if (key is byte[] bytes) return Encoding.UTF8.GetString(bytes);
			return Convert.ToString(key, System.Globalization.CultureInfo.InvariantCulture);
		}

		// A growing byte array the MessagePack writer writes into.
		sealed class ByteBuffer : IBufferWriter<byte>
		{
			byte[] m_Buffer = new byte[256];
			int m_Count;

			public void Advance(int count) { m_Count += count; }
			public Memory<byte> GetMemory(int sizeHint = 0) { Ensure(sizeHint); return new Memory<byte>(m_Buffer, m_Count, m_Buffer.Length - m_Count); }
			public Span<byte> GetSpan(int sizeHint = 0) { Ensure(sizeHint); return new Span<byte>(m_Buffer, m_Count, m_Buffer.Length - m_Count); }

			void Ensure(int sizeHint)
			{
				if (sizeHint < 1) sizeHint = 1;
				if (m_Buffer.Length - m_Count < sizeHint) Array.Resize(ref m_Buffer, Math.Max(m_Buffer.Length * 2, m_Count + sizeHint));
			}

			public byte[] ToArray()
			{
				var result = new byte[m_Count];
				Array.Copy(m_Buffer, result, m_Count);
				return result;
			}
		}
	}
}
