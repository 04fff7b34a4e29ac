/*
 * Drives a card-accepting payment terminal over an IServerConnection. Public Send methods build
 * tagged MessageFrame requests and write them to the connection. A background thread started by
 * InitializeConnection polls for replies, parses them and raises the event that matches each
 * reply's message identifier. Each request built stamps currentOperationNumber with a time-based
 * ERN, and every incoming frame is checked against that value and the ECR number given to the
 * constructor. Send failures and rejected replies go through RaiseErrorEvent, which normally
 * forwards to OnError; GetDeviceId briefly turns that path into a way to read the terminal id from
 * an error reply, waiting on an AutoResetEvent that the listener thread sets.
 */
namespace DaltaFen.ObveFen.Core.CardAcceptor {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using LoggingFoundation;
    using DaltaFen.Foundation.Common;
    using DaltaFen.ObveFen.Core.Controller;
    using DaltaFen.ObveFen.Core.Protocol;
    using DaltaFen.ObveFen.Core.Protocol.Constants;
    using DaltaFen.ObveFen.Core.Protocol.Tags;

    /**
     * Класс для работы с картоприемниками посредством контроллера.
     */
    public class CardAcceptorController : ICardAcceptorController {
        /** Логгер */
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /** Таймаут запроса считывания данных в потоке listener */
        private static readonly int ListenerRequestTimeout = 1000; //Таймаут запроса считывания данных.

        /** Максимальный номер операции. */
        public static readonly long MaxOperationNumber = 9999999999L;

        /** Идентификатор номера терминала */
        string currentDeviceId = "UndefinedDevice";

        /** Объект синхронизации получения номера терминала */
        AutoResetEvent deviceIdResetEvent = new AutoResetEvent(false);

        /**
         * Коннект к серверу.
         */
        private readonly IServerConnection serverConnectiion;
        
        /**
         * Номер кассового аппарата / второстепенной кассы.
         */
        private readonly int ecrNumber;

        /**
         * Сумма авторизации.
         */
        private Money currentPurchaseSum;

        /**
         * Сумма резервирования.
         */
        private Money currentReservedSum;
        
        /**
         * Сумма корректировки.
         */
        private Money currentAdjustmentSum;

        /**
         * Признак того, что попток, слушающий терминал, запущен.
         */
        private bool onListener = false;
        
        /**
         * Номер текущей транзакции по обслуживанию терминала.
         */
        private long currentOperationNumber;

        /**
         * Фабрика TAG-ов.
         */
        private TagFactory tagFactory;

        /**
         * Признак того, что обработчик события ошибки разрешен
         */
        private bool errorEventAvailable = false;
        
        /*
         * Признак того, что получен запрос номера терминала
         */
        private bool terminalNumberRequest = false;

        /// <summary>
        /// Every event starts with an empty handler, so the controller can invoke it directly
        /// without a null check even when nobody has subscribed.
        /// </summary>
        public event System.Action<TransactionInfo> OnReturnMoney = s => { };

        public event System.Action<TransactionInfo> OnAuthorize = s => { };

        public event System.Action<TransactionInfo> OnAdjustment = s => { };

        public event System.Action<TransactionInfo> OnPurchase = s => { };
        
        public event System.Action<TransactionInfo> OnCancelPurchase = s => { };
        
        public event System.Action<TransactionInfo> OnError = s => { };

        public event System.Action<TransactionInfo> OnDataReceive = s => { };

        public event System.Action<TransactionInfo> OnBalanse = s => { };

        public event System.Action<InfoMessage> OnInfoReceive = s => { };

        public event System.Action<SrvSubfunctionInfo> OnSrvSubfunction = s => { };

        //событие получения номера терминала
        public event System.Action<int> OnTerminalNumberReceived = s => { };

        public event System.Action OnBusy = () => { };

