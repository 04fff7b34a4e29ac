/*
 * Holds a card id as raw bytes and a device id as a number. Null gives a card id with an empty
 * byte array, and the parameterless constructors are marked obsolete.
 */
using System;

namespace DaltaFen.Foundation.Common.BusinessObjects.ZProtocol
{
	public class CardId
	{
		public byte[] Value;

		public static CardId Null()
		{
			return new CardId(new byte[0]);
		}

		[Obsolete("Dbus requirement")]
		public CardId()
		{}

		public CardId(byte[] value)
		{
			Value = value;
		}
	}

	public class DeviceId
	{
		public long NativeId;

		[Obsolete("Dbus requirement")]
		public DeviceId()
		{}

		public DeviceId(long nativeId)
		{
			NativeId = nativeId;
		}
	}
}
