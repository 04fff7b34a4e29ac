using System;
using System.Text;

namespace DaltaFen.ObveFen.Core.Protocol.Tags
{
    /// <summary>
    /// Описывает номер чека
    /// </summary>
    public class InvoiceNumberTag : Tag
    {
        static readonly int TagDataLength = 6;
        /// <summary>
        /// Создает экземпляр класса <see cref="InvoiceNumberTag" />.
        /// </summary>
        /// <param name="invoiceNumber">Номер чека</param>
        public InvoiceNumberTag(long invoiceNumber)
            : this(GetInvoiceNumber(invoiceNumber))
        {
        }

        /// <summary>
        /// Создает экземпляр класса <see cref="InvoiceNumberTag" />.
        /// </summary>
        /// <param name="invoiceNumber">Номер чека</param>
        public InvoiceNumberTag(string invoiceNumber)
            : base(TagNumber.InvoiceNumber, GetTagBody(invoiceNumber, 1, TagDataLength, typeof(InvoiceNumberTag).Name))
        {
        }

        /// <summary>
        /// Создает экземпляр класса <see cref="InvoiceNumberTag" />.
        /// </summary>
        /// <param name="tag">Тэг</param>
        public InvoiceNumberTag(Tag tag)
            : base(tag)
        {
        }

        /// <summary>
        /// Возвращает номер чека
        /// </summary>
        /// <returns>Номер чека</returns>
        public long GetInvoiceNumber()
        {
            byte[] body = GetTagBody();
            if (body.Length > TagDataLength)
            {
                throw new ArgumentException(string.Format("Длина данных тэга {0} должна быть не больше {1} байта. Было {2} байт", typeof(InvoiceNumberTag).Name, TagDataLength, body.Length));
            }
            return long.Parse(Encoding.ASCII.GetString(body));
        }

        /// <summary>
        /// Преобразует в символьный вид номер чека
        /// </summary>
        /// <param name="invoiceNumber">номер чека</param>
        /// <returns>Тэг</returns>
        static string GetInvoiceNumber(long invoiceNumber)
        {
            String stringInvoiceNumber = invoiceNumber.ToString();
            if (stringInvoiceNumber.Length > TagDataLength)
            {
                throw new ArgumentException("Значение номера чека больше максимально допустимого");
            }
            if (stringInvoiceNumber.Length < TagDataLength)
            {
                for (; stringInvoiceNumber.Length < TagDataLength; )
                {
                    stringInvoiceNumber = stringInvoiceNumber.Insert(0, "0");
                }
            }
            return stringInvoiceNumber;
        }

        public override string GetStringValue()
        {
            return "{0}".F(GetInvoiceNumber());
        }

        /// <summary>
        /// Возвращает вид сообщения тега
        /// </summary>
        /// <returns>Строковый вид сообщения тега</returns>
        public override String ToMessage()
        {
            return string.Format("Tag: {0}, {1}", GetTagNumber(), GetInvoiceNumber());
        }
    }
}
