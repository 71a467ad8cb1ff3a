/*
 * Exposes the instrument's motion and cover controls (home, move to load, start, RFID scan or
 * service position, stop, open or close the cover) as bindable commands. Each command pairs an
 * action, which logs the UI command and forwards it to the motion-control service tagged with a
 * user-UI origin, with a predicate built from live instrument status, configuration, permissions
 * and the current method. The constructor subscribes to a set of status, method, user and activity
 * events. Any of them re-evaluates every predicate on the UI thread through UpdateUI. A separate
 * homing-in-progress event keeps the flag that decides whether Stop is offered.
 */
using Taldarix;
using Taldarix.Common;
using Events = Taldarix.Common.Events;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Prism.Commands;
using System.Runtime.CompilerServices;

namespace Taldarix.SonoLab.UI.ViewModels
{
    /// <summary>
    /// Handles Motion control UI issues
    /// </summary>
    public class MotionControlViewModel : MethodDialogViewModelBase, IMotionCommandViewModel
    {
        /// <summary>
        /// Injected services are kept for the object's lifetime; the predicates read status, method
        /// and permissions from them fresh on every evaluation, so no state is cached here apart
        /// from the homing flag.
        /// </summary>
        ISonoLabExceptionHandler _sonoLabExceptionHandler;
        IInstrument _instrument;
        ICurrentMethodManager _currentMethodManager;
        IInstrumentStatus _instrumentStatus;
        IPermissionsManager _permissionsManager;
        IMotionControlCommands _motionControlCommands;

        /// <summary>
        /// Each command's enabled state comes from its Can* predicate, and it is only re-queried
        /// when UpdateUI raises CanExecuteChanged.
        /// </summary>
        public DelegateCommand HomeCommand { get; private set; }
        public DelegateCommand MoveToLoadCommand { get; private set; }
        public DelegateCommand MoveToStartCommand { get; private set; }
        public DelegateCommand MoveToRFIDCommand { get; private set; }
        public DelegateCommand MoveToServiceCommand { get; private set; }
        public DelegateCommand StopMotionCommand { get; private set; }
        public DelegateCommand OpenCoverCommand { get; private set; }
        public DelegateCommand CloseCoverCommand { get; private set; }

        private ILogger _logger = LoggerManager.GetLogger();
        private bool _showCoverControls = false;

        /// <summary>
        /// The setter passes no name, so FirePropertyChange receives "ShowCoverControls" through
        /// CallerMemberName.
        /// </summary>
        public bool ShowCoverControls
        {
            get => _showCoverControls;
            set
            {
                _showCoverControls = value;
                FirePropertyChange();
            }
        }

        /// <summary>
        /// Read from configuration on every access; no change notification is ever raised for it,
        /// so it reflects the configuration as bound.
        /// </summary>
        public bool ShowMoveToServiceButton => InstrumentConfiguration.Instrument_ServicePositionSupported;

        /// <summary>
        /// Constructor
        /// </summary>
        public MotionControlViewModel(ISonoLabExceptionHandler sonoLabExceptionHandler, IInstrument instrument, ICurrentMethodManager currentMethodManager, IInstrumentStatus instrumentStatus,
            IPermissionsManager permissionsManager, IMotionControlCommands motionControlCommands)
        {
            _sonoLabExceptionHandler = sonoLabExceptionHandler;
            _instrument = instrument;
            _currentMethodManager = currentMethodManager;
            _instrumentStatus = instrumentStatus;
            _permissionsManager = permissionsManager;
            _motionControlCommands = motionControlCommands;

            // MoveToRFID is gated by CanMoveToStart, so the RFID move also needs a loaded method
            // even though its action does not read one.
            HomeCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(EstablishHome, CanEstablishHome, _logger, false);
            MoveToLoadCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(MoveToLoad, CanDoNonHomeMove, _logger, false);
            MoveToStartCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(MoveToStart, CanMoveToStart, _logger, false);
            MoveToServiceCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(MoveToService, CanMoveToService, _logger, false);
            MoveToRFIDCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(MoveToRFID, CanMoveToStart, _logger, false);
            StopMotionCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Stop, CanStop, _logger, false);
            OpenCoverCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(OpenCover, CanOpenCloseCover, _logger, false);
            CloseCoverCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(CloseCover, CanOpenCloseCover, _logger, false);

