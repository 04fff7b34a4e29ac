using System;

namespace DaltaFen.ObveFen.Core.Protocol.Tags
{
    /// <summary>
    /// Статус-код обработки карты (десятичные цифры, см. ServerStatusIdValues); -1, если не число
    /// </summary>
    public class ServerStatusIdTag : Tag
    {
        public ServerStatusIdTag(Tag tag)
            : base(tag)
        {
        }

        public long GetStatusId()
        {
            long id;
            return long.TryParse(GetStringParameter(), out id) ? id : -1;
        }

        public override String ToMessage()
        {
            return string.Format("Tag: {0}, {1}", GetTagNumber(), GetStatusId());
        }
    }
}
