/*
 * Builds a TagNumber.AutRRN tag from text through the base GetTagBody helper, or wraps a received
 * tag whose text GetReferenceNumber reads back through GetStringParameter.
 */
using System;

namespace DaltaFen.ObveFen.Core.Protocol.Tags
{
    public class AuthorizeRrnTag : Tag
    {
        /// <summary>
        /// Passed both when building and when reading, so both directions use the same size.
        /// </summary>
        static readonly int TagDataLength = 12;

        public AuthorizeRrnTag(string authId)
            : base(TagNumber.AutRRN, GetTagBody(authId, TagDataLength, typeof(AuthorizeRrnTag).Name))
        {
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="tag">Тэг</param>
        public AuthorizeRrnTag(Tag tag)
            : base(tag)
        {
        }

        public String GetReferenceNumber()
        {
            return GetStringParameter(typeof(AuthorizeRrnTag).Name, TagDataLength);
        }

        public override string GetStringValue()
        {
            return GetReferenceNumber();
        }

        /// <summary>
        /// Возвращает вид сообщения тега
        /// </summary>
        /// <returns>Строковый вид сообщения тега</returns>
        public override String ToMessage()
        {
            return string.Format("Tag: {0}, {1}", GetTagNumber(), GetReferenceNumber());
        }
    }
}
