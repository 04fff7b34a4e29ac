/*
 * An immutable record of one card payment from the controller (id, amount and whether it can be
 * adjusted), which the collector turns into a Deposit.
 */
using DaltaFen.Foundation.Common;

namespace DaltaFen.ObveFen.Core
{
    public class PaymentDeposit
    {
        public Money Sum { get; private set; }
        public int Id { get; private set; }
        public bool IsAdjustable { get; private set; }

        public PaymentDeposit(int id, Money sum, bool isAdjustable)
        {
            this.IsAdjustable = isAdjustable;
            this.Sum = sum;
            this.Id = id;
        }
    }
}
