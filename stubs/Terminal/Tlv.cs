// Stands in for the payment terminal device: frame and TLV coding of the terminal protocol.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Terminal
{
    /// <summary>One frame body: the TTK marker and its tags in wire order.</summary>
    internal sealed class Tlv
    {
        public readonly List<KeyValuePair<int, byte[]>> Tags = new List<KeyValuePair<int, byte[]>>();

        public byte Ttk = 0xF2;

        public byte[] Get(int tag)
        {
            foreach (var t in Tags)
            {
                if (t.Key == tag)
                {
                    return t.Value;
                }
            }
            return null;
        }

        public string Text(int tag)
        {
            var v = Get(tag);
            return v == null ? null : Encoding.ASCII.GetString(v);
        }

        public Tlv Add(int tag, byte[] value)
        {
            if (value != null)
            {
                Tags.Add(new KeyValuePair<int, byte[]>(tag, value));
            }
            return this;
        }

        public Tlv Add(int tag, string value)
        {
            return Add(tag, value == null ? null : Encoding.ASCII.GetBytes(value));
        }

        /// <summary>Parses a body (without the 2 length bytes) as MessageFrame.Parse does.</summary>
        public static Tlv Parse(byte[] body)
        {
            var tlv = new Tlv();
            int i = 0;
            // Unlike MessageFrame.Parse as the tests show it, this parse keeps any TTK byte, so F1
            // is not refused. It also keeps tags that TagFactory refuses, such as 88. When the
            // 96/97 marker is missing it leaves Ttk at F2, where MessageFrame reports Ttk1. A
            // length byte with no count bits throws InvalidDataException here, not
            // ArgumentException.
            if (body.Length >= 2 && (body[0] == 0x96 || body[0] == 0x97))
            {
                tlv.Ttk = body[1];
                i = 2;
            }
            while (i < body.Length)
            {
                int tag = body[i++];
                if ((tag & 0x1F) == 0x1F)
                {
                    tag = (tag << 8) | body[i++];
                }
                int len = body[i++];
                if ((len & 0x80) != 0)
                {
                    int n = len & 0x03;
                    if (n == 0)
                    {
                        throw new InvalidDataException("bad tag length byte");
                    }
                    len = n == 1 ? body[i++] : (body[i++] << 8) | body[i++];
                }
                if (i + len > body.Length)
                {
                    throw new InvalidDataException("tag length past end of frame");
                }
                var value = new byte[len];
                Array.Copy(body, i, value, 0, len);
                i += len;
                if (tag != 0)
                {
                    tlv.Add(tag, value);
                }
            }
            return tlv;
        }

        /// <summary>Whole reply frame: length, 97 marker, tags.</summary>
        public byte[] ToReplyFrame()
        {
            var b = new List<byte> { 0, 0, 0x97, Ttk };
            foreach (var t in Tags)
            {
                if (t.Key > 0xFF)
                {
                    b.Add((byte)(t.Key >> 8));
                }
                b.Add((byte)t.Key);
                int len = t.Value.Length;
                if (len >= 0x100)
                {
                    b.AddRange(new[] { (byte)0x82, (byte)(len >> 8), (byte)len });
                }
                else if (len >= 0x80)
                {
                    b.AddRange(new[] { (byte)0x81, (byte)len });
                }
                else
                {
                    b.Add((byte)len);
                }
                b.AddRange(t.Value);
            }
            b[0] = (byte)((b.Count - 2) >> 8);
            b[1] = (byte)(b.Count - 2);
            return b.ToArray();
        }

        public static string Hex(byte[] data)
        {
            return BitConverter.ToString(data).Replace('-', ' ');
        }
    }

    /// <summary>Builds a PDS receipt body as PdsFrame.Parse reads it.</summary>
    internal sealed class Pds
    {
        static readonly Encoding Cp1251 = Encoding.GetEncoding(1251);
        readonly List<byte> bytes = new List<byte> { (byte)'P', (byte)'D', (byte)'S', 2, (byte)'0', (byte)'2' };

        Pds Command(byte code, byte[] data)
        {
            bytes.Add(code);
            bytes.Add((byte)data.Length);          // length low byte first (PdsFrame.Parse)
            bytes.Add((byte)(data.Length >> 8));
            bytes.AddRange(data);
            return this;
        }

        /// <summary>Alignment (0x11 left, 0x12 center, 0x13 right) followed by text lines, each ending in 0x0A.</summary>
        public Pds Block(byte align, params string[] lines)
        {
            Command(align, new byte[0]);
            return Command(0x0D, Cp1251.GetBytes(string.Join("\n", lines) + "\n"));
        }

        public byte[] End()
        {
            Command(0x04, new byte[0]);
            return bytes.ToArray();
        }
    }
}
