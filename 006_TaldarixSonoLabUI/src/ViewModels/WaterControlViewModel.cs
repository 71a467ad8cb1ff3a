/*
 * Mirrors the instrument's water state (temperatures, water levels, flow state, degas pump and
 * degas time) into bindable string and bool properties, and exposes commands to fill, drain,
 * circulate, stop water flow and enter standby. The constructor stores the injected services,
 * fills the method-derived displays and subscribes to many event-aggregator events, most of which
 * go through HandleWithUpdateUI to queue UpdateUI on the UI thread. UpdateUI re-raises property
 * notifications and asks every command to re-query CanExecute. Capability flags come from the
 * instrument's water control scheme and configuration, and under the Evolution scheme the commands
 * are never created and stay null.
 */
namespace Taldarix.SonoLab.UI.ViewModels
{
    using System;
    using System.Windows;
    using Taldarix.Common;
    using Taldarix.Common.Events;
    using Taldarix.Common.Exceptions;
    using Taldarix.Common.Interfaces;
    using Prism.Commands;

    public class WaterControlViewModel : MethodDialogViewModelBase
    {
        /// <summary>
        /// Placeholder shown when a value is not available: no current holder or method, acoustics
        /// not connected, or level readings being ignored while acoustics are on.
        /// </summary>
        private const String N_A = "--";
        private readonly ILogger _logger = LoggerManager.GetLogger();
        private ISonoLabExceptionHandler _sonoLabExceptionHandler;
        private IInstrument _instrument;

        private ICurrentMethodManager _currentMethodManager;
        private IInstrumentStatus _instrumentStatus;
        private IDegasTimeManager _degasManager;

        private IPermissionsManager _permissionsManager;
        private IWaterControlHelper _waterControlHelper;

        public DelegateCommand FillToLoadCommand { get; private set; }
        public DelegateCommand FillBathCommand { get; private set; }
        public DelegateCommand DrainBathCommand { get; private set; }
        public DelegateCommand CirculateWaterCommand { get; private set; }
        public DelegateCommand WaterFlowOffCommand { get; private set; }
        public DelegateCommand EnterStandbyModeCommand { get; private set; }

        private IWaterControlCommands _waterControlCommands;
        private ISystemStatusManager _systemStatusManager;

