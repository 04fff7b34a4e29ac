/*
 * Drives a bank card terminal over a connection that is opened for each command and disposed when
 * that command ends. Each public request first checks the busy flag. It then builds a tagged
 * MessageFrame with a fresh operation number, connects, arms a one-second polling timer and sends
 * the bytes. The timer callback reads length-prefixed frames, checks them against the stored
 * operation number and client id, and routes them: INF frames go to OnInfoReceive, the awaited
 * message type goes to the stored callback, and anything else goes to OnDataReceive. Failures
 * reach the callback as TransactionError, UnexpectedResponse or InvalidResponse results, and
 * stopping the listener also clears the busy flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using DaltaFen.Foundation.Common;
using DaltaFen.ObveFen.Core.Protocol;
using DaltaFen.ObveFen.Core.Protocol.Constants;
using DaltaFen.ObveFen.Core.Protocol.Tags;
using LoggingFoundation;
using DaltaFen.ObveFen.Core.Controller;

namespace DaltaFen.ObveFen.Core.CardAcceptor
{
	public class TransactionableCardAcceptorController : ICardAcceptorController
	{
		static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Poll period in milliseconds, used as both the due time and the period of listenTimer, so
		/// the connection is checked for data once a second while a reply is awaited.
		/// </summary>
		static readonly int ListenerRequestTimeout = 1000;

		/// <summary>
		/// Bound for operation numbers: GetNextOperationNumber takes epoch seconds modulo this
		/// value, so an ERN never exceeds ten decimal digits.
		/// </summary>
		public static readonly long MaxOperationNumber = 9999999999;

		readonly IServerConnection serverConnectiion;
		readonly int clientId;

		/// <summary>
		/// Callback for the awaited reply type. StartConnectionListening sets it and
		/// StopConnectionListening nulls it, so code that must stop before calling it copies it
		/// first.
		/// </summary>
		Action<TransactionInfo> WaitCallbackAction;
		/// <summary>
		/// Message id of the reply that completes the current command, for example PUR; it is empty
		/// when no command is in flight.
		/// </summary>
		string waitType;
		Timer listenTimer;

		TagFactory tagFactory;

		/// <summary>
		/// ERN of the last frame built; CheckErn rejects any reply that does not carry this same
		/// value.
		/// </summary>
		long currentOperationNumber;

		/// <summary>
		/// Reported by DeviceId until a GetTernminalNumber reply replaces it with the terminal id.
		/// </summary>
		string currentDeviceId = "UndefinedDevice";
		/// <summary>
		/// Guards listener state, the connection and the operation number between caller threads
		/// and the timer thread; nested locking from one thread is allowed because Monitor is
		/// reentrant.
		/// </summary>
		object syncObject = new object();

		/// <summary>
		/// True from the moment a command is sent until StopConnectionListening; while it is set,
		/// every request raises OnBusy and is dropped, not queued.
		/// </summary>
		bool onBusy;

		/// <summary>
		/// Every event starts with an empty handler, so it can be raised without a null check.
		/// </summary>
		public event Action<TransactionInfo> OnPurchase = s => { };
		public event Action<TransactionInfo> OnReturnMoney = s => { };
		public event Action<TransactionInfo> OnAuthorize = s => { };
		public event Action<TransactionInfo> OnAdjustment = s => { };
		public event Action<TransactionInfo> OnCancelPurchase = s => { };
		public event Action<TransactionInfo> OnError = s => { };
		public event Action<TransactionInfo> OnDataReceive = s => { };
		public event Action<TransactionInfo> OnBalanse = s => { };

		public event Action<InfoMessage> OnInfoReceive = s => { };
		public event Action<SrvSubfunctionInfo> OnSrvSubfunction = s => { };

		public event Action<int> OnTerminalNumberReceived = s => { };

		public event Action OnBusy = () => { };

		public TransactionableCardAcceptorController(IServerConnection serverConnectiion, int clientId)
		{
			this.serverConnectiion = serverConnectiion;
			this.clientId = clientId;

			tagFactory = new TagFactory();
			// Created disarmed; StartConnectionListening arms it only while a reply is awaited.
			listenTimer = new Timer(CheckReceiveData, null, Timeout.Infinite, Timeout.Infinite);
		}

		public void Dispose()
		{
			log.Debug("Входное воздействие: {0}".F(MethodBase.GetCurrentMethod()));
			listenTimer.Dispose();
			serverConnectiion.Dispose();
		}

		/// <summary>
		/// Only logs, because connections are opened per command inside SendCommandWithConnection.
		/// </summary>
		public void InitializeConnection()
		{
			log.Debug("Входное воздействие: {0}".F(MethodBase.GetCurrentMethod()));
		}

		void CheckBusyAction(Action checkAction)
		{
			if (onBusy)
			{
				OnBusy();
				return;
			}
			checkAction();
		}

		public void SendPurchaseMessage(Money authorizeSum)
		{
			log.Debug("Входное воздействие: {0}, sum: {1}".F(MethodBase.GetCurrentMethod(), authorizeSum));
			CheckBusyAction(() =>
			{
				SendCommandWithConnection(PurchaseMessage(authorizeSum), "PUR", OnPurchase);
			});
		}

		public void SendAuthorizeMessage(Money minSum)
		{
			log.Debug("Входное воздействие: {0}, sum: {1}".F(MethodBase.GetCurrentMethod(), minSum));
			CheckBusyAction(() =>
			{
				SendCommandWithConnection(AuthorizeMessage(minSum), "AUT", OnAuthorize);
			});
		}

		public void SendPerchaseAuthorizeMessage(Money authorizeSum)
		{
			log.Debug("Входное воздействие: {0}, sum: {1}".F(MethodBase.GetCurrentMethod(), authorizeSum));
			CheckBusyAction(() =>
			{
				SendCommandWithConnection(PurchaseAuthorizeMessage(authorizeSum), "AUH", OnAuthorize);
			});
		}

		public void SendAdjastmentMessage(TransactionInfo transactionInfo, Money adjastmentAmount)
		{
			log.Debug("Входное воздействие: {0}, adjastmentAmount: {1}".F(MethodBase.GetCurrentMethod(), adjastmentAmount));
			CheckBusyAction(() =>
			{
				SendCommandWithConnection(AdjustmentMessage(transactionInfo, adjastmentAmount), "CMP", OnAdjustment);
			});
		}

		public void CancelPurchase(TransactionInfo transactionInfo)
		{
			log.Debug("Входное воздействие: {0}".F(MethodBase.GetCurrentMethod()));
			CheckBusyAction(() =>
			{
				SendCommandWithConnection(CancelPurchaseMessage(transactionInfo), "VOI", OnCancelPurchase);
			});
		}

		public void SendReturnMoneyMessage(TransactionInfo transactionInfo, Money sum)
		{
			log.Debug("Входное воздействие: {0}, sum: {1}".F(MethodBase.GetCurrentMethod(), sum));
			CheckBusyAction(() =>
			{
				SendCommandWithConnection(ReturnMoneyMessage(transactionInfo, sum), "REF", OnReturnMoney);
			});
		}

		public void SendBalanceRequest()
		{
			log.Debug("Входное воздействие: {0}".F(MethodBase.GetCurrentMethod()));
			CheckBusyAction(() =>
			{
				SendCommandWithConnection(BalanceMessage(), "BAL", OnBalanse);
			});
		}

		public void SendSrvFunction(SrvSubfunction subfunction)
		{
			log.Debug("Входное воздействие: {0}, subfunction: {1}".F(MethodBase.GetCurrentMethod(), subfunction));
			CheckBusyAction(() =>
			{
				// Maps the reply to SrvSubfunctionInfo; on TransactionError only the subfunction
				// and the result are copied.
				SendCommandWithConnection(SrvSubfunctionMessage(subfunction), "SRV", info =>
				{
					var subfunctionInfo = new SrvSubfunctionInfo();
					subfunctionInfo.Subfunction = subfunction;
					subfunctionInfo.Result = info.Result;
					if (info.Result != TransactionResult.TransactionError)
					{
						subfunctionInfo.MessageId = info.MessageId;
						subfunctionInfo.EcrNumber = info.EcrNumber;
						subfunctionInfo.Ern = info.Ern;
						subfunctionInfo.Receipt = info.Receipt;
						subfunctionInfo.ReceiptPdsFirst = info.ReceiptPdsFirst;
						subfunctionInfo.ReceiptPdsSecond = info.ReceiptPdsSecond;
					}
					OnSrvSubfunction(subfunctionInfo);
				});
			});
		}

		public void GetTernminalNumber()
		{
			log.Debug("Входное воздействие: {0}".F(MethodBase.GetCurrentMethod()));
			CheckBusyAction(() =>
			{
				// Sends a PinPadTest SRV request. The reply's TerminalId becomes DeviceId and its
				// EcrNumber is passed to OnTerminalNumberReceived.
				SendCommandWithConnection(SrvSubfunctionMessage(SrvSubfunction.PinPadTest), "SRV",
					(info) =>
					{
						currentDeviceId = "Terminal {0}".F(info.TerminalId);
						OnTerminalNumberReceived(info.EcrNumber);
					});
			});
		}

		public string DeviceId
		{
			get { return currentDeviceId; }
		}

		MessageFrame PurchaseMessage(Money authorizeSum)
		{
			log.Debug("Create Purchase message. AuthorizeSum: {0}".F(authorizeSum));
			return PaymentMessage(authorizeSum, "PUR");
		}

		MessageFrame AuthorizeMessage(Money authorizeSum)
		{
			log.Debug("Create Authorize message. AuthorizeSum: {0}".F(authorizeSum));
			return PaymentMessage(authorizeSum, "AUT");
		}

		MessageFrame PurchaseAuthorizeMessage(Money authorizeSum)
		{
			log.Debug("Create PurchaseAuthorize message. AuthorizeSum: {0}".F(authorizeSum));
			return PaymentMessage(authorizeSum, "AUH");
		}

		MessageFrame AdjustmentMessage(TransactionInfo transactionInfo, Money money)
		{
			var messageFrame = PaymentMessage(money, "CMP");
			// The RRN tag is added only when the transaction has one; the authorization id and
			// invoice number are always added.
			if (transactionInfo.RRN.IsNotNullNorEmpty())
			{
				messageFrame.AddTag(new AuthorizeRrnTag(transactionInfo.RRN));
			}
			messageFrame.AddTag(new AuthorizationIdTag(transactionInfo.AutorizationId));
			messageFrame.AddTag(new InvoiceNumberTag(transactionInfo.InvoiceNumber));
			log.Debug("Create Adjustment message. AutorizationId: {0}, InvoiceNumber: {1}, RRN: {2}".F(transactionInfo.AutorizationId, transactionInfo.InvoiceNumber, transactionInfo.RRN));
			return messageFrame;
		}

		MessageFrame CancelPurchaseMessage(TransactionInfo transactionInfo)
		{
			// Reuses the original transaction's ERN instead of a fresh one, so the reply must echo
			// that ERN to pass CheckErn.
			return SimpleMessage("VOI", transactionInfo.Ern);
		}

		byte[] FakeCancelMessage()
		{
			var messageFrame = new MessageFrame(TtkNumber.Ttk2);
			messageFrame.AddTag(new MessageIdTag("VOI"));

			currentOperationNumber = -1;
			messageFrame.AddTag(new ErnTag(currentOperationNumber));
			messageFrame.AddTag(new EcrNumberTag(clientId));
			messageFrame.AddTag(new LanguageTag(Languages.Russian));
			return messageFrame.ToBytes();
		}

		MessageFrame ReturnMoneyMessage(TransactionInfo transactionInfo, Money sum)
		{
			MessageFrame messageFrame = PaymentMessage(sum, "REF");
			messageFrame.AddTag(new InvoiceNumberTag(transactionInfo.InvoiceNumber));

			return messageFrame;
		}

		MessageFrame BalanceMessage()
		{
			return SimpleMessage("BAL");
		}

		/// <summary>
		/// Built directly, with a fresh ERN but no language tag, unlike frames built by
		/// SimpleMessage.
		/// </summary>
		MessageFrame SrvSubfunctionMessage(SrvSubfunction subfunction)
		{
			var messageFrame = new MessageFrame(TtkNumber.Ttk2);
			messageFrame.AddTag(new MessageIdTag("SRV"));

			currentOperationNumber = GetNextOperationNumber();
			messageFrame.AddTag(new ErnTag(currentOperationNumber));
			messageFrame.AddTag(new EcrNumberTag(clientId));
			messageFrame.AddTag(new SrvSubfunctionTag(subfunction));

			return messageFrame;
		}

		MessageFrame PaymentMessage(Money authorizeSum, string messageIdentifier)
		{
			var messageFrame = SimpleMessage(messageIdentifier);
			messageFrame.AddTag(new TransactionAmountTag(authorizeSum.amount));
			messageFrame.AddTag(new CurrencyTag((int) Money.CurrencyCodes.RUR)); // 643 - рубль
			return messageFrame;
		}

		MessageFrame SimpleMessage(string messageIdentifier)
		{
			return SimpleMessage(messageIdentifier, GetNextOperationNumber());
		}

		MessageFrame SimpleMessage(string messageIdentifier, long operationNumber)
		{
			var messageFrame = new MessageFrame(TtkNumber.Ttk2);
			messageFrame.AddTag(new MessageIdTag(messageIdentifier));

			// Stored before sending so CheckFrameResponse can match the reply's ERN.
			currentOperationNumber = operationNumber;
			messageFrame.AddTag(new ErnTag(operationNumber));
			messageFrame.AddTag(new EcrNumberTag(clientId));
			messageFrame.AddTag(new LanguageTag(Languages.Russian));
			return messageFrame;
		}

		void SendCommandWithConnection(MessageFrame message, string messageType, Action<TransactionInfo> callbackAction)
		{
			lock (syncObject)
			{
				try
				{
					// Set first, so any request arriving before StopConnectionListening is turned
					// away by CheckBusyAction.
					onBusy = true;

					serverConnectiion.Connect();

					// Listening is armed before Send. The timer callback needs the same lock to
					// read, so even a fast reply is matched against the waitType and callback set
					// here.
					StartConnectionListening(messageType, callbackAction);
					log.Debug("Sending message {0}".F(ToPrintable(message)));
					serverConnectiion.Send(message.ToBytes());
				}
				catch (Exception ex)
				{
					log.Error("Ошибка отправки команды банковскому платежному терминалу.", ex);
					// A failure while connecting or sending ends the command: the callback gets a
					// TransactionError with an empty tag list, then the connection is disposed and
					// the busy flag cleared.
					callbackAction(new TransactionInfo
					{
						Result = TransactionResult.TransactionError,
						ErrorMessage = ex.Message,
						TagList = new List<Tag>()
					});

					StopConnectionListening();
				}
			}

		}

		string ToPrintable(MessageFrame message)
		{
			var builder = new StringBuilder();
			builder.AppendLine();
			foreach (var tag in message.GetTagList())
			{
				builder.AppendLine(tag.ToMessage());
			}
			return builder.ToString();
		}

		/// <summary>
		/// Timer callback. A frame is read only when the connection is open and has data, so an
		/// idle tick does nothing; read or parse errors end the command with TransactionError.
		/// </summary>
		void CheckReceiveData(object state)
		{
			lock (syncObject)
			{
				try
				{
					if (serverConnectiion.IsConnected() && serverConnectiion.IsDataAvailable())
					{
						log.Debug("Try read receive data.");

						var frame = ReadReceiveData();

						log.Debug("Received message: {0}".F(ToPrintable(frame)));

						CheckFrameResponse(frame);
					}
				}
				catch (Exception ex)
				{
					log.Error("Ошибка чтения ответа от банковского платежного терминала.", ex);
					WaitCallbackAction(new TransactionInfo
					{
						Result = TransactionResult.TransactionError,
						ErrorMessage = ex.Message,
						TagList = new List<Tag>()
					});

					StopConnectionListening();
				}
			}
		}

		void CheckFrameResponse(MessageFrame frame)
		{
			try
			{
				log.Debug("Check frame response");
				// Each check throws on a mismatch, and the catch blocks below turn that into a
				// result for the awaited callback and end listening.
				frame.CheckSingleResponseCode();
				frame.CheckErn(currentOperationNumber);
				frame.CheckEcrNumber(clientId);

				var messageId = frame.GetMessageId();
				// INF frames are interim notices; they go to OnInfoReceive while the timer keeps
				// waiting for the real reply.
				if (messageId == "INF")
				{
					CheckInfoResponse(frame);
				}
				else if (messageId == waitType)
				{
					// Copied because StopConnectionListening nulls the field. Stopping first also
					// clears onBusy, so the callback itself may start a new command.
					var callback = WaitCallbackAction;
					StopConnectionListening();
					ExecuteCallback(frame, callback);
				}
				else
				{
					// Frames with any other message id are passed on as DataReceived without
					// ending the wait.
					OnDataReceive(new TransactionInfo
					{
						TagList = frame.GetTagList(),
						Result = TransactionResult.DataReceived
					});
				}
			}
			catch (UnexpectedResponseException ex)
			{
				WaitCallbackAction(new TransactionInfo
				{
					Result = TransactionResult.UnexpectedResponse,
					ErrorMessage = ex.Message,
					TagList = frame.GetTagList()
				});
				StopConnectionListening();
			}
			catch (InvalidResponseException ex)
			{
				WaitCallbackAction(new TransactionInfo
				{
					Result = TransactionResult.InvalidResponse,
					ErrorMessage = ex.Message,
					TagList = frame.GetTagList()
				});
				StopConnectionListening();
			}
		}

		void ExecuteCallback(MessageFrame frame, Action<TransactionInfo> callbackAction)
		{
			CheckResponse(frame, callbackAction);
		}

		/// <summary>
		/// Ends the current command: clears the wait state, disarms the timer, disposes the
		/// connection and clears the busy flag.
		/// </summary>
		void StopConnectionListening()
		{
			lock (syncObject)
			{
				waitType = string.Empty;
				WaitCallbackAction = null;
				listenTimer.Change(Timeout.Infinite, Timeout.Infinite);
				serverConnectiion.Dispose();

				onBusy = false;
			}
		}

		void StartConnectionListening(string waitingResponseType, Action<TransactionInfo> callbackAction)
		{
			lock (syncObject)
			{
				waitType = waitingResponseType;
				WaitCallbackAction = callbackAction;
				listenTimer.Change(ListenerRequestTimeout, ListenerRequestTimeout);
			}
		}

		/// <summary>
		/// A malformed INF frame still raises OnInfoReceive, with an empty InfoMessage.
		/// </summary>
		void CheckInfoResponse(MessageFrame frame)
		{
			try
			{
				InfoMessage messageInfo = frame.GetInfoMessage(tagFactory);
				OnInfoReceive(messageInfo);
			}
			catch (UnexpectedResponseException)
			{
				OnInfoReceive(new InfoMessage());
			}
			catch (InvalidResponseException)
			{
				OnInfoReceive(new InfoMessage());
			}
		}

		MessageFrame ReadReceiveData()
		{
			return MessageFrame.Parse(frameData: ReadResponse(), tagFactory: tagFactory);
		}

		void CheckResponse(MessageFrame frame, Action<TransactionInfo> callbackAction)
		{
			try
			{
				log.Debug("Check response");
				TransactionInfo transactionInfo = frame.GetTransactionInfo(tagFactory);
				// For REF and AUT replies the RRN comes from the RetrievalReferenceNumber tag, but
				// an RRN found in the first PDS receipt takes precedence.
				if (transactionInfo.MessageId == "REF" || transactionInfo.MessageId == "AUT")
				{
					transactionInfo.RRN = frame.GetStringTagParameter(tagFactory, TagNumber.RetrievalReferenceNumber);
					var pdsRrn = GetRrnFromPdsReceipt(transactionInfo.ReceiptPdsFirst);
					if (pdsRrn.IsNotNullNorEmpty())
					{
						transactionInfo.RRN = pdsRrn;
					}
				}

				log.DebugFormat("Received response. Info: {0}", transactionInfo.ToText());

				callbackAction(transactionInfo);
			}
			catch (UnexpectedResponseException ex)
			{
				log.Error("Unexpected response.", ex);
				callbackAction(new TransactionInfo
				{
					Result = TransactionResult.UnexpectedResponse,
					ErrorMessage = ex.Message,
					TagList = frame.GetTagList()
				});
			}
			catch (InvalidResponseException ex)
			{
				log.Error("Invalid response.", ex);
				callbackAction(new TransactionInfo
				{
					Result = TransactionResult.InvalidResponse,
					ErrorMessage = ex.Message
				});
			}
		}

		/// <summary>
		/// Returns the text between "&gt;RRN:" and the next "&lt;". For example, a block starting
		/// "&gt;RRN:1234&lt;br" gives rrnEnd 9, and Substring(5, 4) yields "1234".
		/// </summary>
		string GetRrnFromPdsReceipt(string receiptPdsFirst)
		{
			if (receiptPdsFirst.IsNullOrEmpty())
			{
				return string.Empty;
			}
			if (receiptPdsFirst.Contains(">RRN:"))
			{
				var rrnPosition = receiptPdsFirst.IndexOf(">RRN:");
				var rrnBlock = receiptPdsFirst.Substring(rrnPosition);
				int rrnEnd = rrnBlock.IndexOf("<");
				return rrnBlock.Substring(5, rrnEnd - 5);
			}
			log.Warn("Pds чек не содержит поле 'RRN'");

			return string.Empty;
		}

		byte[] ReadResponse()
		{
			lock (syncObject)
			{
				// The two-byte prefix is a big-endian length. For example, bytes 0x01, 0x2C give
				// 256 + 44 = 300 body bytes and a 302-byte result that keeps the prefix for
				// MessageFrame.Parse.
				var sizeBytes = serverConnectiion.Read(2);

				int responseSize = (sizeBytes[0] << 8) + sizeBytes[1];
				var data = serverConnectiion.Read(responseSize);

				var fullResponse = new byte[responseSize + 2];
				sizeBytes.CopyTo(fullResponse, 0);
				data.CopyTo(fullResponse, 2);

				return fullResponse;
			}
		}

		/// <summary>
		/// Whole seconds since the Unix epoch, reduced modulo MaxOperationNumber, so two frames
		/// built within the same second get the same number.
		/// </summary>
		long GetNextOperationNumber()
		{
			return GetUnixEpoch() % MaxOperationNumber;
		}

		long GetUnixEpoch()
		{
			// Subtract ignores DateTimeKind, so this counts from midnight of the epoch in UTC; the
			// long cast drops the fraction of a second.
			return (long) (DateTime.UtcNow.Subtract(new DateTime(1970, 01, 01))).TotalSeconds;
		}
	}
}
