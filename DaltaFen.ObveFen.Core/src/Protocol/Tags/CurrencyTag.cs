using System;

namespace DaltaFen.ObveFen.Core.Protocol.Tags
{
    /// <summary>
    /// Описывает код валюты
    /// </summary>
    public class CurrencyTag : Tag
    {
        static readonly int TagDataLength = 3;

        /// <summary>
        /// Создает экземпляр класса <see cref="CurrencyTag" />.
        /// </summary>
        /// <param name="tag">Тэг</param>
        public CurrencyTag(Tag tag)
            : base(tag)
        {
        }

        /// <summary>
        /// Создает экземпляр класса <see cref="CurrencyTag" />.
        /// </summary>
        /// <param name="currencyCode">Код валюты</param>
        public CurrencyTag(int currencyCode)
            : this(FormatCurrencyCode(currencyCode))
        {
        }

        /// <summary>
        /// Создает экземпляр класса <see cref="CurrencyTag" />.
        /// </summary>
        /// <param name="currencyCode">Код валюты</param>
        public CurrencyTag(string currencyCode)
        : base(TagNumber.Currency, GetTagBody(currencyCode, TagDataLength, typeof(CurrencyTag).Name))
        {
        }

        /// <summary>
        /// Преобразует в символьный вид код валюты
        /// </summary>
        /// <param name="currencyCode">Код валюты</param>
        /// <returns>Тэг</returns>
        private static string FormatCurrencyCode(int currencyCode)
        {
            string stringCode = currencyCode.ToString();
            if (stringCode.Length < TagDataLength)
            {
                for (; stringCode.Length < TagDataLength ; )
                {
                    stringCode = stringCode.Insert(0, "0");
                }
            }
            return stringCode;
        }
        
        public int GetCurrencyCode()
        {
            int code;
            if (!int.TryParse(GetStringParameter(), out code))
            {
                return 0;
            }
            return code;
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