        /// <summary>
        /// Order matters here: the method temperatures are filled before the first UpdateUI, the
        /// flow-control flag is read from status before its change event is subscribed, and the
        /// degas pump state is seeded before its event is subscribed, so the displays start from
        /// current values rather than defaults.
        /// </summary>
        public WaterControlViewModel(
            ISonoLabExceptionHandler sonoLabExceptionHandler,
            ICurrentMethodManager currentMethodManager,
            IInstrumentStatus instrumentStatus,
            IInstrument instrument,
            ISystemStatusManager systemStatusManager,
            IDegasTimeManager degasManager,
            IPermissionsManager permissionsManager,
            IWaterControlHelper waterControlHelper,
            IWaterControlCommands waterControlCommands)
        {
            _sonoLabExceptionHandler = sonoLabExceptionHandler;
            _currentMethodManager = currentMethodManager;
            _instrumentStatus = instrumentStatus;
            _instrument = instrument;
            _degasManager = degasManager;
            _permissionsManager = permissionsManager;
            _waterControlHelper = waterControlHelper;
            _waterControlCommands = waterControlCommands;
            _systemStatusManager = systemStatusManager;

            // Fills SetpointTemp, MinTemp, MaxTemp, WCSTemp and ShowWCSTemp, which UpdateUI does
            // not recompute itself.
            UpdateMethodTemperatures();
            _eventAggregator.GetEvent<StatusWaterTemperatureChanged>().Subscribe(HandleWithUpdateUI);
            // Runs before the commands are created, which is why UpdateUI uses null-conditional
            // calls on every command.
            UpdateUI();

            _eventAggregator.GetEvent<MethodStateChanged>().Subscribe(HandleWithUpdateUI);
            _eventAggregator.GetEvent<StatusAcousticsConnectedChanged>().Subscribe(HandleWithUpdateUI);
            _eventAggregator.GetEvent<StatusWaterFlowStateChanged>().Subscribe(HandleWaterFlowStateChanged);

            _eventAggregator.GetEvent<StatusHomedChanged>().Subscribe(HandleWithUpdateUI);
            _eventAggregator.GetEvent<StatusMovingChanged>().Subscribe(HandleWithUpdateUI);
            _eventAggregator.GetEvent<StatusWaterDegasTimeRemainingChanged>().Subscribe(HandleWithUpdateUI);
            _eventAggregator.GetEvent<UserCurrentUserChanged>().Subscribe(HandleWithUpdateUI);
            _eventAggregator.GetEvent<LoginRequiredChanged>().Subscribe(HandleWithUpdateUI);
            _eventAggregator.GetEvent<MethodCurrentMethodChanged>().Subscribe(HandleCurrentMethodChanged);
            // Seeded from live status so WaterFlowState and CanTurnWaterOff reflect the instrument
            // before the first StatusWaterFlowControlOnChanged arrives.
            _waterFlowControlEnabled = _instrumentStatus.WaterFlowControlOn;
            _eventAggregator.GetEvent<StatusWaterFlowControlOnChanged>().Subscribe(HandleWaterFlowControlChange);
            _eventAggregator.GetEvent<StatusAcousticsOnChanged>().Subscribe(HandleAcousticsOnChanged);
            _eventAggregator.GetEvent<ActivityStateChanged>().Subscribe(HandleWithUpdateUI);

            if (DegasControlSupported)
            {
                // Going through HandleDegasPumpChange raises the event flag, so the DegasPumpOn
                // setter only stores the value and does not write it back to the instrument.
                HandleDegasPumpChange(_instrument.DegasPumpOn);
                _eventAggregator.GetEvent<StatusWaterDegasPumpChanged>().Subscribe(HandleDegasPumpChange);
            }

            if (InstrumentConfiguration.Instrument.GetWaterControlScheme() != WaterControlScheme.Evolution)
            {
                // all of the following don't apply to evolution because it's a manual fill
                UpdateMethodWaterLevels();

                // this DelegateCommand won't ever fire for Evolution, because the UI won't display the buttons
                _eventAggregator.GetEvent<StatusWaterLevelChanged>().Subscribe(HandleWithUpdateUI);

                // Each command's CanExecute predicate is only re-queried when UpdateUI calls
                // RaiseCanExecuteChanged, so every state the predicates read must lead to an
                // UpdateUI call through one of the subscriptions above.
                FillToLoadCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(FillToLoad, CanFillToLoad, _logger);
                FillBathCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(FillBath, CanFillBath, _logger);
                DrainBathCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(DrainBath, CanDrainBath, _logger);
                CirculateWaterCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(CirculateWater, CanCirculate, _logger);
                WaterFlowOffCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(WaterFlowOff, CanTurnWaterOff, _logger);
                EnterStandbyModeCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(EnterStandBy, CanEnterStandby, _logger);
            }
        }

        /// <summary>
        /// Queued to the UI thread and wrapped for slow-call logging and exception display; levels
        /// and temperatures are recomputed before UpdateUI so the raised notifications carry the
        /// new method's values.
        /// </summary>
        private void HandleCurrentMethodChanged(IMethod obj)
        {
            UIHelpers.InvokeAsync(() => ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
            {
                ExceptionHandler.ExecuteLogAndDisplayException(() =>
                {
                    UpdateMethodWaterLevels();
                    UpdateMethodTemperatures();
                    UpdateUI();
                }, _logger, "SonoLab Error", LogAction.Error, null);
            }, "WaterControlViewModel.HandleCurrentMethodChanged", _logger));
        }

