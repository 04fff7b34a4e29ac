/*
 * Builds and reads back a PDS command whose data is a font id and a font file path, joined by one
 * zero byte and both encoded as ASCII.
 */
using System;
using System.Text;

namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter.Commands
{
    public class EditFontTableCommand : PdsCommand
    {
        /// <summary>
        /// For id "F1" and path "a.fnt" the data is F, 1, 0, a, ., f, n, t; any character outside
        /// ASCII is encoded as '?'.
        /// </summary>
        public EditFontTableCommand(string fontId, string fontPath)
            : base((byte)PdsCommandCode.EditFontTable, Encoding.ASCII.GetBytes(fontId + Encoding.ASCII.GetString(new byte[1]) + fontPath))
        {
        }

        public EditFontTableCommand(PdsCommand command)
            : base(command.GetCommandCode(), command.GetCommandData())
        {
        }

        public string GetFontId()
        {
            // The first zero byte splits the id from the path; data with no zero byte makes both
            // getters return empty strings.
            var index = GetSeparatorIndex(commandData, 0);
            if (index == -1)
            {
                return string.Empty;
            }
            var fontBytes = new byte[index];

            Array.Copy(commandData, 0, fontBytes, 0, fontBytes.Length);
            return Encoding.ASCII.GetString(fontBytes);
        }

        public string GetFontPath()
        {
            var index = GetSeparatorIndex(commandData, 0);
            if (index == -1)
            {
                return string.Empty;
            }
            // Everything after the separator is the path, so with the separator at index 2 of 8
            // bytes the path is 5 bytes long.
            var pathBytes = new byte[commandData.Length - index - 1];

            Array.Copy(commandData, index + 1, pathBytes, 0, pathBytes.Length);
            return Encoding.ASCII.GetString(pathBytes);
        }

        private int GetSeparatorIndex(byte[] data, byte separator)
        {
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] == separator)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
