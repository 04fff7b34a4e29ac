using System;
using System.Text;

namespace DaltaFen.ObveFen.Core.Protocol.Tags
{
    /// <summary>
    /// Описывает код операции
    /// </summary>
    public class ErnTag : Tag
    {
        static readonly int TagDataLength = 10;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="tag">Тэг</param>
        public ErnTag(Tag tag)
            : base(tag)
        {
        }

        /// <summary>
        /// Создает экземпляр класса <see cref="ErnTag" />.
        /// </summary>
        /// <param name="opNumber">Код операции</param>
        public ErnTag(long opNumber)
            : this(FormatOperationNumber(opNumber))
        {
        }

        /// <summary>
        /// Создает экземпляр класса <see cref="ErnTag" />.
        /// </summary>
        /// <param name="opNumber">Код операции</param>
        public ErnTag(string opNumber)
            : base(TagNumber.ERN, GetTagBody(opNumber, TagDataLength, typeof(ErnTag).Name))
        {
        }

        /// <summary>
        /// Преобразует в символьный вид Код операции 
        /// </summary>
        /// <param name="opNumber"> Код операции</param>
        /// <returns>Тэг</returns>
        private static string FormatOperationNumber(long opNumber)
        {
            string stringOpNumber = opNumber.ToString();
            for (int i = TagDataLength - stringOpNumber.Length; i > 0; --i)
            {
                stringOpNumber = stringOpNumber.Insert(0, "0");
            }
            return stringOpNumber;
        }
        /// <summary>
        /// Возвращает номер операции
        /// </summary>
        /// <returns>Номер операции</returns>
        public long GetOperationNumber()
        {
            var tagBody = GetTagBody();
            return Int64.Parse(Encoding.ASCII.GetString(tagBody));
        }

        /// <summary>
        /// Возвращает вид сообщения тега
        /// </summary>
        /// <returns>Строковый вид сообщения тега</returns>
        public override String ToMessage()
        {
            return string.Format("Tag: {0}, {1}", GetTagNumber(), GetOperationNumber());
        }
    }
}