        /// <summary>
        /// Only written on 220-type instruments, so elsewhere it stays false; CanTurnWaterOff reads
        /// it to allow stopping flow while the instrument is moving.
        /// </summary>
        private bool _filling = false;
        /// <summary>
        /// The filling check reads WaterFlowStatus from _instrumentStatus and does not use the
        /// state passed with the event.
        /// </summary>
        private void HandleWaterFlowStateChanged(WaterFlowState state)
        {
            if (InstrumentConfiguration.Instrument.Is220Type())
            {
                if (_instrumentStatus.WaterFlowStatus == Taldarix.Common.WaterFlowState.Filling)
                    _filling = true;
                else
                    _filling = false;
            }
            HandleWithUpdateUI(state);
        }

        /// <summary>
        /// Generic so one handler can serve events with any payload type; the payload is ignored
        /// and only a UI refresh is queued.
        /// </summary>
        private void HandleWithUpdateUI<T>(T c)
        {
            UIHelpers.InvokeAsync(UpdateUI);
        }

        /// <summary>
        /// The stored flag is read by WaterFlowState, FillBathTooltip and CanTurnWaterOff, which
        /// also gates circulate, drain and both fill commands through OKToChangeWaterState.
        /// </summary>
        private void HandleWaterFlowControlChange(bool waterFlowControlEnabled)
        {
            ExceptionHandler.ExecuteLogAndDisplayException(() =>
            {
                _waterFlowControlEnabled = waterFlowControlEnabled;
                UIHelpers.InvokeAsync(() => UpdateUI());
            }, _logger, "SonoLab Error", LogAction.Error, null);
        }

        /// <summary>
        /// Only the level text and its tooltip depend on AcousticsOn, so just those two
        /// notifications are raised, directly rather than through UIHelpers.InvokeAsync.
        /// </summary>
        private void HandleAcousticsOnChanged(bool c)
        {
            RaisePropertyChanged(nameof(CurrentLevel));
            RaisePropertyChanged(nameof(CurrentLevelTooltip));
        }

        #region Water Levels

        /// <summary>
        /// The holder is cast to Plate, so a current holder of another type would throw
        /// InvalidCastException. Levels use N1 format, e.g. 12.345 gives "12.3" (separators follow
        /// the current culture).
        /// </summary>
        private void UpdateMethodWaterLevels()
        {
            if (_currentMethodManager.CurrentHolder == null)
            {
                this.RunLevel = N_A;
                this.LoadLevel = N_A;
                this.MinimumLevel = N_A;
            }
            else
            {
                Plate holderAsPlate = (Plate)(_currentMethodManager.CurrentHolder);
                this.LoadLevel = String.Format("{0:N1}", holderAsPlate.LoadWaterLevel);
                this.RunLevel = String.Format("{0:N1}", holderAsPlate.RunWaterLevel);
                this.MinimumLevel = String.Format("{0:N1}", holderAsPlate.MinimumWaterLevel);
            }
        }

        #endregion  Water Levels


        #region Current States

        /// <summary>
        /// Three outcomes: N_A without an acoustics connection, the live flow status description
        /// while flow control is enabled, or the description of WaterFlowControlDisabled otherwise.
        /// </summary>
        public String WaterFlowState
        {
            get
            {
                if (!_instrumentStatus.AcousticsConnected)
                    return N_A;
                
                return _waterFlowControlEnabled ? _instrumentStatus.WaterFlowStatus.ToDescription() : Taldarix.Common.WaterFlowState.WaterFlowControlDisabled.ToDescription();
            }
        }

        public bool ShowWaterFlowState => InstrumentConfiguration.Instrument.GetWaterControlScheme() != WaterControlScheme.Evolution;

        public bool ShowWaterLevel => InstrumentConfiguration.Instrument.GetWaterControlScheme() != WaterControlScheme.Evolution;