        /**
         * Конструктор.
         * serverConnectiion - коннект к серверу.
         * ecrNumber         - номер кассового аппарата.
         */
        public CardAcceptorController(IServerConnection serverConnectiion, int ecrNumber) {
            // The connection is only stored here; nothing is sent or read until
            // InitializeConnection is called.
            this.serverConnectiion = serverConnectiion;
            this.ecrNumber = ecrNumber;
            tagFactory = new TagFactory();
            // Errors go to OnError by default; only GetDeviceId switches this off, for the
            // duration of its wait.
            errorEventAvailable = true;
            terminalNumberRequest = false;
        }
        
       /**
        * Инициализация взаимодействия через коннектор.
        */
        public void InitializeConnection() {
            // Connect runs before the listener starts; if Connect throws, the exception reaches
            // the caller and no listener thread is started.
            serverConnectiion.Connect();
            StartTerminalListener();
        }

        /**
         * Запустить задачу по чтению ответов от терминала.
         */
        private void StartTerminalListener() {
            // The flag is set before the thread starts so the loop's first check passes; Dispose
            // clears it to end the loop.
            onListener = true;
            // A background thread does not keep the process alive when the foreground threads
            // finish.
            Thread listenerThread = new Thread(ListenerTask) {IsBackground = true};
            listenerThread.Start();
        }
        
        /**
         * Задача и обработке ответов от платежного терминала.
         */
        public void ListenerTask() {
            // onListener is re-read on each pass, so after Dispose clears it the thread exits at
            // the end of the current pass, which can take up to a second because of the sleep.
            while (onListener) {
                try {
                    // With no connection or no waiting data, a pass does nothing but sleep.
                    if (serverConnectiion.IsConnected() && serverConnectiion.IsDataAvailable()) {
                        // Only one frame is read per pass; any further frame already waiting is
                        // read after the one-second sleep.
                        MessageFrame frame = ReadReceiveData();
                        CheckReceivedFrame(frame);
                    }
                    Thread.Sleep(ListenerRequestTimeout);
                } catch (Exception e) {
                    // Any exception not handled inside CheckReceivedFrame, including read and
                    // parse failures, is reported here as TransactionError with an empty tag list;
                    // the sleep is skipped, so the next poll follows at once.
                    log.Error("Ошибка чтения ответа от банковского платежного терминала.", e);
                    this.RaiseErrorEvent(new TransactionInfo{Result = TransactionResult.TransactionError, ErrorMessage = e.Message, TagList = new List<Tag>()});
                }
            }
        }
        
