/*
 * Runs user-requested motion commands as background activities through CurrentActivityManager:
 * homing, moving to a location, opening or closing the cover, and stopping. Failures go to the
 * exception handlers, and light-curtain breaches or manual stops are reported in dialogs. Each
 * command first copies the live light-curtain flag into the latched one, and every command except
 * Stop aborts any running automatic activity. A subscription to ActivityStateChanged shows and
 * clears a progress message for motion activities and stops the motion controller when an activity
 * is aborted.
 */
using System;
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Prism.Events;

namespace Taldarix.SonoLab.Motion
{
    public class MotionControlCommands : IMotionControlCommands
    {
        private readonly ILogger _logger = LoggerManager.GetLogger();
        private IEventAggregator _eventAggregator;
	    private IMessageManager _messageManager;
        private IMotionController _motionController;
        private ISonoLabExceptionHandler _sonoLabExceptionHandler;
        private IInstrumentStatus _instrumentStatus;
        private IInstrument _instrument;

        public MotionControlCommands(IEventAggregator eventAggregator, IMessageManager messageManager, IMotionController motionController, ISonoLabExceptionHandler sonoLabExceptionHandler, IInstrumentStatus instrumentStatus, IInstrument instrument)
        {
            _eventAggregator = eventAggregator;
		    _messageManager = messageManager;
            _motionController = motionController;
            _sonoLabExceptionHandler = sonoLabExceptionHandler;
            _instrumentStatus = instrumentStatus;
            _instrument = instrument;

            _eventAggregator.GetEvent<ActivityStateChanged>().Subscribe(HandleActivityStateChanged);
        }

        public void EstablishHome(ActivityOrigin activityOrigin)
        {
            // Snapshots the current light-curtain state into the latched flag before the activity
            // starts. It is copied again after a breach, so the latched value matches the state
            // seen when the move ended.
            _instrumentStatus.LatchedLightCurtainCrossed = _instrumentStatus.LightCurtainCrossed;
            CurrentActivityManager.AbortAutomaticActivityIfRunning();
            // The body runs inside ExecuteLogAndDisplayException. Exceptions other than the
            // user-terminated motion error caught below are logged with the given text and handled
            // by that wrapper under DontDisplayUserCancelledMotion.
            CurrentActivityManager.BeginActivityAsync(ActivityType.EstablishHome, activityOrigin, () =>
                _sonoLabExceptionHandler.ExecuteLogAndDisplayException(() =>
            {
                bool breachHappened = false;
                bool userCancelled = false;
                try
                {
                    _instrument.EstablishHome(false);
                    breachHappened = _instrument.LastMoveResult == MoveResult.LightCurtainBreachStoppedMove;
                }
                catch (SonoLabMotionException e) when (e.MotionControllerError == MotionErrorType.UserTerminated)
                {
                    // A SonoLabMotionException of type UserTerminated counts as a breach, the same
                    // as a move that ended with LightCurtainBreachStoppedMove.
                    breachHappened = true;
                }
                // This is read after the try even when the catch ran. Because the else-if below
                // gives a breach priority, the stop message appears only when no breach was
                // detected.
                userCancelled = _instrument.LastMoveResult == MoveResult.MoveStoppedManually;
                if (breachHappened)
                {
                    // The breach notice uses the non-modal dialog, while the manual-stop notice
                    // below uses ShowMessage.
                    StaticDialogBoxManager.ShowMessageNonModal("Motion Interrupted by Light Curtain Breach", "Unable to Home");
                    _instrumentStatus.LatchedLightCurtainCrossed = _instrumentStatus.LightCurtainCrossed;
                }
                else if (userCancelled)
                {
                    StaticDialogBoxManager.ShowMessage("Move has been aborted", "Stop Pressed");
                }
            }, _logger, "Exception while homing instrument.", LogAction.Error, ExceptionHandler.DontDisplayUserCancelledMotion, true));

        }

        public void MoveTo(InstrumentLocation location, ActivityOrigin activityOrigin)
        {
            _instrumentStatus.LatchedLightCurtainCrossed = _instrumentStatus.LightCurtainCrossed;
            CurrentActivityManager.AbortAutomaticActivityIfRunning();
            // The same caption text titles the breach dialog and is the log message for exceptions
            // handled by the wrapper.
            string caption = "Unable to Move to " + location.ToDescription();
            CurrentActivityManager.BeginActivityAsync(location.GetActivityType(), activityOrigin, () => 
            _sonoLabExceptionHandler.ExecuteLogAndDisplayException(() =>
            {
                bool breachHappened = false;
                bool userCancelled = false;
                try
                {
                    // Motion runs under a wait cursor through ExecuteMotion. If MoveTo throws, the
                    // breach assignment inside the lambda is skipped, so only the catch below can
                    // set the flag.
                    UIHelpers.UseWaitCursor(() =>
                    {
                        _instrument.ExecuteMotion(
                            () => _instrument.MoveTo(location, "<none>"));
                        breachHappened = _instrument.LastMoveResult == MoveResult.LightCurtainBreachStoppedMove;
                    });
                }
                catch (SonoLabMotionException e) when (e.MotionControllerError == MotionErrorType.UserTerminated)
                {
                    breachHappened = true;
                }
                userCancelled = _instrument.LastMoveResult == MoveResult.MoveStoppedManually;

                if (breachHappened)
                {
                    StaticDialogBoxManager.ShowMessageNonModal("Motion interrupted by light curtain breach", caption);
                    _instrumentStatus.LatchedLightCurtainCrossed = _instrumentStatus.LightCurtainCrossed;
                }
                else if (userCancelled)
                {
                    StaticDialogBoxManager.ShowMessage("Move has been aborted", "Stop Pressed");
                }
            }, _logger, caption, LogAction.Error, ExceptionHandler.DontDisplayUserCancelledMotion, true));
        }