        public String CurrentLevel
        {
            get
            {
                // When configuration ignores level readings during AFA and acoustics are on, the
                // level shows N_A and CurrentLevelTooltip carries the last reading instead; in
                // every other case the tooltip is null.
                return (InstrumentConfiguration.Water_IgnoreWaterLevelReadingsDuringAFA && _instrumentStatus.AcousticsOn)
                    ? N_A
                    : _instrumentStatus.CurrentWaterLevel.ToString("N1");
            }
        }

        public String CurrentLevelTooltip
        {
            get
            {
                return (InstrumentConfiguration.Water_IgnoreWaterLevelReadingsDuringAFA && _instrumentStatus.AcousticsOn)
                    ? "Water level before AFA: " + _instrumentStatus.CurrentWaterLevel.ToString("N1")
                    : null;
            }
        }

        public bool FillToLoadSupported
        {
            get
            {
                // Fill-to-load needs the scheme to report support and also excludes the Standard
                // scheme even if that scheme reports support.
                return InstrumentConfiguration.Instrument.GetWaterControlScheme().IsFillToLoadSupported() 
                    && InstrumentConfiguration.Instrument.GetWaterControlScheme() != WaterControlScheme.Standard;
            }
        }

        public bool FillBathSupported
        {
            get
            {
                return InstrumentConfiguration.Instrument.GetWaterControlScheme() != WaterControlScheme.Evolution
                    && InstrumentConfiguration.Water_AutoFillIsSupported;
            }
        }

        public bool CirculateWaterLevelSupported
        {
            get
            {
                return InstrumentConfiguration.Instrument.GetWaterControlScheme().IsCirculateSupported();
            }
        }

        public bool DrainBathSupported
        {
            get
            {
                return InstrumentConfiguration.Instrument.GetWaterControlScheme().IsDrainSupported();
            }
        }

        public bool WaterFlowOffSupported
        {
            get
            {
                WaterControlScheme scheme = InstrumentConfiguration.Instrument.GetWaterControlScheme();
                // Off is offered only where auto-fill is configured and the scheme is neither
                // Evolution nor Standard.
                return scheme != WaterControlScheme.Evolution
                    && scheme != WaterControlScheme.Standard
                    && InstrumentConfiguration.Water_AutoFillIsSupported;
            }
        }

        public bool DegasControlSupported
        {
            get
            {
                return InstrumentConfiguration.Instrument.GetWaterControlScheme() == WaterControlScheme.Standard;
            }
        }

        /// <summary>
        /// Combines scheme support, the instrument's own permission to run the pump and the method
        /// not executing; DegasControlTooltip explains the first reason it is false.
        /// </summary>
        public bool DegasControlEnabled
        {
            get
            {
                return InstrumentConfiguration.Instrument.GetWaterControlScheme() == WaterControlScheme.Standard
                    && _instrument.CanOperateDegasPump
                    && _instrumentStatus.CurrentMethodState.IsntExecuting();
            }
        }

        /// <summary>
        /// Checks run in order and the first match wins; if the control is disabled for a reason
        /// not listed (for example a method executing), the generic text at the end is returned.
        /// </summary>
        public String DegasControlTooltip
        {
            get
            {
                if (DegasControlEnabled)
                    return "Click to toggle degas pump on or off";
                else if (InstrumentConfiguration.Instrument.GetWaterControlScheme() != WaterControlScheme.Standard)
                    return "Degas control is not supported on this instrument";
                else if (!_instrumentStatus.IsHomeEstablished)
                    return "Instrument must be homed before turning on degas pump";
                else if (_instrument.IsDrained())
                    return "Degas pump may not be turned on with an empty bath";

                return "Degas pump control is disabled";
            }
        }

        public String StandbyModeTooltip
        {
            get
            { 
                return "Move to Service position, purge and shut off degas pump";
            }
        }

