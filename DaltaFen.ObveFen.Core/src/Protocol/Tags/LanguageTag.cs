/*
 * Builds a TagNumber.Language tag from a two-character string or wraps a received one, and reads
 * the body back as ASCII text.
 */
using System;
using System.Text;

namespace DaltaFen.ObveFen.Core.Protocol.Tags
{
    public class LanguageTag : Tag
    {
        static readonly int TagDataLength = 2;

        public LanguageTag(Tag tag)
            : base(tag)
        {
        }

        public LanguageTag(string lenguage)
            : base(TagNumber.Language, GetTagBody(lenguage))
        {
        }

        /// <summary>
        /// Rejects any string whose length is not exactly 2: "ru" passes and "rus" throws
        /// ArgumentException; the check counts characters, not encoded bytes.
        /// </summary>
        static byte[] GetTagBody(string lenguage)
        {
            if (lenguage.Length != TagDataLength)
            {
                throw new ArgumentException(string.Format("Длина данных тэга MessageIdTag должна быть 2 байта. Было {0} байт", lenguage.Length));
            }
            return Encoding.ASCII.GetBytes(lenguage);
        }

        public string GetMessage()
        {
            var tagBody = GetTagBody();
            return Encoding.ASCII.GetString(tagBody);
        }
        /// <summary>
        /// Returns the same text as GetMessage; ToMessage uses this name.
        /// </summary>
        public string GetLanguage()
        {
            return GetMessage();
        }
        public override String ToMessage()
        {
            return string.Format("Tag: {0}, {1}", GetTagNumber(), GetLanguage());
        }
    }
}
