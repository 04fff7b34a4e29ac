using System;

namespace DaltaFen.ObveFen.Core.Protocol.Tags
{
    /// <summary>
    /// Описывает код валюты в ответе
    /// </summary>
    public class OutCurrencyTag : Tag
    {
        static readonly int TagDataLength = 3;
        /// <summary>
        /// Создает экземпляр класса <see cref="OutCurrencyTag" />.
        /// </summary>
        /// <param name="tag">Тэг</param>
        public OutCurrencyTag(Tag tag)
            : base(tag)
        {
        }

        /// <summary>
        /// Возвращает код валюты
        /// </summary>
        /// <returns>Код валюты</returns>
        public string GetCurrencyCode()
        {
            return GetStringParameter();
        }

        /// <summary>
        /// Возвращает вид сообщения тега
        /// </summary>
        /// <returns>Строковый вид сообщения тега</returns>
        public override String ToMessage()
        {
            return string.Format("Tag: {0}, {1}", GetTagNumber(), GetCurrencyCode());
        }
    }
}
