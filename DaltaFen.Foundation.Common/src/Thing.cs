/*
 * A line of goods with price, quantity and name; its total is price times quantity, rounded to
 * whole minor units.
 */
namespace DaltaFen.Foundation.Common
{
    public struct Thing
    {
        public Money Price
        {
            get;
            set;
        }

        public double Quantity
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public Money GetTotalSum()
        {
            return Price * Quantity;
        }
    }
}