        /**
         * Проверка и обработка ответов от платежного терминала.
         */
        private void CheckReceivedFrame(MessageFrame frame) {
            try{
                // These three checks run before dispatch; the ERN is compared with the ERN of the
                // request built most recently. If a check throws UnexpectedResponseException or
                // InvalidResponseException, no message-specific event fires and the frame goes to
                // RaiseErrorEvent instead.
                frame.CheckSingleResponseCode();
                frame.CheckErn(currentOperationNumber);
                frame.CheckEcrNumber(ecrNumber);
                // Dispatch is by the three-letter message identifier; an identifier with no case
                // goes to OnDataReceive with Result DataReceived and the frame's raw tag list.
                switch (frame.GetMessageId()) {
                    case "PUR":
                        CheckResponse(frame, OnPurchase);
                        break;
                    case "AUT":
                        CheckResponse(frame, OnAuthorize);
                        break;
                    case "INF":
                        CheckInfoResponse(frame);
                        break;
                    case "SRV":
                        {
                            log.Debug(("Получен ответ на сервисную команду. terminalNumberRequest: {0}").F(terminalNumberRequest));
                            // The flag set by GetTernminalNumber selects which handler an SRV
                            // reply goes to; the first handler clears it, so later SRV replies
                            // reach OnSrvSubfunction.
                            if(terminalNumberRequest) //... ждем номер терминала
                            {
                                CheckResponse(frame, info => {
                                    terminalNumberRequest = false;
                                    // The device id becomes "Terminal " followed by the reply's
                                    // TerminalId, for example TerminalId 12345678 gives "Terminal
                                    // 12345678".
                                    currentDeviceId = ("Terminal {0}").F(info.TerminalId);
                                    log.Debug(("Получен Id терминала Brisaro: {0}").F(currentDeviceId));
                                    // Subscribers receive the reply's EcrNumber field.
                                    OnTerminalNumberReceived(info.EcrNumber);
                                });
                            }
                            else
                            {
                                CheckResponse(frame, info => {
                                    log.Debug(("Получен результат выполнения сервисной операции. Результат: {0}").F(info.Result));
                                    // Only the fields listed here are carried over to
                                    // OnSrvSubfunction subscribers; the tag list and error message
                                    // of the reply are not.
                                    var srvInfo = new SrvSubfunctionInfo {
                                        Result = info.Result,
                                        MessageId = info.MessageId,
                                        EcrNumber = info.EcrNumber,
                                        Ern = info.Ern,
                                        Receipt = info.Receipt,
                                        ReceiptPdsFirst = info.ReceiptPdsFirst,
                                        ReceiptPdsSecond = info.ReceiptPdsSecond,
                                        TerminalId = info.TerminalId
                                    };
                                    OnSrvSubfunction(srvInfo);
                                });
                            }
                            break;
                        }
                    case "REF":
                        CheckResponse(frame, OnReturnMoney);
                        break;
                    case "VOI":
                        CheckResponse(frame, OnCancelPurchase);
                        break;
                    case "CMP":
                        CheckResponse(frame, OnAdjustment);
                        break;
                    case "BAL":
                        CheckResponse(frame, OnBalanse);
                        break;
                    default:
                        OnDataReceive(new TransactionInfo {Result = TransactionResult.DataReceived, TagList = frame.GetTagList()});
                        break;
                }
            } catch (UnexpectedResponseException e) {
                // Check failures keep the frame's tags, which the device-id path in
                // RaiseErrorEvent searches for the TerminalId tag.
                this.RaiseErrorEvent(new TransactionInfo{Result = TransactionResult.UnexpectedResponse, ErrorMessage = e.Message, TagList = frame.GetTagList()});
            } catch (InvalidResponseException e) {
                this.RaiseErrorEvent(new TransactionInfo{Result = TransactionResult.InvalidResponse, ErrorMessage = e.Message, TagList = frame.GetTagList()});
            }
        }
        
       /*
        * Обработка события ошибки
        */
        private void RaiseErrorEvent(TransactionInfo info)
        {
            // While the flag is true the info reaches OnError unchanged; the else branch runs only
            // between GetDeviceId disabling the flag and the first error that follows.
            if(errorEventAvailable) //... если разрешен отсыл события об ошибке из обработчика сообщений от контроллера ...
            {
                OnError(info); // только тогда событие отсылаем
            }
            else // иначе ...
            {
                try
                {
                    //...а теперь разрешим отсыл события об ошибке из обработчика
                    //только для того случая, если это была попытка получить идентификатор устройства (терминала)
                    Tag terminalTag = info.TagList.Where(x=> x.GetTagNumber()==TagNumber.TerminalId).First();
                    // The tag is re-created through the tag factory to read its string value,
                    // which becomes DeviceId as is, without the "Terminal " prefix used by the SRV
                    // path.
                    currentDeviceId = tagFactory.CreateCastomTag(terminalTag).GetStringValue();
                }
                catch (Exception exception)
                {
                    log.Error("Ошибка получения Id терминала", exception);
                    // The failed lookup is reported with only an error message set; Result and
                    // TagList are left at their defaults.
                    OnError(new TransactionInfo
                    {
                        ErrorMessage = "Ошибка получения Id терминала",
                    });
                }
                // Whatever the lookup's outcome, errors are routed to OnError again and the
                // waiting GetDeviceId is released.
                errorEventAvailable = true;
                deviceIdResetEvent.Set();
            }
        }

        /**
         * Прочитать ответ от платежного терминала.
         * Формат ответа:
         *  TTK нотификации или TTK ответа
         *  ERN
         *  ECR Number
         *  $(значения тегов этой команды терминала) ← все теги исходника, которые могут быть в ответе
         * Возвращает MessageFrame с данными из полученного сообщения.
         */
        private MessageFrame ReadReceiveData() {
            byte[] data = ReadResponse();
            // Each frame is parsed with a new TagFactory rather than the shared tagFactory field.
            ITagFactory tagFactory = new TagFactory();
            return MessageFrame.Parse(data, tagFactory);
        }
        
