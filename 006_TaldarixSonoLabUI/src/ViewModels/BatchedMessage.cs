/*
 * Holds a message text and a delay value, zero by default, with a string form that mentions the
 * delay only when it is nonzero.
 */
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Prism.Commands;
using Prism.Events;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class BatchedMessage {
        public BatchedMessage(string message, int delayBeforeSending = 0) {
            Message = message;
            DelayBeforeSending = delayBeforeSending;
        }

        public string Message { get; private set; }
        public int DelayBeforeSending { get; private set; }

        public override string ToString() {
            // For example, "Hello" with delay 0 prints "Hello"; with delay 500 it prints "Hello -
            // delay 500 before sending".
            if (DelayBeforeSending == 0) {
                return Message;
            }
            else {
                return $"{Message} - delay {DelayBeforeSending} before sending";
            }
        }
    }
}
