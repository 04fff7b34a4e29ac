using System;
using LoggingFoundation;
using DaltaFen.Foundation.Common.Utils;

namespace DaltaFen.ObveFen.Core.Protocol.Tags
{
    /// <summary>
    /// Описывает Timestamp или идентификатор приложения
    /// </summary>
    public class ApplicationIdTag : Tag
    {
        static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        static readonly int TagDataLength = 8;

        /// <summary>
        /// Создает экземпляр класса <see cref="ApplicationIdTag"/>.
        /// </summary>
        /// <param name="tag">Tag</param>
        public ApplicationIdTag(Tag tag)
            : base(tag)
        {
        }
        /// <summary>
        /// Returns application identity
        /// </summary>
        /// <returns>Application id</returns>
        public String GetApplicationId()
        {
            var body = GetTagBody();
            if (body.Length > TagDataLength)
            {
                log.Warn("Длина тела тега [{0}] не должна превышать {1} байт. Тело тэга: {2}".F(typeof(ApplicationIdTag).Name, TagDataLength, ByteHelper.ToHexString(body)));
            }
            return ByteHelper.ToHexString(body);
        }
        /// <summary>
        /// Returns tag message view
        /// </summary>
        /// <returns>String message</returns>
        public override String ToMessage()
        {
            return string.Format("Tag: {0}, {1}", GetTagNumber(), GetApplicationId());
        }
    }
}