        /// <summary>
        /// The flag is cleared in finally so an exception during the set or its notification cannot
        /// leave it stuck true, which would stop later user toggles from reaching the instrument.
        /// </summary>
        private void HandleDegasPumpChange(bool pumpIsOn)
        {
            try
            {
                _degasEventStateChange = true;
                DegasPumpOn = pumpIsOn;
            }
            finally
            {
                _degasEventStateChange = false;
            }
        }

        private bool _degasEventStateChange = false;
        private bool _degasPumpOn;
        public bool DegasPumpOn
        {
            get
            {
                return _degasPumpOn;
            }
            // A user-driven set is logged even when the value is unchanged; only a real change
            // updates the field and is sent to the instrument.
            set
            {
                // Flag is set in HandleDegasPumpChange to prevent error when event fires. Otherwise the event handler
                // sets DegasPumpOn again causing an endless loop 
                if (_degasEventStateChange)
                {
                    SetProperty(ref _degasPumpOn, value);
                    return;
                }

                UILogger.LogValue(UICommand.DegasPumpOn, value);
                if (_degasPumpOn != value)
                {
                    SetProperty(ref _degasPumpOn, value);
                    // The field already holds the new value when this write runs, so if the
                    // instrument call throws, the error is logged and displayed and the toggle
                    // keeps showing the new state.
                    ExceptionHandler.ExecuteLogAndDisplayException(() => _instrument.DegasPumpOn = DegasPumpOn, _logger);
                }
            }
        }

        public bool StandbyControlSupported
        {
            get
            {
                return InstrumentConfiguration.Instrument.Is220Type();
            }
        }

        public bool DegasOrStandByControlSupported
        {
            get
            {
                return (DegasControlSupported) || (StandbyControlSupported);
            }
        }

        /// <summary>
        /// Standby needs a 220-type instrument, an established home position and the activity
        /// manager to accept a non-automatic activity.
        /// </summary>
        private bool CanEnterStandby()
        {
            return (StandbyControlSupported) && (_instrumentStatus.IsHomeEstablished &&
                    CurrentActivityManager.CanBeginNonAutomaticActivity());
        }

        #region Level

        private string _loadLevel;
        public String LoadLevel
        {
            get
            {
                return _loadLevel;
            }
            set
            {
                SetProperty(ref _loadLevel, value);
            }
        }

        private string _runLevel;
        public String RunLevel
        {
            get
            {
                return _runLevel;
            }
            set
            {
                SetProperty(ref _runLevel, value);
            }
        }

        private string _minimumLevel;
        public String MinimumLevel
        {
            get
            {
                return _minimumLevel;
            }
            set
            {
                SetProperty(ref _minimumLevel, value);
            }
        }

        #endregion Level

        #region Temperature

        /// <summary>
        /// ShowWCSTemp is reset first so it is only true when the method has a non-zero offset.
        /// Example: setpoint 37.0 and offset 0.5 give WCSTemp "37.5" and the WCS value shown;
        /// offset 0 gives an empty WCSTemp and it stays hidden; no method gives N_A everywhere.
        /// </summary>
        private void UpdateMethodTemperatures()
        {
            ShowWCSTemp = false;

            if (_currentMethodManager.CurrentMethod == null)
            {
                this.SetpointTemp = N_A;
                this.MinTemp = N_A;
                this.MaxTemp = N_A;
                this.WCSTemp = N_A;
            }
            else
            {
                float setPointTemp = _currentMethodManager.CurrentMethod.TempSetpoint;
                this.SetpointTemp = String.Format("{0:N1}", setPointTemp);
                this.MinTemp = _currentMethodManager.CurrentMethod.MinRunningTemp.ToString("N1");
                this.MaxTemp = _currentMethodManager.CurrentMethod.MaxRunningTemp.ToString("N1");

                float offset = _currentMethodManager.CurrentMethod.ActualTempOffset;
                if (offset == 0)
                {
                    WCSTemp = String.Empty;
                }
                else
                {
                    WCSTemp = string.Format("{0:N1}", setPointTemp + offset);
                    ShowWCSTemp = true;
                }
            }
        }

