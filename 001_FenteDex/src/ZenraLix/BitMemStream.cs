/*
 * A bit-packed message stream. The buffer starts with 4 header bytes that FixMsg fills with the
 * big-endian payload length, so Buffer() from 0 to Length()+4 is a whole frame for the socket;
 * the payload starts right after them. Positions and Length() count from the payload start.
 * One Serial call writes a value when the stream is writing and reads it back into the same
 * variable when IsReading, so one routine serves both directions. Values are packed most
 * significant bit first with no byte alignment: a bool takes 1 bit, a byte 8, an int 32, and
 * Serial(ref v, nbits) only the low nbits. Strings are a uint byte count then UTF-8 bytes;
 * SerialUnicodeString a uint count then 16 bits per char. Reading past the data throws
 * EndOfStreamException.
 */
using System;
using System.IO;
using System.Text;

namespace ZenraLix
{
    public class BitMemStream : IStream
    {
        private const int HEADER_SIZE = 4;
        private const int DEFAULT_CAPACITY = 256;

        private byte[] _Buffer;
        private bool _IsReading;
        // Bit position of the next read or write, from the payload start.
        private int _BitPos;
        // Payload bytes held while reading; a writing stream's length follows _BitPos.
        private int _Length;

        public BitMemStream(bool inputStream)
            : this(DEFAULT_CAPACITY, inputStream)
        {
        }

        public BitMemStream(int capacity, bool inputStream)
        {
            _Buffer = new byte[HEADER_SIZE + Math.Max(capacity, 1)];
            _IsReading = inputStream;
            _BitPos = 0;
            _Length = 0;
        }

        /// <summary>
        /// A reading stream over the first length bytes of buffer (copied).
        /// </summary>
        public BitMemStream(byte[] buffer, int length)
            : this(length, true)
        {
            LoadBytes(buffer, 0, length);
        }

        public bool IsReading
        {
            get { return _IsReading; }
        }

        /// <summary>
        /// Payload length in bytes: the bytes held when reading, the bytes written so far (a
        /// partly written last byte counts) when writing.
        /// </summary>
        public int Length()
        {
            if (_IsReading)
            {
                return _Length;
            }
            return (_BitPos + 7) >> 3;
        }

        public int LengthR
        {
            get { return Length(); }
        }

        public int BufferLengthR
        {
            get { return _Buffer.Length; }
        }

        /// <summary>
        /// The whole buffer, header bytes included; the payload starts at index 4.
        /// </summary>
        public byte[] Buffer()
        {
            return _Buffer;
        }

        public int GetPos()
        {
            return _BitPos >> 3;
        }

        public int GetPosInBit()
        {
            return _BitPos;
        }

        /// <summary>
        /// Switches between writing and reading and keeps the data: a written stream becomes
        /// readable from its start, a read stream becomes writable after its last byte.
        /// </summary>
        public void Invert()
        {
            if (_IsReading)
            {
                _BitPos = _Length << 3;
                _IsReading = false;
            }
            else
            {
                _Length = (_BitPos + 7) >> 3;
                _BitPos = 0;
                _IsReading = true;
            }
        }

        /// <summary>
        /// Empties the stream (no data, position 0); the mode stays.
        /// </summary>
        public void Reset()
        {
            _BitPos = 0;
            _Length = 0;
        }

        /// <summary>
        /// Rewinds a reading stream to its start with its data kept; empties a writing one.
        /// </summary>
        public void Clear()
        {
            _BitPos = 0;
            if (!_IsReading)
            {
                _Length = 0;
            }
        }

        /// <summary>
        /// Writes the payload length, big-endian, into the 4 header bytes.
        /// </summary>
        public void FixMsg()
        {
            int length = Length();
            _Buffer[0] = (byte)(length >> 24);
            _Buffer[1] = (byte)(length >> 16);
            _Buffer[2] = (byte)(length >> 8);
            _Buffer[3] = (byte)length;
        }

        /// <summary>
        /// Replaces the payload with length bytes of src from offset. A reading stream then reads
        /// them from the start; a writing one goes on writing after them.
        /// </summary>
        public void LoadBytes(byte[] src, int offset, int length)
        {
            Reserve(length);
            Array.Copy(src, offset, _Buffer, HEADER_SIZE, length);
            _Length = length;
            _BitPos = _IsReading ? 0 : length << 3;
        }

        /// <summary>
        /// Makes room for size payload bytes, which become the data to read, and returns the
        /// buffer for the caller to fill from index 4.
        /// </summary>
        public byte[] BufferToFill(uint size)
        {
            Reserve((int)size);
            _Length = (int)size;
            _BitPos = 0;
            return _Buffer;
        }