            // Each of these events, whatever its payload, re-evaluates all eight commands; homing
            // progress goes to its own handler because its payload must be stored for CanStop.
            _eventAggregator.GetEvent<Events.MethodStateChanged>().Subscribe(HandleWithUpdateUI);
            _eventAggregator.GetEvent<Events.StatusMotionConnectedChanged>().Subscribe(HandleWithUpdateUI);
            _eventAggregator.GetEvent<Events.MethodCurrentMethodChanged>().Subscribe(HandleWithUpdateUI);
            _eventAggregator.GetEvent<Events.StatusHomedChanged>().Subscribe(HandleWithUpdateUI);
            _eventAggregator.GetEvent<Events.StatusMovingChanged>().Subscribe(HandleWithUpdateUI);
            _eventAggregator.GetEvent<Events.UserCurrentUserChanged>().Subscribe(HandleWithUpdateUI);
            _eventAggregator.GetEvent<Events.StatusDoorOrCoverOpenChanged>().Subscribe(HandleWithUpdateUI);
            _eventAggregator.GetEvent<Events.StatusStopSwitchPressedChanged>().Subscribe(HandleWithUpdateUI);
            _eventAggregator.GetEvent<Events.StatusWaterTank1FaultChanged>().Subscribe(HandleWithUpdateUI);
            _eventAggregator.GetEvent<Events.LoginRequiredChanged>().Subscribe(HandleWithUpdateUI);
            _eventAggregator.GetEvent<Events.ActivityStateChanged>().Subscribe(HandleWithUpdateUI);
            _eventAggregator.GetEvent<Events.StatusHomingInProgress>().Subscribe(HandleHomingInProgress);
          
            // Evaluated once here; later configuration changes do not update the cover controls'
            // visibility.
            ShowCoverControls = InstrumentConfiguration.Instrument_Cover.IsRemoteOpenable();
        }

        /// <summary>
        /// Handle event on ui thread
        /// </summary>
        /// <param name="c">unused value</param>
        private void HandleWithUpdateUI<T>(T c)
        {
            // Marshals the refresh onto the UI thread asynchronously and logs if UpdateUI runs
            // longer than the 10000 threshold; the event payload is ignored.
            UIHelpers.InvokeAsync(() =>
                ExcessiveDurationHelper.LogIfExcessiveDuration(() => 
                    UpdateUI(), "MotionControlViewModel.HandleWithUpdateUI", _logger, 10000));
        }

        /// <summary>
        /// Raises the notify property changed event to update the UI.
        /// </summary>
        /// <param name="name">Property that was changed</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FirePropertyChange([CallerMemberName] string name = "")
        {
            // Called with no argument, the name defaults to the calling member, so property
            // setters need not pass their own name.
            RaisePropertyChanged(name);
        }

        /// <summary>
        /// Event Handlers to handle button clicks
        /// </summary>
        #region AET Commands

        private void EstablishHome()
        {
            // Every action follows the same pattern: record the UI command in the UI log, then
            // delegate to the motion-control service with ActivityOrigin.UserUI.
            UILogger.LogCommand(UICommand.Home);
            _motionControlCommands.EstablishHome(ActivityOrigin.UserUI);
        }

        private void MoveToLoad()
        {
            UILogger.LogCommand(UICommand.MoveToLoad);
            _motionControlCommands.MoveTo(InstrumentLocation.Load, ActivityOrigin.UserUI);
        }

        private void MoveToService()
        {
            UILogger.LogCommand(UICommand.MoveToService);
            _motionControlCommands.MoveTo(InstrumentLocation.Service, ActivityOrigin.UserUI);
        }

        private void MoveToRFID()
        {
            UILogger.LogCommand(UICommand.MoveToRFID);
            _motionControlCommands.MoveTo(InstrumentLocation.RFIDScan, ActivityOrigin.UserUI);
        }