        /**
         * Выполнить операцию Purchase.
         * Операция продажи.
         * sum - Сумма операции.
         */
        public void SendPurchaseMessage(Money authorizeSum) {
            log.DebugFormat("Входное воздействие: {0}, sum: {1}",
                    MethodInfo.GetCurrentMethod(), authorizeSum);
            currentPurchaseSum = authorizeSum;
            try {
                // Building the message assigns a new ERN before the send; a send failure is not
                // thrown to the caller but reported through RaiseErrorEvent as InvalidResponse
                // with no tag list. The other Send methods below handle failures the same way.
                serverConnectiion.Send(PurchaseMessage(authorizeSum));
            } catch (Exception exception) {
                log.Error("Ошибка отправки команды {PurchaseMessage}", exception);
                this.RaiseErrorEvent(new TransactionInfo{Result = TransactionResult.InvalidResponse, ErrorMessage = exception.Message});
            }
        }

        /**
         * Выполнить операцию Authorize.
         * Предавторизация.
         * sum - Сумма операции.
         */
        public void SendAuthorizeMessage(Money minSum) {
            log.DebugFormat("Входное воздействие: {0}, sum: {1}",
                    MethodInfo.GetCurrentMethod(), minSum);
            currentReservedSum = minSum;
            try {
                // currentReservedSum was just set to minSum, so the request carries minSum.
                serverConnectiion.Send(AuthorizeMessage(currentReservedSum));
            } catch (Exception exception) {
                log.Error("Ошибка отправки команды {AuthorizeMessage}", exception);
                this.RaiseErrorEvent(new TransactionInfo{Result = TransactionResult.InvalidResponse, ErrorMessage = exception.Message});
            }
        }

        /**
         * Предавторизация.
         */
        public void SendPerchaseAuthorizeMessage(Money authorizeSum) {
            // Always throws NotSupportedException.
            throw new System.NotSupportedException();
        }
        
        /**
         * Корректировка.
         */
        public void SendAdjastmentMessage(TransactionInfo transactionInfo, Money adjastmentAmount) {
            log.DebugFormat("Входное воздействие: {0}, adjastmentAmount: {1}",
                    MethodInfo.GetCurrentMethod(), adjastmentAmount);
            currentAdjustmentSum = adjastmentAmount;
            try {
                // transactionInfo supplies the RRN, authorization id and invoice number of the
                // transaction being adjusted.
                serverConnectiion.Send(AdjustmentMessage(transactionInfo, currentAdjustmentSum));
            } catch (Exception exception) {
                log.Error("Ошибка отправки команды {AdjustmentMessage}", exception);
                this.RaiseErrorEvent(new TransactionInfo{Result = TransactionResult.InvalidResponse, ErrorMessage = exception.Message});
            }
        }

        /**
         * Отмена операции.
         * transactionInfo - Информация об оплате, которая была прервана.
         */
        public void CancelPurchase(TransactionInfo transactionInfo) {
            log.DebugFormat("Входное воздействие: {0}",
                    MethodInfo.GetCurrentMethod());
            try {
                // The cancel request names the transaction by its authorization id and invoice
                // number only; no amount is sent.
                serverConnectiion.Send(CancelPurchaseMessage(transactionInfo));
            } catch (Exception exception) {
                log.Error("Ошибка отправки команды {CancelPurchaseMessage}", exception);
                this.RaiseErrorEvent(new TransactionInfo{Result = TransactionResult.InvalidResponse, ErrorMessage = exception.Message});
            }
        }
        