        private string currentTemp;
        public String CurrentTemp
        {
            get
            {
                return currentTemp;
            }
            set
            {
                SetProperty(ref currentTemp, value);
            }
        }

        private string _setpointTemp;
        public String SetpointTemp
        {
            get
            {
                return _setpointTemp;
            }
            set
            {
                SetProperty(ref _setpointTemp, value);
            }
        }

        private string _tempMin;
        public String MinTemp
        {
            get
            {
                return _tempMin;
            }
            set
            {
                SetProperty(ref _tempMin, value);
            }
        }

        private string _tempMax;
        public String MaxTemp
        {
            get
            {
                return _tempMax;
            }
            set
            {
                SetProperty(ref _tempMax, value);
            }
        }

        private string _wcsTemp;
        public String WCSTemp
        {
            get
            {
                return _wcsTemp;
            }
            set
            {
                SetProperty(ref _wcsTemp, value);
            }
        }

        private bool _showWCSTemp;
        public bool ShowWCSTemp
        {
            get
            {
                return _showWCSTemp;
            }

            set
            {
                SetProperty(ref _showWCSTemp, value);
            }
        }

        #endregion Temperature

        public bool ShowDegasTime
        {
            get
            {
                return InstrumentConfiguration.Instrument.SupportsDegas();
            }
        }

        /// <summary>
        /// The custom format shows only the hours component (0 to 23), minutes and seconds; 1 h 5
        /// min 9 s shows "01:05:09" and a remaining time of 25 hours shows "01:00:00" because days
        /// are dropped.
        /// </summary>
        public String DegasTimeRemaining
        {
            get
            {
                return (_instrumentStatus.AcousticsConnected)
                    ? _degasManager.DegasTimeRemaining.ToString(@"hh\:mm\:ss")
                    : N_A;
            }
        }

        public bool HasFixedTransducer
        {
            get { return InstrumentConfiguration.Instrument_FixedTransducer; }
        }

        private bool _waterFlowControlEnabled;
        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the motion clause reads "not in motion, or a
        /// 220-type instrument that is filling", letting an active fill be stopped while moving.
        /// All other clauses must hold: acoustics connected, no method executing, no critical error
        /// and flow control enabled.
        /// </summary>
        private bool CanTurnWaterOff()
        {
            return (_instrumentStatus.AcousticsConnected)
                && (!(_instrumentStatus.InMotion) || InstrumentConfiguration.Instrument.Is220Type() && _filling)
                && (_instrumentStatus.CurrentMethodState.IsntExecuting() && !_instrumentStatus.CriticalError)
                && (_waterFlowControlEnabled);
        }

        /// <summary>
        /// Circulation is gated by exactly the same conditions as turning water off.
        /// </summary>
        private bool CanCirculate()
        {
            return CanTurnWaterOff();
        }

        /// <summary>
        /// Shared base for the fill and drain predicates: the turn-off conditions plus user
        /// permission to control the instrument and the instrument allowing a water state change.
        /// </summary>
        private bool OKToChangeWaterState()
        {
            return CanTurnWaterOff() && _permissionsManager.CanControlInstrument() && (_instrument.CanChangeWaterState());
        }

        /// <summary>
        /// Adds a connected motion subsystem, an established home position and the activity
        /// manager's consent on top of OKToChangeWaterState.
        /// </summary>
        private bool CanFillBath()
        {
            return ((OKToChangeWaterState()
                && (_instrumentStatus.MotionConnected.MotionSubsystemConnected())
                && (_instrumentStatus.IsHomeEstablished)
                && (_instrument.CanChangeWaterState())
                && !(_instrumentStatus.CriticalError))
                && CurrentActivityManager.CanBeginNonAutomaticActivity());
        }

