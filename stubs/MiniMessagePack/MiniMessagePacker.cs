// Stand-in for MiniMessagePack's MiniMessagePacker (written fresh from MiniMessagePack's documented behaviour): MessagePack bytes to and from plain values, encoded by the MessagePack package.
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using MessagePack;
using MessagePackStandIn;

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
			var buffer = new PlainMessagePack.ByteBuffer();
			var writer = new MessagePackWriter(buffer);
			Write(ref writer, o, 0);
			writer.Flush();
			return buffer.ToArray();
		}

		public object Unpack(byte[] buf)
		{
			var reader = new MessagePackReader(new ReadOnlyMemory<byte>(buf));
			return PlainMessagePack.Read(ref reader);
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
	}
}
