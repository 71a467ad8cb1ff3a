/*
 * Drives one instrument application from launch to exit. OnStartup hooks the crash handlers and
 * then runs a background task. That task reads the cluster argument, claims the single-instance
 * lock and loads the configuration. It then parses the other arguments, builds the Unity container
 * and runs three exit checks on the UI thread before loading styles, awaiting Start and then
 * AfterStart. Start enables the monitors, history writers and instrument, checks the firmware and
 * board settings, and starts the remote APIs. Shutdown, RestartApplication and
 * RestartInEmulationMode guard themselves with the IsShuttingDown and _isRestarting flags, and a
 * restart launches a new process before shutting this one down.
 */
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Database;
using Taldarix.Common.Events;
using Taldarix.Common.Instrumentation;
using Taldarix.Common.Interfaces;

using Taldarix.SonoLab.Cluster;
using Taldarix.SonoLab.History;
using Taldarix.SonoLab.MethodManager;
using Taldarix.SonoLab.Scheduler;

using Unity;
using Prism.Events;
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace Taldarix.SonoLab
{
    /// <summary>
    /// Common operations performed by the applications for startup and shutdown.
    /// </summary>
    public abstract partial class SonoLabApplication : ISonoLabApplication, IInstrumentInitService
    {
        /// <summary>
        /// Static, so every subclass instance writes through the same logger.
        /// </summary>
        protected static readonly ILogger _logger = LoggerManager.GetLogger();
        private const string MAIN_LOG_NAME = "SonoLabMainLogAppender";
        /// <summary>
        /// Milliseconds. HandleOtherInstanceRunning waits this long on a background task and then
        /// calls Shutdown, so the process ends about 10 seconds later even if its message box is
        /// never dismissed.
        /// </summary>
        private const int SHUTDOWN_WAIT_TIME = 10000;
        /// <summary>
        /// The same string goes to ShowMessage and to ClearMessage in DoStartupWaterBehavior, so
        /// the finally block removes exactly the message that was shown.
        /// </summary>
        private const string FILL_ON_START_MESSAGE = "Performing fill on startup";
        /// <summary>
        /// Shown by the message manager only for the duration of RestoreAllSettings in
        /// ValidateBoardSettings.
        /// </summary>
        private const string RESTORING_BOARD_SETTINGS = "Restoring save board settings to instrument.";

        /// <summary>
        /// A relative path, so FileStream resolves it against the process's current directory, not
        /// the executable's folder.
        /// </summary>
        protected const string TOUCHSCREEN_STYLES_FILE = @"UI\Styles\TouchscreenStyles.xaml";
        /// <summary>
        /// Matched with Contains against each merged dictionary's Source.
        /// ReplaceNormalScreenStylesDictionary swaps out the one dictionary whose source contains
        /// this name.
        /// </summary>
        protected const string NORMAL_STYLES_FILE = @"NormalScreenStyles.xaml";
        /// <summary>
        /// Found with Contains in SetApplicationThemeColors. The theme brushes and their per-theme
        /// colour entries must all live in this one dictionary.
        /// </summary>
        protected const string COMMON_STYLES_FILE = @"CommonStyles.xaml";
        /// <summary>
        /// Brush key. The colour read into it is stored under this key plus a theme suffix, e.g.
        /// THEME_BACKGROUND + "Blue" when the theme is Blue.
        /// </summary>
        protected const string THEME_BACKGROUND = "TaldarixBackground";
        protected const string THEME_DIALOG_BUTTON_BACKGROUND = "TaldarixDialogButtonBackground";
        protected const string REACTIVE_BUTTON_BACKGROUND = "ReactiveToggleButton_Background";
        protected const string THEME_DIALOG_BUTTON_BORDER = "TaldarixDialogButtonBorder";
        /// <summary>
        /// Matched as whole arguments through CommandLineArgs.HasArg in ParseCommandLineParameters.
        /// </summary>
        protected const string MANFIELD_STANDALONE_ARG = "MANFIELD";
        protected const string EMULATE_ARG = "EMULATE";
        protected const string LAUNCHED_ON_STARTUP_ARG = "STARTUP";
        /// <summary>
        /// Prefix form. The text after the colon becomes the cluster instrument name, so
        /// "INSTRUMENT:Bay2" yields "Bay2".
        /// </summary>
        protected const string CLUSTER_INSTRUMENT_ARG = "INSTRUMENT:";
        protected const string CLUSTER_USER_ARG = "USER:";
        /// <summary>
        /// Read on demand by SuppressSplashScreen rather than parsed once.
        /// </summary>
        protected const string NO_SPLASH_SCREEN_ARG = "NO_SPLASH";

        /// <summary>
        /// Suffix picked by SetApplicationThemeColors: Green when the application type is the
        /// cluster manager, otherwise Blue.
        /// </summary>
        private const string BLUE_UI_THEME = "Blue";
        private const string GREEN_UI_THEME = "Green";

        /// <summary>
        /// Services used by Start, AfterStart, ValidateBoardSettings and the water routines. Start
        /// calls most of them without null checks, so they must be assigned before Start runs.
        /// </summary>
        protected IInstrument _instrument;
        protected IInstrumentStatus _instrumentStatus;
        /// <summary>
        /// Unlike the other services, these two are null-checked in Start. Shutdown nulls them
        /// after stopping them, so a later stop has nothing to act on.
        /// </summary>
        protected IRemoteApi _remoteApi;
        protected IHttpApiServer _httpApiServer;
        protected ILimsFileWriter _limsFileWriter;
        protected IHistoryFileWriter _historyFileWriter;
        protected IHistoryDataService _historyDataService;
        protected IMethodRunSummaryFileWriter _methodRunSummaryWriter;
        protected IBarcodesFileWriter _barcodesFileWriter;
        protected IRFIDScansFileWriter _rfidScansFileWriter;
        protected IPeriodicTaskRunner _periodicTaskRunner;
        protected IEventAggregator _eventAggregator;
        protected IRemainingRunTimeManager _remainingTreatmentTimeManager;
        protected IMethodRunner _methodRunner;
        protected IDeviceStatusManager _deviceStatusManager;
        protected IScheduleRepository _scheduleRepository;
        protected ICurrentMethodManager _currentMethodManager;
        protected IMessageManager _messageManager;
        protected ISonoLabSettingsRepository _sonoLabSettingsRepository;
        protected IDegasPumpMonitor _degasPumpMonitor;
        protected IBoardSettingsValidation _boardSettings;
        protected IPermissionsManager _permissionsManager;
        protected ICurrentUserManager _currentUserManager;
        protected IWaterMonitor _waterMonitor;
        protected IKeyValueRepository _keyValueRepository;
        protected ISessionRepository _sessionRepository;
        protected DateTimeWriteThroughCache _lastStartTimeCache;
        protected IMethodTemplateRepository _methodTemplateRepository;
        protected IScriptInstrumentControl _instrumentScripter;
        protected InvalidEncoderPositionManager _invalidEncoderPositionManager;
        /// <summary>
        /// Filled lazily by ResolveClusterRepository. Read by the cluster checks, by
        /// SetLoggingAndBoardSettingsRoot and by Start's init-failure branch.
        /// </summary>
        protected IClusterRepository _clusterRepository;
        protected IConsumableUsageRepository _consumableUsageRepository;
        protected IParamOperationsManager _paramOperationsManager;
        protected IHandheldRFIDManager _handheldRFIDManager;
        /// <summary>
        /// Set in Preinitialize to the process-wide container singleton, so registrations made
        /// there are seen by every later Resolve.
        /// </summary>
        protected IUnityContainer _container;
        /// <summary>
        /// Start calls InitInstrument only while Result is NoInitPerformed, so a result assigned
        /// before Start skips instrument initialisation.
        /// </summary>
        protected InitInstrumentResult _initResult = new InitInstrumentResult();
        /// <summary>
        /// Set only by the STARTUP argument. It makes ShutdownIfSonoLabNotEnabled exit without a
        /// dialog, and it allows ShutdownIfLaunchOnStartupIsSuppressed to exit.
        /// </summary>
        protected bool _launchedOnStartup;
        /// <summary>
        /// Set once by RestartApplication and never cleared, so a second restart request in the
        /// same process returns before a second process can be launched.
        /// </summary>
        private bool _isRestarting;
        /// <summary>
        /// Set only by HandleRestartApplication. A plain Shutdown leaves it false and drops the
        /// instrument reference without disconnecting.
        /// </summary>
        private bool _disconnectWhenRestarting;
        /// <summary>
        /// Starts signalled. InitializeHistory resets it while disk usage loads in the background,
        /// so anything waiting on it blocks only during that load.
        /// </summary>
        protected ManualResetEvent _waitingHistoryFoldersToLoad = new ManualResetEvent(true);
        /// <summary>
        /// Serialises Shutdown, so concurrent callers (the UI, the startup task and the delayed
        /// shutdown task) see IsShuttingDown consistently.
        /// </summary>
        private object _lockObj = new object();
        public abstract InstrumentType InitialInstrumentType { get; }

        protected ClusterInstrument _currentClusterInstrument;
        /// <summary>
        /// Ends with a newline. It is the whole dialog body in Start when the init result has no
        /// message, and the tail of the other emulation prompts.
        /// </summary>
        protected readonly string EMULATION_DESCRIPTION = $"Click Enable to run {Standards.Instance.ApplicationName} in Normal Mode.\nClick Cancel to exit {Standards.Instance.ApplicationName}" + Environment.NewLine;
        protected readonly string ENABLED_WARNING =
$@"Zero or more SonoLab clients may be running using a single instrument, and the instrument control could pass between them.";

        //these DB Keys will be persisted in the Common db even if the instrument has been configure to used
        // the cluster settings. ie for SonoLab deleted sessions and plate history
        private DatabaseKey[] commonOnlyDbKeys = { DatabaseKey.SonoLabDeletedSessions, DatabaseKey.SonoLabPlateHistory };

        /// <summary>
        /// Supplied by each subclass. PerformContainerRegistration calls DoCompositionRoot on the
        /// manager it returns.
        /// </summary>
        protected abstract ContainerRegistrationManager CreateContainerRegistrationManager(IUnityContainer container);
        /// <summary>
        /// ShutdownIfSonoLabNotEnabled hides the splash before its dialog and shows it again when
        /// the user enables the instrument. The other exit checks close it before Shutdown.
        /// </summary>
        protected abstract void ShowSplashScreen();
        protected abstract void HideSplashScreen();
        protected abstract void CloseSplashScreen();

        /// <summary>
        /// Called after the container is set up. Any additional container registrations may happen here.
        /// </summary>
        public event Action<IUnityContainer> ContainerRegistrationCompleted;
        /// <summary>
        /// Raised after DoCompositionRoot, so handlers can add or override registrations on the
        /// already composed container.
        /// </summary>
        protected void FireContainerRegistrationCompleteEvent(IUnityContainer container)
        {
            // With no subscribers the null-conditional skips the call.
            ContainerRegistrationCompleted?.Invoke(container);
        }

        /// <summary>
        /// Returns true while shutdown is in progress
        /// </summary>
        /// 
        public bool IsShuttingDown { get; set; }

        /// <summary>
        /// Returns true after shutdown has completed
        /// </summary>
        public bool HasShutdownCompleted { get; set; }

        /// <summary>
        /// Returns true after startup has completed
        /// </summary>
        public bool HasStartupCompleted { get; set; }

        /// <summary>
        /// Returns true if closing (when shuting down)
        /// </summary>
        public bool IsClosing
        {
            get; protected set;
        }

        /// <summary>
        /// Returns the application type that should be set up for this application type
        /// </summary>
        public virtual ApplicationType InitialApplicationType { get { return ApplicationType.SonoLab; } }

        /// <summary>
        /// Called from App.xaml.cs in the OnStartup method before main window is created.
        /// Starts running the instrument instance.
        /// </summary>
        /// <param name="args"></param>
        public void OnStartup(string[] args)
        {
            // A name the host has already given the thread is kept; only an unnamed thread gets
            // this label.
            if (string.IsNullOrEmpty(Thread.CurrentThread.Name))
            {

                Thread.CurrentThread.Name = $"Main Application/UI ({Thread.CurrentThread.ManagedThreadId})";

            }

            // Without the UI (UIHelpers.ShowUI false) no WPF application hooks are installed and
            // Invoke runs work inline.
            if (UIHelpers.ShowUI)
            {
                // With explicit shutdown, closing the splash or main window does not end the WPF
                // application; only Application.Current.Shutdown inside Shutdown does.
                Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                // Dispatcher exceptions are appended to the crash file. Handled is not set, so
                // WPF's default handling of the exception still follows.
                Application.Current.DispatcherUnhandledException += Application_DispatcherUnhandledException;
            }
            // Registered whether or not a UI is shown, so exceptions on any thread reach the crash
            // file.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            // A null argument array becomes empty, so later HasArg, ArgStartsWith and string.Join
            // calls work on an array.
            CommandLineArgs.Args = args ?? new string[0];
            // Set before SetInstrumentConfiguration, which loads the configuration for
            // InitialInstrumentType.
            InstrumentConfiguration.ApplicationType = InitialApplicationType;
            InstrumentConfiguration.Instrument = InitialInstrumentType;

            // Runs on the thread pool, so OnStartup returns at once. UI work inside is marshalled
            // through Invoke.
            Task.Run(async () =>
            {
                bool exit = false;
                // Must precede TryStart because the instance key includes the cluster name. Two
                // cluster instruments "A" and "B" get different keys and can both run, while
                // without the argument the key is the version alone.
                ParseCommandLineClusterParameter();
                if (!SingleInstanceManager.TryStart(Standards.Instance.ApplicationVersion + InstrumentConfiguration.ClusterInstrumentName))
                {
                    // Any further initialisation is skipped. The other-instance handler shuts this
                    // process down.
                    HandleOtherInstanceRunning();
                    return;
                }
                Standards.Instance.SetupSonoLab10Directories();
                // Cancelling this source runs RestartInEmulationMode synchronously on whichever
                // thread calls Cancel.
                CancellationInitialization = new CancellationTokenSource();
                CancellationInitialization.Token.Register(RestartInEmulationMode);  // the splash screen's Enter Emulation Mode
                // Registers the event aggregator that ParseCommandLineParameters publishes
                // ConfigurationChanged through, so it must come first.
                Preinitialize();
                SetInstrumentConfiguration();
                ParseCommandLineParameters();   // after the configuration's defaults, which it overrides
                Invoke(Initialize);             // registers the classes and resolves the services the checks read
                // A shutdown requested while Initialize ran stops the sequence here.
                if (IsShuttingDown)
                {
                    return;
                }
                // The three checks run in order on the UI thread and the first that returns true
                // stops the rest. Each check has already called Shutdown or a restart before
                // returning true.
                Invoke(() =>
                {
                    if (ShutdownIfLaunchOnStartupIsSuppressed())
                    {
                        exit = true;
                    }
                    else if (ShutdownIfClusterModeInvalid())
                    {
                        exit = true;
                    }
                    else if (ShutdownIfSonoLabNotEnabled())
                    {
                        exit = true;
                    }
                });

                // exit was written inside the Invoke callback and is read only after Invoke
                // returns.
                if (exit)
                {
                    return;
                }

                // Styles are loaded before Start so any dialogs Start shows use the touchscreen
                // and theme resources.
                Invoke(LoadStyles);
                try
                {
                    // The switch-to-emulation exception from Start turns into a process restart
                    // with EMULATE appended instead of an unhandled fault.
                    await Start();
                }
                catch (SonoLabSwitchToEmulationModeException)
                {
                    RestartInEmulationMode();
                    return;
                }
                // Start can call Shutdown itself (firmware too old, failed init) or restart.
                // Either sets IsShuttingDown, and AfterStart is then skipped.
                if (!IsShuttingDown)
                {
                    AfterStart();
                }
            });
        }

        /// <summary>
        /// Marshals to the UI thread when a UI exists, otherwise runs the action inline on the
        /// caller's thread.
        /// </summary>
        protected void Invoke(Action action)
        {
            if (UIHelpers.ShowUI){

                UIHelpers.Invoke(action);
            }
            else
            {
                action();
            }
        }
        #region Cluster Instrument


        /// <summary>
        /// Copies the addresses and port of _currentClusterInstrument into the configuration, so
        /// ValidateClusterParameters must have found that instrument first. Convert.ToInt32 throws
        /// on non-numeric port text, and the ushort cast keeps only the low 16 bits, so 70000 would
        /// become 4464.
        /// </summary>
        private void ConfigureForClusterMode()
        {
            InstrumentConfiguration.ClusterInstrumentName = _currentClusterInstrument.Name;
            InstrumentConfiguration.Acoustic_IP_Address = _currentClusterInstrument.AcousticController_IP;
            InstrumentConfiguration.Motion_IP_Address = _currentClusterInstrument.MotionController_IP;
            InstrumentConfiguration.RFID_IP_Address = _currentClusterInstrument.RFIDController_IP;
            InstrumentConfiguration.API_Port = (ushort)Convert.ToInt32(_currentClusterInstrument.API_Port);

            _logger.Info($"ConfigureForClusterMode: Instrument Name: {InstrumentConfiguration.ClusterInstrumentName}" +
                $"\tAcoustic IP: {InstrumentConfiguration.Acoustic_IP_Address}" +
                $"\tMotion IP: {InstrumentConfiguration.Motion_IP_Address}" +
                $"\t {string.Format("RFID IP: {0}\t API Port: {1}", InstrumentConfiguration.RFID_IP_Address, InstrumentConfiguration.API_Port) }" );


        } 


        /// <summary>
        /// Returns true at once for a non-cluster launch. For a cluster launch it needs cluster
        /// mode on and the named instrument present; otherwise it shows an error, calls Shutdown
        /// and returns false.
        /// </summary>
        protected virtual bool ValidateClusterParameters()
        {
            _logger.Info("ValidateClusterParameters " + InstrumentConfiguration.ClusterInstrumentName);
            if (!InstrumentConfiguration.IsClusterInstrument)
            {
                return true;
            }

            if (!_clusterRepository.ClusterModeOn)
            {

                string msg = "Cannot run SonoLab for a Cluster Instrument when Cluster Mode is not enabled." +
                    Environment.NewLine + "SonoLab will shutdown.";

                _logger.Error(msg);
                StaticDialogBoxManager.ShowMessage(msg, "Cluster Mode Error", MessageBoxButton.OK, MessageBoxImage.Hand, 0, MessageBoxResult.OK);
                Shutdown();
                return false;
            }

            // On success the instrument is stored in _currentClusterInstrument for
            // ConfigureForClusterMode.
            _currentClusterInstrument = _clusterRepository.FindInstrument(InstrumentConfiguration.ClusterInstrumentName);
            if (_currentClusterInstrument == null)
            {
                string msg = "The Instrument name [" + InstrumentConfiguration.ClusterInstrumentName +
                    "] from the Cluster Manager is missing from the database." +
                    Environment.NewLine + "SonoLab will shutdown.";

                _logger.Error(msg);
                StaticDialogBoxManager.ShowMessage(msg, "Cluster Mode Error", MessageBoxButton.OK, MessageBoxImage.Hand, 0, MessageBoxResult.OK);
                Shutdown();
                return false;
            }

            return true;
        }

        /// <summary>
        /// The mirror of ValidateClusterParameters. It rejects a launch without an INSTRUMENT:
        /// argument while cluster mode is on. A cluster launch, or any launch with cluster mode
        /// off, returns false.
        /// </summary>
        protected virtual bool ShutdownIfClusterModeInvalid()
        {
            if (!InstrumentConfiguration.IsClusterInstrument && _clusterRepository.ClusterModeOn)
            {
                string msg = "SonoLab must be run from the Cluster Manager when Cluster mode is enabled." +
                Environment.NewLine + "SonoLab will shutdown." +
                Environment.NewLine + Environment.NewLine +
                "Please run Cluster Manager and launch SonoLab from there";

                _logger.Error(msg);
                StaticDialogBoxManager.ShowMessage(msg, "Cluster Mode Enabled", MessageBoxButton.OK, MessageBoxImage.Hand, 0, MessageBoxResult.OK);
                // The splash is closed before Shutdown so the error dialog is the last window the
                // user sees.
                CloseSplashScreen();
                Shutdown();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Exits only for a STARTUP launch that is not ManField standalone while
        /// Startup_SuppressLaunchOnStartup is set. Manual launches always continue past this check.
        /// </summary>
        private bool ShutdownIfLaunchOnStartupIsSuppressed()
        {
            if (!InstrumentConfiguration.Taldarix_ManField_Standalone && _launchedOnStartup && InstrumentConfiguration.Startup_SuppressLaunchOnStartup)
            {
                _logger.Info("Exiting because SonoLab was launched on startup, but Startup_SuppressLaunchOnStartup is true");
                CloseSplashScreen();
                Shutdown();
                return true;
            }

            return false;
        }

        private bool ShutdownIfSonoLabNotEnabled()
        {
            // Application types other than this one skip the enable check and continue.
            if (InstrumentConfiguration.ApplicationType.IsNotSonoLab())
            {
                return false;
            }

            // The check applies only when not ManField standalone, not already emulating and the
            // enabled setting is off. Otherwise startup continues.
            if (!InstrumentConfiguration.Taldarix_ManField_Standalone &&
                !InstrumentConfiguration.User_EmulationMode &&
                !_sonoLabSettingsRepository.SonoLabEnabled)
            {
                // Hidden so the dialog is not covered. Enable shows the splash again and the other
                // outcomes shut down or restart.
                HideSplashScreen();

                // A STARTUP launch gets no dialog and drops straight to the exit below.
                if (!_launchedOnStartup)
                {
                    // YesNoCancel maps to the custom labels in order: Yes is Enable, No is
                    // Emulate, Cancel is Exit. Any result other than Yes or No, including closing
                    // the box, falls through to Shutdown.
                    var result = StaticDialogBoxManager.ShowMessage(
                        "Click Enable to allow SonoLab to operate the instrument" + Environment.NewLine + " - " + ENABLED_WARNING + Environment.NewLine + Environment.NewLine + "Click Emulate to launch SonoLab in Emulation Mode." + Environment.NewLine + EMULATION_DESCRIPTION + Environment.NewLine + Environment.NewLine +
                        "Click Exit to exit SonoLab" + Environment.NewLine,
                        "SonoLab is not enabled", MessageBoxButton.YesNoCancel, MessageBoxImage.Exclamation, 0, MessageBoxResult.OK, "Enable", "Emulate", "Exit");

                    if (result == MessageBoxResult.No)
                    {
                        _logger.Info("SonoLab not enabled: Restarting in emulation mode");
                        RestartInEmulationMode();
                        return true;
                    }

                    if (result == MessageBoxResult.Yes)
                    {
                        _logger.Info("SonoLab not enabled: Enabling SonoLab");
                        // The setting is stored, so later launches pass this check. Returning
                        // false lets startup go on.
                        _sonoLabSettingsRepository.SonoLabEnabled = true;
                        UILogger.LogValue(UICommand.ManField_IsSonoLabEnabled, true);
                        ShowSplashScreen(); //don't close it
                        return false;
                    }
                }

                _logger.Info("SonoLab not enabled: Exiting program");
                Shutdown();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Called from the background startup task before any container exists. The delayed task
        /// guarantees a Shutdown even if the message box stays open, and Shutdown's guard makes
        /// whichever call comes second a no-op.
        /// </summary>
        private void HandleOtherInstanceRunning()
        {
            string appVersion = Standards.Instance.ApplicationVersion;
            _logger.Info("Shutting down " + appVersion + " because another instance is running");

            Task.Run(() =>
            {
                Thread.Sleep(SHUTDOWN_WAIT_TIME);
                Shutdown();
            });

            MessageBox.Show("Another instance of " + appVersion + " is already running", "Shutting down", MessageBoxButton.OK, MessageBoxImage.Hand);
            Shutdown();
        }
        #endregion

        /// <summary>
        /// Releases instrument resources. Used with EmulatorInstrument. May be override for customized isntrument classes.
        /// </summary>
        public virtual void Shutdown()
        {
            // The lock plus the IsShuttingDown flag make every call after the first return
            // immediately.
            lock (_lockObj)
            {
                if (IsShuttingDown)
                {
                    return;     //called more than once, so ignore
                }

                _logger.Info("Shutting down SonoLab");
                IsShuttingDown = true;
                // False for as long as the shutdown is in progress. It becomes true after the
                // UI-thread work, even if that work threw.
                HasShutdownCompleted = false;
                // The outer wrapper catches failures of the marshalling itself, so
                // HasShutdownCompleted is still set.
                ExceptionHandler.ExecuteAndIgnoreAllExceptions(() =>
                {
                    Invoke(() =>
                    {
                        ExceptionHandler.ExecuteAndIgnoreAllExceptions(() =>
                        {
                            // Each step has its own exception wrapper so one failing stop does not
                            // skip the steps after it.
                            _remoteApi?.Stop();
                        });
                        _remoteApi = null;

                        ExceptionHandler.ExecuteAndIgnoreAllExceptions(() =>
                        {
                            _httpApiServer?.Stop();
                        });
                        _httpApiServer = null;

                        // Releases the single-instance lock so a restarted process can claim it.
                        ExceptionHandler.ExecuteAndIgnoreAllExceptions(() => SingleInstanceManager.Exit());

                        // The instrument is disconnected only for a restart requested through
                        // HandleRestartApplication. Otherwise the reference is just dropped.
                        if (_disconnectWhenRestarting)
                        {
                            ExceptionHandler.ExecuteAndIgnoreAllExceptions(() =>
                            {
                                //Disconnect the instrument before shutting down, to stop the status threads first
                                _instrument?.DisconnectFromInstrument();
                            });
                        }
                        _instrument = null;
                        _logger.Info("Shutting down application" + Environment.NewLine + Environment.NewLine);
                        // Null-conditional because without a WPF application there is nothing to
                        // shut down.
                        Application.Current?.Shutdown();
                    });
                });
                HasShutdownCompleted = true;
            }
        }


        /// <summary>
        /// Needs the UI thread and is called through Invoke. A touchscreen UI loads its XAML file
        /// in place of the normal styles; a load failure is only logged, so the normal styles stay.
        /// Theme colours are applied in every case.
        /// </summary>
        protected void LoadStyles()
        {
            if (UIHelpers.ShowUI && InstrumentConfiguration.Instrument_IsTouchScreen)
            {
                StartupMessageHelper.SetStartupMessage("Loading touchscreen styles", _logger);
                var styleFileName = TOUCHSCREEN_STYLES_FILE;
                try
                {
                    using (var stream = new FileStream(styleFileName, FileMode.Open, FileAccess.Read))
                    {
                        // A file whose root is not a ResourceDictionary is ignored silently and
                        // the normal styles remain.
                        if (XamlReader.Load(stream) is ResourceDictionary newDictionary)
                        {
                            ReplaceNormalScreenStylesDictionary(newDictionary);
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger.Warn($"Unable to load styles from {styleFileName}:{Environment.NewLine}{ex}");
                }
            }

            SetApplicationThemeColors();
        }

        /// <summary>
        /// Skipped for test applications. Otherwise the first merged dictionary whose source
        /// contains the common file name must exist or this throws. Its three brushes are then
        /// recoloured from the suffixed colour keys, e.g. THEME_BACKGROUND + "Green" for the
        /// cluster manager, so every element using those brushes changes colour.
        /// </summary>
        private static void SetApplicationThemeColors()
        {
            if (UIHelpers.IsTestApplication)
                return;

            var commonStyles =
                Application.Current.Resources.MergedDictionaries
                    .Where(d => d.Source.OriginalString.Contains(COMMON_STYLES_FILE))
                    .FirstOrDefault();

            if (commonStyles == null)
                throw new SonoLabException("Could not find " + COMMON_STYLES_FILE);

            string themeColor = BLUE_UI_THEME;
            if (InstrumentConfiguration.ApplicationType.IsClusterManager())
            {
                themeColor = GREEN_UI_THEME;
            }

            ((SolidColorBrush)commonStyles[THEME_BACKGROUND]).Color = (Color)commonStyles[THEME_BACKGROUND + themeColor];
            ((SolidColorBrush)commonStyles[THEME_DIALOG_BUTTON_BACKGROUND]).Color = (Color)commonStyles[THEME_DIALOG_BUTTON_BACKGROUND + themeColor];
            ((SolidColorBrush)commonStyles[THEME_DIALOG_BUTTON_BORDER]).Color = (Color)commonStyles[THEME_DIALOG_BUTTON_BORDER + themeColor];
        }

        /// <summary>
        /// SingleOrDefault throws if more than one dictionary source contains the name, and no
        /// match throws SonoLabException.
        /// </summary>
        private static void ReplaceNormalScreenStylesDictionary(ResourceDictionary newDictionary)
        {
            var originalNormalScreenStyles =
                Application.Current.Resources.MergedDictionaries
                .SingleOrDefault(d => d.Source.OriginalString.Contains(NORMAL_STYLES_FILE));

            if (originalNormalScreenStyles == null)
                throw new SonoLabException("Could not find " + NORMAL_STYLES_FILE);

            // The new dictionary goes to the end of the merged list. WPF searches merged
            // dictionaries from last to first, so its keys win over any left in earlier
            // dictionaries.
            Application.Current.Resources.MergedDictionaries.Remove(originalNormalScreenStyles);
            Application.Current.Resources.MergedDictionaries.Add(newDictionary);
        }

        /// <summary>
        /// RegisterTypeIfNotAlreadyRegistered keeps registrations made earlier, for example by
        /// tests. ContainerControlled gives one shared event aggregator and dialog manager per
        /// container.
        /// </summary>
        public virtual void Preinitialize()
        {
            _container = UnityContainerSingleton.Instance;
            _container.RegisterTypeIfNotAlreadyRegistered<IEventAggregator, EventAggregator>(ContainerTypeLifetime.ContainerControlled);
            _eventAggregator = _container.Resolve<IEventAggregator>();
            _container.RegisterTypeIfNotAlreadyRegistered<IDialogBoxManager, DialogBoxManager>(ContainerTypeLifetime.ContainerControlled);
            _container.RegisterTypeIfNotAlreadyRegistered<IXDocument, XDocumentWrapper>();
        }

        /// <summary>
        /// For a cluster instrument found in the repository, both roots get a subfolder with its
        /// name, e.g. instrument "Bay2" logs under the logs root's Bay2 folder. Unknown names keep
        /// the plain roots.
        /// </summary>
        private void SetLoggingAndBoardSettingsRoot(out string loggingRoot, out string boardSettingsRoot)
        {
            loggingRoot = Standards.Instance.SonoLab10LogsDirectory;
            boardSettingsRoot = Standards.Instance.SonoLab10BoardSettingsDirectory;
            if (InstrumentConfiguration.IsClusterInstrument)
            {
                ClusterInstrument inst = _clusterRepository.FindInstrument(InstrumentConfiguration.ClusterInstrumentName);
                if (inst != null)
                {
                    loggingRoot = Path.Combine(Standards.Instance.SonoLab10LogsDirectory, inst.Name);    //output to for the cluster instrument name sub-folder
                    boardSettingsRoot = Path.Combine(Standards.Instance.SonoLab10BoardSettingsDirectory, inst.Name);    //output to for the cluster instrument name sub-folder
                }
            }
        }

        /// <summary>
        /// Composition first, then the completion event, so handlers see the full registration set.
        /// </summary>
        private ContainerRegistrationManager PerformContainerRegistration()
        {
            StartupMessageHelper.SetStartupMessage("Registering classes", _logger);
            var manager = CreateContainerRegistrationManager(_container);
            manager.DoCompositionRoot();
            FireContainerRegistrationCompleteEvent(_container);

            return manager;
        }

        /// <summary>
        /// A no-op once the repository is set. Otherwise it runs the whole composition root just to
        /// resolve it.
        /// </summary>
        private void ResolveClusterRepository()
        {
            if (_clusterRepository != null) return;

            PerformContainerRegistration();
            _clusterRepository = _container.Resolve<IClusterRepository>();
        }

        /// <summary>
        /// Returns null for non-cluster launches and for the common-only keys. Otherwise it
        /// publishes CheckUseClusterSettings with the current name and returns whatever
        /// ClusterInstrumentName holds once Publish returns, so a subscriber may replace or clear
        /// it.
        /// </summary>
        protected string GetInstrumentNameFromKey(DatabaseKey key)
        {
            if (!InstrumentConfiguration.IsClusterInstrument)
                return null;

            if (commonOnlyDbKeys.Contains(key))
                return null;

            // IsClusterInstrument is already true here, so this reduces to a non-empty name; an
            // empty name is sent as null.
            bool useClusterInstName = InstrumentConfiguration.IsClusterInstrument && !string.IsNullOrEmpty(InstrumentConfiguration.ClusterInstrumentName);

            var arg = new CheckUseClusterSettingsArg()
            {
                DatabaseKey = key,
                ClusterInstrumentName = useClusterInstName ? InstrumentConfiguration.ClusterInstrumentName : null
            };

            _eventAggregator.GetEvent<CheckUseClusterSettings>().Publish(arg);

            return arg.ClusterInstrumentName;
        }

        public async virtual Task Start()
        {
            // Renames the pool thread the startup task runs on, so log lines from Start can be
            // told apart.
            Thread.CurrentThread.Name = $"SonoLab Start ({Thread.CurrentThread.ManagedThreadId})";

            #region Start Scripts

            // Start monitoring device status (for script control) BEFORE any instrument initialization occurs
            // this allows scripts to change settings which are used during instrument (and stage) initialization.
            _deviceStatusManager.Enable();
            _remainingTreatmentTimeManager.Enable();
            // The encoder-position manager is enabled only for instruments that support motion.
            if (InstrumentConfiguration.Instrument.SupportsMotion())
            {
                _invalidEncoderPositionManager.Enable();
            }

            #endregion
            // Consumables and history writers are prepared before InitInstrument, so usage and
            // history can be recorded during initialisation.
            _consumableUsageRepository.Initialize();
            InitializeHistory();
            if (_initResult.Result == InitInstrumentResultType.NoInitPerformed)
            {
                _initResult = await InitInstrument();
            }


            // Template files are ensured whatever the init outcome, including before an emulation
            // restart prompt.
            _methodTemplateRepository.EnsureTemplateFiles();

            // On success with acoustics disconnected, nothing below runs: no firmware or board
            // check, no status updates and no API servers.
            if (_initResult.WasSuccessful())
            {
                if (_instrumentStatus.AcousticsConnected)
                {
                    // Only the leading digits are kept, so a version "1042b.3" becomes "1042".
                    // With a minimum of "1050", 1050 > 1042 and the application shuts down.
                    string firmwareVersion = new string(_instrument.ControllerFirmwareVersion.TakeWhile(char.IsDigit).ToArray());
                    if (int.Parse(InstrumentConfiguration.Instrument_MinFirmwareVersion) > int.Parse(firmwareVersion))
                    {
                        UIHelpers.Invoke(() =>
                        {
                            string msg = "This version of SonoLab requires firmware version " + InstrumentConfiguration.Instrument_MinFirmwareVersion + " or higher.\nThe instrument is running firmware version " + firmwareVersion + ".\n\nSonoLab will shut down.";
                        StaticDialogBoxManager.ShowMessage(msg, "Incompatible Firmware Version", MessageBoxButton.OK, MessageBoxImage.Hand, 0, MessageBoxResult.OK);
                        });
                        Shutdown();
                        return;
                    }

                    // Board settings are checked and possibly restored before status updates
                    // begin.
                    ValidateBoardSettings();

                    _instrument.StartStatusUpdates();

                    if (InstrumentConfiguration.PeriodicTaskRunner_IsEnabled && !InstrumentConfiguration.Taldarix_ManField_Standalone)
                    {
                        StartupMessageHelper.SetStartupMessage("Starting periodic task runner", _logger);
                        _periodicTaskRunner.Run(true);
                    }

                    // A negative value leaves UV untouched. 0 sets duty 0 with control off, and 25
                    // sets duty 25 with control on.
                    if (InstrumentConfiguration.Water_InitialUVDutyCycle >= 0)
                    {
                        _instrument.UVDutyCycle = InstrumentConfiguration.Water_InitialUVDutyCycle;
                        _instrument.UVControl = InstrumentConfiguration.Water_InitialUVDutyCycle > 0;
                    }

                    if (InstrumentConfiguration.Instrument_HandlesLowWaterPressure)
                    {
                        _instrument.SetLowWaterPressureParameters();
                    }

                    // Start the remote API if it is enabled.
                    if (InstrumentConfiguration.API_IsEnabled)
                    {
                        StartupMessageHelper.SetStartupMessage("Starting API server", _logger);
                        _remoteApi?.Start();
                    }

                    if (InstrumentConfiguration.HttpApi_IsEnabled)
                    {
                        StartupMessageHelper.SetStartupMessage("Starting HTTP API server", _logger);
                        _httpApiServer?.Start();
                    }
                }
            }
            else
            {
                // Handle init failure
                bool shutdown = _initResult.CheckForShutdown();

                // special case for error message
                if (_initResult.InitCommunicationFailure() && !_clusterRepository.ClusterModeOn && _clusterRepository.ClusterInstruments.Count > 0)
                {
                    // if the repository contains internal instruments - its a bit unusual but lets help out the user a tad
                    _initResult.Message += $"{Environment.NewLine}{Environment.NewLine}Make sure you are not trying to connect to an instrument that is part of a cluster.";
                }

                // Written inside the UI callback and read after it, because the dialog result must
                // leave the marshalled lambda.
                bool restartInEmulationMode = false;
                // A re-init-required result is shown as a question; every other failure uses the
                // stop icon.
                var msgIcon = _initResult.Result == InitInstrumentResultType.ReInitRequired ? MessageBoxImage.Question : MessageBoxImage.Hand;

                // With no message from init, the dialog body is the emulation description alone.
                string msg = string.IsNullOrEmpty(_initResult.Message) ? EMULATION_DESCRIPTION
                    : _initResult.Message + Environment.NewLine + Environment.NewLine +
                    "SonoLab may be run in Emulation mode" + Environment.NewLine + EMULATION_DESCRIPTION;

                Taldarix.Common.UIHelpers.Invoke(() =>
                {
                    // The custom labels map Yes to Run in Emulation and No to Exit.
                    var result = StaticDialogBoxManager.ShowMessage(msg, _initResult.MessageTitle, MessageBoxButton.YesNo, msgIcon, 0, MessageBoxResult.OK, "Run in Emulation", "   Exit SonoLab   ");

                    restartInEmulationMode = result == MessageBoxResult.Yes;
                });

                // If the user picks Exit while CheckForShutdown returned false, neither call runs
                // and OnStartup goes on to AfterStart with the failed init.
                if (restartInEmulationMode)
                {
                    RestartInEmulationMode();
                }
                else if (shutdown)
                {
                    Shutdown();
                }
            }
        }

        /// <summary>
        /// The writers are enabled only when history is enabled. The disk-usage load is independent
        /// of that setting.
        /// </summary>
        protected void InitializeHistory()
        {
            if (InstrumentConfiguration.History_IsEnabled)
            {
                StartupMessageHelper.SetStartupMessage("Initializing history writers", _logger);
                _limsFileWriter.Enable();
                _historyFileWriter.Enable();
                _methodRunSummaryWriter.Enable();
                _barcodesFileWriter.Enable();
                _rfidScansFileWriter.Enable();
            }

            if (HistoryFolderDiskUsage.NeedToWarnAboutHistoryFolderUsage())
            {
                //need to load Disk drive descriptions in order to show correct warning message when instrument starts up
                _waitingHistoryFoldersToLoad.Reset();
                // The DiskUsage read runs off the calling thread, and the event is set only after
                // it returns.
                Task.Run(() =>
                {
                    HistoryFolderDiskUsage d = HistoryFolderDiskUsage.DiskUsage;
                    _waitingHistoryFoldersToLoad.Set();
                });
            }
        }

        /// <summary>
        /// Loads the validation file first; a load failure shows a dialog and skips the rest. With
        /// no instruments it saves the empty settings. In ManField mode it only flags mismatches or
        /// saves. In operational mode it validates against the backup and restores when configured;
        /// without a backup it saves only for a matching serial number and otherwise sets a
        /// critical error.
        /// </summary>
        private void ValidateBoardSettings()
        {
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                //board settings validation file needs to be checked at startup even if no instruments are installed, this will show invalid file warnings
                try
                {
                    _boardSettings.LoadValidationFile();
                }
                catch (Exception ex)
                {
                    _logger.Error($"Error loading the board validation file, board setting validation skipped.", ex);
                    UIHelpers.Invoke(() =>
                    {
                        StaticDialogBoxManager.ShowMessage(
                            "The Board Settings Validation backup file is corrupt.\n\nYou may continue to use the Instrument, but please contact Taldarix Service.",
                            "Invalid Board Settings File");
                    });
                    return;
                }

                //if no instruments are installed then there is nothing to validate, this will likely occur at first install and initialization
                if (!_boardSettings.HasInstruments())
                {
                    //Validation will fail during installation as board settings can be empty - which is copied to the backup
                    _boardSettings.SaveBoardSettingsToFile();
                    return;
                }

                // Read once so both mode branches test the same answer.
                bool foundBackupBoardSettings = _boardSettings.FoundBackupBoardSettings();

                // ManField never restores settings; it only flags a mismatch or makes the first
                // backup.
                if (InstrumentConfiguration.Taldarix_ManField_Standalone)
                {
                    // ManField runs a subset of SonoLab's behavior, in this case validating board settings.
                    if (foundBackupBoardSettings)
                    {
                        //if sonolab has been enabled in this session, validation will fail, because some settings will have been changed
                        if (_instrument.SonoLabEnabled && !_boardSettings.ValidateSettings())
                        {
                            // The flag is raised only when the instrument is enabled and
                            // validation fails.
                            _instrumentStatus.BoardSettingsMismatch = true;
                            UIHelpers.Invoke(() =>
                                StaticDialogBoxManager.ShowMessage(
                                    "Board Settings on instrument have changed. Please fix any issues (if any) and then backup the settings",
                                    "Board Settings backup mismatch"));
                        }
                    }
                    else
                    {
                        //if there is no backup board settings, and there is a matching serial number, save the settings
                        if (_boardSettings.ValidSerialNumber(_instrument.InstrumentSerialNumber))
                        {
                            _boardSettings.SaveBoardSettingsToFile();
                        }
                        else
                        {
                            // A serial number that does not match the one on file blocks saving a
                            // backup and is only flagged here.
                            _instrumentStatus.BoardSettingsMismatch = true;
                        }
                    }
                }
                else
                {
                    // SonoLab operational mode.  Validate settings and restore if needed.
                    if (foundBackupBoardSettings)
                    {
                        //compare instrument board settings to the backed up file
                        if (_boardSettings.ValidateSettings())
                        {
                            _logger.Info("Board settings validation succeeded");
                        }
                        else
                        {
                            //if configured, attempt to restore board settings
                            if (InstrumentConfiguration.Taldarix_RestoreBoardSettings)
                            {
                                // Logging only; control falls through to the restore below.
                                _logger.Info("Board settings validation failed - invalid settings will now be restored");
                            }
                            else
                            {
                                _logger.Info("Board settings validation failed - invalid settings will NOT be restored per configuration setting");
                                // With restoring disabled the instrument keeps the differing
                                // settings and no dialog is shown.
                                return;
                            }

                            // The message stays up while RestoreAllSettings runs and is cleared
                            // after it.
                            _messageManager.ShowMessageWhileExecuting(RESTORING_BOARD_SETTINGS, () => _boardSettings.RestoreAllSettings());

                            // The warning appears only when restore failures keep recurring, not
                            // on a single failure.
                            if (_boardSettings.SettingFailuresAreRepeating())
                            {
                                UIHelpers.Invoke(() => StaticDialogBoxManager.ShowMessage("WARNING: The board Settings on your instrument are not maintaining their integrity.\n\nContact Taldarix Service as soon as possible to resolve this issue.", "Board Settings failure"));
                            }
                        }
                    }
                    else
                    {
                        // no backup was founds - if there is no back-up file, we must have matching serial numbers else we cannot proceed
                        // We need to ensure the same instrument with the same board settings config!
                        if (_boardSettings.ValidSerialNumber(_instrument.InstrumentSerialNumber))
                        {
                            // A first backup for a matching instrument also clears past failure
                            // counts, so earlier failures do not count towards the
                            // repeating-failure warning.
                            _boardSettings.SaveBoardSettingsToFile();
                            _boardSettings.ClearBoardSettingFailures();
                        }
                        else
                        {
                            // CriticalError later makes AfterStart skip default method selection
                            // and DoStartupWaterBehavior skip filling.
                            _instrumentStatus.BoardSettingsMismatch = true;
                            _instrumentStatus.CriticalError = true;
                            string criticalErrorMsg = _instrument.CreateCriticalErrorMessage("");
                            _logger.Error(criticalErrorMsg);
                            UIHelpers.Invoke(() =>
                                StaticDialogBoxManager.ShowMessage(criticalErrorMsg, "Critical Error",
                                    MessageBoxButton.OK, MessageBoxImage.Hand)
                            );
                        }
                    }
                }
            }, _logger);
        }

        /// <summary>
        /// Skipped entirely by OnStartup once shutdown has begun. It selects a default method only
        /// outside ManField, without consumable-based selection and without a critical error. The
        /// current-user event and wait monitoring run in every case.
        /// </summary>
        public virtual void AfterStart()
        {
            var currentMethodManager = _container.Resolve<ICurrentMethodManager>();
            var methodRepository = _container.Resolve<IMethodRepository>();
            var lastMethodLoadedRepository = _container.Resolve<ILastMethodLoadedRepository>();
            var methodAndPlateInfoCache = _container.Resolve<IMethodAndPlateInfoCache>();

            if (!InstrumentConfiguration.Taldarix_ManField_Standalone)
            {
                if (!_instrumentStatus.ConsumableBasedMethodSelection)
                {
                    if (_instrumentStatus.CriticalError)
                    {
                        _logger.Info("Default method selection is skipped when a Critical Error is set.");
                    }
                    else
                    {
                        // Built per call from the resolved repositories, not taken from the
                        // container.
                        var defaultMethodSelector = new MethodManager.DefaultMethodSelector(methodRepository, lastMethodLoadedRepository, methodAndPlateInfoCache, _permissionsManager);

                        StartupMessageHelper.SetStartupMessage("Selecting default method", _logger);

                        //intentionally loads the Method silently vs showing a message, this occurs at startup before entering sonolab
                        var defaultMethod = defaultMethodSelector.SelectDefaultMethod();
                        if (defaultMethod != null)
                        {
                            // Recorded as a user action even though the application selects the
                            // method itself.
                            var origin = ActionSource.User;

                            CurrentActivityManager.BeginActivity(ActivityType.SelectMethod, origin.GetActivityOrigin(), () =>
                                currentMethodManager.SetCurrentMethodName(defaultMethod.Name, origin)
                                );
                        }
                    }
                }
            }
            // Published so subscribers refresh for whoever is logged in at the end of startup.
            _eventAggregator.GetEvent<UserCurrentUserChanged>().Publish(_currentUserManager.CurrentUser);

            WaitMonitor.StartMonitoring();
        }

        /// <summary>
        /// Create a critical error message, log info that we need to show a critical error, ensure we always log out what the reason is
        /// </summary>
        public string CreateCriticalErrorMessage(string msg = "")
        {
            // Forwards to the instrument, so it needs an instrument that Shutdown has not yet
            // cleared.
            return _instrument.CreateCriticalErrorMessage(msg);
        }

        /// <summary>
        /// Runs once per process. The flag is set in finally, so a configuration load that throws
        /// is not retried.
        /// </summary>
        protected void SetInstrumentConfiguration()
        {
            if (_instrumentConfigurationHasBeenSet)
                return;

            StartupMessageHelper.SetStartupMessage("Loading instrument configuration", _logger);
            try
            {
                // Loads the initial type first. If that configuration names a different
                // instrument, e.g. type A whose settings select B, the configuration for B is
                // loaded over it.
                InstrumentConfigurationManager.SetConfiguration(InitialInstrumentType);

                if (InitialInstrumentType != InstrumentConfiguration.Instrument)
                {
                    InstrumentConfigurationManager.SetConfiguration(InstrumentConfiguration.Instrument);
                }
            }
            finally
            {
                _instrumentConfigurationHasBeenSet = true;
            }
        }
        protected bool _instrumentConfigurationHasBeenSet = false;

        /// <summary>
        /// Created by OnStartup. Cancelling it restarts in emulation mode.
        /// </summary>
        public CancellationTokenSource CancellationInitialization { get; set; }

        /// <summary>
        /// "INSTRUMENT:Bay2" gives cluster name "Bay2". A bare "INSTRUMENT:" still marks a cluster
        /// instrument but with an empty name.
        /// </summary>
        protected virtual void ParseCommandLineClusterParameter()
        {
            string arg = CommandLineArgs.ArgStartsWith(CLUSTER_INSTRUMENT_ARG);
            if (!string.IsNullOrEmpty(arg))
            {
                InstrumentConfiguration.IsClusterInstrument = true;
                InstrumentConfiguration.ClusterInstrumentName = arg.Substring(CLUSTER_INSTRUMENT_ARG.Length);
            }
            else
            {
                // Both values are reset when the argument is absent, so a value left from an
                // earlier call cannot leak into this launch.
                InstrumentConfiguration.ClusterInstrumentName = string.Empty;
                InstrumentConfiguration.IsClusterInstrument = false;
            }
        }


        /// <summary>
        /// Arguments override the loaded configuration, so this must run after
        /// SetInstrumentConfiguration. ConfigurationChanged is published only when EMULATE or
        /// MANFIELD changed something; STARTUP alone only sets the local flag.
        /// </summary>
        protected virtual void ParseCommandLineParameters()
        {
            _logger.Info($"Parsing command line args: {string.Join(" ", CommandLineArgs.Args)}");

            bool configChanged = false;
            if (CommandLineArgs.HasArg(EMULATE_ARG))
            {
                InstrumentConfiguration.User_EmulationMode = true;
                configChanged = true;
            }

            if (CommandLineArgs.HasArg(MANFIELD_STANDALONE_ARG))
            {
                InstrumentConfiguration.Taldarix_ManField_Standalone = true;
                configChanged = true;
            }

            if (CommandLineArgs.HasArg(LAUNCHED_ON_STARTUP_ARG))
            {
                _launchedOnStartup = true;
            }

            if (configChanged)
            {
                _eventAggregator.GetEvent<ConfigurationChanged>().Publish();
            }
        }

        /// <summary>
        /// Evaluated on each read, so it reflects CommandLineArgs at that moment.
        /// </summary>
        protected bool SuppressSplashScreen { get { return CommandLineArgs.HasArg(NO_SPLASH_SCREEN_ARG); } }

        /// <summary>
        /// The new process gets only MANFIELD (when standalone) and loses every other argument,
        /// including EMULATE and INSTRUMENT:.
        /// </summary>
        private void HandleRestartApplication(bool disconnectFromInstrument)
        {
            _disconnectWhenRestarting = disconnectFromInstrument;
            string args = (InstrumentConfiguration.Taldarix_ManField_Standalone) ? MANFIELD_STANDALONE_ARG : string.Empty;
            RestartApplication(args);
        }

        /// <summary>
        /// The instance lock is released before the new process starts, so the new process's
        /// TryStart can succeed. The main window is then hidden, the new process launched and this
        /// one shut down.
        /// </summary>
        private void RestartApplication(string cmdlineArguments = "")
        {
            if (_isRestarting)
            {
                return;
            }

            _isRestarting = true;

            _logger.Info("Restarting Application, args: " + cmdlineArguments);
            // Shutdown calls SingleInstanceManager.Exit again later, inside its own exception
            // wrapper.
            SingleInstanceManager.Exit();

            // Hide any open windows (MainWindow is nearly always open)
            ExceptionHandler.ExecuteAndIgnoreAllExceptions(() =>
            {
                UIHelpers.Invoke(() =>
                {
                    Application.Current.MainWindow?.Hide();
                });
            });

            var startInfo = new ProcessStartInfo
            {
                FileName = Environment.ProcessPath,     // the program (the entry assembly is a .dll beside it)
                Arguments = cmdlineArguments
            };
            // Started with Environment.ProcessPath, so the same executable relaunches with the
            // given arguments.
            Process.Start(startInfo);

            Shutdown();
        }

        /// <summary>
        /// Keeps every original argument and appends EMULATE, so "INSTRUMENT:Bay2 STARTUP" restarts
        /// as "INSTRUMENT:Bay2 STARTUP EMULATE".
        /// </summary>
        public void RestartInEmulationMode()
        {
            if (_isRestarting)
            {
                return;
            }

            UILogger.LogCommand(UICommand.RestartInEmulationMode);

            var args = string.Join(" ", CommandLineArgs.Args) + " " + SonoLabApplication.EMULATE_ARG;
            RestartApplication(args);
        }

        /// <summary>
        /// Restores the taskbar first, then appends the formatted exception to the crash file.
        /// File.AppendAllText creates the file if it does not exist.
        /// </summary>
        protected void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs eventArgs)
        {
            TaskBarManager.RestoreTaskBarState();
            string what = ExceptionHandler.CreateExceptionMessage(eventArgs.Exception);

            File.AppendAllText(CrashFileName, what);
        }

        protected void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs eventArgs)
        {
            TaskBarManager.RestoreTaskBarState();
            // ExceptionObject need not be an Exception; other objects leave the crash file
            // unchanged.
            var ex = eventArgs.ExceptionObject as Exception;

            if (ex != null)
            {
                string what = ExceptionHandler.CreateExceptionMessage(ex);

                File.AppendAllText(CrashFileName, what);
            }
        }

        /// <summary>
        /// Cluster instruments write under a subfolder named after the instrument, e.g. type X on
        /// "Bay2" gives "Bay2\X-Crash dump.txt" under the logs directory.
        /// </summary>
        private string CrashFileName
        {
            get
            {
                string dir = InstrumentConfiguration.IsClusterInstrument ? Standards.Instance.SonoLab10LogsDirectory + "\\" +
                    InstrumentConfiguration.ClusterInstrumentName : Standards.Instance.SonoLab10LogsDirectory;

                return Path.Combine(dir, $"{InstrumentConfiguration.Instrument}-Crash dump.txt");
            }
        }
        /// <summary>
        /// Handed to Retryer.DoWithRetries as its exception test. It is true only for an acoustic
        /// exception of the inconsistent-valves type.
        /// </summary>
        private bool TestForWaterControlOpError_InconsistentValves(Exception ex)
        {
            return ex != null && ex is SonoLabAcousticException &&
                ((SonoLabAcousticException)ex).AcousticControllerException == AcousticExceptionType.WaterControlOpError_InconsistentValves;
        }

        /// <summary>
        /// Skipped in ManField mode or under a critical error. A missing or invalid method stops it
        /// when the option is ControlTemperature or the transducer is fixed. The fill itself runs
        /// only when every condition in the large test holds; otherwise the reasons are logged and
        /// FillUponStartup also gets a dialog.
        /// </summary>
        protected void DoStartupWaterBehavior()
        {
            var startupWaterBehavior = _sonoLabSettingsRepository.StartupWaterBehavior;

            if (InstrumentConfiguration.Taldarix_ManField_Standalone)
            {
                _logger.Info("Startup Water Behavior is skipped executed in ManField mode.");
                return;
            }

            if (_instrumentStatus.CriticalError)
            {
                _logger.Info($"Startup Water Behavior is skipped when a Critical Error is set.");
                return;
            }

            //Null current method will cause a crash f we are filling to load
            if (_currentMethodManager.CurrentMethod == null || !_currentMethodManager.MethodValidationResult.IsValid())
            {
                // With a movable transducer and any option other than ControlTemperature, no
                // message is set and an invalid method does not stop the flow.
                string cannotFillMsg = string.Empty;
                if (startupWaterBehavior == StartupWaterBehaviorOption.ControlTemperature)
                {
                    cannotFillMsg = "Using default temperature";
                }
                else if (InstrumentConfiguration.Instrument_FixedTransducer)
                {
                    cannotFillMsg = "Cannot fill on start up";
                }

                if (!string.IsNullOrEmpty(cannotFillMsg))
                {
                    // e.g. ControlTemperature with no method produces "Using default temperature:
                    // No method is selected".
                    string msg = (_currentMethodManager.CurrentMethod == null ? "No method is selected" : "Method is invalid.");
                    string errMsg = cannotFillMsg + ": " + msg;
                    StaticDialogBoxManager.ShowMessage(errMsg, "Cannot Perform Startup Behavior", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    _logger.Info(errMsg);
                    return;
                }
            }

            // Shows a dialog only for the AskUser option; the other options get false.
            var userChoseToFill = PromptUserToFill();

            // All must hold: fill configured or chosen, homed, autofill supported, a non-empty
            // supply reservoir where reservoirs exist, no tank fault. A movable transducer must
            // also be clear of the position needing a move, and a fixed one needs a valid method.
            if ((startupWaterBehavior == StartupWaterBehaviorOption.FillUponStartup || userChoseToFill)
                && _instrumentStatus.IsHomeEstablished
                && InstrumentConfiguration.Water_AutoFillIsSupported
                && (!InstrumentConfiguration.Instrument.GetWaterControlScheme().AreSupplyAndWasteReservoirsSupported() || !_instrumentStatus.SupplyReservoirEmpty)
                && !_instrumentStatus.WaterTank1Fault
                && (InstrumentConfiguration.Instrument_FixedTransducer
                    || !InstrumentHelpers.IsTransducerMoveRequired(_instrumentStatus.Position))
                && (!InstrumentConfiguration.Instrument_FixedTransducer
                    || (_currentMethodManager.CurrentMethod != null && _currentMethodManager.MethodValidationResult.IsValid())))
            {
                // Recorded as an automatic activity, including when the user's answer led to the
                // fill.
                CurrentActivityManager.BeginActivity(ActivityType.FillBathOnStartup, ActivityOrigin.Automatic,
                    () =>
                    {
                        ExceptionHandler.ExecuteLogAndDisplayException(() =>
                        {
                            try
                            {
                                string msg = FILL_ON_START_MESSAGE;
                                _messageManager.ShowMessage(msg);
                                Retryer.DoWithRetries("FillBathOnStartup()", () => _instrument.FillBathOnStartup(), 2, 1000, 1.0, TestForWaterControlOpError_InconsistentValves);
                            }
                            finally
                            {
                                // Cleared in finally so the message does not stay up after a
                                // failed fill.
                                _messageManager.ClearMessage(FILL_ON_START_MESSAGE);
                            }
                        }, _logger, "Fill on Startup failed");
                    });
            }
            else
            {
                //This is a failure behavior is to prompt the user to fill, but we didn't fill on startup, so log the reason we did not fill
                string msg = "Fill on startup was skipped: "
                    + (InstrumentConfiguration.Water_AutoFillIsSupported ? string.Empty : "Autofill is not supported. ")
                    + (_instrumentStatus.IsHomeEstablished ? string.Empty : "Instrument is not homed. ")
                    + (startupWaterBehavior == StartupWaterBehaviorOption.ControlTemperature ? "Instrument is not configured to fill on start. " : string.Empty)
                    + (startupWaterBehavior == StartupWaterBehaviorOption.AskUser && !userChoseToFill ? "User chose not to fill. " : string.Empty)
                    + ((InstrumentConfiguration.Instrument.GetWaterControlScheme().AreSupplyAndWasteReservoirsSupported() && _instrumentStatus.SupplyReservoirEmpty) ? "Supply reservoir is empty. " : string.Empty)
                    + (_instrumentStatus.WaterTank1Fault ? "Water tank is not present. " : string.Empty)
                    + (InstrumentConfiguration.Instrument_FixedTransducer && _currentMethodManager.CurrentMethod == null ? "No method is selected. " : string.Empty)
                    + (InstrumentConfiguration.Instrument_FixedTransducer && !_currentMethodManager.MethodValidationResult.IsValid() ? "Loaded method is not valid. " : string.Empty)
                    + (!InstrumentConfiguration.Instrument_FixedTransducer
                        && InstrumentHelpers.IsTransducerMoveRequired(_instrumentStatus.Position)
                        ? "Skipping fill on startup because instrument has been placed at Service position" : string.Empty);

                // e.g. AskUser with the user declining on a homed instrument logs "Fill on startup
                // was skipped: User chose not to fill. ".
                _logger.Info(msg);

                //Force a warning message box popup if the user AutoFill was configured/expected (NextStartup would prompt the user, which indicates the user is ok with startup not filling)
                if (startupWaterBehavior == StartupWaterBehaviorOption.FillUponStartup)
                {
                    // Only FillUponStartup forces a dialog. A user who declined the prompt already
                    // knows no fill happened.
                    StaticDialogBoxManager.ShowMessage(msg, "Fill to Load", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
        }

        /// <summary>
        /// Prompt the user to fill, Return True if the user has indicated yes to fill.
        /// </summary>
        private bool PromptUserToFill()
        {
            // Stays None when the option is not AskUser, which yields false.
            var userChoseToFill = (MessageBoxResult.None);

            if (_sonoLabSettingsRepository.StartupWaterBehavior == StartupWaterBehaviorOption.AskUser)
            {
                float waterLevel;
                string whatLevel, title, msg;
                bool canFill;

                var iconType = MessageBoxImage.Question;
                var buttonType = MessageBoxButton.YesNo;
                if (InstrumentConfiguration.Instrument_FixedTransducer)
                {
                    // canFill compares the target level with the current one, e.g. load level 40,
                    // current 30 and tolerance 2 give 10 > 2, so a fill is offered.
                    waterLevel = ((Plate)_currentMethodManager.CurrentHolder).LoadWaterLevel;
                    whatLevel = "Load";
                    title = "Fill to " + whatLevel;
                    msg = "Would you like to fill the bath to the load water level?";
                    canFill = waterLevel - _instrumentStatus.CurrentWaterLevel > InstrumentConfiguration.Water_LevelTolerance;
                }
                else
                {
                    waterLevel = InstrumentConfiguration.Water_FillWaterLevel;
                    whatLevel = "Fill";
                    title = "Fill Bath";
                    msg = "Would you like to fill the bath?";
                    canFill = waterLevel - _instrumentStatus.CurrentWaterLevel > InstrumentConfiguration.Water_LevelTolerance;
                }

                //We can't descriminatng between methods triggering a fill vs fill with default tipwater since the method file doesnt' reference water options - so warn fill message may be untrue.
                var currentMethod = _currentMethodManager.CurrentMethod;
                // With no method selected, the configured default setpoint is shown.
                var tempSetpoint = currentMethod == null ? InstrumentConfiguration.Water_DefaultTemperatureSetpoint : currentMethod.TempSetpoint;
                // Homed and drained asks the fill question. Homed and fillable with autofill
                // appends the settings to the question. Any other homed state only shows the
                // settings with OK. When not homed, a drained or fillable bath reports it cannot
                // fill; otherwise only the settings are shown.
                if (_instrumentStatus.IsHomeEstablished)
                {
                    if (_instrument.IsDrained())
                    {
                        msg = "Would you like to fill the bath to begin chilling and degassing?" + Environment.NewLine +
                              Environment.NewLine + $"Current temperature setpoint: {tempSetpoint} degrees" + Environment.NewLine +
                              $"{whatLevel} water level: {waterLevel} mm" + Environment.NewLine + Environment.NewLine +
                              "Please check that the correct method is selected";
                    }
                    else if (canFill && InstrumentConfiguration.Water_AutoFillIsSupported)
                    {
                        msg += Environment.NewLine + Environment.NewLine +
                            $"Current temperature setpoint: {tempSetpoint} degrees" + Environment.NewLine + $"{whatLevel} water level: {waterLevel} mm" + Environment.NewLine + Environment.NewLine + "Please check that the correct method is selected";
                    }
                    else
                    {
                        msg = $"Current temperature setpoint: {tempSetpoint} degrees" + Environment.NewLine + $"{whatLevel} water level: {waterLevel} mm" + Environment.NewLine + Environment.NewLine + "Please check that the correct method is selected";
                        title = "Current Settings";
                        iconType = MessageBoxImage.Asterisk;
                        buttonType = MessageBoxButton.OK;
                    }
                }
                else if (_instrument.IsDrained() || (canFill && InstrumentConfiguration.Water_AutoFillIsSupported))
                {
                    msg = "Unable to fill, instrument is not homed.";
                    iconType = MessageBoxImage.Asterisk;
                    buttonType = MessageBoxButton.OK;
                }
                else
                {
                    msg = $"Current temperature setpoint: {tempSetpoint} degrees" + Environment.NewLine + $"{whatLevel} water level: {waterLevel} mm" + Environment.NewLine + Environment.NewLine + "Please check that the correct method is selected";
                    title = "Current Settings";
                    iconType = MessageBoxImage.Asterisk;
                    buttonType = MessageBoxButton.OK;
                }

                // An OK-only dialog can never return Yes, so the informational cases always report
                // false.
                userChoseToFill = StaticDialogBoxManager.ShowMessage(msg, title, buttonType, iconType);
            }

            return userChoseToFill == MessageBoxResult.Yes;
        }

        /// <summary>
        /// File.ReadLines is lazy, so only the first line is read. An empty file gives null, which
        /// differs from any non-null target, and string.Equals compares ordinally.
        /// </summary>
        private bool IsFirstLineMatching(string filePath, string targetLine)
        {
            //Compares the top line of a text file to a specified input.
            if (File.Exists(filePath))
            {
                var firstLine = File.ReadLines(filePath).FirstOrDefault();
                return string.Equals(firstLine, targetLine);
            }

            return false;
        }

        private void LatchLightCurtainCrossed(string scriptPath)
        {
            // Copies the current light-curtain state into the latched flag; scriptPath is not
            // read.
            _instrumentStatus.LatchedLightCurtainCrossed = _instrumentStatus.LightCurtainCrossed;
        }
    }
}
