/*
 * Reads booleans, chars, integers and floating-point numbers from byte arrays in a stated byte
 * order, and fills structs and classes from consecutive bytes through reflection. Each typed
 * reader has two forms. One copies exactly the value's width from a start index with GetSubArray
 * and hands it to the other. The other flips the bytes with Reverse when the data's order differs
 * from the machine's, then calls BitConverter at index 0. ToStruct and ToClass walk a type's
 * public instance fields, send each primitive to those readers and recurse into nested types,
 * advancing an offset by GetValueSize or GetClassSize so reading and sizing stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Library.Common {
    /// <summary>
    /// 통신시 사용되는 구조체 및 클래스의 바구니화 및 변환 지정.
    /// (자료형 변환만을 지정할뿐, 해당 통신방식을 포함한 통신규약 및 형식등의 지정은 별도로 정의하기 바람.)
    /// </summary>
    internal static class cBitConverterEx {
        /// <summary>
        /// The byte order in which the source bytes were written. Reverse compares it with
        /// BitConverter.IsLittleEndian, so it describes the data, not the machine.
        /// </summary>
        public enum Endian {
            Little,
            Big
        }



        #region 자료형 변환
        public static bool ToBoolean(byte[] value, int startIndex, Endian endian) {
            var buffer = GetSubArray(value, startIndex, 1); //bit에 부울형의 해당하는 바이트(byte)에 맞춰 정적(static) 변환.
            return ToBoolean(buffer, endian);
        }

        /// <summary>
        /// Any nonzero byte yields true. The whole array is reversed before index 0 is read, so
        /// these Endian-only overloads expect an array holding just the value's bytes, as the
        /// startIndex overloads supply.
        /// </summary>
        public static bool ToBoolean(byte[] value, Endian endian) {
            return BitConverter.ToBoolean(Reverse(value, endian), 0); //불 형태로 변환
        }

        public static char ToChar(byte[] value, int startIndex, Endian endian) {
            // A char is read as two bytes, the UTF-16 code unit width that BitConverter.ToChar
            // expects.
            var buffer = GetSubArray(value, startIndex, 2);
            return ToChar(buffer, endian);
        }

        public static char ToChar(byte[] value, Endian endian) {
            return BitConverter.ToChar(Reverse(value, endian), 0);
        }

        public static short ToInt16(byte[] value, int startIndex, Endian endian) {
            var buffer = GetSubArray(value, startIndex, 2);
            return ToInt16(buffer, endian);
        }

        public static short ToInt16(byte[] value, Endian endian) {
            return BitConverter.ToInt16(Reverse(value, endian), 0);
        }

        public static ushort ToUInt16(byte[] value, int startIndex, Endian endian) {
            var buffer = GetSubArray(value, startIndex, 2);
            return ToUInt16(buffer, endian);
        }

        public static ushort ToUInt16(byte[] value, Endian endian) {
            return BitConverter.ToUInt16(Reverse(value, endian), 0);
        }

        public static int ToInt32(byte[] value, int startIndex, Endian endian) {
            var buffer = GetSubArray(value, startIndex, 4);
            return ToInt32(buffer, endian);
        }

        public static int ToInt32(byte[] value, Endian endian) {
            return BitConverter.ToInt32(Reverse(value, endian), 0);
        }

        /// <summary>
        /// Only the four bytes at startIndex are passed on, so the result always has exactly one
        /// element.
        /// </summary>
        public static int[] ToIntArray32(byte[] value, int startIndex, Endian endian) {
            var buffer = GetSubArray(value, startIndex, 4);
            return ToIntArray32(buffer, endian);
        }

        /// <summary>
        /// Steps through the whole array in 4-byte words via the startIndex overload of ToInt32. A
        /// length that is not a multiple of 4 leaves a final word padded with zero bytes by
        /// GetSubArray; for example, 10 bytes give three ints, the last built from bytes 8 and 9.
        /// </summary>
        public static int[] ToIntArray32(byte[] value, Endian endian) {
            var buffer = new List<int>();

            for(var i = 0; i < value.Length; i += 4)
                buffer.Add(ToInt32(value , i, endian));

            return buffer.ToArray();
        }

        public static uint ToUInt32(byte[] value, int startIndex, Endian endian) {
            var buffer = GetSubArray(value, startIndex, 4);
            return ToUInt32(buffer, endian);
        }

        public static uint ToUInt32(byte[] value, Endian endian) {
            return BitConverter.ToUInt32(Reverse(value, endian), 0);
        }

        public static long ToInt64(byte[] value, int startIndex, Endian endian) {
            var buffer = GetSubArray(value, startIndex, 8);
            return ToInt64(buffer, endian);
        }

        public static long ToInt64(byte[] value, Endian endian) {
            return BitConverter.ToInt64(Reverse(value, endian), 0);
        }

        public static ulong ToUInt64(byte[] value, int startIndex, Endian endian) {
            var buffer = GetSubArray(value, startIndex, 8);
            return ToUInt64(buffer, endian);
        }

        public static ulong ToUInt64(byte[] value, Endian endian) {
            return BitConverter.ToUInt64(Reverse(value, endian), 0);
        }

        public static float ToSingle(byte[] value, int startIndex, Endian endian) {
            var buffer = GetSubArray(value, startIndex, 4);
            return ToSingle(buffer, endian);
        }

        public static float ToSingle(byte[] value, Endian endian) {
            return BitConverter.ToSingle(Reverse(value, endian), 0);
        }

        public static double ToDouble(byte[] value, int startIndex, Endian endian) {
            var buffer = GetSubArray(value, startIndex, 8);
            return ToDouble(buffer, endian);
        }

        public static double ToDouble(byte[] value, Endian endian) {
            return BitConverter.ToDouble(Reverse(value, endian), 0);
        }
        #endregion

        #region 구조체/클래스 변환
        /// <summary>
        /// Typed wrapper that unboxes the result of the Type-based ToStruct.
        /// </summary>
        public static T ToStruct<T>(byte[] value, int startIndex, Endian endian) where T : struct {
            return (T)ToStruct(value, startIndex, endian, typeof(T));
        }

        public static T ToClass<T>(byte[] value, int startIndex, Endian endian) where T : class {
            return (T)ToClass(value, startIndex, endian, typeof(T));
        }

        /// <summary>
        /// Reference-type counterpart of ToStruct; a type that is not a class raises
        /// ArgumentException.
        /// </summary>
        public static object ToClass(byte[] value, int startIndex, Endian endian, Type type) {
            if(!type.IsClass)
                throw new ArgumentException();

            switch(Type.GetTypeCode(type)) {
                case TypeCode.Boolean: return ToBoolean(value, startIndex, endian);
                case TypeCode.Byte: return value[startIndex];
                case TypeCode.Char: return ToChar(value, startIndex, endian);
                case TypeCode.Double: return ToDouble(value, startIndex, endian);
                case TypeCode.Int16: return ToInt16(value, startIndex, endian);
                case TypeCode.Int32: return ToInt32(value, startIndex, endian);
                case TypeCode.Int64: return ToInt64(value, startIndex, endian);
                case TypeCode.SByte: return (sbyte)value[startIndex];
                case TypeCode.Single: return ToSingle(value, startIndex, endian);

                case TypeCode.UInt16: return ToUInt16(value, startIndex, endian);
                case TypeCode.UInt32: return ToUInt32(value, startIndex, endian);
                case TypeCode.UInt64: return ToUInt64(value, startIndex, endian);

                // Builds the object with Activator.CreateInstance, so the type needs a public
                // parameterless constructor. Each public instance field is then read inline at the
                // running offset: a nested class field is not a reference in the data but its own
                // fields laid out in place.
                default: {
                    var fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
                    var instance = Activator.CreateInstance(type);
                    var offset = 0;

                    foreach(var field in fields) {
                        var fieldType = field.FieldType;

                        // Reference fields recurse here, while value fields go to ToStruct, which
                        // rejects structs that contain reference fields.
                        if (!fieldType.IsValueType) {
                            var value1 = ToClass(value, startIndex + offset, endian, fieldType);
                            field.SetValue(instance, value1);
                        }
                        else {
                            var value2 = ToStruct(value, startIndex + offset, endian, fieldType);
                            field.SetValue(instance, value2);
                        }

                        // The advance must match what the recursive call consumed, and
                        // GetClassSize totals a nested class the same way this loop reads it.
                        // Example: an int field followed by a class field holding a short and a
                        // byte puts the next field at offset 4 + 3 = 7.
                        offset += fieldType.IsValueType ? GetValueSize(fieldType) : GetClassSize(fieldType);
                    }

                    return instance;
                }
            }
        }

        /// <summary>
        /// Reads a primitive, or a struct made only of value-type fields; a non-value type raises
        /// ArgumentException.
        /// </summary>
        public static object ToStruct(byte[] value, int startIndex, Endian endian, Type type) {
            if (!type.IsValueType)
                throw new ArgumentException();

            // Type.GetTypeCode maps each primitive to its reader. Byte and sbyte take the single
            // byte directly because byte order does not apply, and a byte above 127 becomes
            // negative as sbyte.
            switch (Type.GetTypeCode(type)) {
                case TypeCode.Boolean: return ToBoolean(value, startIndex, endian);
                case TypeCode.Byte: return value[startIndex];
                case TypeCode.Char: return ToChar(value, startIndex, endian);
                case TypeCode.Double: return ToDouble(value, startIndex, endian);
                case TypeCode.Int16: return ToInt16(value, startIndex, endian);
                case TypeCode.Int32: return ToInt32(value, startIndex, endian);
                case TypeCode.Int64: return ToInt64(value, startIndex, endian);
                case TypeCode.SByte: return (sbyte)value[startIndex];
                case TypeCode.Single: return ToSingle(value, startIndex, endian);

                case TypeCode.UInt16: return ToUInt16(value, startIndex, endian);
                case TypeCode.UInt32: return ToUInt32(value, startIndex, endian);
                case TypeCode.UInt64: return ToUInt64(value, startIndex, endian);

                default: {
                        var fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
                        // CreateInstance returns a boxed default struct, and SetValue writes into
                        // that box. This is why the filled fields survive and the box itself can
                        // be returned.
                        var instance = Activator.CreateInstance(type);
                        var offset = 0;

                        // Fields are read back to back in the order GetFields returns them. Each
                        // field's offset is the sum of the bytes read for the earlier fields (a
                        // bool 1, a char 2), with no alignment padding added. For example, an int
                        // followed by a short reads the short at startIndex + 4.
                        foreach (var field in fields) {
                            var fieldType = field.FieldType;

                            // A reference field inside a struct is refused with
                            // InvalidOperationException rather than read.
                            if (!fieldType.IsValueType)
                                throw new InvalidOperationException();

                            var value1 = ToStruct(value, startIndex + offset, endian, fieldType);
                            field.SetValue(instance, value1);
                            offset += GetValueSize(fieldType);
                        }

                        return instance;
                    }
            }
        }
        #endregion

        /// <summary>
        /// Totals the bytes ToClass reads for a type: each public instance field adds its value
        /// size or, for a class, its own recursive total. A type with no such fields sizes to 0.
        /// </summary>
        private static int GetClassSize(Type type) {
            var size = 0;
            foreach(var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
                size += field.FieldType.IsValueType ? GetValueSize(field.FieldType) : GetClassSize(field.FieldType);
            return size;
        }

        // The bytes ToStruct reads for a value: a bool takes 1 and a char 2 (not their marshaled
        // 4 and 1), and a struct its fields back to back.
        private static int GetValueSize(Type type) {
            if (type == typeof(bool)) return 1;
            if (type == typeof(char)) return 2;
            // Primitive widths come from Marshal.SizeOf (byte 1, short 2, int 4, long 8, float 4,
            // double 8). Any other value type is summed field by field like a class.
            return type.IsPrimitive ? Marshal.SizeOf(type) : GetClassSize(type);
        }

        #region 배열 처리
        /// <summary>
        /// Always returns exactly count bytes. When fewer remain after startIndex, only those are
        /// copied and the rest stay zero, and a start past the end gives all zeros. Example: 6
        /// bytes, startIndex 4, count 4 gives [b4, b5, 0, 0]. Read as Little, the missing bytes are
        /// high-order zeros; read as Big on a little-endian machine, they are low-order zeros.
        /// </summary>
        public static byte[] GetSubArray(byte[] src, int startIndex, int count) { //하위 배열 추출
            var dst = new byte[count]; //"바이트" 바구니

            if(src.Length - startIndex < count) //길이 - 시작색인 < 합계
                count = src.Length - startIndex; //합계 = 길이 - 시작색인

            if(count < 0)
                return dst;

            Array.Copy(src, startIndex, dst, 0, count);
            return dst;
        }

        public static byte[] Reverse(byte[] bytes, Endian endian) { //바이트 순서 변환
            // Because == binds tighter than ^, this computes IsLittleEndian XOR (endian is
            // Little). The bytes are reversed only when the data's order differs from the
            // machine's, such as Big data on a little-endian machine. A reversal yields a new
            // array; otherwise the same array is returned.
            return BitConverter.IsLittleEndian ^ endian == Endian.Little ? bytes.Reverse().ToArray() : bytes;
        }
        #endregion
    }
}
