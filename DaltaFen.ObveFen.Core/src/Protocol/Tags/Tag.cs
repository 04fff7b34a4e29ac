/*
 * Holds a frame tag as a number plus a raw body and converts it in both directions. The static
 * GetTagBody overloads build an ASCII body after checking its length, GetStringParameter reads a
 * body back as text, and ToBytes writes number, length and body in wire order. Typed subclasses
 * wrap an already parsed Tag through the copy constructor and override GetStringValue and
 * ToMessage to present their own value.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DaltaFen.Foundation.Common.Utils;

namespace DaltaFen.ObveFen.Core.Protocol.Tags
{
    /// <summary>
    /// Тэг кадра: номер и тело (ASCII, кроме двоичных тэгов)
    /// </summary>
    public class Tag
    {
        private readonly TagNumber tagNumber;
        private readonly byte[] tagBody;

        /// <summary>
        /// Copies the reference to the body array, not its contents, so a typed wrapper and the tag
        /// it wraps see the same bytes.
        /// </summary>
        public Tag(Tag tag)
            : this(tag.tagNumber, tag.tagBody)
        {
        }

        /// <summary>
        /// The enum cast does not validate, so a number with no named TagNumber member is kept as
        /// it is.
        /// </summary>
        public Tag(ushort tagNumber, byte[] tagBody)
            : this((TagNumber)tagNumber, tagBody)
        {
        }

        public Tag(TagNumber tagNumber, byte[] tagBody)
        {
            this.tagNumber = tagNumber;
            this.tagBody = tagBody;
        }

        public TagNumber GetTagNumber()
        {
            return tagNumber;
        }

        public byte[] GetTagBody()
        {
            return tagBody;
        }

        /// <summary>
        /// Тело тэга фиксированной длины
        /// </summary>
        public static byte[] GetTagBody(string value, int length, string tagName)
        {
            return GetTagBody(value, length, length, tagName);
        }

        /// <summary>
        /// Тело тэга длиной от minLength до maxLength символов
        /// </summary>
        public static byte[] GetTagBody(string value, int minLength, int maxLength, string tagName)
        {
            // The length is checked in characters. ASCII encoding gives one byte per character, so
            // the byte count matches the checked length.
            if (value.Length < minLength || value.Length > maxLength)
            {
                throw new ArgumentException(string.Format("Длина данных тэга {0} должна быть от {1} до {2} байт. Было {3} байт", tagName, minLength, maxLength, value.Length));
            }
            return Encoding.ASCII.GetBytes(value);
        }

        public string GetStringParameter()
        {
            return Encoding.ASCII.GetString(tagBody);
        }

        /// <summary>
        /// Throws when the body is longer than maxLength bytes. A shorter body, including an empty
        /// one, is returned as its ASCII string.
        /// </summary>
        public string GetStringParameter(string tagName, int maxLength)
        {
            if (tagBody.Length > maxLength)
            {
                throw new ArgumentException(string.Format("Длина данных тэга {0} должна быть не больше {1} байт. Было {2} байт", tagName, maxLength, tagBody.Length));
            }
            return GetStringParameter();
        }

        public virtual string GetStringValue()
        {
            return GetStringParameter();
        }

        public virtual string ToMessage()
        {
            return string.Format("Tag: {0}, {1}", tagNumber, tagBody.ToHexString());
        }

        /// <summary>
        /// Номер (1 или 2 байта), длина (до 0x80 - 1 байт, иначе 81 nn или 82 hh ll) и тело тэга
        /// </summary>
        public byte[] ToBytes()
        {
            var bytes = new List<byte>();
            // Numbers above 0xFF take two bytes, high byte first; smaller ones take one byte. For
            // example, 0x1F is written as 1F and 0x9F02 as 9F 02.
            if ((ushort)tagNumber > 0xFF)
            {
                bytes.Add((byte)((ushort)tagNumber >> 8));
            }
            bytes.Add((byte)tagNumber);
            // Worked lengths: a 127-byte body gets the single length byte 7F, a 200-byte body gets
            // 81 C8, and a 300-byte body gets 82 01 2C.
            if (tagBody.Length < 0x80)
            {
                bytes.Add((byte)tagBody.Length);
            }
            else if (tagBody.Length <= 0xFF)
            {
                bytes.AddRange(new byte[] { 0x81, (byte)tagBody.Length });
            }
            else
            {
                bytes.AddRange(new byte[] { 0x82, (byte)(tagBody.Length >> 8), (byte)tagBody.Length });
            }
            bytes.AddRange(tagBody);
            return bytes.ToArray();
        }
    }
}
