using System;
using System.Text;
using LoggingFoundation;

namespace DaltaFen.ObveFen.Core.Protocol.Tags
{
    /// <summary>
    /// Описывает класс тэга номера кассы
    /// </summary>
    public class EcrNumberTag : Tag
    {
        static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        static readonly int MaxTagDataLength = 10;

        /// <summary>
        /// Создает экземпляр класса <see cref="EcrNumberTag" />.
        /// </summary>
        /// <param name="tag">Тэг</param>
        public EcrNumberTag(Tag tag)
            : base(tag)
        {
        }

        /// <summary>
        /// Создает экземпляр класса <see cref="EcrNumberTag" />.
        /// </summary>
        /// <param name="ecrNumber">Номер кассы</param>
        public EcrNumberTag(long ecrNumber)
            : this(FormatEcrNumber(ecrNumber))
        {
        }

        /// <summary>
        /// Создает экземпляр класса <see cref="EcrNumberTag" />.
        /// </summary>
        /// <param name="ecrNumber">Номер кассы</param>
        public EcrNumberTag(string ecrNumber)
            : base(TagNumber.ECRNumber, GetTagBody(ecrNumber))
        {
        }

        /// <summary>
        /// Преобразует в символьный вид номер кассы
        /// </summary>
        /// <param name="ecrNumber">Номер кассы</param>
        /// <returns>Тэг</returns>
        private static string FormatEcrNumber(long ecrNumber)
        {
            return ecrNumber.ToString();
        }

        /// <summary>
        /// Проверка на длину данных
        /// </summary>
        /// <param name="ecrNumber">Массив данных для проверки</param>
        /// <returns>Данные тэга</returns>
        private static byte[] GetTagBody(string ecrNumber)
        {
            if (ecrNumber.Length > MaxTagDataLength)
            {
                throw new ArgumentException(string.Format("Длина данных тэга MessageTag должна быть в пределах 10 байт. Было {0} байт", ecrNumber.Length));
            }
            return Encoding.ASCII.GetBytes(ecrNumber);
        }

        public long GetEcrNumber()
        {
            var body = GetTagBody();
            var s = Encoding.ASCII.GetString(body);
            long result = 0;
            if (!long.TryParse(s, out result))
            {
                log.Warn("Не удалось преобразовать номер терминала из типа 'string' в 'long'. Значение: {0}".F(s));
            }
            return result;
        }

        /// <summary>
        /// Returns tag message view
        /// </summary>
        /// <returns>String message</returns>
        public override String ToMessage()
        {
            return string.Format("Tag: {0}, {1}", GetTagNumber(), GetEcrNumber());
        }
    }
}
