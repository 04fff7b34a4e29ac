/*
 * Holds the result of one card transaction and copies it to and from SerializableTransactionInfo
 * so it can be stored in a session. Neither direction copies TagList, so a round trip always ends
 * with an empty tag list. ToText formats the fields for log output.
 */
using System.Collections.Generic;
using DaltaFen.Foundation.Common;
using DaltaFen.ObveFen.Core.Protocol.Tags;

namespace DaltaFen.ObveFen.Core
{
	public class TransactionInfo
	{
		public TransactionResult Result { get; set; }
		public string ErrorMessage { get; set; }
		public string AutorizationId { get; set; }
		public string InvoiceNumber { get; set; }
		public Money AcceptedSum { get; set; }
		public long TransactionId { get; set; }
		public long ReceiptNumber { get; set; }
		public string TransactionDate { get; set; }
		public string TransactionTime { get; set; }
		public string TerminalId { get; set; }
		public string Receipt { get; set; }
		public List<Tag> TagList { get; set; }
		public string CardNumber { get; set; }
		public string IssuerName { get; set; }
		public string MerchantNumber { get; set; }
		public string PosEntryMode { get; set; }
		public string VerificationCharacter { get; set; }
		public string BatchNumber { get; set; }
		public string ReceiptPdsFirst { get; set; }
		public string ReceiptPdsSecond { get; set; }
		public string VisualHostResponse { get; set; }
		public string Approve { get; set; }
		public int EcrNumber { get; set; }
		public long Ern { get; set; }
		public string RRN { get; set; }
		public string ResponseCode { get; set; }
		public string TerminalVerificationResult { get; set; }
		public string MessageId { get; set; }

		/// <summary>
		/// The two six-zero ids are set only here, so an object rebuilt by the copy constructor
		/// keeps whatever the stored info held, including null.
		/// </summary>
		public TransactionInfo()
		{
			AutorizationId = "000000";
			InvoiceNumber = "000000";
			TagList = new List<Tag>();
		}

		public TransactionInfo(SerializableTransactionInfo info)
		{
			Result = info.Result;
			MessageId = info.MessageId;
			ErrorMessage = info.ErrorMessage;
			AutorizationId = info.AutorizationId;
			InvoiceNumber = info.InvoiceNumber;
			AcceptedSum = info.AcceptedSum;
			TransactionId = info.TransactionId;
			ReceiptNumber = info.ReceiptNumber;
			TransactionDate = info.TransactionDate;
			TransactionTime = info.TransactionTime;
			TerminalId = info.TerminalId;
			Receipt = info.Receipt;
			CardNumber = info.CardNumber;
			IssuerName = info.IssuerName;
			MerchantNumber = info.MerchantNumber;
			PosEntryMode = info.PosEntryMode;
			VerificationCharacter = info.VerificationCharacter;
			BatchNumber = info.BatchNumber;
			ReceiptPdsFirst = info.ReceiptPdsFirst;
			ReceiptPdsSecond = info.ReceiptPdsSecond;
			VisualHostResponse = info.VisualHostResponse;
			Approve = info.Approve;
			EcrNumber = info.EcrNumber;
			Ern = info.Ern;
			RRN = info.RRN;
			ResponseCode = info.ResponseCode;
			TerminalVerificationResult = info.TerminalVerificationResult;

			// Tags are not part of the serializable form, so they start out empty here.
			TagList = new List<Tag>();
		}
		
		public SerializableTransactionInfo ToSerializableInfo()
		{
			return new SerializableTransactionInfo()
			{
				Result = Result,
				MessageId = MessageId,
				ErrorMessage = ErrorMessage,
				AutorizationId = AutorizationId,
				InvoiceNumber = InvoiceNumber,
				AcceptedSum = AcceptedSum,
				TransactionId = TransactionId,
				ReceiptNumber = ReceiptNumber,
				TransactionDate = TransactionDate,
				TransactionTime = TransactionTime,
				TerminalId = TerminalId,
				Receipt = Receipt,
				CardNumber = CardNumber,
				IssuerName = IssuerName,
				MerchantNumber = MerchantNumber,
				PosEntryMode = PosEntryMode,
				VerificationCharacter = VerificationCharacter,
				BatchNumber = BatchNumber,
				ReceiptPdsFirst = ReceiptPdsFirst,
				ReceiptPdsSecond = ReceiptPdsSecond,
				VisualHostResponse = VisualHostResponse,
				Approve = Approve,
				EcrNumber = EcrNumber,
				Ern = Ern,
				RRN = RRN,
				ResponseCode = ResponseCode,
				TerminalVerificationResult = TerminalVerificationResult
			};
		}

		public string ToText()
		{
			// Null strings print as empty text. Result appears under its enum name, and
			// AcceptedSum appears as Money's string under the label TransactionSum. EcrNumber, Ern
			// and TagList are not included.
			return "Result: " + Result + "\n"
				+ " MessageId: " + MessageId + "\n"
				+ " ResponseCode: " + ResponseCode + "\n"
				+ " Error: " + ErrorMessage + "\n"
				+ " AutorizationId: " + AutorizationId + "\n"
				+ " InvoiceNumber: " + InvoiceNumber + "\n"
				+ " TransactionSum: " + AcceptedSum + "\n"
				+ " TransactionId: " + TransactionId + "\n"
				+ " ReceiptNumber: " + ReceiptNumber + "\n"
				+ " TransactionDate: " + TransactionDate + "\n"
				+ " TransactionTime: " + TransactionTime + "\n"
				+ " TerminalId: " + TerminalId + "\n"
				+ " CardNumber: " + CardNumber + "\n"
				+ " IssuerName: " + IssuerName + "\n"
				+ " MerchantNumber: " + MerchantNumber + "\n"
				+ " PosEntryMode: " + PosEntryMode + "\n"
				+ " VerificationCharacter: " + VerificationCharacter + "\n"
				+ " BatchNumber: " + BatchNumber + "\n"
				+ " VisualHostResponse: " + VisualHostResponse + "\n"
				+ " Approve: " + Approve + "\n"
				+ " RRN: " + RRN + "\n"
				+ " ReceiptPdsFirst: " + ReceiptPdsFirst + "\n"
				+ " ReceiptPdsSecond: " + ReceiptPdsSecond + "\n"
				+ " Receipt: " + Receipt + "\n"
				+ " TVR: " + TerminalVerificationResult;
		}
	}
}
