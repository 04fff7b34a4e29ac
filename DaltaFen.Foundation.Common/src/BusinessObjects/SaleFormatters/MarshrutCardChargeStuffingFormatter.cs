/*
 * Fills card-charge placeholders in check XML. It claims stuffing whose type string equals the
 * full type name of MarshrutCardChargeData, deserializes that data from the sale's Stuffing XML,
 * and replaces the ${SALE.*} tokens with card and sum values.
 */
using System;
using System.Xml.Serialization;
using DaltaFen.Foundation.Common.BusinessObjects.SaleStuffing;
using DaltaFen.Foundation.Common.Utils.Serialization;

namespace DaltaFen.Foundation.Common.BusinessObjects.SaleFormatters
{
    public class MarshrutCardChargeStuffingFormatter : IStuffingFormatter
    {
        public bool IsMatch(string staffingType)
        {
            return staffingType == typeof(MarshrutCardChargeData).FullName;
        }

        public string Process(Sale sale, string xmlCheck)
        {
            var data = XmlSerializationHelper.XmlDeserialize<MarshrutCardChargeData>(sale.Stuffing);
            // ${SALE.CARDID} ends with its closing brace, so replacing it first leaves the .HEX
            // and .DEC tokens intact. The .HEX token gets the stored CardId unchanged, while .DEC
            // gets the CardId converted by SmartCardHelper.ToLong.
            xmlCheck = xmlCheck.Replace("${SALE.CARDID}", data.CardId);
            xmlCheck = xmlCheck.Replace("${SALE.CARDID.HEX}", data.CardId);
            xmlCheck = xmlCheck.Replace("${SALE.CARDID.DEC}", SmartCardHelper.ToLong(data.CardId).ToString());

            xmlCheck = xmlCheck.Replace("${SALE.CARDTYPE}", data.CardType);
            xmlCheck = xmlCheck.Replace("${SALE.SALESUM}", sale.TotalSum.ToString());
            xmlCheck = xmlCheck.Replace("${SALE.INCREMENTSUM}", data.IncrementSum.ToString());
            xmlCheck = xmlCheck.Replace("${SALE.BALANCE}", data.Balance.ToString());

            return xmlCheck;
        }
    }
}
