/*
 * One-byte codes for how an input step ended: unfinished, enter, escape, timeout.
 */
namespace DaltaFen.ObveFen.Core.Protocol.Constants {
   public enum InputCodeType : byte {
        InputNotFinished = 0x00,
        Enter = 0x01,
        Escape = 0x02,
        Timeout = 0x03
    }
}
