namespace DaltaFen.ObveFen.Core.Protocol.Tags
{
    using DaltaFen.ObveFen.Core.Protocol.Constants;

    /// <summary>
    /// Описывает код процесса обработки карт
    /// </summary>
    public class InputCodeTag : Tag
    {
        /// <summary>
        /// Создает экземпляр класса <see cref="InputCodeTag" />.
        /// </summary>
        /// <param name="codeType">Код типа процесса обработки карт</param>
        public InputCodeTag(InputCodeType codeType)
            : base(TagNumber.InputCode, new[] { (byte)codeType })
        {
        }
    }
}
