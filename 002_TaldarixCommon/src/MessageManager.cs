/*
 * Holds the single status message shown to users, logs each change and publishes the new text
 * through Prism's event aggregator as a MessageChanged event. The public methods that set or clear
 * the text take a shared lock, so the compare-and-clear in ClearMessage cannot interleave with
 * another caller's change. Clearing by text lets a caller remove only the message it posted, so a
 * finished action or an expired timer leaves a newer message in place.
 */
using System;
using System.Threading.Tasks;
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Events = Taldarix.Common.Events;
using Prism.Events;

namespace Taldarix.Common
{
public class MessageManager : IMessageManager
        {
            private IEventAggregator _eventAggregator;            
        
        public string Message
        {
            get { return _message; }
            private set
            {
                // Only a real change is logged and published, so setting the same text twice
                // raises no second MessageChanged event.
                if (value != _message)
                {
                    var oldMessage = _message ?? "";
                    _message = value;
                    if (String.IsNullOrEmpty(_message))
                    {
                        _logger.Info($"Clearing message, previous: {oldMessage}");
                    }
                    else
                    {
                        _logger.Info($"Changing message to {_message}, previous: {oldMessage}");
                    }
                    _eventAggregator.GetEvent<Events.MessageChanged>().Publish(_message);
                }
            }
        }

        private readonly ILogger _logger = LoggerManager.GetLogger();
        private string _message = "";
        private object _lockObject = new Object();

        public MessageManager(IEventAggregator eventAggregator) 
        {
            _eventAggregator = eventAggregator;
        }

        public void ShowMessage(string message)
        {
            lock (_lockObject)
            {
                Message = message;
            }
        }

        public void ShowMessageWhileExecuting(string message, Action action)
        {
            try
            {
                ShowMessage(message);
                action();
            }
            finally
            {
                ClearMessage(message);
            }
        }

        public void ShowMessageWithTimeout(string message, int timeoutSeconds = 20)
        {
            ShowMessage(message);
            // The delay does not block the caller; after timeoutSeconds*1000 ms (20000 by default)
            // it clears the message only if that message is still the one shown.
            Task.Delay(timeoutSeconds * 1000).ContinueWith(_ => 
            {
                _logger.Info("Clearing message due to timeout");
                ClearMessage(message);
            });
        }

        public bool ClearMessage(string message)
        {
            lock (_lockObject)
            {
                // The match ignores case, so ShowMessageWithTimeout("Saving") followed by
                // ShowMessage("Done") leaves "Done" in place when the timer fires, and this
                // returns false.
                if (message.Equals(Message, StringComparison.OrdinalIgnoreCase))
                {
                    Message = "";
                    return true;
                }
            }
            return false;
        }

        public void ClearAnyMessage()
        {
            lock (_lockObject)
            {
                Message = "";
            }
        }
    }
}
