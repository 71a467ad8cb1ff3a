/*
 * Backs an administrator settings page in which each bindable property reads from or writes to a
 * settings repository, the handheld RFID manager, instrument status or the static
 * InstrumentConfiguration, then raises change notifications so the view refreshes. The
 * string-parameter commands parse a button argument into an int or enum value and assign the
 * matching property, which stores it. The constructor subscribes to aggregator events for method
 * state, RFID connection and initialization, remote API address, load position and cluster setting
 * checks. It then seeds the RFID toggle from the manager's current values. While a method is
 * executing, IsEnabled is false, which also turns off the handheld RFID toggle.
 */
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Prism.Commands;
using Prism.Events;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class AdminGeneralViewModel : ViewModelBase
    {
        private ISonoLabSettingsRepository _sonoLabSettingsRepository;
        private IHandheldRFIDManager _handheldRFIDManager;
        private IInstrumentStatus _instrumentStatus;
        private IRemoteApi _remoteApi;
        private EditAPIIPAddressViewModel _editAPIIPAddressViewModel;
        private EditLoadPositionViewModel _editLoadPositionViewModel;
        private readonly IPowerDisplayManager _powerDisplayManager;
        private readonly ILogger _logger = LoggerManager.GetLogger();

        public AdminGeneralViewModel(ISonoLabSettingsRepository sonoLabSettingsRepository, IHandheldRFIDManager handheldRFIDManager, IInstrumentStatus instrumentStatus, IRemoteApi remoteApi, EditAPIIPAddressViewModel editAPIIPAddressViewModel, EditLoadPositionViewModel editLoadPositionViewModel, IPowerDisplayManager powerDisplayManager)
        {
            _sonoLabSettingsRepository = sonoLabSettingsRepository;
            _handheldRFIDManager = handheldRFIDManager;
            _instrumentStatus = instrumentStatus;
            _remoteApi = remoteApi;
            _editAPIIPAddressViewModel = editAPIIPAddressViewModel;
            _editLoadPositionViewModel = editLoadPositionViewModel;
            _powerDisplayManager = powerDisplayManager;

            // Set before any MethodStateChanged event arrives, so the page starts enabled; the
            // setter also notifies the RFID and load properties that depend on it.
            IsEnabled = true;

            // The address text is computed once here and is recomputed only when a
            // RemoteApiIPChanged or RemoteApiPortChanged event fires.
            APIIPAndPort = UpdateAPIAddress();
            
            ChangeReminderPeriodCommand = new DelegateCommand<string>(Execute_ChangeReminderPeriod);
            ChangeStartupWaterBehaviorCommand = new DelegateCommand<string>(Execute_ChangeStartupWaterBehavior);
            // The dialog actions are wrapped by DelegateCommandHelper with the logger, unlike the
            // string-parameter commands above, which are plain DelegateCommands.
            EditIPAddressCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(EditIPAddress, _logger);
            EditLoadPositionCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(EditLoadPosition, _logger);
            RestoreDefaultLoadCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(RestoreDefaultLoad, _logger);
            ChangePowerDisplayCommand = new DelegateCommand<string>(Execute_ChangePowerDisplay);

            _eventAggregator.GetEvent<StatusHandheldRFIDConnectedChanged>().Subscribe(HandleHandheldRFIDConnectionChanged);
            _eventAggregator.GetEvent<HandheldRFIDInitializing>().Subscribe(HandleHandheldInitializingEvent);
            // Both the IP and the port events ignore their payload and rebuild the whole string,
            // because it combines both values.
            _eventAggregator.GetEvent<RemoteApiIPChanged>().Subscribe(_ => HandleRemoteApiChange());
            _eventAggregator.GetEvent<RemoteApiPortChanged>().Subscribe(_ => HandleRemoteApiChange());
            _eventAggregator.GetEvent<StatusMotionLoadPositionChanged>().Subscribe(HandleLoadChanged);
            _eventAggregator.GetEvent<CheckUseClusterSettings>().Subscribe(HandleCheckUseClusterSettings);
            _eventAggregator.GetEvent<MethodStateChanged>().Subscribe(HandleMethodStateChanged);

            // Calling the handlers once with the manager's current state covers changes that
            // happened before subscribing. Order matters: if the device is connected but still
            // initializing, the first call sets the toggle to true and the second sets it back to
            // false.
            HandleHandheldRFIDConnectionChanged(_handheldRFIDManager.HandheldRFID_Connected);
            HandleHandheldInitializingEvent(_handheldRFIDManager.HandheldRFID_IsInitializing);
        }

        private void HandleMethodStateChanged(MethodState methodState)
        {
            // CanToggleHandheldRFIDSupport is renotified even though its value is not changed
            // here, so bindings read it again.
            IsEnabled = methodState.IsntExecuting();
            RaisePropertyChanged(nameof(CanToggleHandheldRFIDSupport));
        }

        private void HandleLoadChanged()
        {
            // LoadPosition is computed on read from InstrumentConfiguration, so a change
            // notification is enough to refresh it.
            RaisePropertyChanged(nameof(LoadPosition));
        }

        /// <summary>
        /// Number of seconds the RFID toggle stays disabled after support is switched on;
        /// IsHandheldRFIDSupported's setter uses it.
        /// </summary>
        private static int WAIT_FOR_HANDHELD_CONNECTION_IN_SECONDS = 5;

        private void HandleHandheldRFIDConnectionChanged(bool isConnected)
        {
            // A disconnect leaves the toggle as it is. A connection re-enables it, which can
            // release a toggle that was disabled by the enable delay before that delay ends.
            if (isConnected)
            {
                CanToggleHandheldRFIDSupport = true;
            }
        }

        private void HandleHandheldInitializingEvent(bool isInitializing)
        {
            // Disables the toggle for as long as initialization runs and enables it again when
            // initialization ends.
            CanToggleHandheldRFIDSupport = !isInitializing;
        }

        private void HandleCheckUseClusterSettings(CheckUseClusterSettingsArg arg)
        {
            // The cluster instrument name is filled in only for a SonoLab application running as a
            // cluster instrument, and only for the BarcodingIsOn key. In every other case the
            // argument is left untouched.
            if (InstrumentConfiguration.ApplicationType.IsSonoLab() && InstrumentConfiguration.IsClusterInstrument)
            {
                switch (arg.DatabaseKey)
                {
                    case Common.Database.DatabaseKey.BarcodingIsOn:
                        arg.ClusterInstrumentName = InstrumentConfiguration.ClusterInstrumentName;
                        break;
                }
            }
        }

        #region Startup Water Behavior

        public DelegateCommand<string> ChangeStartupWaterBehaviorCommand { get; }

        public DelegateCommand<string> ChangeReminderPeriodCommand { get; }

        public DelegateCommand EditIPAddressCommand { get; private set; }

        public DelegateCommand EditLoadPositionCommand { get; private set; }
        public DelegateCommand RestoreDefaultLoadCommand { get; private set; }

        public DelegateCommand<string> ChangePowerDisplayCommand { get; }

        private bool _isEnabled;

        /// <summary>
        /// The setter also notifies IsHandheldRFIDEnabled, which reads this value, and
        /// LoadIsEnabled, which changes with the same method state.
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                SetProperty(ref _isEnabled, value);
                RaisePropertyChanged(nameof(IsHandheldRFIDEnabled));
                RaisePropertyChanged(nameof(LoadIsEnabled));
            }
        }

        /// <summary>
        /// Hidden only when the instrument belongs to a cluster and the application is not the
        /// cluster manager.
        /// </summary>
        public bool IsRequireLoginVisible
        {
            get { return (InstrumentConfiguration.ApplicationType.IsClusterManager() || !InstrumentConfiguration.IsClusterInstrument); }
        }

        public bool LoginRequired
        {
            get { return _sonoLabSettingsRepository.LoginRequired; }

            set
            {
                // The value is logged, stored in the repository, announced to bindings, and then
                // published to other subscribers through LoginRequiredChanged.
                UILogger.LogValue(UICommand.RequireLogin, value);

                _sonoLabSettingsRepository.LoginRequired = value;
                RaisePropertyChanged();
                _eventAggregator.GetEvent<LoginRequiredChanged>().Publish(value);
            }
        }

        public bool IsRemindToArchiveVisible
        {
            get { return (InstrumentConfiguration.ApplicationType.IsClusterManager() || !InstrumentConfiguration.IsClusterInstrument); }
        }

        /// <summary>
        /// The four radio-style flags compare the stored day count with 0, 30, 60 and 90. A stored
        /// value outside these leaves all four false.
        /// </summary>
        public bool RemindToArchiveNever
        {
            get { return (_sonoLabSettingsRepository.RemindToArchiveEvery == 0); }
        }

        public bool RemindToArchiveEvery_30_Days
        {
            get { return (_sonoLabSettingsRepository.RemindToArchiveEvery == 30); }
        }

        public bool RemindToArchiveEvery_60_Days
        {
            get { return (_sonoLabSettingsRepository.RemindToArchiveEvery == 60); }
        }

        public bool RemindToArchiveEvery_90_Days
        {
            get { return (_sonoLabSettingsRepository.RemindToArchiveEvery == 90); }
        }

        public int RemindToArchiveEvery
        {
            get { return _sonoLabSettingsRepository.RemindToArchiveEvery; }
            set
            {
                _sonoLabSettingsRepository.RemindToArchiveEvery = value;
                RaisePropertyChanged();
            }
        }

        private void Execute_ChangeReminderPeriod(string newPeriod)
        {
            UILogger.LogValue(UICommand.ReminderToArchive, newPeriod);

            int newPeriodValue = _sonoLabSettingsRepository.RemindToArchiveEvery;

            // A non-numeric argument leaves both the period and the due date unchanged. For "30",
            // the period becomes 30 and the next reminder is set to the current local time plus 30
            // days. For "0", the due date becomes now.
            if (Int32.TryParse(newPeriod, out newPeriodValue))
            {
                RemindToArchiveEvery = newPeriodValue;

                DateTime nextReminder = System.DateTime.Now.AddDays(newPeriodValue);
                _sonoLabSettingsRepository.NextReminderDueDate = nextReminder;
            }
        }

        public bool IsStartupWaterOptionsVisible
        {
            get
            { 
                // Shown only when the instrument has a water control scheme other than none and
                // the application is not the cluster manager.
                return ((InstrumentConfiguration.Instrument.GetWaterControlScheme() != WaterControlScheme.NoWaterControl) &&
                    (InstrumentConfiguration.ApplicationType.IsNotClusterManager()));
            }
        }

        public bool WaterBehavior_ControlTemperature
        {
            get { return (StartupWaterBehavior == StartupWaterBehaviorOption.ControlTemperature); }
        }

        public bool WaterBehavior_AskUser
        {
            get { return (StartupWaterBehavior == StartupWaterBehaviorOption.AskUser); }
        }

        public bool WaterBehavior_FillUponStartup
        {
            get { return (StartupWaterBehavior == StartupWaterBehaviorOption.FillUponStartup); }
        }

        public StartupWaterBehaviorOption StartupWaterBehavior
        {
            get { return _sonoLabSettingsRepository.StartupWaterBehavior; }
            set
            {
                _sonoLabSettingsRepository.StartupWaterBehavior = value;
                RaisePropertyChanged();
            }
        }

        private void Execute_ChangeStartupWaterBehavior(string option)
        {
            UILogger.LogValue(UICommand.StartupWaterBehvior, option);

            StartupWaterBehaviorOption newOption;
            // Enum.TryParse accepts an option name or a numeric string; any argument it cannot
            // parse is ignored.
            if (Enum.TryParse<StartupWaterBehaviorOption>(option, out newOption))
            {
                StartupWaterBehavior = newOption;
            }
        }

        #endregion // Startup Water Behavior

        /// <summary>
        /// The RFID toggle is hidden on the cluster manager.
        /// </summary>
        public bool IsHandHeldRFIDToggleVisible { get { return InstrumentConfiguration.ApplicationType.IsNotClusterManager(); } }

        public bool IsHandheldRFIDSupported
        {
            get { return (_handheldRFIDManager.IsSupported); }

            set
            {
                UILogger.LogValue(UICommand.HandheldRFIDIsSupported, value);

                // Switching support on disables the toggle and starts a background task that
                // re-enables it after 5 seconds. Switching it off updates the manager immediately
                // and leaves the toggle unchanged.
                if (value)
                {
                    CanToggleHandheldRFIDSupport = false;

                    // Task.Run is not awaited, so the setter returns at once and the delay runs on
                    // a thread-pool thread.
                    Task.Run(async () =>
                    {
                        try
                        {
                            await Task.Delay(TimeSpan.FromSeconds(WAIT_FOR_HANDHELD_CONNECTION_IN_SECONDS));
                            CanToggleHandheldRFIDSupport = true;
                        }
                        catch (Exception ex)
                        {
                            _logger.Warn("Exception while toggling handheld RFID support on", ex);
                        }
                    });
                }

                // The manager is updated after the toggle has been disabled and the delay
                // scheduled.
                _handheldRFIDManager.IsSupported = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The setter updates the backing field, InstrumentConfiguration and event subscribers,
        /// then writes the value to a config file. The file write runs inside
        /// ExceptionHandler.ExecuteAndLogException after the in-memory and published changes have
        /// already been made.
        /// </summary>
        public bool IsBarcodingSupported
        {
            get
            {
                return _isBarcodingSupported;
            }
            set
            {
                UILogger.LogValue(UICommand.BarcodingSupportToggled, value);

                SetProperty(ref _isBarcodingSupported, value);
                InstrumentConfiguration.Barcoding_IsSupported = value;
                _eventAggregator.GetEvent<IsBarcodingSupportedChanged>().Publish(value);

                ExceptionHandler.ExecuteAndLogException(() =>
                {
                    ICustomConfigFile customConfigFile = CustomConfigFile.CreateCustomConfigFile(ComputeBarcodingIsSupportedConfigFilename());
                    // The existing setting is looked up first, because a missing entry is added
                    // while an existing one is updated.
                    if (customConfigFile.GetSetting("Barcoding_IsSupported") == null)
                    {
                        customConfigFile.AddSetting("Barcoding_IsSupported", value.ToString(), true); 
                    }
                    else
                    {
                        customConfigFile.UpdateSetting("Barcoding_IsSupported", value.ToString());
                    }
                }, _logger, null, Common.Interfaces.LogAction.Info, false);
            }
        }

        /// <summary>
        /// Cluster instruments write to their own computed config file; other instruments write to
        /// the standard SonoLab config file.
        /// </summary>
        private string ComputeBarcodingIsSupportedConfigFilename()
        {
            if (InstrumentConfiguration.IsClusterInstrument)
                return ConfigurationOverrides.ComputeClusterInstrumentConfigFilename();
            else
                return Standards.Instance.SonoLab10ConfigFile;
        }

        public bool IsBarcodingSupportedToggleVisible { get { return !InstrumentConfiguration.ApplicationType.IsClusterManager(); } }

        /// <summary>
        /// Seeded once from InstrumentConfiguration when the view model is created.
        /// </summary>
        private bool _isBarcodingSupported = InstrumentConfiguration.Barcoding_IsSupported;

        private bool _canToggleHandheldRFIDSupport = true;
        public bool CanToggleHandheldRFIDSupport
        {
            get { return _canToggleHandheldRFIDSupport; }
            set
            {
                // The equality check stops IsHandheldRFIDEnabled from being renotified when the
                // value stays the same.
                if (_canToggleHandheldRFIDSupport != value)
                {
                    SetProperty(ref _canToggleHandheldRFIDSupport, value);
                    RaisePropertyChanged(nameof(IsHandheldRFIDEnabled));
                }
            }
        }

        /// <summary>
        /// True only while the toggle is not locked out and no method is executing.
        /// </summary>
        public bool IsHandheldRFIDEnabled { get { return CanToggleHandheldRFIDSupport && IsEnabled; } }

        /// <summary>
        /// Requires the API to be enabled and motion to be supported, plus the same cluster
        /// condition that applies to the login and archive options.
        /// </summary>
        public bool IsAPIAddressVisible { get { return InstrumentConfiguration.API_IsEnabled 
                    && InstrumentConfiguration.Motion_System.IsMotionSupported()
                    && (InstrumentConfiguration.ApplicationType.IsClusterManager() || !InstrumentConfiguration.IsClusterInstrument); } }

        public bool APIIsEnabled { get { return InstrumentConfiguration.API_IsEnabled; } }

        private string _apiIPAndPort;

        public string APIIPAndPort
        {
            get { return _apiIPAndPort; }

            set
            {
                SetProperty(ref _apiIPAndPort, value);
            }
        }

        /// <summary>
        /// On applications other than SonoLab, the address is discovered through the remote API,
        /// and a null result becomes an empty string. On SonoLab, it is built from instrument
        /// status as the IP followed by ", Port: " and the port number.
        /// </summary>
        private string UpdateAPIAddress()
        {
            if (InstrumentConfiguration.ApplicationType.IsNotSonoLab())
                return _remoteApi.DiscoverRemoteAPI_IPAddress() ?? "";
            
            return String.Format("{0}, Port: {1}", _instrumentStatus.RemoteApiIPAddress, _instrumentStatus.RemoteApiPortNumber);
        }

        private void EditIPAddress()
        {
            // Editing is refused with a message while an API client is connected; otherwise the
            // shared edit dialog is shown.
            if (_instrumentStatus.RemoteApiIsConnected)
            {
                StaticDialogBoxManager.ShowMessage("A client is connected to the API.\n\nPlease disconnect the client before changing the IP address and port.",
                    "API Client is Connected", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else StaticDialogBoxManager.ShowDialog(_editAPIIPAddressViewModel);
        }

        private void HandleRemoteApiChange()
        {
            APIIPAndPort = UpdateAPIAddress();
        }

        public bool IsLoadVisible 
        { 
            get 
            { 
                return InstrumentConfiguration.Motion_System.IsMotionSupported() &&
                       InstrumentConfiguration.ApplicationType.IsNotClusterManager(); 
            } 
        }

        public bool LoadIsEnabled
        {
            // Read directly from instrument status and false while the stage is in any kind of
            // motion or a method is executing. It is renotified only through IsEnabled's setter.
            get { return !_instrumentStatus.InMotion && !_instrumentStatus.InAtomicMotion && _instrumentStatus.CurrentMethodState.IsntExecuting(); }
        }

        public string LoadPosition
        {    
            get {
                // When motion is not supported, an empty string is returned so the bound text is
                // blank instead of showing a coordinate.
                if (InstrumentConfiguration.Motion_System.IsMotionSupported())
                {
                    return InstrumentConfiguration.Motion_LoadPosition.ToString();
                }
                else
                    return string.Empty;
                }
        }

        public void EditLoadPosition()
        {
            StaticDialogBoxManager.ShowDialog(_editLoadPositionViewModel);
        }

        public void RestoreDefaultLoad()
        {
            MessageBoxResult result = StaticDialogBoxManager.ShowMessage("Reset Load Position to default value and delete custom value from config file?", "Restore Default Load Position", MessageBoxButton.OKCancel, MessageBoxImage.Warning);

            // Cancel returns before anything is changed.
            if (result == MessageBoxResult.Cancel)
            {
                return;
            }

            string settingName = "Motion_LoadPosition";

            var defaultSetting = InstrumentConfigurationManager.RetrieveDefaultSetting(settingName);
            // The cast requires the stored default to be a Coordinate. The default is applied in
            // memory before the override is removed from the file.
            InstrumentConfiguration.Motion_LoadPosition = (Coordinate)defaultSetting;

            ICustomConfigFile configFile = CustomConfigFile.CreateCustomConfigFile(Standards.Instance.SonoLab10ConfigFile);
            // A config file that cannot be opened is logged and skipped, but the in-memory default
            // still stands and the display is still refreshed.
            if (configFile == null)
            {
                _logger.Error("Unable to open custom configuration file: " + Standards.Instance.SonoLab10ConfigFile);
            }
            else
            {
                configFile.DeleteSetting(settingName);
            }

            RaisePropertyChanged(nameof(LoadPosition));
        }

        public PowerDisplay PowerDisplay
        {
            get { return _sonoLabSettingsRepository.PowerDisplay; }
            set
            {
                // The choice is written to both the settings repository and the power display
                // manager so the two stay in step.
                _sonoLabSettingsRepository.PowerDisplay = value;
                _powerDisplayManager.CurrentPowerDisplay = value;

                RaisePropertyChanged();
            }
        }

        public bool IsPowerDisplayVisible
        {
            get
            {
                return (InstrumentConfiguration.UI_PowerDisplayOptionSupported && !InstrumentConfiguration.ApplicationType.IsClusterManager());
            }
        }

        /// <summary>
        /// Radio-style flags derived from PowerDisplay.
        /// </summary>
        public bool PowerDisplay_EffectivePower
        {
            get { return PowerDisplay == PowerDisplay.EffectivePower; }
        }

        public bool PowerDisplay_MeasuredPower
        {
            get { return PowerDisplay == PowerDisplay.MeasuredPower; }
        }

        private void Execute_ChangePowerDisplay(string option)
        {
            // Unlike the other string commands, logging, parsing and assignment run inside
            // ExceptionHandler.ExecuteLogAndDisplayException with a "SonoLab Error" caption. An
            // option that cannot be parsed is ignored.
            ExceptionHandler.ExecuteLogAndDisplayException(() =>
                {
                    UILogger.LogValue(UICommand.PowerDisplay, option);

                    PowerDisplay newOption;
                    if (Enum.TryParse<PowerDisplay>(option, out newOption))
                    {
                        PowerDisplay = newOption;
                    }
                },
                _logger, "SonoLab Error");
        }
    }
}
