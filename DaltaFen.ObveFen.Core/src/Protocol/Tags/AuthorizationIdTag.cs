using System;

namespace DaltaFen.ObveFen.Core.Protocol.Tags
{
    /// <summary>
    /// Описывает указание номера авторизации
    /// </summary>
    public class AuthorizationIdTag : Tag
    {
        static readonly int TagDataLength = 6;

        public AuthorizationIdTag(string authId)
            : base(TagNumber.AuthorizationId, GetTagBody(authId, TagDataLength, typeof(AuthorizationIdTag).Name))
        {
        }

        /// <summary>
        /// Создает экземпляр класса <see cref="AuthorizationIdTag" />.
        /// </summary>
        /// <param name="tag">Тэг</param>
        public AuthorizationIdTag(Tag tag)
            : base(tag)
        {
        }

        /// <summary>
        /// Возвращает номер авторизации
        /// </summary>
        /// <returns>Номер авторизации</returns>
        public String GetAuthorizationId()
        {
            return GetStringParameter(typeof(AuthorizationIdTag).Name, TagDataLength);
        }

        public override string GetStringValue()
        {
            return GetAuthorizationId();
        }

        /// <summary>
        /// Возвращает вид сообщения тега
        /// </summary>
        /// <returns>Строковый вид сообщения тега</returns>
        public override String ToMessage()
        {
            return string.Format("Tag: {0}, {1}", GetTagNumber(), GetAuthorizationId());
        }
    }
}