        public void SendReturnMoneyMessage(TransactionInfo transactionInfo, Money sum) {
            log.DebugFormat("Входное воздействие: {0}",
                    MethodInfo.GetCurrentMethod());
            try {
                // The refund carries the amount and the original invoice number; CheckResponse
                // fills in the RRN of the REF reply.
                serverConnectiion.Send(ReturnMoneyMessage(transactionInfo, sum));
            } catch (Exception exception) {
                log.Error("Ошибка отправки команды {ReturnMoneyMessage}", exception);
                this.RaiseErrorEvent(new TransactionInfo{Result = TransactionResult.InvalidResponse, ErrorMessage = exception.Message});
            }
        }

        /**
         * Отправляем запрос баланса для терминала
         */
        public void SendBalanceRequest() {
            log.DebugFormat("Входное воздействие: {0}",
                    MethodInfo.GetCurrentMethod());
            try {
                // The balance request carries only the common header tags.
                serverConnectiion.Send(BalanceMessage());
            } catch (Exception exception) {
                log.Error("Ошибка отправки команды {BalanceMessage}", exception);
                this.RaiseErrorEvent(new TransactionInfo{Result = TransactionResult.InvalidResponse, ErrorMessage = exception.Message});
            }
        }

        /**
         * Сообщения, отсылаемые терминалу для выполнения серверных функций
         */
        public void SendSrvFunction(SrvSubfunction subfunction) {
            log.DebugFormat("Входное воздействие: {0}, subfunction: {1}",
                MethodInfo.GetCurrentMethod(), subfunction);
            try {
                    // SRV requests carry the subfunction tag in place of the language tag that
                    // SimpleMessage adds.
                    serverConnectiion.Send(SrvSubfunctionMessage(subfunction));
            } catch (Exception exception) {
                log.Error("Ошибка отправки команды {SrvSubfunctionMessage}", exception);
                this.RaiseErrorEvent(new TransactionInfo { Result = TransactionResult.InvalidResponse, ErrorMessage = exception.Message});
            }
        }


        /**
         * Отсылает запрос включения тестового режима с целью получения последующих 
         * сообщений терминала, содержащих серийный номер терминала 
         */
        public void GetTernminalNumber()
        {
            // The flag must be set before the send, because the SRV reply is handled on the
            // listener thread and is routed by this flag when it arrives.
            terminalNumberRequest = true;
            SendSrvFunction(SrvSubfunction.PinPadTest); //отсылаем запрос включения тестового режима
        }

    
        /**
         * Получить идентификатор терминала 
         */
        public string DeviceId
        {
            get
            {
                // Returns "UndefinedDevice" until either the SRV reply handler or RaiseErrorEvent
                // sets an id.
                return currentDeviceId;
            }
        }

        /**
         * Получить идентификатор терминала Ядро получает идентификатор, считывая его из тега TerminalId
         */
        public string GetDeviceId()
        {
            // Until this flag is restored, errors go to the device-id path in RaiseErrorEvent
            // instead of OnError.
            errorEventAvailable = false;
            //Создаем сообщение о отмене транзакции Purchase / Authorize / Return / Completion
            MessageFrame message = new MessageFrame(TtkNumber.Ttk2);
            message.AddTag(new MessageIdTag("VOI"));
            // currentOperationNumber is set to -1 as well, so CheckReceivedFrame compares the
            // reply's ERN with -1; if the reply fails one of its checks, its tags reach
            // RaiseErrorEvent, which reads the TerminalId tag from them.
            currentOperationNumber = -1;
            message.AddTag(new ErnTag(currentOperationNumber));
            message.AddTag(new EcrNumberTag(ecrNumber));
            message.AddTag(new LanguageTag(Languages.Russian));
            //отсылаем сообщение терминалу
            try {
                serverConnectiion.Send(message.ToBytes());
                //получение сообщения на обработчике сообщений от контроллера
            } catch (Exception exception) {
                log.Error("Ошибка отправки команды для получения id устройства", exception);
                this.RaiseErrorEvent(new TransactionInfo { Result = TransactionResult.InvalidResponse, ErrorMessage = exception.Message });
                // On a send failure RaiseErrorEvent takes the device-id path with a tag-less info,
                // reports the lookup error, restores the flag and sets the event; the id is
                // returned without waiting.
                return currentDeviceId;
            }
            //ждем 2 секунды получения id. ...
            //потом возвращаем результат. если нет - пробуем  еще
            deviceIdResetEvent.WaitOne(2000);
            // Reached whether the wait ended by signal or after 2000 ms; restoring the flag here
            // covers the case where no error reply arrived.
            errorEventAvailable = true; // без ответа ошибки снова идут в OnError
            // If no reply arrived in time, the id returned is the one held before the call.
            return currentDeviceId;
        }

