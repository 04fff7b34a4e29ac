using System;
using LoggingFoundation;
using DaltaFen.Foundation.Common.Utils;

namespace DaltaFen.ObveFen.Core.Protocol.Tags
{
    /// <summary>
    /// Описывает указание местного времени проведения операции
    /// </summary>
    public class OutLocalTimeTag : Tag
    {
        static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        static readonly int TagDataLength = 8;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="tag">Тэг</param>
        public OutLocalTimeTag(Tag tag)
            : base(tag)
        {
        }

        /// <summary>
        /// Возвращает местное время проведения операции
        /// </summary>
        /// <returns>Местное время проведения операции в шестнадцатеричном виде</returns>
        public String GetLocalTime()
        {
            var body = GetTagBody();
            if (body.Length > TagDataLength)
            {
                log.Warn("Длина тела тега [{0}] не должна превышать {1} байт. Тело тэга: {2}".F(typeof(OutLocalTimeTag).Name, TagDataLength, ByteHelper.ToHexString(body)));
            }
            return ByteHelper.ToHexString(body);
        }

        /// <summary>
        /// Возвращает вид сообщения тега
        /// </summary>
        /// <returns>Строковый вид сообщения тега</returns>
        public override String ToMessage()
        {
            return string.Format("Tag: {0}, {1}", GetTagNumber(), GetLocalTime());
        }
    }
}
