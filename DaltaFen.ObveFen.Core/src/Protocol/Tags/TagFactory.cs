/*
 * Maps a received tag's number to the wrapper class that interprets it, and tells which numbers
 * the protocol code recognizes at all. CreateCastomTag looks the number up in typedTags and, on a
 * hit, builds the typed wrapper around the same tag. Any other number, including the plain ones,
 * comes back as the original Tag object. IsContainTag accepts both the typed and the plain
 * numbers, so callers can use it to tell known tags from unknown ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DaltaFen.ObveFen.Core.Protocol.Tags
{
    /// <summary>
    /// Фабрика тегов: оборачивает тег в его класс
    /// </summary>
    public class TagFactory : ITagFactory
    {
        /// <summary>
        /// Request and response variants of a field, such as MessageId and OutMessageId, share one
        /// wrapper class; Currency and OutCurrency are the one pair with separate classes. Each
        /// number may appear only once, because the collection initializer throws on a duplicate
        /// key when the type is first used.
        /// </summary>
        private static readonly IDictionary<TagNumber, Func<Tag, Tag>> typedTags = new Dictionary<TagNumber, Func<Tag, Tag>>
        {
            { TagNumber.MessageId, t => new MessageIdTag(t) },
            { TagNumber.OutMessageId, t => new MessageIdTag(t) },
            { TagNumber.ECRNumber, t => new EcrNumberTag(t) },
            { TagNumber.OutECRNumber, t => new EcrNumberTag(t) },
            { TagNumber.ERN, t => new ErnTag(t) },
            { TagNumber.OutERN, t => new ErnTag(t) },
            { TagNumber.TransactionAmount, t => new TransactionAmountTag(t) },
            { TagNumber.OutTransactionAmount, t => new TransactionAmountTag(t) },
            { TagNumber.InvoiceNumber, t => new InvoiceNumberTag(t) },
            { TagNumber.OutInvoiceNumber, t => new InvoiceNumberTag(t) },
            { TagNumber.AuthorizationId, t => new AuthorizationIdTag(t) },
            { TagNumber.OutAuthorizationId, t => new AuthorizationIdTag(t) },
            { TagNumber.AutRRN, t => new AuthorizeRrnTag(t) },
            { TagNumber.Currency, t => new CurrencyTag(t) },
            { TagNumber.OutCurrency, t => new OutCurrencyTag(t) },
            { TagNumber.Language, t => new LanguageTag(t) },
            { TagNumber.OutExpDate, t => new ExpDateTag(t) },
            { TagNumber.IssuerName, t => new IssuerNameTag(t) },
            { TagNumber.MerchantNumber, t => new MerchantNumberTag(t) },
            { TagNumber.PosConditionCode, t => new PosConditionCodeTag(t) },
            { TagNumber.CardHolderVerificationCharacter, t => new CardHolderVerificationCharacterTag(t) },
            { TagNumber.BatchNumber, t => new BatchNumberTag(t) },
            { TagNumber.ResponseCode, t => new ResponseCodeTag(t) },
            { TagNumber.Approve, t => new ApproveTag(t) },
            { TagNumber.ReceiptPds, t => new ReceiptPdsTag(t) },
            { TagNumber.ReceiptSecondPds, t => new ReceiptPdsTag(t) },
            { TagNumber.ApplicationId, t => new ApplicationIdTag(t) },
            { TagNumber.OutLocalTime, t => new OutLocalTimeTag(t) },
            { TagNumber.ServerStatusId, t => new ServerStatusIdTag(t) },
        };

        /// <summary>
        /// Строковые теги и теги запроса без конструктора из Tag: остаются Tag (GetStringValue - ASCII)
        /// </summary>
        private static readonly TagNumber[] plainTags =
        {
            TagNumber.Track1Data, TagNumber.Track2Data, TagNumber.Track3Data, TagNumber.PAN, TagNumber.ExpDate,
            TagNumber.SrvSubfunction, TagNumber.InputCode, TagNumber.InputData,
            TagNumber.OutPAN, TagNumber.TransactionDate, TagNumber.TransactionTime, TagNumber.ProcessingCode,
            TagNumber.PosEntryMod, TagNumber.TerminalVerificationResult, TagNumber.RetrievalReferenceNumber,
            TagNumber.Receipt, TagNumber.TerminalId, TagNumber.ApplicationLabel, TagNumber.VisualHostResponse,
            TagNumber.ServerStatusIdTextMessage,
        };

        public Tag CreateCastomTag(Tag tag)
        {
            Func<Tag, Tag> create;
            // On a hit the wrapper shares the original's number and body. On a miss no new object
            // is created and the caller gets the same instance back.
            return typedTags.TryGetValue(tag.GetTagNumber(), out create) ? create(tag) : tag;
        }

        public bool IsContainTag(TagNumber tagNumber)
        {
            // A number counts as known if it is in either list. The array check is a linear search
            // over its twenty entries, and it runs only after the dictionary lookup misses.
            return typedTags.ContainsKey(tagNumber) || plainTags.Contains(tagNumber);
        }
    }
}
