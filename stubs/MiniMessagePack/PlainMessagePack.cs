// Stand-in helper shared by the MiniMessagePack and MsgPack stand-ins (compiled into each; neither
// references the other): a byte buffer for the MessagePack writer, and plain values read back.
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using MessagePack;

namespace MessagePackStandIn
{
	internal static class PlainMessagePack
	{
		// map → Dictionary<string, object> (keys as strings); array → List<object>; integer → long
		// (ulong above long.MaxValue); float32 → float; float64 → double; str → string; bin → byte[].
		internal static object Read(ref MessagePackReader reader)
		{
			switch (reader.NextMessagePackType)
			{
				case MessagePackType.Nil: reader.ReadNil(); return null;
				case MessagePackType.Boolean: return reader.ReadBoolean();
				case MessagePackType.Integer:
					if (reader.NextCode == MessagePackCode.UInt64)
					{
						ulong u = reader.ReadUInt64();
						return u > long.MaxValue ? (object)u : (long)u;
					}
					return reader.ReadInt64();
				case MessagePackType.Float:
					if (reader.NextCode == MessagePackCode.Float32) return reader.ReadSingle();
					return reader.ReadDouble();
				case MessagePackType.String: return reader.ReadString();
				case MessagePackType.Binary: return reader.ReadBytes()?.ToArray();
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
						dict[KeyString(key)] = Read(ref reader);
					}
					return dict;
				}
				default:
					throw new FormatException("unsupported MessagePack code 0x" + reader.NextCode.ToString("x2"));
			}
		}

		static string KeyString(object key)
		{
			if (key == null) return string.Empty;
			if (key is byte[] bytes) return Encoding.UTF8.GetString(bytes);
			return Convert.ToString(key, CultureInfo.InvariantCulture);
		}

		// A growing byte array the MessagePack writer writes into.
		internal sealed class ByteBuffer : IBufferWriter<byte>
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