        /// <summary>
        /// Same as filling the bath, but also refused while the overall system status is Error.
        /// </summary>
        private bool CanFillToLoad()
        {
            return (CanFillBath() && !(_systemStatusManager.SystemStatus == OkWarningError.Error));
        }

        private bool CanDrainBath()
        {
            return OKToChangeWaterState() && CurrentActivityManager.CanBeginNonAutomaticActivity();
        }

        private void FillToLoad()
        {
            UILogger.LogCommand(UICommand.FillToLoad);
            _waterControlCommands.FillToLoad(ActivityOrigin.UserUI);
        }

        private void FillBath()
        {
            UILogger.LogCommand(UICommand.Fill);
            _waterControlCommands.FillBath(ActivityOrigin.UserUI);
        }

        /// <summary>
        /// 230-type instruments always show "Fill"; other instruments show "Stop Fill" while
        /// auto-fill is running, so the same command then reads as a stop.
        /// </summary>
        public String FillBathText
        {
            get
            {
                if (InstrumentConfiguration.Instrument.Is230Type())
                    return "Fill";
                else if (_instrumentStatus.WaterFlowStatus == Taldarix.Common.WaterFlowState.Filling)
                    return "Stop Fill";
                else
                    return "Fill Tank";
            }
        }

        /// <summary>
        /// Checks run in order and the first true condition sets the text, explaining which gate of
        /// CanFillBath is currently failing; "Click to fill tank" is returned when none applies.
        /// </summary>
        public String FillBathTooltip
        {
            get
            {
                if (InstrumentConfiguration.Instrument.Is230Type())
                    return "Click to fill tank";
                else if (_instrumentStatus.CurrentMethodState.IsExecuting())
                    return "Cannot control fill while method executing";
                else if (_instrumentStatus.WaterFlowStatus == Taldarix.Common.WaterFlowState.Filling)
                    return "Click to stop auto-fill";
                else if (!InstrumentConfiguration.Water_AutoFillIsSupported)
                    return "Periodic fill is disabled in configuration";
                else if (!_instrumentStatus.AcousticsConnected)
                    return "Not connected to acoustics board";
                else if (_instrumentStatus.InMotion)
                    return "Cannot fill while instrument in motion";
                else if (_instrumentStatus.CriticalError)
                    return "Instrument has critical error";
                else if (!_waterFlowControlEnabled)
                    return "Water flow control has been disabled in Manfield";
                else if (!_permissionsManager.CanControlInstrument())
                    return "Login required";
                else if (!_instrument.CanChangeWaterState())
                    return "Instrument is busy with other water control";
                else if (!_instrumentStatus.MotionConnected.MotionSubsystemConnected())
                    return "Not connected to motion controller";
                else if (!_instrumentStatus.IsHomeEstablished)
                    return "Instrument has not been homed";

                return "Click to fill tank";
            }
        }

        private void DrainBath()
        {
            UILogger.LogCommand(UICommand.Drain);
            _waterControlCommands.DrainBath(ActivityOrigin.UserUI);
        }

        private void CirculateWater()
        {
            UILogger.LogCommand(UICommand.Circulate);
            _waterControlCommands.TryCirculateWater(true);
        }

        private void WaterFlowOff()
        {
            UILogger.LogCommand(UICommand.Off);
            _waterControlCommands.WaterFlowOff(true);
        }

