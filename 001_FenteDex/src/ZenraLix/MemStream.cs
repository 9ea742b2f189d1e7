/*
 * A byte stream for sheets, string caches and other data files. Like a network frame its buffer
 * begins with a 4-byte header, so a new stream stands at position 4: data without such a header
 * is read after Move(-4). GetPos() is the index in the whole buffer and Length() the bytes after
 * the header. One Serial call writes a value when the stream is writing and reads it into the
 * same variable when reading. Numbers are little-endian; a string is a uint byte count then
 * UTF-8 bytes, SerialUnicodeString a uint count then one ushort per char. Reading past the data
 * throws EndOfStreamException.
 */
using System;
using System.IO;
using System.Text;

namespace ZenraLix
{
    public class MemStream : IStream
    {
        private const int HEADER_SIZE = 4;
        private const int DEFAULT_CAPACITY = 256;

        private byte[] _Buffer;
        private bool _IsReading;
        private int _Pos;
        // Bytes of the buffer in use, header included.
        private int _Size;

        /// <summary>
        /// An empty stream; output true makes it a writing stream, false a reading one.
        /// </summary>
        public MemStream(bool output)
        {
            _Buffer = new byte[HEADER_SIZE + DEFAULT_CAPACITY];
            _IsReading = !output;
            _Pos = HEADER_SIZE;
            _Size = HEADER_SIZE;
        }

        /// <summary>
        /// A stream over the first length bytes of buffer (used in place, not copied), the first
        /// 4 of them taken as the header; output false makes it a reading stream.
        /// </summary>
        public MemStream(byte[] buffer, int length, bool output)
        {
            _Buffer = buffer;
            _IsReading = !output;
            _Pos = HEADER_SIZE;
            _Size = length;
        }

        public bool IsReading
        {
            get { return _IsReading; }
        }

        /// <summary>
        /// The whole buffer, header included: a written stream's data is its first Length()+4
        /// bytes, which a reading stream built over them reads back from position 4.
        /// </summary>
        public byte[] Buffer()
        {
            return _Buffer;
        }

        public int GetPos()
        {
            return _Pos;
        }

        /// <summary>
        /// Data bytes after the 4-byte header.
        /// </summary>
        public int Length()
        {
            return _Size - HEADER_SIZE;
        }

        /// <summary>
        /// Moves the position by offset bytes, backwards when negative.
        /// </summary>
        public void Move(int offset)
        {
            _Pos += offset;
        }

        public void Serial(ref byte value)
        {
            if (_IsReading)
            {
                Need(1);
                value = _Buffer[_Pos++];
            }
            else
            {
                Put(value, 1);
            }
        }

        public void Serial(ref bool value)
        {
            byte b = (byte)(value ? 1 : 0);
            Serial(ref b);
            value = b != 0;
        }

        public void Serial(ref short value)
        {
            if (_IsReading)
            {
                value = (short)Get(2);
            }
            else
            {
                Put((ushort)value, 2);
            }
        }

        public void Serial(ref ushort value)
        {
            if (_IsReading)
            {
                value = (ushort)Get(2);
            }
            else
            {
                Put(value, 2);
            }
        }

        public void Serial(ref int value)
        {
            if (_IsReading)
            {
                value = (int)Get(4);
            }
            else
            {
                Put((uint)value, 4);
            }
        }

        public void Serial(ref uint value)
        {
            if (_IsReading)
            {
                value = (uint)Get(4);
            }
            else
            {
                Put(value, 4);
            }
        }

        public void Serial(ref long value)
        {
            if (_IsReading)
            {
                value = (long)Get(8);
            }
            else
            {
                Put((ulong)value, 8);
            }
        }

        public void Serial(ref ulong value)
        {
            if (_IsReading)
            {
                value = Get(8);
            }
            else
            {
                Put(value, 8);
            }
        }

        public void Serial(ref float value)
        {
            if (_IsReading)
            {
                value = BitConverter.Int32BitsToSingle((int)Get(4));
            }
            else
            {
                Put((uint)BitConverter.SingleToInt32Bits(value), 4);
            }
        }

        public void Serial(ref double value)
        {
            if (_IsReading)
            {
                value = BitConverter.Int64BitsToDouble((long)Get(8));
            }
            else
            {
                Put((ulong)BitConverter.DoubleToInt64Bits(value), 8);
            }
        }

        public void Serial(ref string value)
        {
            if (_IsReading)
            {
                uint count = 0;
                Serial(ref count);
                Need(count);
                value = Encoding.UTF8.GetString(_Buffer, _Pos, (int)count);
                _Pos += (int)count;
            }
            else
            {
                byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
                uint count = (uint)bytes.Length;
                Serial(ref count);
                Reserve(bytes.Length);
                Array.Copy(bytes, 0, _Buffer, _Pos, bytes.Length);
                Advance(bytes.Length);
            }
        }

        public void SerialUnicodeString(ref string value)
        {
            if (_IsReading)
            {
                uint count = 0;
                Serial(ref count);
                Need((long)count * 2);
                StringBuilder sb = new StringBuilder((int)count);
                for (uint i = 0; i < count; i++)
                {
                    sb.Append((char)Get(2));
                }
                value = sb.ToString();
            }
            else
            {
                string s = value ?? string.Empty;
                uint count = (uint)s.Length;
                Serial(ref count);
                for (int i = 0; i < s.Length; i++)
                {
                    Put(s[i], 2);
                }
            }
        }

        private void Need(long count)
        {
            if (_Pos < 0 || _Pos + count > _Size)
            {
                throw new EndOfStreamException("MemStream: reading " + count + " bytes at " + _Pos + " of " + _Size);
            }
        }

        private ulong Get(int count)
        {
            Need(count);
            ulong value = 0;
            for (int i = count - 1; i >= 0; i--)
            {
                value = (value << 8) | _Buffer[_Pos + i];
            }
            _Pos += count;
            return value;
        }

        private void Reserve(int count)
        {
            int needed = _Pos + count;
            if (needed <= _Buffer.Length)
            {
                return;
            }

            int size = _Buffer.Length * 2;
            if (size < needed)
            {
                size = needed;
            }
            byte[] grown = new byte[size];
            Array.Copy(_Buffer, grown, _Buffer.Length);
            _Buffer = grown;
        }

        private void Advance(int count)
        {
            _Pos += count;
            if (_Pos > _Size)
            {
                _Size = _Pos;
            }
        }

        private void Put(ulong value, int count)
        {
            Reserve(count);
            for (int i = 0; i < count; i++)
            {
                _Buffer[_Pos + i] = (byte)(value >> (8 * i));
            }
            Advance(count);
        }
    }
}
