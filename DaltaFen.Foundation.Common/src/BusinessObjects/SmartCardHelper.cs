/*
 * Parses a card id written as hexadecimal text into a 64-bit number.
 */
using System;
using System.Globalization;

namespace DaltaFen.Foundation.Common.BusinessObjects
{
	public static class SmartCardHelper
	{
		public static long ToLong(string cardId)
		{
			return Int64.Parse(cardId, NumberStyles.HexNumber);
		}
	}
}
