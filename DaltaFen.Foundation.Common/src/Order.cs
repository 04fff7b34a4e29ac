/*
 * Holds an order's description together with the smallest and largest sums allowed; the
 * constructor only copies the values and checks nothing.
 */
namespace DaltaFen.Foundation.Common
{
    public struct Order
    {
        public string Description;
        public Money MinimalSum;
        public Money MaximalSum;

        public Order(string description, Money minimalSum, Money maximalSum)
        {
            Description = description;
            MinimalSum = minimalSum;
            MaximalSum = maximalSum;
        }
    }
}