        /// <summary>
        /// Unlike the other commands, this aborts automatic activity before latching the
        /// light-curtain flag. It shows no breach or stop dialogs; any exception goes to the
        /// wrapper with the open value in its message.
        /// </summary>
        public void CoverControl(bool open, ActivityOrigin activityOrigin)
        {
            CurrentActivityManager.AbortAutomaticActivityIfRunning();
            _instrumentStatus.LatchedLightCurtainCrossed = _instrumentStatus.LightCurtainCrossed;
            ActivityType activityType = open ? ActivityType.OpenCover : ActivityType.CloseCover;
            CurrentActivityManager.BeginActivityAsync(activityType, activityOrigin, () =>
            _sonoLabExceptionHandler.ExecuteLogAndDisplayException(() => 
            _instrument.ExecuteMotion(() => _instrument.CoverOpen = open), _logger, $"Exception while controlling cover open={open}.", LogAction.Error, ExceptionHandler.DontDisplayUserCancelledMotion, true));
        }

        /// <summary>
        /// Runs asynchronously and does not abort automatic activity first. After stopping the
        /// instrument, it aborts the current activity only if that is a motion activity, then
        /// blocks until the activity ends.
        /// </summary>
        public void Stop()
        {
            _instrumentStatus.LatchedLightCurtainCrossed = _instrumentStatus.LightCurtainCrossed;
            ExceptionHandler.ExecuteLogAndDisplayExceptionAsync(() =>
            {
                _instrument.StopMotion(true);
                if(CurrentActivityManager.CurrentActivity.Type.IsMotionActivity())
                {
                    // Abort the motion activity if needed, we don't want to show some "works in progress" after we stopped the motion - that's not expected by the user.
                    CurrentActivityManager.AbortActivity();
                    CurrentActivityManager.WaitUntilActivityEnds();
                }
            }, _logger, "Exception while stopping motion.", LogAction.Error, ExceptionHandler.DontDisplayUserCancelledMotion);
        }

        private void HandleActivityStateChanged(ActivityState state)
        {
            // Aborted is handled for every activity type. The motion controller is stopped only if
            // it reports motion, and it is passed false, not the true used in Stop.
            if (state == ActivityState.Aborted)
            {
                // If activity was aborted, it could be due to a breach. In such case, we need to stop motion
                // (motion controller is responsible for stopping motion in case of motion activity aborted due to e.g. app exit, lid open while method is running - not for breach)
                if (_motionController.IsInMotion())
                {
                    _motionController.StopMotion(false);
                }
            }
            else
            {
                if (CurrentActivityManager.CurrentActivity.Type.IsMotionActivity() == false)
                    return;

                // A running state shows the text for the current activity type, and an ended state
                // clears that same text. An empty string, returned for types GetMessage does not
                // list, is neither shown nor cleared.
                if (state.IsRunning())
                {
                    string messageText = GetMessage();
                    if (!string.IsNullOrEmpty(messageText))
                    {
                        _messageManager.ShowMessage(messageText);
                    }
                }
                else if (state.HasEnded())
                {
                    string messageText = GetMessage();
                    if(!string.IsNullOrEmpty(messageText))
                    {
                        _messageManager.ClearMessage(messageText);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the activity type at call time, so showing and clearing rely on CurrentActivity
        /// still being the activity whose state changed. Each listed type maps to one fixed text,
        /// so the show and clear calls use matching strings.
        /// </summary>
        private string GetMessage()
        {
            switch (CurrentActivityManager.CurrentActivity.Type)
            {
                case ActivityType.MoveToLoad:
                    return "Moving to Load Position";
                case ActivityType.MoveToStart:
                    return "Moving to Start Position";
                case ActivityType.MoveToRFID:
                    return "Moving to RFID Scan Position";
                case ActivityType.MoveToService:
                    return "Moving to Service Position";
                case ActivityType.MoveToCenter:
                    return "Moving to Center Position";
                case ActivityType.MoveToWaterAdjust:
                    return "Moving to Water Adjust Position";
                case ActivityType.OpenCover:
                    return "Opening Cover";
                case ActivityType.CloseCover:
                    return "Closing Cover";
                default:
                    return "";
            }
        }


    }
}
