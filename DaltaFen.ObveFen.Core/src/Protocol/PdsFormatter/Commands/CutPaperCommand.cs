/*
 * PDS cut-paper command whose data is a single value byte; GetCutValue reads that byte back, and
 * ToString shows it as a number after the command name.
 */
namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter.Commands
{
    public class CutPaperCommand : PdsCommand
    {
        public CutPaperCommand(byte value)
            : base((byte)PdsCommandCode.CutPaper, new[] {value})
        {
        }

        public CutPaperCommand(PdsCommand command)
            : base(command.GetCommandCode(), command.GetCommandData())
        {
        }

        /// <summary>
        /// Throws IndexOutOfRangeException if the rewrapped command carries no data.
        /// </summary>
        public byte GetCutValue()
        {
            return commandData[0];
        }

        public override string ToString()
        {
            return string.Format("Pds command: {0}, {1}", (PdsCommandCode) commandCode, GetCutValue());
        }
    }
}
