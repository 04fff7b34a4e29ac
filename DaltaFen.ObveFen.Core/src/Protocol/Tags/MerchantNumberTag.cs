/*
 * Wraps a received tag and decodes its whole body as ASCII with no length check, so an empty body
 * yields an empty string; GetStringValue returns that text for MessageFrame.GetStringTagParameter.
 */
using System.Text;

namespace DaltaFen.ObveFen.Core.Protocol.Tags
{
    public class MerchantNumberTag : Tag
    {
        public MerchantNumberTag(Tag tag)
            : base(tag)
        {
        }

        public string GetMerchantNumber()
        {
            var code = GetTagBody();
            return Encoding.ASCII.GetString(code);
        }

        public override string GetStringValue()
        {
            return GetMerchantNumber();
        }

        public override string ToMessage()
        {
            return string.Format("Tag: {0}, {1}", GetTagNumber(), GetMerchantNumber());
        }
    }
}
