using DaltaFen.ObveFen.Core.Protocol.Constants;

namespace DaltaFen.ObveFen.Core.Protocol.Tags
{
    /// <summary>
    /// Подфункция SRV: один двоичный байт
    /// </summary>
    public class SrvSubfunctionTag : Tag
    {
        public SrvSubfunctionTag(SrvSubfunction subfunction)
            : base(TagNumber.SrvSubfunction, new[] { (byte)subfunction })
        {
        }
    }
}
