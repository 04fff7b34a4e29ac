/*
 * Wraps a received tag and reads its whole body as ASCII text, which
 * MessageFrame.CheckResponseCode compares with "Y" to choose Accepted or Rejected.
 */
using System;
using System.Text;

namespace DaltaFen.ObveFen.Core.Protocol.Tags
{
    public class ApproveTag : Tag
    {
        public ApproveTag(Tag tag)
            : base(tag)
        {
        }

        public string GetResponseCode()
        {
            return Encoding.ASCII.GetString(GetTagBody());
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
