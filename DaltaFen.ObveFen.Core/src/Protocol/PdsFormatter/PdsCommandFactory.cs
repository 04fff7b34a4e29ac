/*
 * Turns a raw command code and its data into a typed PDS command: the byte is cast to
 * PdsCommandCode and looked up in a static table, and the matching factory wraps a generic
 * PdsCommand built from the code and the data.
 */
using System;
using System.Collections.Generic;
using DaltaFen.ObveFen.Core.Protocol.PdsFormatter.Commands;

namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter
{
    /// <summary>
    /// Создает команду PDS ее класса по коду; null для кода без класса
    /// </summary>
    public class PdsCommandFactory : ICommandFactory
    {
        /// <summary>
        /// The table is built once for the type and is only read after that. Each entry takes the
        /// generic command and passes it to the constructor of its specific class.
        /// </summary>
        private static readonly IDictionary<PdsCommandCode, Func<PdsCommand, PdsCommand>> commands = new Dictionary<PdsCommandCode, Func<PdsCommand, PdsCommand>>
        {
            { PdsCommandCode.Text, c => new PrintTextCommand(c) },
            { PdsCommandCode.Tail, c => new TailCommand(c) },
            { PdsCommandCode.Contrast, c => new SetContrastCommand(c) },
            { PdsCommandCode.Feed, c => new FeedPaperCommand(c) },
            { PdsCommandCode.EditFontTable, c => new EditFontTableCommand(c) },
            { PdsCommandCode.AlignLeft, c => new AlignLeftCommand(c) },
            { PdsCommandCode.AlignCenter, c => new AlignCenterCommand(c) },
            { PdsCommandCode.AlignRight, c => new AlignRightCommand(c) },
            { PdsCommandCode.SetLeftIndentation, c => new SetLeftIndentationCommand(c) },
            { PdsCommandCode.SetRightIndentation, c => new SetRightIndentationCommand(c) },
            { PdsCommandCode.CutPaper, c => new CutPaperCommand(c) },
            { PdsCommandCode.SetFontIdNumber, c => new SetFontIdCommand(c) },
            { PdsCommandCode.SetLineSpace, c => new SetLineSpaceCommand(c) },
        };

        public PdsCommand GetCommand(byte commandCode, byte[] commandData)
        {
            Func<PdsCommand, PdsCommand> create;
            // The cast accepts any byte, even one that matches no enum member, and such a code
            // just misses the lookup. The generic PdsCommand is created only when the lookup finds
            // an entry.
            return commands.TryGetValue((PdsCommandCode)commandCode, out create) ? create(new PdsCommand(commandCode, commandData)) : null;
        }
    }
}
