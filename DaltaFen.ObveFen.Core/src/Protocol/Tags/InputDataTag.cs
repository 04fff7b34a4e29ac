namespace DaltaFen.ObveFen.Core.Protocol.Tags
{
    /// <summary>
    /// Описывает отображаемое сообщение
    /// </summary>
    public class InputDataTag : Tag
    {
        static readonly int TagDataLength = 255;
        /// <summary>
        /// Создает экземпляр класса <see cref="InputDataTag" />.
        /// </summary>
        /// <param name="message">ASCII-строка, которая будет отображена на обслуживающем дисплее эквайера во время проведения платежа</param>
        public InputDataTag(string message)
            : base(TagNumber.InputData, GetTagBody(message, 0, TagDataLength, typeof(InputDataTag).Name))
        {
        }
    }
}
