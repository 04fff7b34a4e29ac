/*
 * Wraps a received tag and reads its body as a condition-code string through GetStringParameter
 * with length 2; it has no GetStringValue override of its own.
 */
using System;

namespace DaltaFen.ObveFen.Core.Protocol.Tags
{
    public class PosConditionCodeTag : Tag
    {
        static readonly int TagDataLength = 2;
        public PosConditionCodeTag(Tag tag)
            : base(tag)
        {
        }

        public String GetConditionCode()
        {
            return GetStringParameter(typeof(PosConditionCodeTag).Name, TagDataLength);
        }

        public override String ToMessage()
        {
            return string.Format("Tag: {0}, {1}", GetTagNumber(), GetConditionCode());
        }

    }
}