        private void MoveToStart()
        {
            UILogger.LogCommand(UICommand.MoveToStart);

            // The state is re-read at execution time: a missing method, or a holder that is not a
            // Plate, shows a warning dialog and no move is issued.
            if (_currentMethodManager.CurrentMethod == null)
            {
                StaticDialogBoxManager.ShowMessage("Cannot move to Start position: no method is loaded", "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
            }
            else
            {
                if (_currentMethodManager.CurrentMethod.Holder is Plate)
                {
                    _motionControlCommands.MoveTo(InstrumentLocation.Start, ActivityOrigin.UserUI);
                }
                else
                {
                    StaticDialogBoxManager.ShowMessage("Cannot move to Start position: holder defined in method is not a Plate", "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                }
            }
        }

        private void OpenCover()
        {
            UILogger.LogCommand(UICommand.OpenCover);
            // The boolean selects the direction: true opens, false closes.
            _motionControlCommands.CoverControl(true, ActivityOrigin.UserUI);
        }

        private void CloseCover()
        {
            UILogger.LogCommand(UICommand.CloseCover);
            _motionControlCommands.CoverControl(false, ActivityOrigin.UserUI);
        }

        private void Stop()
        {
            UILogger.LogCommand(UICommand.StopMotion);
            // Unlike the moves, Stop passes no activity origin.
            _motionControlCommands.Stop();
        }

        #endregion

        /// <summary>
        /// Determine if door or cover is closed, but ignore if cover is remotely openable.
        /// </summary>
        /// <returns>true if door or cover is closed, or is remotely openable; otherwise false.</returns>
        private bool IsManualDoorOrCoverClosed()
        {
            // Example: with a remotely openable cover this returns true even while DoorOrCoverOpen
            // is true; otherwise it is true only when DoorOrCoverOpen is false.
            return InstrumentConfiguration.Instrument_Cover.IsRemoteOpenable() || !_instrumentStatus.DoorOrCoverOpen;
        }

        /// <summary>
        /// Get the state if all of the conditions are met to perform a home.
        /// </summary>
        /// <returns>true if all of the conditions are met to perform a home; otherwise false.</returns>
        private bool CanEstablishHome() => InstrumentConfiguration.Motion_System != MotionSystem.None &&
            _instrumentStatus.MotionConnected.MotionSubsystemConnected() && !_instrumentStatus.InMotion && !_instrumentStatus.StopSwitchPressed &&
                _instrumentStatus.CurrentMethodState.IsntExecuting() && IsManualDoorOrCoverClosed() && !_instrumentStatus.WaterTank1Fault &&
                    CurrentActivityManager.CanBeginNonAutomaticActivity();

        /// <summary>
        /// Get the state if all of the conditions are met to perform a move.
        /// </summary>
        /// <returns>true if all of the conditions are met to perform a move; otherwise false.</returns>
        private bool CanMove() => CanEstablishHome() && _permissionsManager.CanControlInstrument() && IsManualDoorOrCoverClosed();
        /// <summary>
        /// The predicates stack: CanMove adds control permission to every home condition, and this
        /// adds an established home, so with IsHomeEstablished false Home can be enabled while
        /// Load, Service, Start and RFID stay disabled.
        /// </summary>
        private bool CanDoNonHomeMove() => CanMove() && _instrumentStatus.IsHomeEstablished;

        /// <summary>
        /// Determine if all of the conditions are met to open or close the cover.
        /// </summary>
        /// <returns>true if all of the conditions are met to open or close the cover; otherwise false.</returns>
        private bool CanOpenCloseCover() => InstrumentConfiguration.Instrument_Cover.IsRemoteOpenable() && !_instrumentStatus.InMotion &&
            (_instrumentStatus.CurrentMethodState.IsntExecuting() || _instrumentStatus.CurrentMethodState.IsPaused()) && _permissionsManager.CanControlInstrument() &&
            CurrentActivityManager.CanBeginNonAutomaticActivity();

        /// <summary>
        /// Identical to the other non-home moves; whether the button is shown at all is decided
        /// separately by ShowMoveToServiceButton.
        /// </summary>
        private bool CanMoveToService() => CanDoNonHomeMove();
        /// <summary>
        /// Start (and RFID, which reuses this predicate) additionally requires a current method;
        /// whether its holder is a Plate is checked only when the command runs.
        /// </summary>
        private bool CanMoveToStart() => CanDoNonHomeMove() && _currentMethodManager.CurrentMethod != null;
        /// <summary>
        /// Stop is offered only during motion that is not homing, and only when the method is not
        /// executing or is paused; no permission check is made here.
        /// </summary>
        private bool CanStop() => _instrumentStatus.InMotion && !_isHoming &&
            (_instrumentStatus.CurrentMethodState.IsntExecuting() || _instrumentStatus.CurrentMethodState.IsPaused());

        /// <summary>
        /// Written only by HandleHomingInProgress and read only by CanStop.
        /// </summary>
        private bool _isHoming = false;

        private void HandleHomingInProgress(bool isHoming)
        {
            _isHoming = isHoming;
            // Refreshes directly on the publishing thread instead of going through
            // HandleWithUpdateUI, so the new flag is applied before the predicates are re-run.
            UpdateUI();
        }

        /// <summary>
        /// Overrides the base refresh by raising CanExecuteChanged on all eight commands; a new
        /// command must be added here or its enabled state will not follow status changes.
        /// </summary>
        protected override void UpdateUI()
        {
            HomeCommand.RaiseCanExecuteChanged();
            MoveToLoadCommand.RaiseCanExecuteChanged();
            MoveToStartCommand.RaiseCanExecuteChanged();
            MoveToRFIDCommand.RaiseCanExecuteChanged();
            MoveToServiceCommand.RaiseCanExecuteChanged();
            OpenCoverCommand.RaiseCanExecuteChanged();
            CloseCoverCommand.RaiseCanExecuteChanged();
            StopMotionCommand.RaiseCanExecuteChanged();
        }
    }
}
