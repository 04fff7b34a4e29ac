/*
 * Encodes and decodes length-prefixed tag frames exchanged with a card acceptor, and maps a
 * decoded frame to result objects. Outgoing frames are built by adding tags and calling ToBytes,
 * which writes a two-byte big-endian body length, then the prefix bytes chosen by the TTK number,
 * then each tag's own bytes. Incoming bytes go through Parse, which checks the length prefix and
 * records the detected TTK marker in the static CurrentTtk. Parse then walks the body tag by tag
 * and passes each tag to an ITagFactory. Getters such as GetTransactionInfo read typed values from
 * the tag map, using -1, an empty string or an empty Money when an optional tag is absent, and
 * throwing when a mandatory one is missing. CurrentTtk is static, so it holds whatever the most
 * recent Parse call found, shared by every frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LoggingFoundation;
using DaltaFen.Foundation.Common;
using DaltaFen.Foundation.Common.Utils;
using DaltaFen.ObveFen.Core.CardAcceptor;
using DaltaFen.ObveFen.Core.Protocol.Constants;
using DaltaFen.ObveFen.Core.Protocol.Tags;

namespace DaltaFen.ObveFen.Core.Protocol
{
    /// <summary>
    /// Описывает класс кадра данных
    /// </summary>
    public class MessageFrame
    {
        static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Low five bits of a tag's first byte; when all five are set, the tag number takes two
        /// bytes (see GetTagValue).
        /// </summary>
        static readonly byte SingleTagNumberMask = 0x1F;

        /// <summary>
        /// Карта заначения ттк
        /// </summary>
        private IDictionary<TtkNumber, byte[]> ttkMap = new Dictionary<TtkNumber, byte[]> { { TtkNumber.Ttk1, new byte[0] }, { TtkNumber.Ttk2, new byte[] { 0x96, 0xF2 } }, { TtkNumber.Ttk3, new byte[] { 0x96, 0xF3 } } };
        /// <summary>
        /// Список таг запроса
        /// </summary>
        private IDictionary<TagNumber, Tag> tagMap;
        /// <summary>
        /// Ттк запроса
        /// </summary>
        private TtkNumber requestTtk;

        /// <summary>
        /// Создает экземпляр класса <see cref="MessageFrame" />.
        /// </summary>
        /// <param name="ttkNumber">Ttk frame</param>
        public MessageFrame(TtkNumber ttkNumber)
        {
            // The TTK only selects the prefix bytes that ToBytes writes after the length field.
            requestTtk = ttkNumber;
            tagMap = new Dictionary<TagNumber, Tag>();
        }

        /// <summary>
        /// Устанавливает длину тела сообщения
        /// </summary>
        /// <param name="body">Тело сообщения</param>
        /// <returns>Тело сообщения, включая в себя длину</returns>
        List<byte> SetBodyLength(List<byte> body)
        {
            // The length excludes the two leading bytes it is written into. Example: 2 length
            // bytes + 2 prefix bytes + 5 tag bytes = 9 elements, so length 7 is stored as 0x00
            // 0x07; the masks drop any bits above 16.
            int lenght = body.Count - 2;
            body[0] = (byte)((lenght & 0xff00) >> 8);
            body[1] = (byte)(lenght & 0x00ff);
            return body;
        }

        /// <summary>
        /// Добавляет таг в сообщение
        /// </summary>
        /// <param name="tag">Таг</param>
        public void AddTag(Tag tag)
        {
           // Keyed by tag number, so a second tag with the same number replaces the first; Parse
           // goes through here too, keeping the last occurrence of a repeated tag.
           this.tagMap[tag.GetTagNumber()] = tag;
        }

        /// <summary>
        /// Преобразует фрейм в массив байт
        /// </summary>
        /// <returns>Массив сформированных байт</returns>
        public byte[] ToBytes()
        {
            // Two zero bytes reserve the length field, which SetBodyLength fills in once the whole
            // body is known, so that call must come last.
            List<byte> bytes = new List<byte>(new byte[] { 0x00, 0x00 });
            // Ttk1 maps to an empty array and adds nothing; Ttk2 and Ttk3 add their two bytes from
            // ttkMap.
            bytes.AddRange(ttkMap[requestTtk]);
            // Tags are written in the order the dictionary enumerates them, not sorted by number.
            foreach (var tag in tagMap.Values)
            {
                bytes.AddRange(tag.ToBytes());
            }
            bytes = SetBodyLength(bytes);
            return bytes.ToArray();
        }

        /// <summary>
        /// Возвращает список тэгов в ответном сообщении
        /// </summary>
        /// <returns>Список тэгов в ответном сообщении</returns>
        public List<Tag> GetTagList()
        {
            return tagMap.Values.ToList();
        }

        /// <summary>
        /// Возвращает объект таг по его имени
        /// </summary>
        /// <param name="tagNumber">Имя тэга</param>
        /// <returns>Таг, если такой имеется, иначе null</returns>
        public Tag GetTag(TagNumber tagNumber)
        {
            if (tagMap.ContainsKey(tagNumber))
            {
                return tagMap[tagNumber];
            }
            return null;
        }

        /// <summary>
        /// Фабричный метод формирует объект кадра из бинарных данных
        /// </summary>
        /// <param name="frameData">Кадр, считанный с буффера</param>
        /// <param name="tagFactory">Фабрика генерирующая таг по его значениею</param>
        /// <returns>Объект кадра</returns>
        public static MessageFrame Parse(byte[] frameData, ITagFactory tagFactory)
        {
            // Throws ArgumentException before any tag is read if the declared length disagrees
            // with the array size.
            CheckData(frameData);
            // The returned frame is always given Ttk2; the TTK actually found in the data is
            // exposed only through the static CurrentTtk.
            MessageFrame messageFrame = new MessageFrame(TtkNumber.Ttk2);
            // Skips the two length bytes already checked by CheckData.
            int currentIndex = 2;
            currentIndex = CheckTtk(frameData, currentIndex);
            while (currentIndex < frameData.Length)
            {
                int incement = 0;
                // incement receives the full size of this tag: tag number bytes, length bytes and
                // data.
                var tag = GetTag(frameData, currentIndex, out incement);
                // A tag numbered zero is consumed without being stored.
                if (tag.GetTagNumber() != 0)
                {
                    // Any non-zero tag the factory does not know aborts the whole parse with
                    // ApplicationException, so a new response tag must be known to the factory
                    // before frames carrying it can be parsed.
                    if (tagFactory.IsContainTag(tag.GetTagNumber()))
                    {
                        messageFrame.AddTag(tagFactory.CreateCastomTag(tag));
                    }
                    else
                    {
                        throw new ApplicationException(string.Format("Встречен нереализованный таг {0}", tag.GetTagNumber()));
                    }
                }
                currentIndex += incement;
            }
            return messageFrame;
        }

        /// <summary>
        /// Returns the index of the first tag and records the TTK in CurrentTtk. Example: bytes
        /// 0x97 0xF3 at indexes 2 and 3 give Ttk3 and index 4; any other first byte gives Ttk1 and
        /// index 2.
        /// </summary>
        private static int CheckTtk(byte[] frameData, int currentIndex)
        {
            if (frameData[currentIndex] == 0x97)
            {
                if (frameData[currentIndex + 1] == 0xF2)
                {
                    CurrentTtk = TtkNumber.Ttk2;
                }
                else if (frameData[currentIndex + 1] == 0xF3)
                {
                    CurrentTtk = TtkNumber.Ttk3;
                }
                else
                {
                    // A 0x97 marker followed by an unknown second byte is rejected rather than
                    // treated as Ttk1.
                    throw new ApplicationException(string.Format("Встречен неизвестный тип протокола {0} {1}",
                        frameData[currentIndex], frameData[currentIndex + 1]));
                }
                return currentIndex + 2;
            }
            
            CurrentTtk = TtkNumber.Ttk1;
            return currentIndex;
        }

        /// <summary>
        /// Overwritten by every Parse call, so after parsing a second frame it holds that frame's
        /// TTK, not the first one's.
        /// </summary>
        public static TtkNumber CurrentTtk { get; private set; }

        private static void CheckData(byte[] frameData)
        {
            // The declared body length is big-endian in the first two bytes. Example: {0x00, 0x03,
            // a, b, c} declares 3 and has 5 bytes, so it passes; an array shorter than two bytes
            // throws IndexOutOfRangeException here.
            int containsLength = (frameData[0] << 8) + frameData[1];
            if (frameData.Length != containsLength + 2)
            {
                throw new ArgumentException(string.Format("Содержащаяся длина данных '{0}' не соответствует размеру массива данных '{1}'.", containsLength,frameData.Length - 2));
            }
        }

        /// <summary>
        /// Decodes one tag at index and reports through incrementIndex how many bytes it occupies.
        /// Example: 0x9F 0x02 0x81 0x03 plus three data bytes gives tag 0x9F02, length 3, data at
        /// index + 4 and an increment of 7; the short form 0x5A 0x02 x y gives an increment of 4.
        /// </summary>
        private static Tag GetTag(byte[] frameData, int index,  out int incrementIndex)
        {
            incrementIndex = 1;
            ushort tagValue = GetTagValue(frameData, index);
            var dataOffset = index + 1;
            // A two-byte tag number always has a non-zero high byte, because its first byte has
            // the low five bits set, so this test separates it from a one-byte number.
            if ((tagValue & 0xFF00) != 0)
            {
                ++dataOffset;
                incrementIndex += 1;
            }
            int tagLength;
            // With the high bit set, the low two bits give the count of following length bytes: 1
            // reads one byte, 2 or 3 both read two big-endian bytes, and 0 is rejected; the bits
            // in between are ignored.
            if ((frameData[dataOffset] & 0x80) != 0)
            {
                if ((frameData[dataOffset] & 0x03) == 0)
                {
                    throw new ArgumentException("Указана неправильная длина данных тэга");
                }
                if ((frameData[dataOffset] & 0x03) == 0x01)
                {
                    tagLength = frameData[dataOffset + 1];
                    incrementIndex += 2;
                }
                else
                {
                    tagLength = ((frameData[dataOffset + 1] << 8) + frameData[dataOffset + 2]);
                    incrementIndex += 3;
                }
            }
            else
            {
                // Short form: the byte itself is the data length, 0 to 127.
                tagLength = frameData[dataOffset];
                incrementIndex += 1;
            }
            var tagArray = new byte[tagLength];
            var dataIndex = index + incrementIndex;
            incrementIndex += tagLength;
            try
            {
                // Data running past the end of the frame makes Array.Copy throw; the sizes are
                // traced and the same exception is rethrown. Length bytes lying past the end fail
                // earlier, with IndexOutOfRangeException from the indexing above.
                Array.Copy(frameData, dataIndex, tagArray, 0, tagArray.Length);
            }
            catch (Exception)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("frame {0}, index {1}, tagArray {2}, lenData {3}",
                    frameData.Length, dataIndex, tagArray.Length, tagLength));
                throw;
            }
            return new Tag(tagValue, tagArray);
        }

        private static ushort GetTagValue(byte[] frameData, int index)
        {
            ushort result;
            // Example: a first byte of 0x9F has all five low bits set, so with a next byte of 0x02
            // the value is 0x9F02; a first byte of 0x5A is returned alone.
            if ((frameData[index] & MessageFrame.SingleTagNumberMask) ==
                                MessageFrame.SingleTagNumberMask)
            {
                result = (ushort)((frameData[index] << 8) + frameData[index + 1]);
            }
            else
            {
                result = frameData[index];
            }
            return result;
        }

        /// <summary>
        /// Absent tags leave the getters' sentinels in place: -1 for the ECR number, the ERN and
        /// the status id, and an empty string for the status text.
        /// </summary>
        public InfoMessage GetInfoMessage(ITagFactory tagFactory)
        {
            InfoMessage infoMessage = new InfoMessage();
            infoMessage.EcrNumber = GetFrameEcrNumber();
            infoMessage.Ern = GetFrameErn();
            infoMessage.ServerStatusId = GetServerStatusId();
            infoMessage.ServerStatusIdMessage = GetStringTagParameter(tagFactory, TagNumber.ServerStatusIdTextMessage);
            infoMessage.TagList = GetTagList();
            return infoMessage;
        }
        public TransactionInfo GetTransactionInfo(ITagFactory tagFactory)
        {
            TransactionInfo transInfo = new TransactionInfo();
            // Computed first because it decides which fields are filled below; it throws
            // InvalidResponseException when the frame has neither an Approve nor a ResponseCode
            // tag.
            transInfo.Result = CheckResponseCode(tagFactory);
            transInfo.ResponseCode = GetStringTagParameter(tagFactory, TagNumber.ResponseCode);
            transInfo.EcrNumber = GetFrameEcrNumber();
            transInfo.Ern = GetFrameErn();
            // OutMessageId is mandatory for every result, so even a rejected response without it
            // throws UnexpectedResponseException.
            transInfo.MessageId = GetMessageId();
            transInfo.AcceptedSum = GetAcceptedSum();
            transInfo.InvoiceNumber = GetStringTagParameter(tagFactory, TagNumber.OutInvoiceNumber);
            transInfo.TerminalId = GetStringTagParameter(tagFactory, TagNumber.TerminalId);
            transInfo.ReceiptNumber = GetReceiptNumber();
            transInfo.CardNumber = GetStringTagParameter(tagFactory, TagNumber.OutPAN);
            transInfo.TransactionDate = GetStringTagParameter(tagFactory, TagNumber.TransactionDate);
            transInfo.TransactionTime = GetStringTagParameter(tagFactory, TagNumber.TransactionTime);
            transInfo.IssuerName = GetStringTagParameter(tagFactory, TagNumber.IssuerName);
            transInfo.MerchantNumber = GetStringTagParameter(tagFactory, TagNumber.MerchantNumber);
            transInfo.PosEntryMode = GetStringTagParameter(tagFactory, TagNumber.PosEntryMod);
            transInfo.VerificationCharacter = GetStringTagParameter(tagFactory, TagNumber.CardHolderVerificationCharacter);
            transInfo.ReceiptPdsFirst = GetPdsReceipt(true);
            transInfo.VisualHostResponse = GetStringTagParameter(tagFactory, TagNumber.VisualHostResponse);
            transInfo.Approve = GetStringTagParameter(tagFactory, TagNumber.Approve);
            transInfo.TerminalVerificationResult = GetStringTagParameter(tagFactory, TagNumber.TerminalVerificationResult);
            // Only accepted transactions read these fields; GetTransactionId requires OutERN and
            // throws if it is missing.
            if (transInfo.Result == TransactionResult.Accepted)
            {
                transInfo.AutorizationId = GetStringTagParameter(tagFactory, TagNumber.OutAuthorizationId);
                transInfo.TransactionId = GetTransactionId();
                transInfo.BatchNumber = GetStringTagParameter(tagFactory, TagNumber.BatchNumber);
                transInfo.Receipt = GetStringTagParameter(tagFactory, TagNumber.Receipt);
                transInfo.ReceiptPdsSecond = GetPdsReceipt(false);
            }
            transInfo.TagList = GetTagList();
            return transInfo;
        }
        /// <summary>
        /// Returns -1 when OutECRNumber is absent; otherwise the long read from the tag is cast to
        /// int.
        /// </summary>
        public int GetFrameEcrNumber()
        {
            Tag tag = GetTag(TagNumber.OutECRNumber);
            if (tag == null)
            {
                return -1;
            }
            EcrNumberTag ecr = new EcrNumberTag(tag);
            return (int)ecr.GetEcrNumber();
        }
        
        public long GetFrameErn()
        {
            Tag tag = GetTag(TagNumber.OutERN);
            if (tag == null)
            {
                return -1;
            }
            ErnTag ern = new ErnTag(tag);
            return ern.GetOperationNumber();
        }
        
        public long GetServerStatusId()
        {
            Tag tag = GetTag(TagNumber.ServerStatusId);
            if (tag == null)
            {
                return -1;
            }
            ServerStatusIdTag idTag = new ServerStatusIdTag(tag);
            return idTag.GetStatusId();
        }
        
        public string GetMessageId()
        {
            MessageIdTag msgTag = new MessageIdTag(ReadMandatoryTag(TagNumber.OutMessageId));
            return msgTag.GetMessageIdentifier();
        }

        /// <summary>
        /// true selects ReceiptPds and false selects ReceiptSecondPds; an absent tag gives an empty
        /// string.
        /// </summary>
        public string GetPdsReceipt(bool first)
        {
            TagNumber number = TagNumber.ReceiptSecondPds;
            if (first)
            {
                number = TagNumber.ReceiptPds;
            }
            Tag tag = GetTag(number);
            if (tag == null)
            {
                return String.Empty;
            }
            ReceiptPdsTag receiptPdsTag = new ReceiptPdsTag(tag);
            return receiptPdsTag.GetReceipt();
        }

        /// <summary>
        /// A missing amount yields a default Money; a present amount is always labelled RUR, since
        /// no currency tag is read here.
        /// </summary>
        public Money GetAcceptedSum()
        {
            Tag tag = GetTag(TagNumber.OutTransactionAmount);
            if (tag == null)
            {
                return new Money();
            }
            TransactionAmountTag amountTag = new TransactionAmountTag(tag);
            return new Money(Money.CurrencyCodes.RUR, amountTag.GetAmount());
        }
        /// <summary>
        /// Parses the same OutInvoiceNumber tag that GetTransactionInfo also returns as text,
        /// giving -1 when it is absent.
        /// </summary>
        public long GetReceiptNumber()
        {
            Tag tag = GetTag(TagNumber.OutInvoiceNumber);
            if (tag == null)
            {
                return -1;
            }
            InvoiceNumberTag invoiceNumberTag = new InvoiceNumberTag(tag);
            return invoiceNumberTag.GetInvoiceNumber();
        }

        /// <summary>
        /// Approve takes precedence over ResponseCode: when Approve is present, only "Y" means
        /// Accepted and every other value means Rejected, so Timeout can come only from
        /// ResponseCode. A ResponseCode value matching none of the three constants gives
        /// UnexpectedResponse.
        /// </summary>
        public  TransactionResult CheckResponseCode(ITagFactory tagFactory)
        {
            Tag tagApprove = GetTag(TagNumber.Approve);
            if(tagApprove != null)
            {
                ApproveTag approve = new ApproveTag(tagApprove);
                return approve.GetResponseCode() == "Y" ? TransactionResult.Accepted : TransactionResult.Rejected;
            }

            Tag tagResponse = GetTag(TagNumber.ResponseCode);
            if (tagResponse == null)
            {
                throw new InvalidResponseException("Ответ не содержит признака завершения транзакции");
            }
            ResponseCodeTag responseTag = new ResponseCodeTag(tagResponse);
            string response = responseTag.GetResponseCode();
            if (response == TransactionResponseCodes.Accepted)
            {
                GetStringTagParameter(tagFactory, TagNumber.TransactionDate);
                return TransactionResult.Accepted;
            }
            else if (response ==TransactionResponseCodes.Rejected)
            {
                return TransactionResult.Rejected;
            }
            else if (response == TransactionResponseCodes.Timeout)
            {
                return TransactionResult.Timeout;
            }
            return TransactionResult.UnexpectedResponse;
        }

        /// <summary>
        /// Для сингл. запросов. 
        /// </summary>
        public void CheckSingleResponseCode()
        {
            // Throws only for the NotEnoughTagsInRequest code; a missing ResponseCode tag or any
            // other code returns normally.
            Tag tagResponse = GetTag(TagNumber.ResponseCode);
            if (tagResponse != null)
            {
                ResponseCodeTag responseTag = new ResponseCodeTag(tagResponse);
                string response = responseTag.GetResponseCode();
                if (response == TransactionResponseCodes.NotEnoughTagsInRequest)
                {
                    throw new InvalidResponseException("Не все обязательные тэги включены в запрос");
                }
            }
        }
        /// <summary>
        /// Throws UnexpectedResponseException if OutERN is absent or its number differs from the
        /// request's; a non-numeric ERN body makes ErnTag's Int64.Parse throw FormatException
        /// instead.
        /// </summary>
        public void CheckErn(long currentOperationNumber)
        {
            ErnTag ernTag = new ErnTag(ReadMandatoryTag(TagNumber.OutERN));
            if (ernTag.GetOperationNumber() != currentOperationNumber)
            {
                throw new UnexpectedResponseException("Номер операции в ответе '{0}' не совпадает с номером операции '{1}' в запросе.".F(ernTag.GetOperationNumber(), currentOperationNumber));
            }
        }
        /// <summary>
        /// Same check for OutECRNumber; EcrNumberTag reads a non-numeric body as 0, so such a body
        /// matches only an expected number of 0.
        /// </summary>
        public void CheckEcrNumber(long ecrNumber)
        {
            EcrNumberTag ecrNumberTag = new EcrNumberTag(ReadMandatoryTag(TagNumber.OutECRNumber));
            if (ecrNumberTag.GetEcrNumber() != ecrNumber)
            {
                throw new UnexpectedResponseException("Номер клиента в ответе не совпадает с номером клиента в запросе");
            }
        }

        /// <summary>
        /// Returns the same OutERN value as GetFrameErn, but throws instead of returning -1 when
        /// the tag is absent.
        /// </summary>
        public long GetTransactionId()
        {
            ErnTag ernTag = new ErnTag(ReadMandatoryTag(TagNumber.OutERN));
            return ernTag.GetOperationNumber();
        }

        /// <summary>
        /// Возвращает строковое значение тэга кадра
        /// </summary>
        /// <param name="tagFactory">Фабрика тэгов</param>
        /// <param name="tagNumber">Номер тэга</param>
        /// <returns>Строковое значение тэга, если такой имеется, иначе пустая строка</returns>
        public string GetStringTagParameter(ITagFactory tagFactory, TagNumber tagNumber)
        {
            Tag tag = GetTag(tagNumber);
            if (tag == null)
            {
                return string.Empty;
            }
            // The factory turns the raw tag into its typed class so that tag's GetStringValue
            // override is used; unlike Parse, this path does not ask IsContainTag first.
            Tag castomTag = tagFactory.CreateCastomTag(tag);
            return castomTag.GetStringValue();
        }

        /// <summary>
        /// Used by the getters and checks whose tag must be present; the exception names the
        /// missing tag number.
        /// </summary>
        private Tag ReadMandatoryTag(TagNumber tagNumber)
        {
            var tag = GetTag(tagNumber);
            if (tag == null)
            {
                throw new UnexpectedResponseException(String.Format("В ответе отсутствует таг '{0}'", tagNumber));
            }
            return tag;
        }
    }
}
