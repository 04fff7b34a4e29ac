/*
 * Builds the bytes of an ICMP echo request: an 8-byte header (type 8, code 0, checksum,
 * identifier, sequence number) followed by pingBytes payload bytes, all set to 35. The constructor
 * first serializes with a zero checksum and computes the Internet checksum over that image. It
 * then serializes again with the result and exposes those bytes as Data. Multi-byte fields are
 * written with BitConverter, so they follow the host's byte order.
 */
using System;

namespace DaltaFen.Foundation.Common.Infrastructure.NetworkIndicator
{
	public class IcmpPacket
	{
		private const int IcmpEcho = 8;
		private byte type;
		private byte subCode;
		private ushort checkSum;
		private ushort identifier;
		private ushort sequenceNumber;
		private byte[] pingData;
		private int pingBytes;

		public int PacketSize
		{
			get
			{
				return pingBytes + 8;
			}
		}

		public byte[] Data { get; private set; }

		public IcmpPacket(int pingBytes)
		{
			type = IcmpEcho;
			subCode = 0;
			checkSum = 0;
			identifier = 45;
			sequenceNumber = 0;

			pingData = new byte[pingBytes];
			for (int i = 0; i < pingBytes; i++)
			{
				pingData[i] = 35;
			}
			this.pingBytes = pingBytes;
			
			Data = ToBytes();
		}

		private byte[] ToBytes()
		{
			byte[] data = Serialize();
			// An odd last byte is summed with a zero pad byte.
			Array.Resize(ref data, PacketSize + PacketSize % 2);

			// Words are read back in the same host byte order used to write them. A ones'
			// complement sum yields correctly ordered checksum bytes either way, so the result is
			// valid once it is stored with BitConverter.
			ushort[] dataToCheckSum = new ushort[data.Length / 2];

			int offset = 0;
			for (int i = 0; i < dataToCheckSum.Length; i++)
			{
				dataToCheckSum[i] = BitConverter.ToUInt16(data, offset);
				offset += 2;
			}

			checkSum = CalculateCheckSum(dataToCheckSum);

			return Serialize();
		}

		private byte[] Serialize()
		{
			byte[] data = new byte[PacketSize];
			int offset = 0;

			byte[] bytes = new byte[] { type };
			Array.Copy(bytes, 0, data, offset, bytes.Length);
			offset += bytes.Length;

			bytes = new byte[] { subCode };
			Array.Copy(bytes, 0, data, offset, bytes.Length);
			offset += bytes.Length;

			bytes = BitConverter.GetBytes(checkSum);
			Array.Copy(bytes, 0, data, offset, bytes.Length);
			offset += bytes.Length;

			bytes = BitConverter.GetBytes(identifier);
			Array.Copy(bytes, 0, data, offset, bytes.Length);
			offset += bytes.Length;

			bytes = BitConverter.GetBytes(sequenceNumber);
			Array.Copy(bytes, 0, data, offset, bytes.Length);
			offset += bytes.Length;

			Array.Copy(pingData, 0, data, offset, pingBytes);
			offset += pingBytes;

			if (offset != PacketSize)
				throw new ApplicationException("Ошибка создания пакета ");
			return data;
		}

		/// <summary>
		/// Adds all words, folds any carry above bit 15 back into the low 16 bits twice (because
		/// the first fold can carry again), and returns the complement. Example: 0xFFFF + 0x0001 =
		/// 0x10000 folds to 0x0001, giving 0xFFFE.
		/// </summary>
		private static ushort CalculateCheckSum(ushort[] bufferToChecksum)
		{
			int sum = 0;
			for (uint i = 0; i < bufferToChecksum.Length; i++)
			{
				sum += Convert.ToInt32(bufferToChecksum[i]);
			}
			sum = (sum >> 16) + (sum & 0xffff);
			sum += (sum >> 16);
			return (ushort)(~sum);
		}
	}
}
