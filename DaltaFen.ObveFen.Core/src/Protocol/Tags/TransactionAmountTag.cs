/*
 * Carries an amount in kopecks as decimal ASCII digits. The long constructor writes
 * amount.ToString() after a 1-to-12 character check, so 150000 becomes the six bytes "150000".
 * GetAmount parses the body back.
 */
using System;

namespace DaltaFen.ObveFen.Core.Protocol.Tags
{
    /// <summary>
    /// Сумма операции в копейках (десятичные цифры, не больше 12)
    /// </summary>
    public class TransactionAmountTag : Tag
    {
        static readonly int MaxTagDataLength = 12;

        public TransactionAmountTag(long amount)
            : base(TagNumber.TransactionAmount, GetTagBody(amount.ToString(), 1, MaxTagDataLength, typeof(TransactionAmountTag).Name))
        {
        }

        public TransactionAmountTag(Tag tag)
            : base(tag)
        {
        }

        public long GetAmount()
        {
            // long.Parse throws on an empty or non-numeric body, unlike ServerStatusIdTag, which
            // returns -1 instead.
            return long.Parse(GetStringParameter());
        }

        public override String ToMessage()
        {
            return string.Format("Tag: {0}, {1}", GetTagNumber(), GetAmount());
        }
    }
}
