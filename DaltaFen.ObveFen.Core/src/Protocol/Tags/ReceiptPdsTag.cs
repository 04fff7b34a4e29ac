using DaltaFen.ObveFen.Core.Protocol.PdsFormatter;
using DaltaFen.ObveFen.Core.Protocol.PdsFormatter.PdsToXmlCheckConverter;

namespace DaltaFen.ObveFen.Core.Protocol.Tags
{
    /// <summary>
    /// Чек в формате PDS
    /// </summary>
    public class ReceiptPdsTag : Tag
    {
        public ReceiptPdsTag(Tag tag)
            : base(tag)
        {
        }

        /// <summary>
        /// Возвращает чек строками xml (line, feed)
        /// </summary>
        public string GetReceipt()
        {
            var frame = PdsFrame.Parse(GetTagBody(), new PdsCommandFactory());
            return new CheckConverter().ConvertToXmlCheck(frame.GetCommandList());
        }
    }
}
