// Stand-in for MsgPack for Unity's ObjectPacker (written fresh from its documented behaviour): an object to MessagePack bytes by its fields and back, encoded by the MessagePack package.
//
// Wire format (what Pack writes and Unpack<T> reads; a writer elsewhere, e.g. the game server
// stand-in, must write the same):
// - null → nil; bool → bool; string → str (UTF-8); byte[] → bin.
// - sbyte, byte, short, ushort, int, uint, long, ulong, char → integer, in its smallest MessagePack
//   form; enums → their underlying integer (never the name).
// - float → float32; double and decimal → float64.
// - IDictionary (Dictionary<K,V>) → map, keys and values by these same rules.
// - arrays, List<T> and any other IEnumerable → array of the elements.
// - any other class or struct → map of its instance fields, public and non-public, the base class's
//   first, each in declaration order: key = the field's name as str, except that an
//   auto-property's hidden backing field is keyed by the property's name ("Version" for
//   `public ulong Version { get; private set; }`). Fields marked [NonSerialized] and
//   delegate-typed fields are left out, and so are properties without a backing field.
// - The value of a field is written by its runtime type.
// Unpack<T> reads by the declared types: integers and floats convert to the field's numeric type
// (an enum from its integer); a str may also come as bin; nil gives null (a value type's default).
// An object is made with its parameterless constructor when it has one (any accessibility),
// otherwise without running any constructor; then each key sets the field of that name; unknown
// keys are skipped and fields without a key keep what the constructor gave them.
// Example, cDatabaseManager.cAssetBundleManifestInfo:
//   {"Data": [{"FileName": str, "Hash": {"m_u32_0": uint, "m_u32_1": uint, "m_u32_2": uint,
//   "m_u32_3": uint}, "CRC": uint}, ...], "Version": ulong, "DownloadList": [str, ...],
//   "SceneInfo": [{"AssetBundleName": str, "SceneName": [str, ...]}, ...]}
// (Hash is UnityEngine.Hash128, a struct of the four private fields m_u32_0..m_u32_3.)
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Text;
using MessagePack;
using MessagePackStandIn;

namespace MsgPack
{
	public class ObjectPacker
	{
		public byte[] Pack(object o)
		{
			var buffer = new PlainMessagePack.ByteBuffer();
			var writer = new MessagePackWriter(buffer);
			Write(ref writer, o, 0);
			writer.Flush();
			return buffer.ToArray();
		}

		public T Unpack<T>(byte[] buf)
		{
			var reader = new MessagePackReader(new ReadOnlyMemory<byte>(buf));
			return (T)Read(ref reader, typeof(T), 0);
		}

		const int MaxDepth = 256;

		//=================================
		// Pack
		//=================================

		static void Write(ref MessagePackWriter writer, object o, int depth)
		{
			if (depth > MaxDepth) throw new InvalidOperationException("ObjectPacker: nesting too deep (a cycle?)");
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
				case sbyte _: case byte _: case short _: case ushort _: case int _: case uint _: case long _:
					writer.Write(Convert.ToInt64(o, CultureInfo.InvariantCulture));
					return;
				case Enum e:
					if (Enum.GetUnderlyingType(e.GetType()) == typeof(ulong)) writer.Write(Convert.ToUInt64(e, CultureInfo.InvariantCulture));
					else writer.Write(Convert.ToInt64(e, CultureInfo.InvariantCulture));
					return;
				case IDictionary dict:
					writer.WriteMapHeader(dict.Count);
					foreach (DictionaryEntry entry in dict)
					{
						Write(ref writer, entry.Key, depth + 1);
						Write(ref writer, entry.Value, depth + 1);
					}
					return;
				case IEnumerable seq:
					var items = seq as ICollection ?? seq.Cast<object>().ToList();
					writer.WriteArrayHeader(items.Count);
					foreach (object item in items) Write(ref writer, item, depth + 1);
					return;
				case Delegate _:
					throw new ArgumentException("ObjectPacker cannot pack a delegate");
			}
			SerializedField[] fields = FieldsOf(o.GetType());
			writer.WriteMapHeader(fields.Length);
			foreach (SerializedField field in fields)
			{
				writer.Write(field.Key);
				Write(ref writer, field.Info.GetValue(o), depth + 1);
			}
		}

		//=================================
		// Unpack
		//=================================

		static object Read(ref MessagePackReader reader, Type type, int depth)
		{
			if (depth > MaxDepth) throw new InvalidOperationException("ObjectPacker: nesting too deep");
			if (reader.TryReadNil()) return type.IsValueType ? Activator.CreateInstance(type) : null;

			Type nullable = Nullable.GetUnderlyingType(type);
			if (nullable != null) type = nullable;
			if (type == typeof(object)) return PlainMessagePack.Read(ref reader);
			if (type == typeof(string)) return ReadString(ref reader);
			if (type == typeof(bool)) return reader.ReadBoolean();
			if (type == typeof(byte[]) && reader.NextMessagePackType == MessagePackType.Binary) return reader.ReadBytes()?.ToArray();
			if (type.IsEnum) return Enum.ToObject(type, ReadNumber(ref reader));
			if (type.IsPrimitive || type == typeof(decimal))
			{
				object number = ReadNumber(ref reader);
				if (type == typeof(char)) return (char)Convert.ToUInt16(number, CultureInfo.InvariantCulture);
				return Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
			}
			if (type.IsArray)
			{
				Type element = type.GetElementType();
				int count = reader.ReadArrayHeader();
				Array array = Array.CreateInstance(element, count);
				for (int i = 0; i < count; i++) array.SetValue(Read(ref reader, element, depth + 1), i);
				return array;
			}

