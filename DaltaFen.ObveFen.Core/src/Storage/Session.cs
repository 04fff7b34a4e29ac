/*
 * One stored payment session. The parameterless constructor sets the State to New, empty strings
 * and an empty Info; the int overload adds the Id.
 */
namespace DaltaFen.ObveFen.Core.Storage
{
	public class Session
	{
		public bool Calculated { get; set; }
		public bool Returned { get; set; }
		public int Id { get; set; }
		public string OperationId { get; set; }
		public string TransactionAmount { get; set; }
		public SessionState SessionState { get; set; }
		public SerializableTransactionInfo Info { get; set; }


		public Session()
		{
			Calculated = false;
			OperationId = string.Empty;
			TransactionAmount = string.Empty;
			SessionState = SessionState.New;
			Info = new SerializableTransactionInfo();
		}

		public Session(int sessionId) : this()
		{
			Id = sessionId;
		}
	}
}
