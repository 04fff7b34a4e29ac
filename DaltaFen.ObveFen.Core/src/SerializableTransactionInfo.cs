/*
 * Flat, settable copy of a payment terminal's transaction result (sum, ids, dates, card data and
 * the Pds receipt texts), given a public parameterless constructor so it can be built and filled
 * property by property, as serializers that use setters require.
 */
using DaltaFen.Foundation.Common;
using System;

namespace DaltaFen.ObveFen.Core
{
    public class SerializableTransactionInfo
    {
        public TransactionResult Result { get; set; }

        public String ErrorMessage { get; set; }

        public String AutorizationId { get; set; }

        public String InvoiceNumber { get; set; }

        public Money AcceptedSum { get; set; }

        public Int64 TransactionId { get; set; }

        public Int64 ReceiptNumber { get; set; }

        public String TransactionDate { get; set; }

        public String TransactionTime { get; set; }

        public String TerminalId { get; set; }

        public String Receipt { get; set; }

        public String CardNumber { get; set; }

        public String IssuerName { get; set; }

        public String MerchantNumber { get; set; }

        public String PosEntryMode { get; set; }

        public String VerificationCharacter { get; set; }

        public String BatchNumber { get; set; }

        public String ReceiptPdsFirst { get; set; }

        public String ReceiptPdsSecond { get; set; }

        public String VisualHostResponse { get; set; }

        public String Approve { get; set; }

        public Int32 EcrNumber { get; set; }

        public Int64 Ern { get; set; }

        public String RRN { get; set; }

        public String ResponseCode { get; set; }

        public String TerminalVerificationResult { get; set; }

        public String MessageId { get; set; }

        /// <summary>
        /// Result starts as UnexpectedResponse, so an instance whose Result is never assigned reads
        /// as an unexpected response rather than the enum's default member.
        /// </summary>
        public SerializableTransactionInfo()
        {
            Result = TransactionResult.UnexpectedResponse;
            // AcceptedSum starts at Money's default value until it is assigned.
            AcceptedSum = default(Money);
        }
    }
}
