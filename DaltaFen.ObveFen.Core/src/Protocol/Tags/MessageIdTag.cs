using System;
using System.Text;

namespace DaltaFen.ObveFen.Core.Protocol.Tags
{
    /// <summary>
    /// Описывает тэг идентификатора запроса
    /// </summary>
    public class MessageIdTag : Tag
    {
        static readonly int TagDataLength = 3;
        /// <summary>
        /// Создает экземпляр класса <see cref="MessageIdTag" />.
        /// </summary>
        /// <param name="tag">Тэг</param>
        public MessageIdTag(Tag tag)
            : base(tag)
        {
        }

        /// <summary>
        /// Создает экземпляр класса <see cref="MessageIdTag" />.
        /// </summary>
        /// <param name="messageId">Идентификатор запроса</param>
        public MessageIdTag(string messageId)
            : base(TagNumber.MessageId, GetTagBody(messageId))
        {
        }

        /// <summary>
        /// Проверка на длину данных
        /// </summary>
        /// <param name="messageId">Массив данных для проверки</param>
        /// <returns>Данные тэга</returns>
        static byte[] GetTagBody(string messageId)
        {
            if (messageId.Length != TagDataLength)
            {
                throw new ArgumentException(string.Format("Длина данных тэга MessageIdTag должна быть 3 байта. Было {0} байт", messageId.Length));
            }
            return Encoding.ASCII.GetBytes(messageId);
        }

        public string GetMessage()
        {
            var tagBody = GetTagBody();
            return Encoding.ASCII.GetString(tagBody);
        }
        public string GetMessageIdentifier()
        {
            return GetMessage();
        }
        public override String ToMessage()
        {
            return string.Format("Tag: {0}, {1}", GetTagNumber(), GetMessageIdentifier());
        }
    }
}