        /// <summary>
        /// Makes this stream a copy of other: data, mode and position.
        /// </summary>
        public void Clone(BitMemStream other)
        {
            int used = Math.Max(other._Length, (other._BitPos + 7) >> 3);
            Reserve(used);
            Array.Copy(other._Buffer, 0, _Buffer, 0, HEADER_SIZE + used);
            _IsReading = other._IsReading;
            _BitPos = other._BitPos;
            _Length = other._Length;
        }

        // ------------------------------------------------------------------ values

        public void Serial(ref bool value)
        {
            if (_IsReading)
            {
                value = ReadBits(1) != 0;
            }
            else
            {
                WriteBits(value ? 1UL : 0UL, 1);
            }
        }

        public void SerialBit(ref bool value)
        {
            Serial(ref value);
        }

        public void Serial(ref byte value)
        {
            if (_IsReading)
            {
                value = (byte)ReadBits(8);
            }
            else
            {
                WriteBits(value, 8);
            }
        }

        public void Serial(ref sbyte value)
        {
            if (_IsReading)
            {
                value = (sbyte)ReadBits(8);
            }
            else
            {
                WriteBits((byte)value, 8);
            }
        }

        public void Serial(ref short value)
        {
            if (_IsReading)
            {
                value = (short)ReadBits(16);
            }
            else
            {
                WriteBits((ushort)value, 16);
            }
        }

        public void Serial(ref ushort value)
        {
            if (_IsReading)
            {
                value = (ushort)ReadBits(16);
            }
            else
            {
                WriteBits(value, 16);
            }
        }

        public void Serial(ref int value)
        {
            if (_IsReading)
            {
                value = (int)ReadBits(32);
            }
            else
            {
                WriteBits((uint)value, 32);
            }
        }

        public void Serial(ref uint value)
        {
            if (_IsReading)
            {
                value = (uint)ReadBits(32);
            }
            else
            {
                WriteBits(value, 32);
            }
        }

        public void Serial(ref long value)
        {
            if (_IsReading)
            {
                value = (long)ReadBits(64);
            }
            else
            {
                WriteBits((ulong)value, 64);
            }
        }

        public void Serial(ref ulong value)
        {
            if (_IsReading)
            {
                value = ReadBits(64);
            }
            else
            {
                WriteBits(value, 64);
            }
        }

        public void SerialUInt64(ref ulong value)
        {
            Serial(ref value);
        }

        public void Serial(ref float value)
        {
            if (_IsReading)
            {
                value = BitConverter.Int32BitsToSingle((int)ReadBits(32));
            }
            else
            {
                WriteBits((uint)BitConverter.SingleToInt32Bits(value), 32);
            }
        }

        public void Serial(ref double value)
        {
            if (_IsReading)
            {
                value = BitConverter.Int64BitsToDouble((long)ReadBits(64));
            }
            else
            {
                WriteBits((ulong)BitConverter.DoubleToInt64Bits(value), 64);
            }
        }

        /// <summary>
        /// The low nbits of value (1 to 32). On reading, resetValue clears the whole value first;
        /// otherwise only those nbits are replaced.
        /// </summary>
        public void Serial(ref uint value, int nbits, bool resetValue = true)
        {
            if (_IsReading)
            {
                uint bits = (uint)ReadBits(nbits);
                if (resetValue)
                {
                    value = bits;
                }
                else
                {
                    uint mask = nbits >= 32 ? uint.MaxValue : ((1u << nbits) - 1);
                    value = (value & ~mask) | bits;
                }
            }
            else
            {
                WriteBits(value, nbits);
            }
        }

        public void Serial(ref uint value, uint nbits, bool resetValue = true)
        {
            Serial(ref value, (int)nbits, resetValue);
        }

        /// <summary>
        /// The low nbits of value (1 to 64).
        /// </summary>
        public void Serial(ref ulong value, int nbits)
        {
            if (_IsReading)
            {
                value = ReadBits(nbits);
            }
            else
            {
                WriteBits(value, nbits);
            }
        }

        public void SerialAndLog(ref uint value, uint nbits)
        {
            Serial(ref value, (int)nbits, true);
        }

        public void Serial(ref string value)
        {
            if (_IsReading)
            {
                uint count = 0;
                Serial(ref count);
                byte[] bytes = new byte[count];
                ReadBytes(bytes, 0, (int)count);
                value = Encoding.UTF8.GetString(bytes);
            }
            else
            {
                byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
                uint count = (uint)bytes.Length;
                Serial(ref count);
                WriteBytes(bytes, 0, bytes.Length);
            }
        }

