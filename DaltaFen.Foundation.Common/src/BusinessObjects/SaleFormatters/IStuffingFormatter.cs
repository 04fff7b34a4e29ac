/*
 * A formatter that claims a stuffing type through IsMatch and fills check XML from a Sale.
 */
namespace DaltaFen.Foundation.Common.BusinessObjects.SaleFormatters
{
    public interface IStuffingFormatter
    {
        bool IsMatch(string staffingType);
        string Process(Sale sale, string xmlCheck);
    }
}
