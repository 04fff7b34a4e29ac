using System;

namespace DaltaFen.ObveFen.Core.Protocol.Tags
{
    public class CardHolderVerificationCharacterTag : Tag
    {
        static readonly int TagDataLength = 1;

        /// <summary>
        /// Создает экземпляр класса <see cref="CardHolderVerificationCharacterTag" />.
        /// </summary>
        /// <param name="tag">Тэг</param>
        public CardHolderVerificationCharacterTag(Tag tag)
            : base(tag)
        {
        }

        public String GetCharacter()
        {
            return GetStringParameter(typeof(CardHolderVerificationCharacterTag).Name, TagDataLength);
        }

        public override string GetStringValue()
        {
            return GetCharacter();
        }

        /// <summary>
        /// Возвращает вид сообщения тега
        /// </summary>
        /// <returns>Строковый вид сообщения тега</returns>
        public override String ToMessage()
        {
            return string.Format("Tag: {0}, {1}", GetTagNumber(), GetCharacter());
        }
    }
}
