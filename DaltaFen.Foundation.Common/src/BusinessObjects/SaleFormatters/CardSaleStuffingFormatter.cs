/*
 * Fills the card-sale placeholders of a check XML template from the sale's card data. It applies
 * only to sales whose stuffing type name equals the full name of CardSaleData.
 */
using System;

namespace DaltaFen.Foundation.Common.BusinessObjects.SaleFormatters
{
	public class CardSaleStuffingFormatter : IStuffingFormatter
	{
		public bool IsMatch(string staffingType)
		{
			return staffingType == typeof (SaleStuffing.CardSaleData).FullName;
		}

		public string Process(Sale sale, string xmlCheck)
		{
			var data = sale.GetStuffing<SaleStuffing.CardSaleData>();

			xmlCheck = xmlCheck.Replace("${SALE.CARDID}", data.CardId);
			xmlCheck = xmlCheck.Replace("${SALE.CARDID.HEX}", data.CardId);
			// The card id is read as hexadecimal and written in decimal, so "FF" becomes 255. A
			// non-hex id makes this throw.
			xmlCheck = xmlCheck.Replace("${SALE.CARDID.DEC}", SmartCardHelper.ToLong(data.CardId).ToString());
			xmlCheck = xmlCheck.Replace("${SALE.CARDTYPE}", data.CardType);
			xmlCheck = xmlCheck.Replace("${SALE.SALESUM}", data.SaleSum.ToString());
			xmlCheck = xmlCheck.Replace("${SALE.INCREMENTSUM}", data.IncrementSum.ToString());
			xmlCheck = xmlCheck.Replace("${SALE.BALANCE}", data.Balance.ToString());

			return xmlCheck;
		}
	}
}
