/*
 * Reads an exact number of bytes from a TcpClient's stream, one byte at a time, and throws an
 * IOException if the stream ends first.
 */
using System.IO;
using System.Linq;
using System.Net.Sockets;

namespace DaltaFen.ObveFen.Core.Controller
{
    public static class TcpClientExtensions
    {
        public static byte[] ReadData(this TcpClient client, int count)
        {
            var stream = client.GetStream();
            var data = new byte[count];
            for (int i = 0; i < count; i++)
            {
                int byteData = stream.ReadByte();
                // ReadByte returns -1 at end of stream; the message lists the bytes already read
                // as hex, e.g. "02 1F" after two bytes.
                if (byteData == -1)
                {
                    throw new IOException(
                        string.Format("Unexpected end of stream. Bytes read {0}",
                            string.Join(" ", data.Take(i).Select(b => b.ToString("X2")).ToArray())));
                }
                data[i] = (byte) byteData;
            }

            return data;
        }
    }
}
