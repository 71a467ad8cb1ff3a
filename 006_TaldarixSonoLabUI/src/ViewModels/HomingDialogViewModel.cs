/*
 * Backs the dialog shown while the instrument is homing. The constructor subscribes to
 * StatusHomingInProgress, and the dialog closes itself once that event reports that homing has
 * stopped. StopMotionCommand sends a stop to the instrument on a background task under a wait
 * cursor. A user-cancelled motion exception from that stop is logged at Info level and is not
 * shown to the user.
 */
using Prism.Commands;
using System;
using System.Windows.Controls;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class HomingDialogViewModel : DialogViewModelBase
    {
        private readonly ILogger _logger = LoggerManager.GetLogger();
        private readonly IInstrument _instrument;
        public DelegateCommand StopMotionCommand
        {
            get;
            private set;
        }

        private void StopMotion()
        {
            UILogger.LogCommand(UICommand.StopMotion);

            // The stop runs on a pool thread so that the UI thread stays free while the instrument
            // call blocks.
            System.Threading.Tasks.Task.Run(() =>
            {
                UIHelpers.UseWaitCursor(() =>
                {
                    // Send the stop motion command to the device . . .
                    ExceptionHandler.ExecuteLogAndDisplayException(() => _instrument.StopMotion(true),
                        _logger, "User cancelled homing", LogAction.Info,
                        ExceptionHandler.DontDisplayUserCancelledMotion);
                });
            });
        }

        private void StatusHomingInProgressChange(bool isHoming)
        {
            // Only a false payload closes the dialog; a true payload means homing is still running
            // and is ignored.
            if (!isHoming)
            {
                RequestClose();
            }
        }

        public HomingDialogViewModel(IInstrument instrument)
        {
            _instrument = instrument;
            _eventAggregator.GetEvent<StatusHomingInProgress>().Subscribe(StatusHomingInProgressChange);
            StopMotionCommand = new DelegateCommand(StopMotion);
        }
    }
}
