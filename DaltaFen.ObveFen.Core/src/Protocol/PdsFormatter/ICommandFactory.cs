/*
 * Declares a factory turning a one-byte command code and data bytes into a PdsCommand.
 */
namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter {
    using DaltaFen.ObveFen.Core.Protocol.PdsFormatter.Commands;

    public interface ICommandFactory {
        PdsCommand GetCommand(byte commandCode, byte[] commandData);
    }
}
