/*
 * Prints every saved revise check file one at a time and then reports completion. SendPrintCommand
 * lists files matching "Check*" in ReviseCheckPath, deserializes the first one as XML into
 * SrvSubfunctionInfo, and sends it to the printer. When the printer reports the check printed, the
 * handler deletes that file and calls SendPrintCommand again. The loop ends by casting
 * ReviseCheckPrinted once no file is left, or PrintReviseCheckError on a printer or read failure.
 * The printer handlers are attached on entry and detached on exit.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using LoggingFoundation;
using DaltaFen.Foundation.Common.Infrastructure;
using DaltaFen.Foundation.StateMachine;
using DaltaFen.ObveFen.Core.Controller.Automaton.Events;

namespace DaltaFen.ObveFen.Core.Controller.Automaton.States
{
    public class PrintReviseCheckState : IState
    {
        private readonly AsyncStateMachine stateMachine;
        private readonly IFileSystem fileSystem;
        private readonly IPrinterController printerController;
        private readonly MoneyCollectorControllerSettings settings;
        /// <summary>
        /// Path of the file being printed, deleted once the printer confirms it; empty when no file
        /// is in progress.
        /// </summary>
        private string currentFileName;

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public PrintReviseCheckState(AsyncStateMachine stateMachine, IFileSystem fileSystem, IPrinterController printerController, MoneyCollectorControllerSettings settings)
        {
            this.stateMachine = stateMachine;
            this.fileSystem = fileSystem;
            this.printerController = printerController;
            this.settings = settings;
        }

        #region IState Members

        public void OnEnter()
        {
            // Handlers are attached per entry, so printer events received outside this state do
            // not drive the loop.
            printerController.ReviseCheckPrinted += printerController_ReviseCheckPrinted;
            printerController.PrintingError += printerController_PrintingError;
            // Cleared so the first confirmation after entry cannot delete a file left from an
            // earlier entry.
            currentFileName = string.Empty;
            SendPrintCommand();
        }

        private void printerController_ReviseCheckPrinted()
        {
            // Deleting before the next call is what advances the loop; otherwise the same file
            // would be listed again. With three files, there are three print-and-delete rounds,
            // and the fourth call finds none and casts ReviseCheckPrinted.
            if (currentFileName.IsNotNullNorEmpty())
                fileSystem.DeleteFile(currentFileName);
            SendPrintCommand();
        }

        private void printerController_PrintingError()
        {
            stateMachine.CastEvent(MoneyCollectorControllerEvents.PrintReviseCheckError);
        }

        private void SendPrintCommand()
        {
            // The directory is listed again on every call, so files added while printing are
            // picked up too.
            var reviseCheckList = new System.Collections.Generic.List<string>(fileSystem.GetFiles(settings.ReviseCheckPath, "Check*"));

            log.Debug("CheckList length: {0}".F(reviseCheckList.Count));

            // An empty directory, whether on entry or after the last deletion, completes the
            // printing.
            if (reviseCheckList.Count == 0)
            {
                stateMachine.CastEvent(MoneyCollectorControllerEvents.ReviseCheckPrinted);
                return;
            }

            try
            {
                // Only one file is in flight at a time; the next is chosen after the printer
                // confirms this one.
                currentFileName = reviseCheckList.First();

                log.Debug("Try read file: {0}".F(currentFileName));

                // Reading, XML deserialization and the print request share one try block, so a bad
                // file or a printer call that throws both end in PrintReviseCheckError.
                var textReader = new StringReader(fileSystem.ReadAllText(currentFileName));
                var serializer = new XmlSerializer(typeof (SrvSubfunctionInfo));
                var srvFunctionInfo = (SrvSubfunctionInfo) serializer.Deserialize(textReader);
                printerController.PrintReviseCheck(srvFunctionInfo);
            }
            catch (System.Exception e)
            {
                // The name is cleared so that a later confirmation does not delete the file that
                // failed; that file stays on disk.
                log.Error("ошибка печати чека сверки.", e);
                currentFileName = string.Empty;
                stateMachine.CastEvent(MoneyCollectorControllerEvents.PrintReviseCheckError);
            }
        }

        public void OnExit()
        {
            // Detaching both handlers stops confirmations after exit from deleting files or
            // sending further print commands.
            printerController.ReviseCheckPrinted -= printerController_ReviseCheckPrinted;
            printerController.PrintingError -= printerController_PrintingError;
        }

        #endregion
    }
}
