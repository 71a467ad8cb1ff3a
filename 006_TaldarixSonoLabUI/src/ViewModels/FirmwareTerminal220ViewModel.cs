/*
 * Backs a terminal tab for an IInstrument220. The user types a command, or picks one from a fixed
 * menu, and sends it raw to the instrument. Each request and each response is added to a bounded
 * message log bound to the UI. A separate status query reads the instrument's status flags and
 * spreads them over one bindable boolean per flag. The send and query commands are enabled only
 * while the instrument status reports acoustics connected. ActivateTab subscribes to
 * connection-change events and DeactivateTab removes that subscription, so the two calls must
 * alternate.
 */
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Taldarix.SonoLab.UI.ViewModels
{
    /// <summary>
    /// One entry of the command menu. It pairs the literal text placed in the message box with a
    /// human-readable description, and ToString is what the menu displays.
    /// </summary>
    public class CommandInfo
    {
        private ControlCommands _cmd;

        /// <summary>
        /// The argument order is command, text, description. Only the text and the description ever
        /// reach the UI from this class.
        /// </summary>
        public CommandInfo (ControlCommands cmd, string txtToInsert, string description)
        {
            _cmd = cmd;
            Description = description;
            TextToInsert = txtToInsert;
        }

        /// <summary>
        /// Exec_FillInMessageCommand copies this into MessageText when the matching menu item is
        /// chosen. The command is not sent at that point.
        /// </summary>
        public string TextToInsert { get; set; }

        public string Description { get; private set; }

        public override string ToString ()
        {
            // {0,3} right-aligns the text in a field at least three characters wide. "GA" shows as
            // " GA (retrieve instrument status word)", while "SWC" fills the width exactly. Longer
            // text is not truncated.
            return string.Format ("{0,3} ({1})", TextToInsert, Description);
        }
    }

    public class FirmwareTerminal220ViewModel : ViewModelBase
    {
        /// <summary>
        /// This is the upper bound on log lines. AddMessageToTerminal removes the oldest lines once
        /// the count exceeds it, so adding a 101st line drops the first.
        /// </summary>
        private const int MAX_MESSAGES_TO_DISPLAY = 100;

        /// <summary>
        /// The terminal log, in display order, oldest line first. TerminalMessages and
        /// MessagesViewSource both expose this same instance, so trimming or clearing it shows
        /// through both.
        /// </summary>
        private ObservableCollection<string> _terminalMessages = new ObservableCollection<string> ();
        private string _messageText = string.Empty;
        private Dictionary<ControlCommands, string> _commonCommands = new Dictionary<ControlCommands, string> ();
        /// <summary>
        /// The menu entries, filled once by InitCommandList during construction. They are exposed
        /// both as CommandList and through CommandsViewSource.
        /// </summary>
        private ObservableCollection<CommandInfo> _commandInfo = new ObservableCollection<CommandInfo> ();
        /// <summary>
        /// A cached copy of the connection state, written by ActivateTab and by the
        /// connection-changed subscription. The CanExecute checks do not read it; they query
        /// _instrumentStatus directly.
        /// </summary>
        private bool _acousticConnectionStatus;

        /// <summary>
        /// The live source of AcousticsConnected, which gates both the send command and the query
        /// command.
        /// </summary>
        private IInstrumentStatus _instrumentStatus;
        /// <summary>
        /// Every instrument call in this class goes through this reference: the raw send, the
        /// status query and the DTR toggle.
        /// </summary>
        private IInstrument220 _instrument;

        /// <summary>
        /// Kept so DeactivateTab can remove exactly the subscription made by ActivateTab. Each
        /// ActivateTab call overwrites it.
        /// </summary>
        SubscriptionToken _statusAcousticsConnectedChanged;

        // Status flag properties
        private bool _isDTROn = false;
        /// <summary>
        /// These fields start false and stay false until the first status query succeeds. After
        /// that, UpdateInstrumentStatusUI sets every one of them from the returned flags.
        /// </summary>
        private bool _isSupplyValveOn = false;
        private bool _isWasteValveOn = false;
        private bool _isBypassValveOn = false;
        private bool _isUVOn = false;
        private bool _isSupplyReservoirEmpty = false;
        private bool _isWasteReservoirFull = false;
        private bool _isUVIntensityLow = false;
        private bool _isWaterPressureTooHigh = false;
        private bool _isWaterPressureTooLow = false;
        private bool _isHumidityHigh = false;
        private bool _isCabinetTempHigh = false;
        private bool _isCabinetTempLow = false;
        private bool _isFlowRateLow = false;
        private bool _isBathLow = false;
        private bool _isBathHigh = false;
        private bool _isWaterWorksShutDown = false;
        private bool _isWaterWorksDisabledByDTR = false;
        private bool _isPumpStarved = false;
        private bool _hasWaterWorksOverflow = false;
        private bool _hasDoorOrCoverOpenFault = false;
        private bool _hasWaterTank1Fault_Error = false;
        private bool _hasWaterTank2Fault_Error = false;
        private bool _isDegasPumpOff = false;
        private bool _isWaterLevelLow = false;
        private bool _isStopSwitchPressed = false;
        private bool _areMotorsDisabled = false;
        private bool _hasPowerBoardError = false;
        private bool _isWaterTempLow = false;
        private bool _isWaterTempHigh = false;
        private bool _isWaterNotDegassed = false;
        private bool _isWaterLevelHigh = false;
        private bool _isPowerBoardDisabledByDTR = false;
        private bool _hasInterlockFault = false;
        private bool _hasPowerBoardCommError = false;
        private bool _isTempUnregulated = false;
        private bool _hasTempControlFault = false;
        private bool _usingTempDefaultSetpoint = false;

        /// <summary>
        /// Constructor
        /// </summary>
        public FirmwareTerminal220ViewModel (IInstrumentStatus instrumentStatus, IInstrument220 instrument)
        {
            _instrumentStatus = instrumentStatus;
            _instrument = instrument;

            // This DTR subscription lives for the whole life of the view model. No token is kept
            // for it, and DeactivateTab does not remove it, unlike the connection subscription.
            _eventAggregator.GetEvent<StatusDTREnabledChanged> ().Subscribe (HandleDtrEnabledChanged);

			// Command handlers are created for each command to be handled
			SendMessageCommand = new DelegateCommand (Exec_SendMessageCommand, Can_SendMessageCommand);
            // Only Send and QueryStatus get CanExecute predicates. Clear, copy, toggle and fill-in
            // have none, so they stay enabled whether or not the instrument is connected.
            QueryStatusCommand = new DelegateCommand (Exec_QueryStatusCommand, Can_QueryStatusCommand);
            ClearTerminalCommand = new DelegateCommand (Exec_ClearTerminalCommand);
            CopyToClipboardCommand = new DelegateCommand (Exec_CopyToClipboardCommand);
            ToggleDTRCommand = new DelegateCommand<bool?> (Exec_ToggleDTRCommand);
            FillInMessageCommand = new DelegateCommand<MenuItem> (Exec_FillInMessageCommand);

            InitCommandList ();

            // Both view sources wrap the live collections rather than copies. Later additions,
            // trims and clears therefore show up through the views without rebuilding them.
            CommandsViewSource = new CollectionViewSource { Source = _commandInfo };
            MessagesViewSource = new CollectionViewSource { Source = _terminalMessages };
        }

        /// <summary>
        /// Builds the fixed menu table; entries appear in the order they are added here. To offer
        /// another command, add a line with its text and description. The enum value is stored on
        /// the entry but not shown.
        /// </summary>
        private void InitCommandList ()
        {
            _commandInfo.Add (new CommandInfo (ControlCommands.GetControllerStatus, "GA", "retrieve instrument status word"));
            _commandInfo.Add (new CommandInfo (ControlCommands.GetInternalBoardError, "GE", "retrieve internal board error flags"));
            _commandInfo.Add (new CommandInfo (ControlCommands.RFBoard_ErrorInt, "GR", "retrieve RF board error code"));
            _commandInfo.Add (new CommandInfo (ControlCommands.RFBoard_ErrorString, "GS", "retrieve RF board error string"));
            _commandInfo.Add (new CommandInfo (ControlCommands.GetCabinetHumidity, "HH", "retrieve cabinet humidity"));
            _commandInfo.Add (new CommandInfo (ControlCommands.GetWaterLevel, "HM", "retrieve current water level"));
            _commandInfo.Add (new CommandInfo (ControlCommands.GetWaterPressure, "HR", "retrieve current water pressure"));
            _commandInfo.Add (new CommandInfo (ControlCommands.GetSupplyStatus, "HS", "queries valve 1 state"));
            _commandInfo.Add (new CommandInfo (ControlCommands.GetCabinetTemperature, "HT", "retrieve cabinet temperature"));
            _commandInfo.Add (new CommandInfo (ControlCommands.GetWasteStatus, "HW", "queries valve 2 state"));
            _commandInfo.Add (new CommandInfo (ControlCommands.GetStatusCode, "IA", "retrieve instrument status flags"));
            _commandInfo.Add (new CommandInfo (ControlCommands.GetErrorCode, "IE", "retrieve instrument error number"));
            _commandInfo.Add (new CommandInfo (ControlCommands.GetDoorState, "LD", "queries door lock status"));
            _commandInfo.Add (new CommandInfo (ControlCommands.GetWasteCount, "NW", "queries valve 2 count"));
            _commandInfo.Add (new CommandInfo (ControlCommands.GetBathTemp, "RB", "retrieve current bath temperature"));
            _commandInfo.Add (new CommandInfo (ControlCommands.GetPower, "RW", "retrieves average incident power from the power board, in watts."));
            _commandInfo.Add (new CommandInfo (ControlCommands.GetCPB, "SWC", "retrieve current cycles-per-burst setting"));
            _commandInfo.Add (new CommandInfo (ControlCommands.GetDutyFactor, "SWD", "retrieve current duty factor setting"));
            _commandInfo.Add (new CommandInfo (ControlCommands.GetIntensity, "SWI", "retrieve current treatment intensity"));
            _commandInfo.Add (new CommandInfo (ControlCommands.GetPIP, "SWP", "retrieve current peak incident power setting"));
            _commandInfo.Add (new CommandInfo (ControlCommands.GetChillerSetpoint, "TCG", "queries temperature setpoint from chiller"));
            _commandInfo.Add (new CommandInfo (ControlCommands.GetUpperTempLimit, "TCH", "retrieves current maximum temperature"));
            _commandInfo.Add (new CommandInfo (ControlCommands.GetChillerRemoteControlState, "TCK", "queries chiller's remote-control state"));
            _commandInfo.Add (new CommandInfo (ControlCommands.GetLowerTempLimit, "TCN", "retrieves current minimum temperature"));
            _commandInfo.Add (new CommandInfo (ControlCommands.GetChillerStatus, "TCQ", "retrieves current chiller fault / on-off status"));
            _commandInfo.Add (new CommandInfo (ControlCommands.GetTempSetpoint, "TCS", "queries temperature setpoint from firmware"));
        }

        private void HandleDtrEnabledChanged (bool acousticsOn)
        {
            // IsDTROn is a databound property to the togglebutton in the UI. We set it when the DTR is turned on through the UI
            // As such, the only way for the property to get out of sync is when the actual state changes through events outside this viewmodel
            // For that case, we will update the ui state to reflect what it should be with the following line: IsDTROn = acousticsOn.
            // However, because what we are setting is a property that is databound to the actual ui control, the setter of the property
            // will end up causing the event handler (Exec_ToggleDTRCommand) to be executed!!!! That is why we are using the Invoke method
            // to set the property from the ui thread.
            UIHelpers.InvokeAsync (() =>
            {
				IsDTROn = acousticsOn;
            });
        }

		/// <summary>
		/// Each line is followed by a line break, so the copied text ends with one. For example, a
		/// log of "GA" and " =&gt; 5" copies as "GA\r\n =&gt; 5\r\n". An empty log copies an empty
		/// string.
		/// </summary>
		private void Exec_CopyToClipboardCommand ()
        {
            StringBuilder sb = new StringBuilder ();
            foreach (var s in _terminalMessages)
            {
                sb.AppendLine (s);
            }
            Clipboard.SetText (sb.ToString ());
        }

        private void Exec_ClearTerminalCommand ()
        {
            // ObservableCollection raises its own reset notification here, so the bound list
            // empties without an explicit property-change call.
            _terminalMessages.Clear ();
        }

        /// <summary>
        /// A three-state toggle can pass null. That case is ignored, so the instrument is not
        /// called.
        /// </summary>
        private void Exec_ToggleDTRCommand (bool? toggleOn)
        {
            if (toggleOn is null)
                return;

            try
            {
                // The cast is valid because null was ruled out above.
                _instrument.AllowAcoustics ((bool) toggleOn);
            }
            catch ( Exception e )
            {
                // Failures are logged to the terminal as the full exception text instead of
                // propagating. IsDTROn is left as the UI set it.
                AddMessageToTerminal (e.ToString ());
            }
        }

        private void Exec_SendMessageCommand ()
        {
            // The typed text is echoed before sending, so it appears in the log even if the send
            // fails.
            AddMessageToTerminal (MessageText);
            try
            {
                // The implicit conversion compiles only because IInstrument220 derives from
                // IInstrument. SendDirectMessage is called through the base interface.
                IInstrument generic220 = _instrument;
                String result = generic220.SendDirectMessage (MessageText, String.Empty);
                // The box is cleared only after a successful reply. On an exception the text stays
                // for a retry. Clearing it also re-runs CanExecute through the setter, which
                // disables Send until new text is typed.
                MessageText = string.Empty;
                // The " => " prefix marks a line as a response rather than an echoed request.
                AddMessageToTerminal (" => " + result);
            }
            catch ( Exception e )
            {
                AddMessageToTerminal (e.ToString ());
            }
        }

        /// <summary>
        /// Trimming means whitespace-only input keeps Send disabled: "  " trims to length 0, so
        /// this returns false. The connection test reads _instrumentStatus at call time.
        /// </summary>
        private bool Can_SendMessageCommand ()
        {
            bool hasText = MessageText.Trim ().Length > 0;
            return _instrumentStatus.AcousticsConnected && hasText;
        }

        public string MessageText
        {
            get
            {
                return _messageText;
            }
            set
            {
                // The value is stored only when the culture-sensitive string.Compare reports a
                // difference. The CanExecute refresh below runs on every assignment, so the Send
                // button follows the text as it is typed.
                if ( string.Compare (_messageText, value) != 0 )
                {
                    SetProperty (ref _messageText, value);
                }
                SendMessageCommand.RaiseCanExecuteChanged ();
            }
        }

        /// <summary>
        /// Precondition: the menu item's DataContext is a CommandInfo. Any other DataContext makes
        /// the cast throw, and a null DataContext leads to a null dereference on the next line. A
        /// null menu item is ignored.
        /// </summary>
        private void Exec_FillInMessageCommand (MenuItem m)
        {
            if ( m != null )
            {
                CommandInfo info = (CommandInfo) m.DataContext;
                // Assigning through the property rather than the field makes Send re-evaluate its
                // enabled state.
                MessageText = info.TextToInsert;
            }
        }

        private void Exec_QueryStatusCommand ()
        {
            // The log shows "IA", the same text as the menu entry for GetStatusCode. The call
            // itself goes through GetStatusCode, not SendDirectMessage.
            AddMessageToTerminal ("IA");
            try
            {
				Instrument220StatusFlags statusBits = _instrument.GetStatusCode ();
                // The raw flags are logged before the properties are updated, so the response
                // still appears if updating throws.
                AddMessageToTerminal (" => " + statusBits.StatusCodeAsBits ());
                UpdateInstrumentStatusUI (statusBits);
            }
            catch ( Exception e )
            {
                AddMessageToTerminal (e.ToString ());
            }
        }

        /// <summary>
        /// Each property is set from its own flag. A bit missing from the word sets its property to
        /// false, so every query fully replaces the previous state instead of adding to it. IsDTROn
        /// is not touched here.
        /// </summary>
        void UpdateInstrumentStatusUI (Instrument220StatusFlags flags)
        {
            IsSupplyValveOn = flags.HasFlag (Instrument220StatusFlags.SupplyValveOn);
            IsWasteValveOn = flags.HasFlag (Instrument220StatusFlags.WasteValveOn);
            IsBypassValveOn = flags.HasFlag (Instrument220StatusFlags.BypassValveOn);
            IsUVOn = flags.HasFlag (Instrument220StatusFlags.UVOn);
            IsSupplyReservoirEmpty = flags.HasFlag (Instrument220StatusFlags.SupplyReservoirEmpty);
            IsWasteReservoirFull = flags.HasFlag (Instrument220StatusFlags.WasteReservoirFull);
            IsUVIntensityLow = flags.HasFlag (Instrument220StatusFlags.UVIntensityLow);
            IsWaterPressureTooHigh = flags.HasFlag (Instrument220StatusFlags.WaterPressureTooHigh);
            IsWaterPressureTooLow = flags.HasFlag (Instrument220StatusFlags.WaterPressureTooLow);
            IsHumidityHigh = flags.HasFlag (Instrument220StatusFlags.HumidityHigh);
            IsCabinetTempHigh = flags.HasFlag (Instrument220StatusFlags.CabinetTempHigh);
            IsCabinetTempLow = flags.HasFlag (Instrument220StatusFlags.CabinetTempLow);
            IsFlowRateLow = flags.HasFlag (Instrument220StatusFlags.FlowRateLow);
            IsBathLow = flags.HasFlag (Instrument220StatusFlags.BathLow);
            IsBathHigh = flags.HasFlag (Instrument220StatusFlags.BathHigh);
            IsWaterWorksShutDown = flags.HasFlag (Instrument220StatusFlags.WaterWorksShutDown);
            IsWaterWorksDisabledByDTR = flags.HasFlag (Instrument220StatusFlags.WaterWorksDisabledByDTR);
            IsPumpStarved = flags.HasFlag (Instrument220StatusFlags.PumpIsStarved);
            HasWaterWorksOverflow = flags.HasFlag (Instrument220StatusFlags.WaterWorksOverflow);
            HasDoorOrCoverOpenFault = flags.HasFlag (Instrument220StatusFlags.DoorOrCoverOpenFault);
            HasWaterTank1Fault_Error = flags.HasFlag (Instrument220StatusFlags.waterTank1Fault_Error);
            HasWaterTank2Fault_Error = flags.HasFlag (Instrument220StatusFlags.waterTank2Fault_Error);
            IsDegasPumpOff = flags.HasFlag (Instrument220StatusFlags.degasPumpIsOff);
            IsWaterLevelLow = flags.HasFlag (Instrument220StatusFlags.waterLevelLow);
            IsStopSwitchPressed = flags.HasFlag (Instrument220StatusFlags.StopSwitchPressed);
            AreMotorsDisabled = flags.HasFlag (Instrument220StatusFlags.MotorsDisabled);
            HasPowerBoardError = flags.HasFlag (Instrument220StatusFlags.PowerBoardError);
            IsWaterTempLow = flags.HasFlag (Instrument220StatusFlags.waterTempLow);
            IsWaterTempHigh = flags.HasFlag (Instrument220StatusFlags.waterTempHigh);
            IsWaterNotDegassed = flags.HasFlag (Instrument220StatusFlags.waterNotDegassed);
            IsWaterLevelHigh = flags.HasFlag (Instrument220StatusFlags.waterLevelHigh);
            IsPowerBoardDisabledByDTR = flags.HasFlag (Instrument220StatusFlags.PowerBoardDisabledByDTR);
            HasInterlockFault = flags.HasFlag (Instrument220StatusFlags.interlockFault);
            // The property name and the field name use different prefixes (Is versus _has). This
            // pair must stay matched when either one is renamed.
            IsPowerBoardCommError = flags.HasFlag (Instrument220StatusFlags.PowerBoardCommError);
            IsTempUnregulated = flags.HasFlag (Instrument220StatusFlags.tempUnregulated);
            HasTempControlFault = flags.HasFlag (Instrument220StatusFlags.TempControlFault);
            UsingTempDefaultSetpoint = flags.HasFlag (Instrument220StatusFlags.tempDefaultSetpoint);
        }

        public bool IsDTROn
        {
            get
            {
                return _isDTROn;
            }
            set
            {
                SetProperty (ref _isDTROn, value);
            }
        }

        /// <summary>
        /// Like every status property that follows, this one is a notifying wrapper over its field.
        /// It is fed by UpdateInstrumentStatusUI and has no logic of its own.
        /// </summary>
        public bool IsSupplyValveOn
        {
            get
            {
                return _isSupplyValveOn;
            }
            set
            {
                SetProperty (ref _isSupplyValveOn, value);
            }
        }

        public bool IsWasteValveOn
        {
            get
            {
                return _isWasteValveOn;
            }
            set
            {
                SetProperty (ref _isWasteValveOn, value);
            }
        }

        public bool IsBypassValveOn
        {
            get
            {
                return _isBypassValveOn;
            }
            set
            {
                SetProperty (ref _isBypassValveOn, value);
            }
        }

        public bool IsUVOn
        {
            get
            {
                return _isUVOn;
            }
            set
            {
                SetProperty (ref _isUVOn, value);
            }
        }

        public bool IsSupplyReservoirEmpty
        {
            get
            {
                return _isSupplyReservoirEmpty;
            }
            set
            {
                SetProperty (ref _isSupplyReservoirEmpty, value);
            }
        }

        public bool IsWasteReservoirFull
        {
            get
            {
                return _isWasteReservoirFull;
            }
            set
            {
                SetProperty (ref _isWasteReservoirFull, value);
            }
        }

        public bool IsUVIntensityLow
        {
            get
            {
                return _isUVIntensityLow;
            }
            set
            {
                SetProperty (ref _isUVIntensityLow, value);
            }
        }

        public bool IsWaterPressureTooHigh
        {
            get
            {
                return _isWaterPressureTooHigh;
            }
            set
            {
                SetProperty (ref _isWaterPressureTooHigh, value);
            }
        }

        public bool IsWaterPressureTooLow
        {
            get
            {
                return _isWaterPressureTooLow;
            }
            set
            {
                SetProperty (ref _isWaterPressureTooLow, value);
            }
        }

        public bool IsHumidityHigh
        {
            get
            {
                return _isHumidityHigh;
            }
            set
            {
                SetProperty (ref _isHumidityHigh, value);
            }
        }

        public bool IsCabinetTempHigh
        {
            get
            {
                return _isCabinetTempHigh;
            }
            set
            {
                SetProperty (ref _isCabinetTempHigh, value);
            }
        }

        public bool IsCabinetTempLow
        {
            get
            {
                return _isCabinetTempLow;
            }
            set
            {
                SetProperty (ref _isCabinetTempLow, value);
            }
        }

        public bool IsFlowRateLow
        {
            get
            {
                return _isFlowRateLow;
            }
            set
            {
                SetProperty (ref _isFlowRateLow, value);
            }
        }

        public bool IsBathLow
        {
            get
            {
                return _isBathLow;
            }
            set
            {
                SetProperty (ref _isBathLow, value);
            }
        }

        public bool IsBathHigh
        {
            get
            {
                return _isBathHigh;
            }
            set
            {
                SetProperty (ref _isBathHigh, value);
            }
        }

        public bool IsWaterWorksShutDown
        {
            get
            {
                return _isWaterWorksShutDown;
            }
            set
            {
                SetProperty (ref _isWaterWorksShutDown, value);
            }
        }

        public bool IsWaterWorksDisabledByDTR
        {
            get
            {
                return _isWaterWorksDisabledByDTR;
            }
            set
            {
                SetProperty (ref _isWaterWorksDisabledByDTR, value);
            }
        }

        public bool IsPumpStarved
        {
            get
            {
                return _isPumpStarved;
            }
            set
            {
                SetProperty (ref _isPumpStarved, value);
            }
        }

        public bool HasWaterWorksOverflow
        {
            get
            {
                return _hasWaterWorksOverflow;
            }
            set
            {
                SetProperty (ref _hasWaterWorksOverflow, value);
            }
        }

        public bool HasDoorOrCoverOpenFault
        {
            get
            {
                return _hasDoorOrCoverOpenFault;
            }
            set
            {
                SetProperty (ref _hasDoorOrCoverOpenFault, value);
            }
        }

        public bool HasWaterTank1Fault_Error
        {
            get
            {
                return _hasWaterTank1Fault_Error;
            }
            set
            {
                SetProperty (ref _hasWaterTank1Fault_Error, value);
            }
        }

        public bool HasWaterTank2Fault_Error
        {
            get
            {
                return _hasWaterTank2Fault_Error;
            }
            set
            {
                SetProperty (ref _hasWaterTank2Fault_Error, value);
            }
        }

        public bool IsDegasPumpOff
        {
            get
            {
                return _isDegasPumpOff;
            }
            set
            {
                SetProperty (ref _isDegasPumpOff, value);
            }
        }

        public bool IsWaterLevelLow
        {
            get
            {
                return _isWaterLevelLow;
            }
            set
            {
                SetProperty (ref _isWaterLevelLow, value);
            }
        }

        public bool IsStopSwitchPressed
        {
            get
            {
                return _isStopSwitchPressed;
            }
            set
            {
                SetProperty (ref _isStopSwitchPressed, value);
            }
        }

        public bool AreMotorsDisabled
        {
            get
            {
                return _areMotorsDisabled;
            }
            set
            {
                SetProperty (ref _areMotorsDisabled, value);
            }
        }

        public bool HasPowerBoardError
        {
            get
            {
                return _hasPowerBoardError;
            }
            set
            {
                SetProperty (ref _hasPowerBoardError, value);
            }
        }

        public bool IsWaterTempLow
        {
            get
            {
                return _isWaterTempLow;
            }
            set
            {
                SetProperty (ref _isWaterTempLow, value);
            }
        }

        public bool IsWaterTempHigh
        {
            get
            {
                return _isWaterTempHigh;
            }
            set
            {
                SetProperty (ref _isWaterTempHigh, value);
            }
        }

        public bool IsWaterNotDegassed
        {
            get
            {
                return _isWaterNotDegassed;
            }
            set
            {
                SetProperty (ref _isWaterNotDegassed, value);
            }
        }

        public bool IsWaterLevelHigh
        {
            get
            {
                return _isWaterLevelHigh;
            }
            set
            {
                SetProperty (ref _isWaterLevelHigh, value);
            }
        }

        public bool IsPowerBoardDisabledByDTR
        {
            get
            {
                return _isPowerBoardDisabledByDTR;
            }
            set
            {
                SetProperty (ref _isPowerBoardDisabledByDTR, value);
            }
        }

        public bool HasInterlockFault
        {
            get
            {
                return _hasInterlockFault;
            }
            set
            {
                SetProperty (ref _hasInterlockFault, value);
            }
        }

        /// <summary>
        /// Backed by _hasPowerBoardCommError, not a field with an Is prefix.
        /// </summary>
        public bool IsPowerBoardCommError
        {
            get
            {
                return _hasPowerBoardCommError;
            }
            set
            {
                SetProperty (ref _hasPowerBoardCommError, value);
            }
        }

        public bool IsTempUnregulated
        {
            get
            {
                return _isTempUnregulated;
            }
            set
            {
                SetProperty (ref _isTempUnregulated, value);
            }
        }

        public bool HasTempControlFault
        {
            get
            {
                return _hasTempControlFault;
            }
            set
            {
                SetProperty (ref _hasTempControlFault, value);
            }
        }

        public bool UsingTempDefaultSetpoint
        {
            get
            {
                return _usingTempDefaultSetpoint;
            }
            set
            {
                SetProperty (ref _usingTempDefaultSetpoint, value);
            }
        }

        /// <summary>
        /// This is the same connection gate as Send, without the text check. A status query needs
        /// no typed input.
        /// </summary>
        private bool Can_QueryStatusCommand ()
        {
            return _instrumentStatus.AcousticsConnected;
	    }

        /// <summary>
        /// Appends the line, then trims from the front until the limit is met. With 100 lines
        /// present, adding one makes 101 and removes index 0, leaving 100. The while loop also
        /// brings the log back within the limit if it was already over it.
        /// </summary>
        private void AddMessageToTerminal (string message)
        {
            _terminalMessages.Add (message);

            while ( _terminalMessages.Count > MAX_MESSAGES_TO_DISPLAY )
            {
                _terminalMessages.RemoveAt (0);
            }
            // The collection already raises its own add and remove notifications. This extra
            // notification is for bindings to the TerminalMessages property itself.
            RaisePropertyChanged ("TerminalMessages");

        }

        public bool ShowTimestamps { get; set; }

		public DelegateCommand QueryStatusCommand { get; }

		public DelegateCommand ClearTerminalCommand { get; }

		public DelegateCommand CopyToClipboardCommand { get; }

		public DelegateCommand SendMessageCommand { get; }

        public DelegateCommand<bool?> ToggleDTRCommand { get; }

        public DelegateCommand<MenuItem> FillInMessageCommand { get; }

        /// <summary>
        /// Exposes the same collection instance as _terminalMessages, not a copy.
        /// </summary>
        public ObservableCollection<string> TerminalMessages => _terminalMessages;
		
		public ObservableCollection <CommandInfo> CommandList => _commandInfo;

        public CollectionViewSource MessagesViewSource { get; set; }
		
		public CollectionViewSource CommandsViewSource { get; set; }

		/// <summary>
		/// Storing the value alone would not update the buttons, because the CanExecute methods
		/// read _instrumentStatus. The two refresh calls are what let a connection change reach the
		/// Send and Query buttons.
		/// </summary>
		public bool AcousticConnectionStatus
		{
			get
			{
				return _acousticConnectionStatus;
			}
			set
			{
				SetProperty(ref _acousticConnectionStatus, value);
				SendMessageCommand.RaiseCanExecuteChanged();
				QueryStatusCommand.RaiseCanExecuteChanged();
			}
		}

        public void ActivateTab()
        {
            // The current state is read before subscribing, so the tab is correct even if no
            // connection event ever arrives.
            AcousticConnectionStatus = _instrumentStatus.AcousticsConnected;
            // UIThread makes Prism run the handler on the UI thread, so the setter's CanExecute
            // refreshes happen there. keepSubscriberReferenceAlive makes the aggregator hold a
            // strong reference. Until DeactivateTab runs, the view model therefore stays reachable
            // and keeps receiving events. Calling this again without deactivating adds a second
            // subscription and loses the first token.
            _statusAcousticsConnectedChanged = _eventAggregator.GetEvent<StatusAcousticsConnectedChanged>().Subscribe(connection => AcousticConnectionStatus = connection, ThreadOption.UIThread, keepSubscriberReferenceAlive: true);
            SendMessageCommand.RaiseCanExecuteChanged();
            QueryStatusCommand.RaiseCanExecuteChanged();
        }

        public void DeactivateTab()
        {
            // Removes the subscription by the token stored in ActivateTab. The DTR subscription
            // made in the constructor stays in place.
            _eventAggregator.GetEvent<StatusAcousticsConnectedChanged>().Unsubscribe(_statusAcousticsConnectedChanged);
        }
    }
}
