using System;

namespace DaltaFen.ObveFen.Core.Protocol.Tags
{
    /// tagNumber, Number of the batch with which the specified transaction is associated (6 numeric characters)
    public class BatchNumberTag : Tag
    {
        static readonly int TagDataLength = 6;
        public BatchNumberTag(Tag tag)
            : base(tag)
        {
        }

        public string GetBatchNumber()
        {
            return GetStringParameter(typeof(BatchNumberTag).Name, TagDataLength);
        }

        public override string GetStringValue()
        {
            return GetBatchNumber();
        }

        public override String ToMessage()
        {
            return string.Format("Tag: {0}, {1}", GetTagNumber(), GetBatchNumber());
        }
    }
}
