namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter.PdsToXmlCheckConverter
{
    /// <summary>
    /// Подстроки идентификатора шрифта PDS, по которым выбирается FontIdValues
    /// </summary>
    public class FontIdTypes
    {
        public const string Big = "Big";
        public const string Small = "Small";
    }
}
