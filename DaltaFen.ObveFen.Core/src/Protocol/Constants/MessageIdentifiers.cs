namespace DaltaFen.ObveFen.Core.Protocol.Constants
{
    public class MessageIdentifiers
    {
        /// <summary>
        /// Message identifier is unknown
        /// </summary>
        public const string Unknown = "UNK";

        /// <summary>
        /// Purchase
        /// </summary>
        public const string Purchase = "PUR";

        /// <summary>
        /// Refund
        /// </summary>
        public const string Return = "REF";

        /// <summary>
        /// Cancel previous transaction
        /// </summary>
        public const string Cancel = "VOI";

        /// <summary>
        /// Service operations
        /// </summary>
        public const string ServiceOperation = "SRV";

        /// <summary>
        /// Request operation result
        /// </summary>
        public const string RequestOpResult = "JRN";

        /// <summary>
        /// Card authorization for pre-authorization
        /// </summary>
        public const string AuthorizePurchase = "AUH";

        /// <summary>
        /// Card authorization for linking account and card
        /// </summary>
        public const string Authorize = "AUT";

        /// <summary>
        /// Request calculation (DCC optimization)
        /// </summary>
        public const string Computation = "CMP";

        /// <summary>
        /// Cash receipt
        /// </summary>
        public const string DispenseCash = "CSH";

        /// <summary>
        /// Cash deposit
        /// </summary>
        public const string DepositCash = "CRE";

        /// <summary>
        /// Request balance
        /// </summary>
        public const string Balance = "BAL";

        /// <summary>
        /// Device information 
        /// </summary>
        public const string InfoMessage = "INF";

        /// <summary>
        /// Server information 
        /// </summary>
        public const string DilogMessage = "DLG";
    }
}