        /**
         * Проверка и обработка ответов от платежной подсистемы.
         */
        private void CheckResponse(MessageFrame frame, System.Action<TransactionInfo> callbackAction) {
            try {
                TransactionInfo info = frame.GetTransactionInfo(tagFactory);
                log.DebugFormat("Received response. Info: {0}", info.ToText());
                // Only refund replies get the RRN, read from the RetrievalReferenceNumber tag
                // after the main parse.
                if(info.MessageId == "REF") {
                    info.RRN = frame.GetStringTagParameter(tagFactory, TagNumber.RetrievalReferenceNumber);
                }
                callbackAction(info);
            } catch (UnexpectedResponseException e) {
                // On either parse exception the same callback receives a failure result, so
                // handlers of OnPurchase and the other success events must check Result; the
                // InvalidResponse case below passes no tag list.
                callbackAction(new TransactionInfo {Result = TransactionResult.UnexpectedResponse, ErrorMessage = e.Message, TagList = frame.GetTagList()});
            } catch (InvalidResponseException e) {
                callbackAction(new TransactionInfo {Result = TransactionResult.InvalidResponse, ErrorMessage = e.Message});
            }
        }

        /**
         * Проверка и обработка ответа информационного сообщения.
         */
        private void CheckInfoResponse(MessageFrame frame) {
            try {
                InfoMessage info = frame.GetInfoMessage(tagFactory);
                OnInfoReceive(info);
            } catch (UnexpectedResponseException) {
                // On either parse exception OnInfoReceive gets an empty InfoMessage, and nothing
                // is sent to OnError.
                OnInfoReceive(new InfoMessage());
            } catch (InvalidResponseException) {
                OnInfoReceive(new InfoMessage());
              }
            }

        /**
         * Создать сообщение об отмене транзакции перед ее завершением.
         * transactionInfo - Информация об транзакции, которую требуется отменить.
         */
        private byte[] CancelPurchaseMessage(TransactionInfo transactionInfo) {
            // Uses SimpleMessage, so the cancel request gets a new ERN of its own.
            MessageFrame message = SimpleMessage("VOI");
            message.AddTag(new AuthorizationIdTag(transactionInfo.AutorizationId));
            message.AddTag(new InvoiceNumberTag(transactionInfo.InvoiceNumber));
            return message.ToBytes();
        }

        /**
         * Обработка данных потока ответов от платежного оборудования.
         */
        private byte[] ReadResponse() {
            byte[] sizeBuffer = serverConnectiion.Read(2);
            // The first two bytes are a big-endian length of the rest, for example 0x01, 0x2C
            // gives 256 + 44 = 300 bytes to read.
            int size = (sizeBuffer[0] << 8) + sizeBuffer[1];
            byte[] buffer = serverConnectiion.Read(size);
            // The length prefix is kept, so MessageFrame.Parse receives the whole frame, 302 bytes
            // in that example.
            byte[] result = new byte[size + 2];
            sizeBuffer.CopyTo(result, 0);
            buffer.CopyTo(result, 2);
            return result;
        }

        /**
         * Создать сообщение завершения транзакции.
         * transactionInfo - Информация об требуемой корректировке.
         */
        private byte[] AdjustmentMessage(TransactionInfo transactionInfo, Money money) {
            MessageFrame message = PaymentMessage(money, "CMP");
            // The RRN tag is added only when the original transaction has a non-empty RRN.
            if(transactionInfo.RRN.IsNotNullNorEmpty()) {
                message.AddTag(new AuthorizeRrnTag(transactionInfo.RRN));
            }
            message.AddTag(new AuthorizationIdTag(transactionInfo.AutorizationId));
            message.AddTag(new InvoiceNumberTag(transactionInfo.InvoiceNumber));
            return message.ToBytes();
        }

