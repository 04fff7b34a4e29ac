/*
 * Declares a card payment contract in which PaymentRequest asks for a required sum and events
 * report the commit, the cancellation, device or authorization errors, and progress. A commit
 * delivers the payment id and amount as PaymentRequestResult. AdjustPayment sends a payment id
 * with a new amount in PaymentAdjustmentRequest.
 */
using System;
using DaltaFen.Foundation.Common;
using DaltaFen.Foundation.Common.Infrastructure.Dbus;

namespace DaltaFen.Foundation.MoneyCollectorInterface
{
    public class PaymentRequestResult
    {
        public int PaymentId;
        public Money Amount;

        /// <summary>
        /// This constructor stays public because DBus needs a parameterless constructor, and
        /// Obsolete steers code toward the two-argument form.
        /// </summary>
        [Obsolete("DBus requirement. Do not use directly.")]
        public PaymentRequestResult()
        {
        }

        public PaymentRequestResult(int paymentId, Money amount)
        {
            this.PaymentId = paymentId;
            this.Amount = amount;
        }
    }

    public class PaymentAdjustmentRequest
    {
        public int PaymentId;
        public Money NewAmount;

        [Obsolete("DBus requirement. Do not use directly.")]
        public PaymentAdjustmentRequest()
        {
        }

        public PaymentAdjustmentRequest(int paymentId, Money newAmount)
        {
            this.PaymentId = paymentId;
            this.NewAmount = newAmount;
        }
    }

    [DaltaFenInterface(typeof(ICardAcceptor16))]
    public interface ICardAcceptor16
    {
        void PaymentRequest(Money requiredSum);

        event Action<PaymentRequestResult> PaymentCommited;
        event Action PaymentCancelled;
        event Action DeviceError;
        event Action WaitingForCardInsert;
        event Action<string> OperationInProgress;
        event Action<string> PaymentAuthorizationError;

        /// <summary>
        /// Returns nothing, so the adjustment events below are the only result channel this
        /// interface declares.
        /// </summary>
        void AdjustPayment(PaymentAdjustmentRequest request);
        event Action PaymentAdjusted;
        event Action PaymentAdjustmentError;
    }
}
