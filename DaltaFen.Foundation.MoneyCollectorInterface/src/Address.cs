/*
 * Holds one shared constant, the metadata key for money collector type.
 */
namespace DaltaFen.Foundation.MoneyCollectorInterface
{
    public class Address
    {
        public const string MoneyCollectorMetaKey = "MoneyCollectorType";
    }
}
