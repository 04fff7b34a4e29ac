/*
 * Mutable data holder for one named service value: its text value, description, availability flag
 * and meta type tag.
 */
namespace DaltaFen.Foundation.ServiceInterface
{
    /// <summary>
    /// Однопеременный контейнер для передачи названий, параметров и описаний сервисов
    /// </summary>
    public class Property
    {
        public string Name;
        public string Description;
        public bool Available;
        public string Value;
        public string Meta;

        #region Properties interface

        /// <summary>
        /// The parameterless form leaves Available false and every string empty.
        /// </summary>
        public Property()
        {
            Name = string.Empty;
            Description = string.Empty;
            Value = string.Empty;
            Meta = string.Empty;
        }

        public Property(string propertyName, string propertyValue, string propertyDescription, string propertyMeta)
        {
            Name = propertyName;
            Description = propertyDescription;
            // Properties relies on this default of true when it rebuilds an entry on each update.
            Available = true;
            Value = propertyValue;
            Meta = propertyMeta;
        }

        #endregion
    }
}
