/*
 * Parses a PDS frame from bytes: the header comes first, then a run of commands, each built by a
 * supplied factory and kept in order. Parsing stops without throwing at truncated or overrunning
 * data, and keeps the commands read up to that point.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using LoggingFoundation;
using DaltaFen.Foundation.Common.Utils;

namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter
{
    public class PdsFrame
    {
        private List<Commands.PdsCommand> commandList;
        private PdsHeader header;

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public PdsFrame(List<Commands.PdsCommand> commandList)
        {
            // Frames built in code always carry the "PDS" signature and version "02"; Parse
            // replaces this header with the one it read.
            header = new PdsHeader("PDS", "02");
            // The list is copied, so later changes to the caller's list do not reach the frame;
            // GetCommandList returns this copy itself, not a new one.
            this.commandList = new List<Commands.PdsCommand>(commandList);
        }

        public List<Commands.PdsCommand> GetCommandList()
        {
            return commandList;
        }

        public static PdsFrame Parse(byte[] data, ICommandFactory commandFactory)
        {
            var header = PdsHeader.Parse(data);
            var headerSize = header.ToBytes().Length;
            var commandList = new List<Commands.PdsCommand>();

            var i = headerSize;
            while (i < data.Length)
            {
                var code = data[i];
                // The length is little-endian: bytes 05 00 after the code give 5, and i then
                // advances by 8.
                int commandDataLength = i + 3 > data.Length ? 0 : data[i + 2]*256 + data[i + 1];
                var commandData = new byte[commandDataLength];

                // Fewer than 3 bytes remain, so the tag header itself is cut off; a bare tail code
                // at the very end still becomes a TailCommand.
                if (i + 3 > data.Length)
                {
                    log.Warn("Заявленная длина тега Pds чека выходит за пределы массива. Индекс: {0}, Код Pds тэга: {1}, длина тэга: {2}, общая длина данных: {3}"
                        .F(i, code, commandDataLength, data.Length));

                    if (code == (byte)PdsCommandCode.Tail)
                    {
                        commandList.Add(new Commands.TailCommand());
                    }
                    break;
                }

                try
                {
                    // Throws when the declared length runs past the array; the catch logs the
                    // error and ends parsing.
                    if (commandData.Length > 0) Array.Copy(data, i + 3, commandData, 0, commandData.Length);
                }
                catch (Exception exc)
                {
                    log.Error("Ошибка при копировании данных тэга.", exc);
                    break;
                }

                // The factory may return null; such tags are logged and skipped, but i still steps
                // over them.
                var command = commandFactory.GetCommand(code, commandData);
                if (command != null)
                {
                    commandList.Add(command);
                }
                else
                {
                    log.Warn("Не удалось преобразовать команду: {0} из данных: {1}".F(code,commandData.ToHexString()));
                }

                i += commandData.Length + 3;
            }

            return new PdsFrame(commandList) { header = header };
        }

        public override string ToString()
        {
            var result = header.ToString();
            foreach (var command in commandList)
            {
                result += "\n";
                result += command.ToString();
            }

            return result;
        }
    }
}
