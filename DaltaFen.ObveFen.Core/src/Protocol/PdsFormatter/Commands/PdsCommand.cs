/*
 * Base PDS command: a code byte plus a data array, serialised as the code, a 16-bit length written
 * low byte first, and then the data. Subclasses add typed constructors and getters over the same
 * data array.
 */
using System;
using System.Text;

namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter.Commands
{
    public class PdsCommand
    {
        protected readonly byte commandCode;
        protected readonly byte[] commandData;

        protected byte[] commandBody;

        public PdsCommand(byte commandCode, byte[] commandData)
        {
            this.commandCode = commandCode;
            this.commandData = commandData;
        }

        public byte[] ToBytes()
        {
            // Rebuilt on each call with a 3-byte prefix: 5 data bytes give an 8-byte body with
            // bytes 1 and 2 set to 5 and 0. Only the low 16 bits of the length are written.
            commandBody = new byte[commandData.Length + 3];

            commandBody[0] = commandCode;
            commandBody[1] = (byte) commandData.Length;
            commandBody[2] = (byte) ((commandData.Length & 0xFF00) >> 8);
            
            if (commandData.Length != 0)
            {
                commandData.CopyTo(commandBody, 3);
            }

            return commandBody;
        }

        public override string ToString()
        {
            return string.Format("Pds command: {0}, {1}", (PdsCommandCode)commandCode, Encoding.ASCII.GetString(commandData));
        }

        public byte GetCommandCode()
        {
            return commandCode;
        }

        public byte[] GetCommandData()
        {
            return commandData;
        }

        public static PdsCommand Parse(byte[] commandDataArray)
        {
            // Reads the code from byte 0, skips the two length bytes and takes every remaining
            // byte as data; input shorter than 3 bytes throws.
            var commandCode = commandDataArray[0];
            var commandData = new byte[commandDataArray.Length - 3];

            Array.Copy(commandDataArray, 3, commandData, 0, commandData.Length);

            return new PdsCommand(commandCode, commandData);
        }
    }
}
