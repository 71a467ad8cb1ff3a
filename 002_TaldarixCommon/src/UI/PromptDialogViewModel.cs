/*
 * Backs a dialog that shows a message and waits for OK. When configuration says the cover opens
 * remotely, it also offers a button to open the instrument cover, and OK closes the cover before
 * setting DialogResult to true and closing the dialog. Motion, connection, door or cover and light
 * curtain status events make both commands re-evaluate on the UI thread, so the buttons enable and
 * disable as the instrument state changes.
 */
using System;
using System.Threading.Tasks;

using Prism.Commands;
using Taldarix.Common.UI;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace Taldarix.Common.UI
{
    public class PromptDialogViewModel : DialogViewModelBase
    {
        private IInstrument _instrument;
        private IInstrumentStatus _instrumentStatus;

        public DelegateCommand OkCommand { get; private set; }
        public DelegateCommand OpenCoverCommand { get; private set; }

        private ILogger _logger = LoggerManager.GetLogger();

        private string _message;
        public string Message 
        { 
            get => _message;
            set => SetProperty(ref _message, value);
        }

        private bool _openCoverVisible;
        public bool OpenCoverVisible
        {
            get => _openCoverVisible;
            set => SetProperty(ref _openCoverVisible, value);
        }
            
        private string _okToolTipText;
        public string OkToolTipText
        {
            get => _okToolTipText;
            set => SetProperty(ref _okToolTipText, value);
        }

        public PromptDialogViewModel(string promptMessage, IInstrument instrument, IInstrumentStatus instrumentStatus)
        {
            Message = promptMessage;

            _instrument = instrument;
            _instrumentStatus = instrumentStatus;
            // Whether the cover is remote-openable decides both the Open Cover button's visibility
            // and the OK tooltip.
            OpenCoverVisible = InstrumentConfiguration.Instrument_Cover.IsRemoteOpenable();
            OpenCoverCommand = new DelegateCommand(OpenCover, CanOpenCover);
            OkCommand = new DelegateCommand(OkAndCloseCoverAsync, CanOkAndCloseCover);
            OkToolTipText = _openCoverVisible ? "Clicking OK will Close Cover and continue" : "Click OK to continue";

            _eventAggregator.GetEvent<Events.StatusMovingChanged>().Subscribe(_ => UpdateUI());
            _eventAggregator.GetEvent<Events.StatusMotionConnectedChanged>().Subscribe(_ => UpdateUI());
            _eventAggregator.GetEvent<Events.StatusDoorOrCoverOpenChanged>().Subscribe(_ => UpdateUI());
            _eventAggregator.GetEvent<Events.StatusLightCurtainCrossedChanged>().Subscribe(_ => UpdateUI());
        }

        protected override void UpdateUI()
        {
            // Queues the command refresh through UIHelpers.InvokeAsync rather than running it on
            // the event's thread.
            UIHelpers.InvokeAsync(() =>
            {
                OpenCoverCommand.RaiseCanExecuteChanged();
                OkCommand.RaiseCanExecuteChanged();
            });
        }

        private void OpenCover()
        {
            // Failures are logged and shown by TaskHelpers.RunLogAndDisplayException instead of
            // reaching the command.
            TaskHelpers.RunLogAndDisplayException(() => _instrument.CoverOpen = true, _logger);
        }

        private bool CanOpenCover()
        {
            // Opening needs a remote-openable cover that is still closed, a connected motion
            // subsystem and no motion in progress.
            return InstrumentConfiguration.Instrument_Cover.IsRemoteOpenable() &&
                   !_instrument.CoverOpen && 
                   _instrumentStatus.MotionConnected.MotionSubsystemConnected() &&
                   !_instrumentStatus.InMotion;
        }

        private async void OkAndCloseCoverAsync()
        {
            if (InstrumentConfiguration.Instrument_Cover.IsRemoteOpenable())
            {
                // Closing the cover runs on a worker thread and is awaited, so the dialog closes
                // only after it succeeds. Failures are logged and shown as for opening.
                bool coverClosed = false;
                await Task.Run(() => TaskHelpers.RunLogAndDisplayException(() => { _instrument.CoverOpen = false; coverClosed = true; }, _logger));
                if (!coverClosed)
                    return;
            }

            DialogResult = true;
            RequestClose();
        }

        private bool CanOkAndCloseCover()
        {
            // Without a remote cover, OK stays disabled while a door or cover is open or the light
            // curtain is crossed. With one, OK needs a connected, idle motion subsystem, because
            // OK closes the cover.
            if (!InstrumentConfiguration.Instrument_Cover.IsRemoteOpenable() && (_instrumentStatus.DoorOrCoverOpen || _instrumentStatus.LightCurtainCrossed))
                return false;

           return InstrumentConfiguration.Instrument_Cover.IsRemoteOpenable()
                  ?_instrumentStatus.MotionConnected.MotionSubsystemConnected() && !_instrumentStatus.InMotion
                  : true;
        }
    }
}
