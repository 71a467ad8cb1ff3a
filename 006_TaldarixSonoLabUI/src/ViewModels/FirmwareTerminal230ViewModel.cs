/*
 * Drives an engineering terminal for the 230 instrument: typed or picked GET/SET commands are sent
 * through IInstrument.SendDirectMessage, and the command and its reply are echoed into a capped
 * message list and written to two logs. Status and error words arrive either from aggregator
 * events while the tab is active with auto refresh on, or from a manual read; they are decoded
 * into the StatusBits and ErrorBits flag lists built once in the constructor. ActivateTab must be
 * paired with DeactivateTab, because the subscription tokens stored by the first are released by
 * the second. The first activation also warns the user, starts a parameter backup in the
 * background and reads the initial status, error and flag words.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;

using Unity;

using Prism.Commands;
using Prism.Events;

using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;


namespace Taldarix.SonoLab.UI.ViewModels
{
    /// <summary>
    /// View Model for the Instrument 230 Firmware Terminal. Provides ability to implement the 230 Instrument Firmware Protocol,
    /// which allows users to interact with the instrument firmware using a GUI user interface with direct commands and
    /// parameters rather than using the emulator and creating instrument methods.
    /// </summary>
    public class FirmwareTerminal230ViewModel : ViewModelBase
    {
        /// <summary>
        /// Cap on TerminalMessages; AddMessageToTerminal drops the oldest entries beyond this
        /// count.
        /// </summary>
        private const int MAX_MESSAGES_TO_DISPLAY = 100;    // Max number of messages to display on the Terminal screen

        // Firmware terminal commands
        private const string SET_COMMAND_PREFIX = "SET ";
        private const string GET_COMMAND_PREFIX = "GET ";

        /// <summary>
        /// Relative path, so it is resolved against the process working directory; it lists the
        /// parameter names that the backup saves.
        /// </summary>
        private const string TERMINAL_PARM_DEF_FILE = "Terminal230ParametersToBackup.txt";
        /// <summary>
        /// Static, so every instance writes to the same terminal log; LogMessage fetches it again
        /// by TERMINAL_LOGGER if it is null.
        /// </summary>
        private static ILogger _terminalLog = LoggerManager.GetLogger("EngineeringTerminalLog");
        private const string TERMINAL_LOGGER = "EngineeringTerminalLog";    // Logger name used for System log

        private readonly ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// Used to send direct messages, read the model name for the backup file name, and cast to
        /// IInstrument230 for LGQ.
        /// </summary>
        private readonly IInstrument _instrument;
        /// <summary>
        /// Source of the connection state and of the cached board status and error words used on
        /// manual refresh.
        /// </summary>
        private readonly IInstrumentStatus _instrumentStatus;
        /// <summary>
        /// Used only to resolve IInstrument230 when a backup runs.
        /// </summary>
        private readonly IUnityContainer _container;

        /// <summary>
        /// Set by ActivateTab and cleared by DeactivateTab; the status and error event handlers do
        /// nothing while it is false.
        /// </summary>
        private bool _tabIsActive = false;
        /// <summary>
        /// Once set, later activations skip the caution dialog, the backup and the initial status
        /// read.
        /// </summary>
        private bool _firstTimeTabIsActivated = false;


        // Conversion of 230 instrument status and error words to useable values
        private readonly IEnumerable<Acoustic230Status> _acoustic230Status = Enum.GetValues(typeof(Acoustic230Status)).OfType<Acoustic230Status>();
        private readonly IEnumerable<Acoustic230Errors> _acoustic230Errors = Enum.GetValues(typeof(Acoustic230Errors)).OfType<Acoustic230Errors>();


        // Common get backup commands
        private readonly List<Acoustic230Commands> _commonGetCommands = new List<Acoustic230Commands>() 
        {   
            Acoustic230Commands.REV,
            Acoustic230Commands.SU,
            Acoustic230Commands.SN,
            Acoustic230Commands.MHWFWI0,
            Acoustic230Commands.CF,
            // no such 230 parameter: Acoustic230Commands.Max_Pressure_Value_Hz,
            // no such 230 parameter: Acoustic230Commands.Max_Pressure_Value_kHz,
            // no such 230 parameter: Acoustic230Commands.Max_Pressure_Value_MHz,
            Acoustic230Commands.RBL,
            Acoustic230Commands.PMN,
            Acoustic230Commands.RTFLG,
            // no such 230 parameter: Acoustic230Commands.Transducer_Position_Count,
            // no such 230 parameter: Acoustic230Commands.Vessel_Position_Count,
            Acoustic230Commands.CWLFLG,
            // no such 230 parameter: Acoustic230Commands.Max_Treatment_Time_sec,
            // no such 230 parameter: Acoustic230Commands.Max_Treatment_Time_min,
            // no such 230 parameter: Acoustic230Commands.Max_Treatment_Time_hr,
            // no such 230 parameter: Acoustic230Commands.Treatment_Monitor_Flag_Bits,
            // no such 230 parameter: Acoustic230Commands.Water_Removal_Rate,
            // no such 230 parameter: Acoustic230Commands.Manual_Water_Removal_Rate,
            // no such 230 parameter: Acoustic230Commands.Control_Water_Level_switch_debounce_in_msec,
            // no such 230 parameter: Acoustic230Commands.Control_Water_Level_out_on_time_in_msec,
            // no such 230 parameter: Acoustic230Commands.Max_Frequency_Hz,
            // no such 230 parameter: Acoustic230Commands.Min_Frequency_Hz,
            // no such 230 parameter: Acoustic230Commands.Max_Frequency_kHz,
            // no such 230 parameter: Acoustic230Commands.Min_Frequency_kHz,
            // no such 230 parameter: Acoustic230Commands.Max_Frequency_MHz,
            // no such 230 parameter: Acoustic230Commands.Min_Frequency_MHz
        };


        /// <summary>
        /// Writes each message twice, to the general logger and to the terminal log, with a
        /// "Terminal230: " prefix so terminal entries can be picked out of the general log.
        /// </summary>
        private void LogMessage(string logMsg, LogAction logAction = LogAction.Info)
        {
            if (_terminalLog == null)
                _terminalLog = LoggerManager.GetLogger(TERMINAL_LOGGER);

            var msg = $"Terminal230: {logMsg}";
            _logger.Log(logAction, msg);
            _terminalLog.Log(logAction, msg);
        }

        /// <summary>
        /// Called once from the constructor. The status and error filters here match the ones in
        /// ParseStatusBits and ParseErrorBits, so each flag those methods look up has one entry
        /// here.
        /// </summary>
        private void CreateAndPopulateControls()
        {
            foreach (var cmd in _commonGetCommands)
            {
                // Each entry keeps the numeric command value as text (its GUID), the enum name and
                // the description, which Command230Info combines into the dropdown text.
                CommonCommands.Add(new Command230Info(((int)cmd).ToString(), Enum.GetName(typeof(Acoustic230Commands), cmd), cmd.ToDescription()));
            }

            foreach (var stat in _acoustic230Status.Where(stat => stat != Acoustic230Status.StatusDefault && !stat.HideInTerminal()))
            {
                StatusBits.Add(new Instrument230BitFlags(stat.ToString(), (UInt64)stat, false));
            }

            foreach (var err in _acoustic230Errors.Where(err => err != Acoustic230Errors.None && !err.HideInTerminal()))
            {
                ErrorBits.Add(new Instrument230BitFlags(err.ToString(), (UInt64)err, false));
            }
        }

        /// <summary>
        /// Event callback; it only updates the display when the tab is visible and auto refresh is
        /// on, and it routes the work through UIHelpers.Invoke.
        /// </summary>
        private void HandleStatusBoardStatus230Changed(UInt64 boardStatus)
        {
            if (_tabIsActive && AutoRefreshOn)
            {
                UIHelpers.Invoke(() => ProcessStatusWord(boardStatus));
            }
        }

        /// <summary>
        /// Same gating as the status handler, applied to the error word.
        /// </summary>
        private void HandleStatusBoardErrors230Changed(UInt64 boardErrors)
        {
            if (_tabIsActive && AutoRefreshOn)
            {
                UIHelpers.Invoke(() => ProcessErrorsWord(boardErrors));
            }
        }

        /// <summary>
        /// Commands displayed in the Common commands dropdown.
        /// </summary>
        public ObservableCollection<Command230Info> CommonCommands { get; set; } = new ObservableCollection<Command230Info>();


        /// <summary>
        /// Status bit flag information for Instrument 230
        /// </summary>
        public ObservableCollection<Instrument230BitFlags> StatusBits { get; set; } = new ObservableCollection<Instrument230BitFlags>();

        /// <summary>
        /// Error bit flag information for Instrument 230
        /// </summary>
        public ObservableCollection<Instrument230BitFlags> ErrorBits { get; set; } = new ObservableCollection<Instrument230BitFlags>();

        #region Command Handling

        /// <summary>
        /// Enabled state comes from Can_SendMessage and is re-queried whenever MessageText or
        /// MessageParameter changes.
        /// </summary>
        public DelegateCommand SendMessageCommand { get; }

        private string _messageText;

        /// <summary>
        /// User input text message specifying command to send to instrument.
        /// </summary>
        public string MessageText
        {
            get => _messageText;
            set
            {
                // Leading spaces are removed so the prefix checks still match; trailing spaces
                // stay until SendMessage trims them.
                value = value.TrimStart();
                // Skips notifications when the text is unchanged.
                if (String.Compare(_messageText, value) != 0)
                {
                    // Set before the text itself, and case-insensitive, so typing "set 12" shows
                    // the parameter box.
                    MessageParameterVisible = value.ToUpper().StartsWith(SET_COMMAND_PREFIX);
                    SetProperty(ref _messageText, value);
                    SendMessageCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public bool _messageParameterVisible;

        /// <summary>
        /// Indicate whether the message parameter entry control is visible
        /// </summary>
        public bool MessageParameterVisible
        {
            get => _messageParameterVisible;
            set => SetProperty(ref _messageParameterVisible, value);
        }

        private string _messageParameter;

        /// <summary>
        /// Input parameter for User input text message command specifying value associated with command to send to instrument.
        /// </summary>
        public string MessageParameter
        {
            get => _messageParameter;
            set
            {
                // Trimmed at both ends, so a parameter of only spaces becomes empty and
                // Can_SendMessage rejects it.
                value = value.Trim();
                if (String.Compare(_messageParameter, value) != 0)
                { 
                    SetProperty(ref _messageParameter, value);
                    SendMessageCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Common command selected by the user
        /// </summary>
        public Command230Info SelectedCommonCommand { get; set; }

        #endregion


        /// <summary>
        /// Converts status bit flag information from UINT64 (of 16 hex digits) to text
        /// </summary>
        public string StatusWordHexValue { get; set; }

        /// <summary>
        /// Converts error bit flag information from UINT64 (of 16 hex digits) to text
        /// </summary>
        public string ErrorWordHexValue { get; set; }


        // Additional Diagnostics

        /// <summary>
        /// Converts flags for handling "Run Treatment" command bits decimal value to binary
        /// </summary>
        public string RunTreatmentFlagsBits { get; set; }

        /// <summary>
        /// Converts flags for handling "Run Treatment" command bits decimal value to hex
        /// </summary>
        public string RunTreatmentFlagsHex { get; set; }

        /// <summary>
        /// Converts flags for handling "Control Water Level" command bits decimal value to binary
        /// </summary>
        public string ControlWaterLevelFlagsBits { get; set; }

        /// <summary>
        /// Converts flags for handling "Control Water Level" command bits  decimal value to hex
        /// </summary>
        public string ControlWaterLevelFlagsHex { get; set; }

        
        /// <summary>
        /// ViewSource object for Instrument 230 Messages collection
        /// </summary>
        public CollectionViewSource MessagesViewSource { get; set; }

        /// <summary>
        /// Backing list shared by MessagesViewSource, the copy and clear commands and
        /// AddMessageToTerminal.
        /// </summary>
        private ObservableCollection<string> _terminalMessages = new ObservableCollection<string>();

        /// <summary>
        /// Linkage collection for terminal messages. Messages are added into the individual textblocks in the view
        /// </summary>
        public ObservableCollection<string> TerminalMessages
        {
            get => _terminalMessages;
        }


        /// <summary>
        /// Command to send message to instrument via firmware terminal.
        /// </summary>
        private void SendMessage()
        {
            var message = MessageText;
            string strMessageCmd;
            string parameterValue = string.Empty;

            // A dropdown pick is only recognised while the text still equals the command's
            // ToString(); once the user edits the text, it is handled as a typed command.
            if (SelectedCommonCommand != null && MessageText == SelectedCommonCommand.ToString())
            {
                message = SelectedCommonCommand.GetCmd;
                // GetCmd is "GET " plus the GUID, so removing the prefix leaves the GUID, e.g.
                // "GET 17" gives "17".
                strMessageCmd = message.TrimEnd().Substring(GET_COMMAND_PREFIX.Length);
            }
            else
            {
                // Both prefixes are four characters, so this strips "GET " as well as "SET ": "SET
                // 17" and "GET 17" both give "17".
                strMessageCmd = message.TrimEnd().Substring(SET_COMMAND_PREFIX.Length);

                // The parameter is only appended and sent when the SET prefix made its entry box
                // visible.
                if (MessageParameterVisible)
                {
                    message += " " + MessageParameter;
                    parameterValue = MessageParameter;
                }
            }
            AddMessageToTerminal(message);

            // Now send the message to the instrument
            try
            {
                // "N/A" is only for the log line; the instrument is sent the empty string.
                var param = string.IsNullOrEmpty(parameterValue) ? "N/A" : parameterValue;
                LogMessage($"Sending Terminal command: {message} [Guid={strMessageCmd}, Parameter={param}]");

                var response = _instrument.SendDirectMessage(strMessageCmd, parameterValue);

                // if value expected back is on board status/error word or a simple value, try to format value appropriately
                if (string.IsNullOrEmpty(parameterValue))
                {
                    if (response.All(char.IsNumber))
                    {
                        // Adds a hex form padded to at least eight digits, e.g. "255" becomes "255
                        // (0x000000FF)".
                        response = $"{response} (0x{Convert.ToInt64(response):X8})";
                    }
                }

                LogMessage($"Terminal command response: {response}");
                AddMessageToTerminal($" => {response}"); 

            } 
            catch(Exception ex)
            {
                // The full exception text goes into the terminal list so the user sees why the
                // command failed.
                AddMessageToTerminal(ex.ToString());
                LogMessage($"Terminal command failed:{Environment.NewLine}{ex}");
            }
        }

        private void AddMessageToTerminal(string message)
        {
            _terminalMessages.Add(message);
            // After the 101st message, the oldest line is removed, so the list holds the latest
            // 100.
            while (_terminalMessages.Count > MAX_MESSAGES_TO_DISPLAY)
            {
                _terminalMessages.RemoveAt(0);
            }

            RaisePropertyChanged("TerminalMessages");
        }

        public DelegateCommand GetStatusCommand { get; }

        public DelegateCommand GetFlagsCommand { get; }

        public DelegateCommand ClearTerminalCommand { get; }

        /// <summary>
        /// Command to copy terminal messages to clipboard.
        /// </summary>
        private void CopyToClipboard()
        {
            StringBuilder sb = new StringBuilder();
            foreach (string msg in _terminalMessages)
            {
                sb.AppendLine(msg);
            }
            // Each message becomes one line of the copied text, in display order.
            System.Windows.Clipboard.SetText(sb.ToString());
        }

        /// <summary>
        /// Command to clear all messages from terminal.
        /// </summary>
        private void ClearTerminal()
        {
            _terminalMessages.Clear();
        }

        public DelegateCommand CopyToClipboardCommand { get; }

        /// <summary>
        /// The send command is enabled only with acoustics connected, a GET or SET prefix, more
        /// than four characters after trimming (so "GET 5" passes, "GET" does not), and a parameter
        /// whenever one is shown.
        /// </summary>
        private bool Can_SendMessage()
        {
            var isAcousticsConnected = _instrumentStatus.AcousticsConnected;
            var isValidLength = MessageText != null && MessageText.Trim().Length > 4;
            var isSetCommand = isValidLength && (MessageText.ToUpper().StartsWith(SET_COMMAND_PREFIX) || MessageText.ToUpper().StartsWith(GET_COMMAND_PREFIX));
            var isParamRequired = MessageParameterVisible ? MessageParameter != null && MessageParameter.Trim().Length > 0 : true;

            var isValid = isAcousticsConnected && isValidLength && isSetCommand && isParamRequired;

            return isValid;
        }

        /// <summary>
        /// Manual status reads are disabled while auto refresh keeps the display current.
        /// </summary>
        private bool Can_GetStatus()
        {
            return !AutoRefreshOn;
        }

        private void GetStatus()
        {
             // Uses the words already cached in IInstrumentStatus; nothing is sent to the
             // instrument.
             ProcessStatusWord(_instrumentStatus.BoardStatus);
             ProcessErrorsWord(_instrumentStatus.BoardErrors);
        }

        private void ProcessStatusWord(UInt64 statusWord)
        {
            // Formats as 16 zero-padded hex digits, e.g. 5 becomes "[0x0000000000000005]".
            StatusWordHexValue = $"[0x{statusWord:X16}]";
            ParseStatusBits(statusWord);
            RaisePropertyChanged("StatusWordHexValue");
            RaisePropertyChanged("StatusBits");
        }

        private void ParseStatusBits(UInt64 boardStatus)
        {
            // The raw word is cast to the flags enum so HasFlag can test each defined flag against
            // it.
            var status = (Acoustic230Status)boardStatus;

            foreach(var stat in _acoustic230Status.Where(stat => stat != Acoustic230Status.StatusDefault && !stat.HideInTerminal()))
            {
                var stattype = (UInt64)stat;
                var bitSet = StatusBits.Where(statBits => statBits.ID == stattype).SingleOrDefault();
                // HasFlag is true only when every bit of the flag value is set in the word.
                bitSet.Value = status.HasFlag(stat);
            }
         }

        private void ProcessErrorsWord(UInt64 errorsWord)
        {
            // Same 16-digit hex format as the status word.
            ErrorWordHexValue = $"[0x{errorsWord:X16}]";
            ParseErrorBits(errorsWord);
            RaisePropertyChanged("ErrorWordHexValue");
            RaisePropertyChanged("ErrorBits");
        }

        private void ParseErrorBits(UInt64 boardErrors)
        {
            var errors = (Acoustic230Errors) boardErrors;

            foreach(var error in _acoustic230Errors.Where(err => err != Acoustic230Errors.None && !err.HideInTerminal()))
            {
                var errorType = (UInt64)error;
                var bitSet = ErrorBits.Where(errBits => errBits.ID == errorType).SingleOrDefault();
                // Updates the existing entry rather than rebuilding the list, so bound controls
                // keep their items.
                bitSet.Value = errors.HasFlag(error);
            }
        }

        /// <summary>
        /// Sends two direct GET requests, for the RTFLG and CWLFLG values, and shows each reply in
        /// binary and hex. A reply that Convert.ToUInt32 cannot parse throws to the caller, which
        /// logs it.
        /// </summary>
        private void GetFlags()
        {
            // Run Treatment Flags
            var cmdGUID = Convert.ToString((int)Acoustic230Commands.RTFLG);
            var response = Convert.ToUInt32(_instrument.SendDirectMessage(cmdGUID, ""));

            // Formats the reply over 32 bits with " | " as the separator, via the Conversions
            // helper.
            var result = Conversions.ConvertToBinaryString(response, false, " | ", 32);
            RunTreatmentFlagsBits = result;
            // Eight hex digits cover the full 32-bit value, e.g. 10 becomes "0x0000000A".
            RunTreatmentFlagsHex = $"0x{response:X8}";

            // Control Water Level Flags
            cmdGUID = Convert.ToString((int)Acoustic230Commands.CWLFLG);
            var respWaterLevel = Convert.ToUInt32(_instrument.SendDirectMessage(cmdGUID, ""));

            result = Conversions.ConvertToBinaryString(respWaterLevel, false, " | ", 32);
            ControlWaterLevelFlagsBits = result;
            ControlWaterLevelFlagsHex = $"0x{respWaterLevel:X8}";


            // The flag properties are plain auto-properties, so the view only sees new values
            // through these explicit notifications.
            RaisePropertyChanged("RunTreatmentFlagsBits");
            RaisePropertyChanged("RunTreatmentFlagsHex");
            RaisePropertyChanged("ControlWaterLevelFlagsBits");
            RaisePropertyChanged("ControlWaterLevelFlagsHex");
        }

        protected override void UpdateUI()
        {
            // Only the busy indicator is refreshed here.
            RaisePropertyChanged("IsBusy");
        }

        /// <summary>
        /// Dropdown item for one common command; its ToString() doubles as the text SendMessage
        /// matches against.
        /// </summary>
        public class Command230Info
        {
            public string CmdGUID { get; set; }
            public string Cmd { get; set; }
            public string Name { get; set; }

            public string GetCmd { get; private set; }

            public Command230Info(string cmdGUID, string cmd, string name)
            {
                CmdGUID = cmdGUID;
                Cmd = cmd;
                Name = name;
                // Precomputed GET request for this command, e.g. "GET 17" when CmdGUID is "17".
                GetCmd = GET_COMMAND_PREFIX + cmdGUID;
            }

            public override string ToString()
            {
                // For CmdGUID "17" and Cmd "REV" this gives "GET 17 (REV): " followed by the
                // description.
                return GET_COMMAND_PREFIX + CmdGUID + " (" + this.Cmd + "): " + this.Name;
            }
        }

        #region Backup Instrument Values

        public void BackupParametersForTerminal()
        {
            // Shown before the background work starts, so the notice appears before any read
            // happens.
            StaticDialogBoxManager.ShowMessage("Please wait while an instrument backup takes place.", String.Empty);
            LogMessage("Backing up instrument parameters");

            Task.Run(() =>
            {
                UIHelpers.UseWaitCursor(() =>
                {
                    DoBusy(() =>
                    {
                        var parametersToBackup = new List<string>();
                        // Skips blank lines and lines whose first character is "#"; an indented
                        // "#" line is kept as a parameter name.
                        foreach (var parameter in File.ReadLines(TERMINAL_PARM_DEF_FILE).Where(l => !string.IsNullOrEmpty(l.Trim()) && !l.StartsWith("#")))
                        {
                            parametersToBackup.Add(parameter);
                        }

                        // The definition file is read before this try, so only resolve and save
                        // failures reach the error dialog below.
                        try
                        {
                            var instrument230 = _container.Resolve<IInstrument230>();
                            // For model M the backup goes to config_M_TERMINAL_BACKUP.txt in the
                            // firmware backup directory.
                            var configFile = Path.Combine(Standards.Instance.FirmwareBackupDirectory, "config_" + _instrument.InstrumentModel + "_TERMINAL_BACKUP.txt");
                            instrument230.SaveConfigParametersFromInstrument(configFile, parametersToBackup);
                        }
                        catch (Exception)
                        {
                            StaticDialogBoxManager.ShowMessage("There was an problem backing up the parameters from the instrument", "Error Backing Up Instrument Configuration", MessageBoxButton.OK, MessageBoxImage.Error);
                            LogMessage("Terminal Instrument parameters backup failed");
                        }

                    });
                });
            });
        }

        #endregion

        /// <summary>
        /// Commands must be created before AutoRefreshOn is set, since its setter calls
        /// GetStatusCommand.RaiseCanExecuteChanged.
        /// </summary>
        public FirmwareTerminal230ViewModel(IInstrument instrument, IInstrumentStatus instrumentStatus, IUnityContainer container)
        {
            _instrument = instrument;
            _instrumentStatus = instrumentStatus;

            _container = container;

            SendMessageCommand = new DelegateCommand(() => SendMessage(), () => Can_SendMessage());
            ClearTerminalCommand = new DelegateCommand(() => ClearTerminal());
            CopyToClipboardCommand = new DelegateCommand(() => CopyToClipboard());
            GetStatusCommand = new DelegateCommand(() => GetStatus(), () => Can_GetStatus());
            // Unlike the other commands, failures here are caught and shown in the terminal,
            // because GetFlags sends messages and parses replies.
            GetFlagsCommand = new DelegateCommand(() =>
            {
                try
                {
                    GetFlags();
                }
                catch (Exception ex)
                {
                    AddMessageToTerminal(ex.ToString());
                    LogMessage($"Terminal get flags failed:{Environment.NewLine}{ex}");
                }
            });
            GetLGQCommand = new DelegateCommand(() => GetLGQ());

            // The view source wraps the same collection that AddMessageToTerminal and
            // ClearTerminal change.
            MessagesViewSource = new CollectionViewSource { Source = _terminalMessages };
            CreateAndPopulateControls();
            // Auto refresh starts on, so the manual Get Status command begins disabled.
            AutoRefreshOn = true;
        }

        private SubscriptionToken _statusAcousticsConnectedChanged;
        private SubscriptionToken _statusBoardStatus230Changed;
        private SubscriptionToken _statusBoardErrors230Changed;

        public void ActivateTab()
        {
            _tabIsActive = true;

            // Keeps AcousticsNotConnected as the inverse of the connection flag; the true argument
            // keeps a strong reference to the lambda.
            _statusAcousticsConnectedChanged = _eventAggregator.GetEvent<StatusAcousticsConnectedChanged>().Subscribe(
                connection => UIHelpers.Invoke(() => AcousticsNotConnected = !connection), true);

            // Tokens are kept so DeactivateTab can remove these handlers.
            _statusBoardStatus230Changed = _eventAggregator.GetEvent<StatusBoardStatus230Changed>().Subscribe(HandleStatusBoardStatus230Changed);
            _statusBoardErrors230Changed = _eventAggregator.GetEvent<StatusBoardErrors230Changed>().Subscribe(HandleStatusBoardErrors230Changed);

            // Runs in the background so the caution dialog and the first reads do not hold up tab
            // activation.
            Task.Run(() =>
            {
                if (!_firstTimeTabIsActivated)
                {
                    StaticDialogBoxManager.ShowMessage("CAUTION!\n\nPlease be careful, using this screen can change the behaviour of the instrument.", "Instrument Terminal", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    // Backup runs on its own task, so the status reads below do not wait for it.
                    BackupParametersForTerminal();
                    // Set before the reads, so a failed initial read is not retried on later
                    // activations.
                    _firstTimeTabIsActivated = true;

                    try
                    {
                        // Initial display from the cached words plus a direct flags read; any
                        // failure is only logged.
                        ProcessStatusWord(_instrumentStatus.BoardStatus);
                        ProcessErrorsWord(_instrumentStatus.BoardErrors);
                        GetFlags();
                    }
                    catch (Exception ex)
                    {
                        LogMessage($"Terminal initial status read failed:{Environment.NewLine}{ex}");
                    }
                }
            });
        }

        public void DeactivateTab()
        {
            // Uses the tokens from the latest ActivateTab.
            _eventAggregator.GetEvent<StatusAcousticsConnectedChanged>().Unsubscribe(_statusAcousticsConnectedChanged);
            _eventAggregator.GetEvent<StatusBoardStatus230Changed>().Unsubscribe(_statusBoardStatus230Changed);
            _eventAggregator.GetEvent<StatusBoardErrors230Changed>().Unsubscribe(_statusBoardErrors230Changed);

            // Cleared after unsubscribing; handlers already in progress also see it and skip their
            // update.
            _tabIsActive = false;
        }

        public bool AutoRefreshOn
        {
            get => _autoRefreshOn;
            set
            {
                // Also refreshes the Get Status button, whose enabled state is the inverse of this
                // flag.
                SetProperty(ref _autoRefreshOn, value);
                GetStatusCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Defaults to true; the constructor sets it again so the command state is refreshed.
        /// </summary>
        private bool _autoRefreshOn = true;

        public DelegateCommand GetLGQCommand { get; }

        /// <summary>
        /// Echoes the request, then reads LargestGUIx through the IInstrument230 view of the
        /// injected instrument and shows the value.
        /// </summary>
        private void GetLGQ()
        {
            AddMessageToTerminal("LGQ");
            var result = ((IInstrument230)_instrument).LargestGUIx;
            AddMessageToTerminal($"LGQ = {result}");
        }

        private bool _acousticsNotConnected;

        public bool AcousticsNotConnected
        {
            get => _acousticsNotConnected;
            set
            {
                // Set from the connection event in ActivateTab; the view can bind to it to show a
                // not-connected warning.
                SetProperty(ref _acousticsNotConnected, value);
            }
        }
    }
}