        /// <summary>
        /// Runs as a CurrentActivityManager activity rather than directly, which is why
        /// CanEnterStandby asks that manager whether a non-automatic activity may begin.
        /// </summary>
        private void EnterStandBy()
        {
            UILogger.LogCommand(UICommand.EnterStandby);

            // Latches the current light curtain state before the move so a breach during the move
            // can be told apart from one already present.
            _instrumentStatus.LatchedLightCurtainCrossed = _instrumentStatus.LightCurtainCrossed;

            bool breachHappened = false;

            // Built as a Func<bool> for BeginActivityAsync; the wrapper logs and displays failures
            // but filters out user-cancelled motion through DontDisplayUserCancelledMotion.
            Func<bool> execute = () => ExceptionHandler.ExecuteLogAndDisplayException(() =>
            {
                try
                {
                    // Must put this in a lambda because it doesn't return.
                    _instrument.ExecuteMotion(() => _instrument.MoveTo(InstrumentLocation.Service));

                    //This is a gross way to find out if the light curtain was broken in the MoveTo() call above.
                    breachHappened = (_instrument.LastMoveResult == MoveResult.LightCurtainBreachStoppedMove);

                    _instrument.PurgeDegasPump();
                }
                catch (SonoLabMotionException e) when (e.MotionControllerError == MotionErrorType.LightCurtainBreach)
                {
                    breachHappened = true;
                }
                catch (Exception ex)
                {
                    throw ex;
                }

                // On a breach the user gets a non-modal message and the latch is refreshed to the
                // curtain's state after the move.
                if (breachHappened)
                {
                    StaticDialogBoxManager.ShowMessageNonModal("Motion Interrupted by Light Curtain Breach", "Unable to Enter Standby Mode");
                    _instrumentStatus.LatchedLightCurtainCrossed = _instrumentStatus.LightCurtainCrossed;
                }
            }, _logger,"SonoLab Error",LogAction.Error,ExceptionHandler.DontDisplayUserCancelledMotion);

            CurrentActivityManager.BeginActivityAsync(ActivityType.EnterStandby, ActivityOrigin.UserUI, execute);
        }

        /// <summary>
        /// These pass-throughs read live status each time they are read, so bindings only see
        /// changes when UpdateUI raises their notifications.
        /// </summary>
        public bool CanChangeWaterState => _instrument.CanChangeWaterState();
        public bool OverrideTemp => _instrumentStatus.OverrideTemp;
        public bool OverrideDegas => _instrumentStatus.OverrideDegas;
        public bool CriticalError => _instrumentStatus.CriticalError;
        public bool Enabled => _permissionsManager.CanControlInstrument();

        /// <summary>
        /// CurrentTemp is recomputed from status before its notification; the other properties are
        /// computed on read, so raising their names is enough. Commands use ?. because they are
        /// never created under the Evolution scheme.
        /// </summary>
        protected override void UpdateUI()
        {
            UpdateWaterTemperature(_instrumentStatus.CurrentWaterTemp);
            RaisePropertyChanged(nameof(CurrentTemp));
            RaisePropertyChanged(nameof(WaterFlowState));
            RaisePropertyChanged(nameof(DegasTimeRemaining));
            RaisePropertyChanged(nameof(CanChangeWaterState));
            RaisePropertyChanged(nameof(OverrideTemp));
            RaisePropertyChanged(nameof(OverrideDegas));
            RaisePropertyChanged(nameof(CriticalError));
            RaisePropertyChanged(nameof(CurrentLevel));
            RaisePropertyChanged(nameof(CurrentLevelTooltip));
            RaisePropertyChanged(nameof(FillBathText));
            RaisePropertyChanged(nameof(FillBathTooltip));
            RaisePropertyChanged(nameof(DegasControlEnabled));
            RaisePropertyChanged(nameof(Enabled));

            FillToLoadCommand?.RaiseCanExecuteChanged();
            FillBathCommand?.RaiseCanExecuteChanged();
            DrainBathCommand?.RaiseCanExecuteChanged();
            CirculateWaterCommand?.RaiseCanExecuteChanged();
            WaterFlowOffCommand?.RaiseCanExecuteChanged();
            EnterStandbyModeCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// A negative reading is shown as "???"; e.g. -1 gives "???" and 25.04 gives "25.0".
        /// </summary>
        private void UpdateWaterTemperature(float currentTemp)
        {
            CurrentTemp = currentTemp < 0 ? "???" : String.Format("{0:N1}", currentTemp); ;
        }

        #endregion Current States
    }
}