        /**
         * Формирование сообщения для возврата средств.
         * transactionInfo - Информация об требуемой транзакции.
         */
        private byte[] ReturnMoneyMessage(TransactionInfo transactionInfo, Money sum) {
            // The refund sends the invoice number but, unlike the adjustment, no authorization id
            // or RRN.
            MessageFrame message = PaymentMessage(sum, "REF");
            message.AddTag(new InvoiceNumberTag(transactionInfo.InvoiceNumber));
            return message.ToBytes();
        }

        /**
         * Создать сообщение авторизации средств на карте.
         * authorizeSum - Сумма авторизации.
         */
        private byte[] AuthorizeMessage(Money authorizeSum) {
            return PaymentMessage(authorizeSum, "AUT").ToBytes();
        }

        /**
         * Создать сообщение по приобретению товара.
         * authorizeSum  - Сумма операции.
         */
        private byte[] PurchaseMessage(Money authorizeSum) {
            return PaymentMessage(authorizeSum, "PUR").ToBytes();
        }
        
        /**
         * Отправляем запрос баланса для терминала
         */
        private byte[] BalanceMessage()
        {
            return SimpleMessage("BAL").ToBytes();
        }
        
        /**
         * Создать сообщение о чем-либо.
         */
        private MessageFrame PaymentMessage(Money authorizeSum, string messageIdentifier) {
            MessageFrame message = SimpleMessage(messageIdentifier);
            // The amount is taken from Money.amount as is, and the currency tag always carries the
            // RUR code whatever the Money holds.
            message.AddTag(new TransactionAmountTag(authorizeSum.amount));
            message.AddTag(new CurrencyTag((int) Money.CurrencyCodes.RUR));
            return message;
        }

        /**
         * Создать простешее сообщение.
         */
        private MessageFrame SimpleMessage(string messageIdentifier) {
            // Tag order is message id, ERN, ECR number, language; PaymentMessage and the other
            // builders append their tags after these.
            MessageFrame message = new MessageFrame(TtkNumber.Ttk2);
            message.AddTag(new MessageIdTag(messageIdentifier));
            // Each message built here replaces currentOperationNumber, so the listener's ERN check
            // then uses this new value.
            currentOperationNumber = GetNextOperationNumber();
            message.AddTag(new ErnTag(currentOperationNumber));
            message.AddTag(new EcrNumberTag(ecrNumber));
            message.AddTag(new LanguageTag(Languages.Russian));
            return message;
        }

        /**
         * Создать серверное сообщение.
         */
        private byte[] SrvSubfunctionMessage(SrvSubfunction subfunction) {
            MessageFrame message = new MessageFrame(TtkNumber.Ttk2);
            message.AddTag(new MessageIdTag("SRV"));
            // As in SimpleMessage, building this request moves currentOperationNumber to a new
            // ERN.
            currentOperationNumber = GetNextOperationNumber();
            message.AddTag(new ErnTag(currentOperationNumber));
            message.AddTag(new EcrNumberTag(ecrNumber));
            message.AddTag(new SrvSubfunctionTag(subfunction));
            return message.ToBytes();
        }

        /**
         * Получить номер текущего следующего порядкового номера транзакции.
         */
        private long GetNextOperationNumber() {
            // For example, 1234567890 seconds is below MaxOperationNumber and is used unchanged,
            // while 10000000000 would give 1; two requests built within the same second get the
            // same ERN.
            return GetUnixEpoch() % MaxOperationNumber;
        }
        
        /**
         * Получить время в Unix формате.
         */
        private long GetUnixEpoch() {
            // Whole seconds since the Unix epoch; the cast drops the fractional part.
            return (long)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
        }

        public void Dispose() {
            // The flag is cleared first so the listener loop ends after its current pass; the
            // connection is then disposed.
            onListener = false;
            serverConnectiion.Dispose();
        }
    }
}
