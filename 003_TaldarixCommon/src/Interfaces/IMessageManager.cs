using System;

namespace Taldarix.Common.Interfaces
{
    // Used by the viewmodels to display modal messages on the UI without having to directly deal with
    // the modal message class.

    public interface IMessageManager
    {
        string Message { get; }

        void ShowMessage          (string message);
        void ShowMessageWhileExecuting(string message, Action action);

        // Used by some of the API code to create a message that will go away after the specified
        // timeout if not cleared sooner.
        void ShowMessageWithTimeout(string message, int timeoutSeconds = 20);

        // Returns true if the message was cleared
        bool ClearMessage(string message);

        // Sets the message to null
        void ClearAnyMessage();
    }
}