			Type[] dictionaryArgs = GenericArguments(type, typeof(IDictionary<,>));
			if (dictionaryArgs != null || typeof(IDictionary).IsAssignableFrom(type))
			{
				Type keyType = dictionaryArgs != null ? dictionaryArgs[0] : typeof(object);
				Type valueType = dictionaryArgs != null ? dictionaryArgs[1] : typeof(object);
				Type concrete = type.IsInterface ? typeof(Dictionary<,>).MakeGenericType(keyType, valueType) : type;
				var dict = (IDictionary)Create(concrete);
				int count = reader.ReadMapHeader();
				for (int i = 0; i < count; i++)
				{
					object key = Read(ref reader, keyType, depth + 1);
					dict[key] = Read(ref reader, valueType, depth + 1);
				}
				return dict;
			}

			Type[] collectionArgs = GenericArguments(type, typeof(ICollection<>)) ?? GenericArguments(type, typeof(IEnumerable<>));
			if (collectionArgs != null || typeof(IList).IsAssignableFrom(type))
			{
				Type element = collectionArgs != null ? collectionArgs[0] : typeof(object);
				Type concrete = type.IsInterface ? typeof(List<>).MakeGenericType(element) : type;
				var list = (IList)Create(concrete);
				int count = reader.ReadArrayHeader();
				for (int i = 0; i < count; i++) list.Add(Read(ref reader, element, depth + 1));
				return list;
			}

			// Any other class or struct: a map of its fields.
			object obj = Create(type);
			Dictionary<string, SerializedField> byKey = FieldMapOf(type);
			int fieldCount = reader.ReadMapHeader();
			for (int i = 0; i < fieldCount; i++)
			{
				string key = ReadString(ref reader);
				SerializedField field;
				if (key != null && byKey.TryGetValue(key, out field)) field.Info.SetValue(obj, Read(ref reader, field.Info.FieldType, depth + 1));
				else reader.Skip();
			}
			return obj;
		}

		static string ReadString(ref MessagePackReader reader)
		{
			if (reader.NextMessagePackType == MessagePackType.Binary)
			{
				ReadOnlySequence<byte>? bytes = reader.ReadBytes();
				return bytes.HasValue ? Encoding.UTF8.GetString(bytes.Value.ToArray()) : null;
			}
			return reader.ReadString();
		}

		// An integer as long (ulong above long.MaxValue), a float as float or double.
		static object ReadNumber(ref MessagePackReader reader)
		{
			MessagePackType next = reader.NextMessagePackType;
			if (next != MessagePackType.Integer && next != MessagePackType.Float)
				throw new FormatException("ObjectPacker: expected a number, found MessagePack code 0x" + reader.NextCode.ToString("x2"));
			return PlainMessagePack.Read(ref reader);
		}

		//=================================
		// Types
		//=================================

		sealed class SerializedField
		{
			public string Key;
			public FieldInfo Info;
		}

		static readonly Dictionary<Type, SerializedField[]> s_Fields = new Dictionary<Type, SerializedField[]>();
		static readonly Dictionary<Type, Dictionary<string, SerializedField>> s_FieldMaps = new Dictionary<Type, Dictionary<string, SerializedField>>();

		// The instance fields written for a type: base class first, declaration order, a field
		// hiding one of the same key in a base class taking its place.
		static SerializedField[] FieldsOf(Type type)
		{
			lock (s_Fields)
			{
				SerializedField[] found;
				if (s_Fields.TryGetValue(type, out found)) return found;
				var chain = new List<Type>();
				for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
				var list = new List<SerializedField>();
				foreach (Type t in chain)
				{
					var declared = t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.FieldType.IsPointer)
						.OrderBy(f => f.MetadataToken);
					foreach (FieldInfo f in declared)
					{
						var field = new SerializedField { Key = KeyOf(f), Info = f };
						int same = list.FindIndex(x => x.Key == field.Key);
						if (same >= 0) list[same] = field;
						else list.Add(field);
					}
				}
				found = list.ToArray();
				s_Fields[type] = found;
				return found;
			}
		}

		static Dictionary<string, SerializedField> FieldMapOf(Type type)
		{
			SerializedField[] fields = FieldsOf(type);
			lock (s_FieldMaps)
			{
				Dictionary<string, SerializedField> map;
				if (!s_FieldMaps.TryGetValue(type, out map))
				{
					map = fields.ToDictionary(f => f.Key);
					s_FieldMaps[type] = map;
				}
				return map;
			}
		}

		// "<Name>k__BackingField" (an auto-property's field) is keyed "Name".
		static string KeyOf(FieldInfo f)
		{
			string name = f.Name;
			if (name.StartsWith("<", StringComparison.Ordinal) && f.IsDefined(typeof(CompilerGeneratedAttribute), false))
			{
				int end = name.IndexOf('>');
				if (end > 1) return name.Substring(1, end - 1);
			}
			return name;
		}

		static Type[] GenericArguments(Type type, Type genericInterface)
		{
			if (type.IsGenericType && type.GetGenericTypeDefinition() == genericInterface) return type.GetGenericArguments();
			foreach (Type i in type.GetInterfaces())
				if (i.IsGenericType && i.GetGenericTypeDefinition() == genericInterface) return i.GetGenericArguments();
			return null;
		}

		// The parameterless constructor (any accessibility) when there is one, else an object whose
		// constructors have not run.
		static object Create(Type type)
		{
			if (type.IsValueType) return Activator.CreateInstance(type);
			if (type.IsAbstract || type.IsInterface) throw new InvalidOperationException("ObjectPacker cannot create a " + type.FullName);
			ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (ctor != null) return ctor.Invoke(null);
			return FormatterServices.GetUninitializedObject(type);
		}
	}
}
