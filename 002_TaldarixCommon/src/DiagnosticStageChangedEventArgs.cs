/*
 * Event payload carrying the collection stage and an optional message; the constructor fixes both,
 * and callers may leave out the message.
 */
using System;

namespace Taldarix.Common
{
    public class DiagnosticStageChangedEventArgs : EventArgs
    {
        public DiagnosticStageChangedEventArgs(DiagnosticCollectionStage stage, string message = "")
        {
            Stage = stage;
            Message = message;
        }

        public DiagnosticCollectionStage Stage { get; private set; }
        public string Message { get; private set; }
    }
}
