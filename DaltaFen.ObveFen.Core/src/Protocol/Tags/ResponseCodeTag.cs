/*
 * Wraps a received response-code tag and reads its body as an ASCII string, which GetStringValue
 * and the log line of ToMessage both return unchanged.
 */
using System;

namespace DaltaFen.ObveFen.Core.Protocol.Tags
{
    /// <summary>
    /// Код ответа: 2 символа (см. TransactionResponseCodes)
    /// </summary>
    public class ResponseCodeTag : Tag
    {
        public ResponseCodeTag(Tag tag)
            : base(tag)
        {
        }

        public string GetResponseCode()
        {
            return GetStringParameter();
        }

        public override string GetStringValue()
        {
            return GetResponseCode();
        }

        public override String ToMessage()
        {
            return string.Format("Tag: {0}, {1}", GetTagNumber(), GetResponseCode());
        }
    }
}
