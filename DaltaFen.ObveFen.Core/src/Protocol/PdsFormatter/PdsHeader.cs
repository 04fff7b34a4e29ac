/*
 * Holds the PDS header, laid out as a 3-byte signature, one byte giving the version length, and
 * then the version bytes; it keeps both the parts and one prebuilt array.
 */
using System;
using System.Text;
using DaltaFen.Foundation.Common.Utils;

namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter
{
    public class PdsHeader
    {
        private static readonly int SignatureLength = 3;

        private byte[] header;
        private byte[] sigArray;
        private byte[] verArray;

        public PdsHeader(string signature, string version)
            : this(Encoding.ASCII.GetBytes(signature), Encoding.ASCII.GetBytes(version))
        {
        }

        public PdsHeader(byte[] signature, byte[] version)
        {
            // "PDS" with "02" gives 6 bytes: P, D, S, 2, '0', '2'. A signature of any other length
            // throws after this allocation.
            header = new byte[SignatureLength + 1 + version.Length];

            if (signature.Length != SignatureLength)
            {
                throw new ArgumentException("Значение signature должно быть длиной 3 символа (PDS)");
            }

            sigArray = signature;
            verArray = version;

            sigArray.CopyTo(header, 0);
            header[3] = (byte) version.Length;
            verArray.CopyTo(header, 4);
        }

        public byte[] ToBytes()
        {
            return header;
        }

        public override string ToString()
        {
            // Joins signature and version, e.g. "PDS02", without the length byte.
            return Encoding.ASCII.GetString(sigArray) + Encoding.ASCII.GetString(verArray);
        }

        public static PdsHeader Parse(byte[] headerData)
        {
            var sigArray = new byte[SignatureLength];
            Array.Copy(headerData, 0, sigArray, 0, sigArray.Length);

            // Byte 3 gives the version length, so the input must hold at least 4 bytes plus that
            // many, or Array.Copy throws; only the signature's length is checked, not its text.
            var verArray = new byte[headerData[3]];
            Array.Copy(headerData, 4, verArray, 0, verArray.Length);

            return new PdsHeader(sigArray, verArray);
        }
    }
}
