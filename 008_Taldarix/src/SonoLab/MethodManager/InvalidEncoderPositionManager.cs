/*
 * Warns the operator, at most once per instance, to power cycle and re-home the instrument after
 * invalid encoder positions are reported. Enable subscribes to the ignored-encoder-position event,
 * and each occurrence is logged to both the general and the motion log. The dialog is then shown
 * straight away, or, while a method is executing, held back through a temporary MethodStateChanged
 * subscription until the method stops. DisplayMessage does the delayed, locked, once-only display
 * on a background task, and the _messageDisplayed flag links these paths.
 */
#region

using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Prism.Events;

#endregion

namespace Taldarix.SonoLab.MethodManager
{
    public class InvalidEncoderPositionManager
    {
        static private readonly ILogger _logger = LoggerManager.GetLogger();
        static private readonly ILogger _motionLogger = LoggerManager.GetLogger("MotionLog");
        /// <summary>
        /// Delay before the dialog appears; multiplied by 1000 to give the 10000 ms passed to
        /// Thread.Sleep.
        /// </summary>
        private const int SECONDS_BEFORE_DISPLAYING_MESSAGE = 10;
        private readonly IDialogBoxManager _dialogBoxManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly IInstrumentStatus _instrumentStatus;
        /// <summary>
        /// Set only after the dialog call returns without an exception; checked in the event
        /// handler and again under the lock.
        /// </summary>
        private bool _messageDisplayed;
        /// <summary>
        /// Non-null only while a deferred display is waiting for the running method to stop.
        /// </summary>
        private SubscriptionToken _subscriptionToken;
        private object _lockObject = new object();
        private readonly IMotionController _motionController;

        public InvalidEncoderPositionManager(
            IDialogBoxManager dialogBoxManager,
            IEventAggregator eventAggregator,
            IInstrumentStatus instrumentStatus,
            IMotionController motionController)
        {
            _dialogBoxManager = dialogBoxManager;
            _eventAggregator = eventAggregator;
            _instrumentStatus = instrumentStatus;
            _motionController = motionController;
        }

        public void Enable()
        {
            // Nothing is logged or shown until this is called, because the constructor does not
            // subscribe to anything.
            _eventAggregator.GetEvent<StatusInvalidEncoderPositionIgnored>()
                .Subscribe(HandleInvalidEncoderPositionIgnored);
        }

        private void HandleInvalidEncoderPositionIgnored()
        {
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                var message = "Invalid encoder position was detected, no correction was applied: " +
                              _motionController.GetEncoderUseStatistics();
                _logger.Warn(message);
                _motionLogger.Warn(message);

                // Logging happens for every event, but once the message has been shown, later
                // events stop here.
                if (_messageDisplayed) return;

                if (_instrumentStatus.CurrentMethodState.IsExecuting())
                {
                    // Repeated events during one run reuse the existing subscription instead of
                    // adding another handler.
                    if (_subscriptionToken == null)
                        _subscriptionToken =
                            _eventAggregator.GetEvent<MethodStateChanged>().Subscribe(HandleMethodStateChanged);
                }
                else
                {
                    DisplayMessage();
                }
            }, _logger);
        }

        private void HandleMethodStateChanged(MethodState methodState)
        {
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                if (methodState.IsntExecuting())
                {
                    DisplayMessage();
                    // The subscription is dropped after the first non-executing state, so a later
                    // run needs a new encoder event to set it up again.
                    _subscriptionToken?.Dispose();
                    _subscriptionToken = null;
                }
            }, _logger);
        }

        private void DisplayMessage()
        {
            Task.Run(() =>
            {
                lock (_lockObject)
                {
                    // A caller that waited on the lock sees the flag set by the earlier caller and
                    // returns without showing a second dialog.
                    if (_messageDisplayed) return;

                    ExceptionHandler.ExecuteAndLogException(() =>
                    {
                        Thread.Sleep(SECONDS_BEFORE_DISPLAYING_MESSAGE * 1000);
                        _dialogBoxManager.ShowMessageNonModal(
                            $"Please power cycle and re-home the instrument at your earliest convenience" +
                            $"\n\nLeave instrument off for 30 seconds before turning it back on",
                            "Power Cycle and Re-home", MessageBoxImage.Exclamation, true);
                        _messageDisplayed = true;
                    }, _logger);
                }
            });
        }
    }
}
