/*
 * Reads a byte array front to back as little-endian 32-bit words, raw byte runs and
 * length-prefixed UTF-16LE text, all advancing one cursor. Each read checks its length first and
 * reports an overrun through the debugger.
 */
using System.Text;

namespace NovelEngine
{
    internal class BytesReader
    {
        private byte[] bytes;
        /// <summary>
        /// Cursor into bytes; it only moves forward, by exactly the bytes each read consumes.
        /// </summary>
        private int ptr;

        private NovelEngineDebugger debugger;

        public BytesReader(byte[] bytes, NovelEngineDebugger debugger)
        {
            this.bytes = bytes;
            this.debugger = debugger;
        }

        public uint ReadUInt32()
        {
            int size = sizeof(uint);
            CheckSize(size);
            uint value = FastBitConverterLE.ToUInt32(bytes, ptr);
            ptr += size;
            return value;
        }

        public byte[] ReadBytes(int size)
        {
            CheckSize(size);
            byte[] value = new byte[size];
            System.Array.Copy(bytes, ptr, value, 0, size);
            ptr += size;
            return value;
        }

        public string ReadText()
        {
            // The prefix counts bytes, not characters: a prefix of 6 yields 3 UTF-16 characters.
            uint size = ReadUInt32();
            byte[] value = ReadBytes((int)size);
            return Encoding.Unicode.GetString(value); // UTF-16LE
        }

        public uint[] ReadUInt32Array(int count)
        {
            int size = sizeof(uint) * count;
            CheckSize(size);
            uint[] value = new uint[count];
            for (int i = 0; i < count; i++)
            {
                value[i] = FastBitConverterLE.ToUInt32(bytes, ptr);
                ptr += sizeof(uint);
            }

            return value;
        }

        private void CheckSize(int size)
        {
            // A length prefix above int.MaxValue turns negative when ReadText casts it to int, and
            // the size < 0 test catches it.
            if (size < 0 || ptr + size > bytes.Length)
            {
                debugger.FatalError(string.Format("invalid size: {0}, ptr: {1}, bytes.length: {2}", size, ptr, bytes.Length));
            }
        }
    }
}
