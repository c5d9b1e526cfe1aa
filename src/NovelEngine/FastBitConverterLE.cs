/*
 * Builds a 32-bit unsigned value from four consecutive array bytes. It writes them into
 * overlapping fields of an explicit-layout struct and then reads the whole word back.
 */
using System.Runtime.InteropServices;


namespace NovelEngine
{
    internal static class FastBitConverterLE
    {
        [StructLayout(LayoutKind.Explicit)]
        private struct Packed32
        {
            [FieldOffset(0)]
            public uint value;

            [FieldOffset(0)]
            public byte byte0;

            [FieldOffset(1)]
            public byte  byte1;
            [FieldOffset(2)]
            public byte  byte2;
            [FieldOffset(3)]
            public byte  byte3;
        }

        /// <summary>
        /// バイト配列をLE(リトルエンディアン)の順にして符号なし32ビット整数に変換する
        /// </summary>
        public static uint ToUInt32(byte[] value, int startIndex)
        {
            Packed32 p = new Packed32();
            p.byte0 = value[startIndex + 0];
            p.byte1 = value[startIndex + 1];
            p.byte2 = value[startIndex + 2];
            p.byte3 = value[startIndex + 3];
            // byte0 shares the lowest address of value, so on a little-endian host the bytes 01 00
            // 00 00 give 1.
            return p.value;
        }
    }
}
