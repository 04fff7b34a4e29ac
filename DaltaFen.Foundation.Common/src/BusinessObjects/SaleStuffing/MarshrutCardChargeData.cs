using System;
using System.Xml.Serialization;

namespace DaltaFen.Foundation.Common.BusinessObjects.SaleStuffing
{
	/// <summary>
	/// Данные пополнения карты в роуте
	/// </summary>
	[Serializable]
	public class MarshrutCardChargeData
	{
		/// <summary>
		/// Идентификатор карты
		/// </summary>
		[XmlElement]
		public string CardId { get; set; }

		/// <summary>
		/// Тип карты (MifareClassic/MifareUltralight, EMV и т.д.)
		/// </summary>
		[XmlElement]
		public string CardType { get; set; }

		/// <summary>
		/// Величина пополнения
		/// </summary>
		[XmlElement]
		public Money IncrementSum { get; set; }

		/// <summary>
		/// Баланс карты
		/// </summary>
		[XmlElement]
		public Money Balance { get; set; }
	}
}
