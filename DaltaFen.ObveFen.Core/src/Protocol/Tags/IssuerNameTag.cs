/*
 * Wraps a received tag and reads its body as text through GetStringParameter with no name or
 * length argument; GetStringValue and ToMessage both return that text.
 */
namespace DaltaFen.ObveFen.Core.Protocol.Tags
{
    public class IssuerNameTag : Tag
    {
        public IssuerNameTag(Tag tag)
            : base(tag)
        {
        }

        public string GetIssuerName()
        {
            return GetStringParameter( );
        }

        public override string GetStringValue()
        {
            return GetIssuerName();
        }

        public override string ToMessage()
        {
            return string.Format("Tag: {0}, {1}", GetTagNumber(), GetIssuerName());
        }
    }
}
