// Stand-in for the game's networking library (Hazel): message writing and reading over real bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Hazel
{
    public enum SendOption : byte
    {
        None = 0,
        Reliable = 1
    }

    /// <summary>Writes messages: each one a two-byte length, a tag byte, then its body.</summary>
    public class MessageWriter
    {
        private readonly MemoryStream buffer = new MemoryStream();
        private readonly Stack<long> messageStarts = new Stack<long>();

        public SendOption SendOption { get; private set; }

        /// <summary>
        /// Get only records the option, while Hazel's writer also starts its buffer with a
        /// send-option header (and room for a message id when Reliable); this stub never writes
        /// that header.
        /// </summary>
        public static MessageWriter Get(SendOption option) => new MessageWriter { SendOption = option };

        public void StartMessage(byte tag)
        {
            messageStarts.Push(buffer.Position);
            buffer.Write(new byte[2], 0, 2);
            buffer.WriteByte(tag);
        }

        public void EndMessage()
        {
            long start = messageStarts.Pop();
            long end = buffer.Position;
            int length = (int)(end - start - 3);
            buffer.Position = start;
            buffer.WriteByte((byte)length);
            buffer.WriteByte((byte)(length >> 8));
            buffer.Position = end;
        }

        public void Write(byte value) => buffer.WriteByte(value);

        public void Write(float value) => buffer.Write(BitConverter.GetBytes(value), 0, 4);

        public void Write(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            WritePacked((uint)bytes.Length);
            buffer.Write(bytes, 0, bytes.Length);
        }

        public void WriteBytesAndSize(byte[] bytes)
        {
            WritePacked((uint)bytes.Length);
            buffer.Write(bytes, 0, bytes.Length);
        }

        public void WritePacked(uint value)
        {
            do
            {
                byte b = (byte)(value & 0x7F);
                value >>= 7;
                if (value != 0) b |= 0x80;
                buffer.WriteByte(b);
            } while (value != 0);
        }

        public byte[] ToByteArray() => buffer.ToArray();
    }

    public class MessageReader
    {
        private byte[] data;
        private int position;
        private int end;

        public int BytesRemaining => end - position;

        public static MessageReader Get(byte[] buffer) => new MessageReader { data = buffer, end = buffer.Length };

        /// <summary>Reads the next whole message as a reader over its body.</summary>
        public MessageReader ReadMessage()
        {
            int length = ReadByte() | (ReadByte() << 8);
            // The tag is read and dropped, whereas Hazel's reader keeps it as the Tag of the
            // reader it returns.
            ReadByte(); // the tag
            var sub = new MessageReader { data = data, position = position, end = position + length };
            position += length;
            return sub;
        }

        public byte ReadByte()
        {
            if (position >= end) throw new EndOfStreamException();
            return data[position++];
        }

        public float ReadSingle()
        {
            if (position + 4 > end) throw new EndOfStreamException();
            float value = BitConverter.ToSingle(data, position);
            position += 4;
            return value;
        }

        public string ReadString()
        {
            int length = (int)ReadPackedUInt32();
            if (position + length > end) throw new EndOfStreamException();
            string value = Encoding.UTF8.GetString(data, position, length);
            position += length;
            return value;
        }

        public byte[] ReadBytesAndSize()
        {
            int length = (int)ReadPackedUInt32();
            if (position + length > end) throw new EndOfStreamException();
            byte[] bytes = new byte[length];
            Array.Copy(data, position, bytes, 0, length);
            position += length;
            return bytes;
        }

        public uint ReadPackedUInt32()
        {
            uint value = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte b = ReadByte();
                value |= (uint)(b & 0x7F) << shift;
                if ((b & 0x80) == 0) return value;
            }
        }
    }
}
