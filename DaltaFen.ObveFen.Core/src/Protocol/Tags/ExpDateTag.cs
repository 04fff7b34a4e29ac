using System;

namespace DaltaFen.ObveFen.Core.Protocol.Tags
{
    /// <summary>
    /// ExpDateTag
    /// </summary>
    public class ExpDateTag : Tag
    {
        static readonly int TagDataLength = 4;
        /// <summary>
        /// Создает экземпляр класса <see cref="ExpDateTag" />.
        /// </summary>
        /// <param name="tag">Тэг</param>
        public ExpDateTag(Tag tag)
            : base(tag)
        {
        }

        public String GetDate()
        {
            return GetStringParameter(typeof(ExpDateTag).Name, TagDataLength);
        }

        /// <summary>
        /// Возвращает вид сообщения тега
        /// </summary>
        /// <returns>Строковый вид сообщения тега</returns>
        public override String ToMessage()
        {
            return string.Format("Tag: {0}, {1}", GetTagNumber(), GetDate());
        }
    }
}