        public void SerialUnicodeString(ref string value)
        {
            if (_IsReading)
            {
                uint count = 0;
                Serial(ref count);
                CheckRead((long)count * 16);
                StringBuilder sb = new StringBuilder((int)count);
                for (uint i = 0; i < count; i++)
                {
                    sb.Append((char)ReadBits(16));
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
                    WriteBits(s[i], 16);
                }
            }
        }

        /// <summary>
        /// A uint byte count, then the bytes of the memory stream; reading refills value (or a
        /// new stream when it is null) and leaves it at position 0.
        /// </summary>
        public void Serial(ref MemoryStream value)
        {
            if (_IsReading)
            {
                uint count = 0;
                Serial(ref count);
                byte[] bytes = new byte[count];
                ReadBytes(bytes, 0, (int)count);
                if (value == null)
                {
                    value = new MemoryStream();
                }
                value.SetLength(0);
                value.Write(bytes, 0, bytes.Length);
                value.Position = 0;
            }
            else
            {
                byte[] bytes = value == null ? new byte[0] : value.ToArray();
                uint count = (uint)bytes.Length;
                Serial(ref count);
                WriteBytes(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// size bytes of buffer from offset, without a count; reading fills them in place.
        /// </summary>
        public void SerialBuffer(ref byte[] buffer, int offset, uint size)
        {
            if (_IsReading)
            {
                ReadBytes(buffer, offset, (int)size);
            }
            else
            {
                WriteBytes(buffer, offset, (int)size);
            }
        }

        /// <summary>
        /// The uint size, then size bytes of buffer from offset. Reading sets size and makes
        /// buffer larger when it cannot hold offset+size bytes.
        /// </summary>
        public void SerialBufferWithSize(ref byte[] buffer, int offset, ref uint size)
        {
            Serial(ref size);
            if (_IsReading && (buffer == null || buffer.Length < offset + size))
            {
                byte[] grown = new byte[offset + size];
                if (buffer != null)
                {
                    Array.Copy(buffer, grown, Math.Min(buffer.Length, grown.Length));
                }
                buffer = grown;
            }
            SerialBuffer(ref buffer, offset, size);
        }

        // ------------------------------------------------------------------ bits

        private void Reserve(int payloadBytes)
        {
            int needed = HEADER_SIZE + payloadBytes;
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

        private void CheckRead(long nbits)
        {
            if (_BitPos + nbits > ((long)_Length << 3))
            {
                throw new EndOfStreamException("BitMemStream: reading " + nbits + " bits at bit " + _BitPos + " of " + (_Length << 3));
            }
        }

        private void WriteBits(ulong value, int nbits)
        {
            Reserve((_BitPos + nbits + 7) >> 3);
            while (nbits > 0)
            {
                int index = HEADER_SIZE + (_BitPos >> 3);
                int used = _BitPos & 7;
                if (used == 0)
                {
                    _Buffer[index] = 0;
                }
                int free = 8 - used;
                int take = nbits < free ? nbits : free;
                uint bits = (uint)(value >> (nbits - take)) & ((1u << take) - 1);
                _Buffer[index] |= (byte)(bits << (free - take));
                _BitPos += take;
                nbits -= take;
            }
        }

        private ulong ReadBits(int nbits)
        {
            CheckRead(nbits);
            ulong value = 0;
            while (nbits > 0)
            {
                int index = HEADER_SIZE + (_BitPos >> 3);
                int used = _BitPos & 7;
                int free = 8 - used;
                int take = nbits < free ? nbits : free;
                uint bits = ((uint)_Buffer[index] >> (free - take)) & ((1u << take) - 1);
                value = (value << take) | bits;
                _BitPos += take;
                nbits -= take;
            }
            return value;
        }

        private void WriteBytes(byte[] src, int offset, int count)
        {
            if ((_BitPos & 7) == 0)
            {
                Reserve((_BitPos >> 3) + count);
                Array.Copy(src, offset, _Buffer, HEADER_SIZE + (_BitPos >> 3), count);
                _BitPos += count << 3;
                return;
            }
            for (int i = 0; i < count; i++)
            {
                WriteBits(src[offset + i], 8);
            }
        }

        private void ReadBytes(byte[] dst, int offset, int count)
        {
            CheckRead((long)count << 3);
            if ((_BitPos & 7) == 0)
            {
                Array.Copy(_Buffer, HEADER_SIZE + (_BitPos >> 3), dst, offset, count);
                _BitPos += count << 3;
                return;
            }
            for (int i = 0; i < count; i++)
            {
                dst[offset + i] = (byte)ReadBits(8);
            }
        }
    }
}
