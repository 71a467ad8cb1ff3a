/*
 * Backs the system status window. Most indicators are pass-through properties of a status manager,
 * whose PropertyChanged events are re-raised under the same names. Degas and temperature override
 * flags, and API connection state, are kept in step through aggregator events. It also watches the
 * UV light. When its status is not good, a background task waits for a further status change. If
 * none arrives within a fixed window, it shows a one-time non-modal service warning, coordinating
 * with the event handler through a shared timestamp under a lock. Two commands show the critical
 * error text and let the user confirm clearing it, with wording chosen from the specific water or
 * chiller fault active.
 */
using Taldarix.Common;
using Events = Taldarix.Common.Events;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Prism.Commands;
using Prism.Events;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Taldarix.SonoLab.UI.ViewModels
{
    /// <summary>
    /// Provides support for the window containing the status icons that
    /// displays the overall status of the system in warning and error states.
    /// Most of the util functionality was placed in SystemStatusManager
    /// </summary>
    public class SystemStatusViewModel : MethodDialogViewModelBase
    {
        IInstrumentStatus _instrumentStatus;
        IInstrument _instrument;
        ISystemStatusManager _systemStatusManager;
        /// <summary>
        /// How long, in milliseconds, the background check waits for another UV status change
        /// before warning the user.
        /// </summary>
        const int UV_ERROR_WAIT_MILLISECONDS = 10000;

        private static ILogger _logger = LoggerManager.GetLogger();
        private bool _isDegasOverridden = false;
        private bool _isTempOverridden = false;
        /// <summary>
        /// Guards the timestamp and the message-shown flag between the status-change handler and
        /// the background check task.
        /// </summary>
        private object _uvLightMessageLock = new object();
        /// <summary>
        /// Serves as a generation marker: a running check compares it with the value captured at
        /// its start, and any later status change invalidates that check.
        /// </summary>
        private DateTime _uvLightStatusUpdateTime;
        /// <summary>
        /// Set once the warning has been shown and never cleared here, so the UV warning appears at
        /// most once per instance.
        /// </summary>
        private bool _uvLightStatusMessageDisplayed = false;

        /// <summary>
        /// Properties to support Critical Error
        /// </summary>
        public DelegateCommand CriticalErrorInfoCommand { get; private set; }
        public DelegateCommand CriticalErrorResetCommand { get; private set; }

        /// <summary>
        /// These forward to the status manager; their notifications arrive through
        /// SystemStatusManagerPropertyChanged, which re-raises the manager's property names, so
        /// these names must match the manager's.
        /// </summary>
        public OkWarningError SystemStatus => _systemStatusManager.SystemStatus;

        public bool? AcousticsConnectedStatus => _systemStatusManager.AcousticsConnectedStatus;
        public bool? MotionConnectedStatus => _systemStatusManager.MotionConnectedStatus;
        public bool ShowMotionStatus => !(InstrumentConfiguration.Motion_System == MotionSystem.None);

        /// <summary>
        /// WCS connection and OK status following acoustics and motion connection status.
        /// </summary>
        public bool HasWCS => _systemStatusManager.HasWCS;
        public bool? WCSConnectedStatus => _systemStatusManager.WCSConnectedStatus;
        /// <summary>
        /// The label depends on the configured water control scheme: temperature-only instruments
        /// show a chiller label, all others a WCS label.
        /// </summary>
        public string WCSConnectedLabel
        {
            get
            {
                if (InstrumentConfiguration.Instrument.GetWaterControlScheme() == WaterControlScheme.TemperatureOnly)
                    return "Chiller Connected:";
                else
                    return "WCS Connected:";
            }
        }
        public bool? WCSOkStatus => _systemStatusManager.WCSOkStatus;

        public bool? HomedStatus => _systemStatusManager.HomedStatus;

        public bool HasWaterTankStatus => _systemStatusManager.HasWaterTankStatus;
        public bool? WaterTankStatus => _systemStatusManager.WaterTankStatus;

        public bool IsLightCurtainSupported => _systemStatusManager.IsLightCurtainSupported;
        public bool? LightCurtainStatus => _systemStatusManager.LightCurtainStatus;

        public bool ShowDoorOrCoverClosedStatus => _systemStatusManager.ShowDoorOrCoverClosedStatus;
        public bool? DoorOrCoverClosedStatus => _systemStatusManager.DoorOrCoverClosedStatus;
        public string DoorOrCoverText => InstrumentConfiguration.Instrument_Cover.ToDescription();

        public bool AreWaterReservoirsSupported => _systemStatusManager.AreWaterReservoirsSupported;
        public bool? SupplyReservoirLowStatus => _systemStatusManager.SupplyReservoirLowStatus;
        public bool? WasteReservoirFullStatus => _systemStatusManager.WasteReservoirFullStatus;

        public bool ShowDegasStatus => InstrumentConfiguration.Instrument.SupportsDegas();
        public bool? DegasStatus => _systemStatusManager.DegasStatus;
        public bool? TempStatus => _systemStatusManager.TempStatus;

        public bool? MethodValidStatus => _systemStatusManager.MethodValidStatus;

        public bool IsUVLightSupported => _systemStatusManager.IsUVLightSupported;
        public bool? UVLightStatus => _systemStatusManager.UVLightStatus;

        public bool CriticalError => _systemStatusManager.CriticalError;
        public bool CanResetCriticalError => _systemStatusManager.CanResetCriticalError;

        /// <summary>
        /// Notification for this property is raised by the RemoteApiIsConnectedChanged subscription
        /// in the constructor, not by the status manager.
        /// </summary>
        public bool IsAPIConnected => _instrumentStatus.RemoteApiIsConnected;
        public bool IsAPIVisible => InstrumentConfiguration.API_IsEnabled;

        public bool IsDegasOverridden
        {
            get => _isDegasOverridden;
            set => SetProperty(ref _isDegasOverridden, value);
        }

        public bool IsTempOverridden
        {
            get => _isTempOverridden;
            set => SetProperty(ref _isTempOverridden, value);
        }

        public bool? WaterLevelGoodStatus => _systemStatusManager.WaterLevelGoodStatus;

        /// <summary>
        /// The simple status view is shown only when the instrument does not support advanced
        /// method options.
        /// </summary>
        public bool ShowSimpleStatus => !InstrumentConfiguration.Instrument.SupportsAdvancedMethodOptions();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="instrumentStatus">properties of the system status that are manually set</param>
        /// <param name="instrument">instrument interface</param>
        public SystemStatusViewModel(IInstrumentStatus instrumentStatus, IInstrument instrument, ISystemStatusManager systemStatusManager)
        {
            _instrumentStatus = instrumentStatus;
            _instrument = instrument;
            _systemStatusManager = systemStatusManager;

            // Every manager property change is forwarded to the view, which keeps all pass-through
            // properties current without separate subscriptions.
            _systemStatusManager.PropertyChanged += SystemStatusManagerPropertyChanged;

            // The degas override is tracked only when the instrument supports degas; otherwise it
            // is fixed at false and no event is subscribed.
            if (InstrumentConfiguration.Instrument.SupportsDegas())
            {
                IsDegasOverridden = _instrumentStatus.OverrideDegas;
                _eventAggregator.GetEvent<Events.StatusWaterOverrideDegasChanged>().Subscribe(isDegasOverridden => ExceptionHandler.ExecuteLogAndDisplayException(()
                  => IsDegasOverridden = isDegasOverridden, _logger));
            }
            else
            {
                IsDegasOverridden = false;
            }

            // The temperature override is always initialised from status and kept in step with its
            // event, with exceptions logged and displayed.
            IsTempOverridden = _instrumentStatus.OverrideTemp;
            _eventAggregator.GetEvent<Events.StatusWaterOverrideTempChanged>().Subscribe(isTempOverridden => ExceptionHandler.ExecuteLogAndDisplayException(()
                  => IsTempOverridden = isTempOverridden, _logger));

            _eventAggregator.GetEvent<Events.RemoteApiIsConnectedChanged>().Subscribe((_) =>
              ExceptionHandler.ExecuteLogAndDisplayException(() => RaisePropertyChanged(nameof(IsAPIConnected)), _logger));

            // Becoming visible triggers a first UV check, so a UV status that is already bad gets
            // timed even without a change event.
            _eventAggregator.GetEvent<UIEvents.UIVisible>().Subscribe(() => HandleUIVisible());

            CriticalErrorInfoCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(DisplayCriticalErrorInfo, _logger);
            CriticalErrorResetCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(ResetCriticalError, _logger);
        }

        private void HandleUIVisible()
        {
            ExceptionHandler.ExecuteLogAndDisplayException(() =>
            {
                // The visibility path checks the configuration flag; the status-change path in
                // UVLightStatusChanged starts a check without it.
                if (InstrumentConfiguration.Instrument_UVLightSupported)
                {
                    StartCheckUVLightStatus();
                }
            }, _logger);
        }

        private void SystemStatusManagerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);

            // Besides forwarding, a UV status change restarts the timing window for the warning.
            if (e.PropertyName == nameof(UVLightStatus))
            {
                UVLightStatusChanged();
            }
        }

        private void UVLightStatusChanged()
        {
            lock (_uvLightMessageLock)
            {
                // Stamping a new time under the lock makes any check already running see a changed
                // value and exit, and then a fresh check starts from this stamp.
                _uvLightStatusUpdateTime = DateTime.Now;
                _logger.Info("UV light: status changed: UVLightStatus=" + UVLightStatus.ToText() + GetUVLightCurrentAndStatusText());
                StartCheckUVLightStatus();
            }
        }

        private string GetUVLightCurrentAndStatusText()
        {
            // Status and error words are written in hexadecimal for the log.
            return $", Status={UVLightStatus.ToText()}, UV Light Current={_instrument.UVLightCurrent}, BoardStatus=0x{_instrument.StatusWord:X}, BoardErrors=0x{_instrument.ErrorsWord:X}";
        }

        private void StartCheckUVLightStatus()
        {
            // A status of true, or a warning already shown, needs no check; false or null status
            // starts one.
            if (UVLightStatus == true || _uvLightStatusMessageDisplayed)
                return;

            // Captured before the task starts, so the task can tell whether a newer status change
            // has happened since.
            var startingUVLightStatusUpdateTime = _uvLightStatusUpdateTime;

            Action uvLightMessageCheckAction = () =>
            {
                ExceptionHandler.ExecuteAndLogException(() =>
                {
                    var stopwatch = new Stopwatch();
                    stopwatch.Start();

                    // Polls every 200 ms. Example: if the status turns false at 0 s and stays, the
                    // loop breaks just after 10 s; if it changes again at 3 s, this task returns
                    // and the new task's 10 s window starts then.
                    while (true)
                    {
                        lock (_uvLightMessageLock)
                        {
                            if (_uvLightStatusUpdateTime != startingUVLightStatusUpdateTime)
                            {
                                _logger.Info("UV Light: _uvLightStatusUpdateTime changed" + GetUVLightCurrentAndStatusText());
                                return;
                            }

                            if (stopwatch.ElapsedMilliseconds > UV_ERROR_WAIT_MILLISECONDS)
                            {
                                _logger.Info("UV Light: _uvLightStatusUpdateTime didn't change" + GetUVLightCurrentAndStatusText());
                                break;
                            }
                        }

                        Thread.Sleep(200);
                    }

                    lock (_uvLightMessageLock)
                    {
                        // Re-checked under the lock so a status that recovered, a warning already
                        // shown, or a newer change at the last moment suppresses the dialog; the
                        // flag is set in the same locked block, so the warning appears only once.
                        if (UVLightStatus != true && !_uvLightStatusMessageDisplayed && _uvLightStatusUpdateTime == startingUVLightStatusUpdateTime)
                        {
                            _logger.Info("UV light: Displaying error message");

                            const string UV_ERROR_MESSAGE = "The Instrument has detected an issue with its UV light and requires service.\n\nYou may continue to use the Instrument, but please contact Taldarix Service to schedule UV light replacement";
                            StaticDialogBoxManager.ShowMessageNonModal(UV_ERROR_MESSAGE, "UV Light Error", MessageBoxImage.Warning, true);
                            _uvLightStatusMessageDisplayed = true;
                        }
                    }
                }, _logger);
            };

            // The wait runs on the thread pool; exceptions inside it are logged but not displayed.
            Task.Run(uvLightMessageCheckAction);
        }

        #region Critical Error

        private void DisplayCriticalErrorInfo()
        {
            UILogger.LogCommand(UICommand.ShowCriticalErrors);
            string criticalMessage = _instrument.CreateCriticalErrorMessage("");

            //display user message
            StaticDialogBoxManager.ShowMessage(criticalMessage, "Critical Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void ResetCriticalError()
        {
            UILogger.LogCommand(UICommand.ResetCriticalErrors);
            var seperator = Environment.NewLine + Environment.NewLine;
            string attentionMessage = $"The critical error should be cleared only after the root cause has been found and corrected.";
            string attentionMessageTitle = $"Clear Critical Error?";
            string clearMessage = $"Critical Error was cleared";

            // The troubleshooting hint depends on whether the water control scheme supports supply
            // and waste reservoirs.
            var waterSupplyCheckMessage = InstrumentConfiguration.Instrument.GetWaterControlScheme().AreSupplyAndWasteReservoirsSupported() ?
                "verify that water supply is properly connected" : "verify that hose connections to WCS and onDeck are correct";

            // The first matching fault decides the wording, in this order: water adjustment
            // timeout, then chiller error, then low water pressure; with none of them the generic
            // critical-error text stays.
            if (_instrumentStatus.WaterAdjustTimeout)
            {
                attentionMessage = $"This error should be cleared only after the root cause has been found and corrected." + Environment.NewLine + waterSupplyCheckMessage;
                attentionMessageTitle = $"Clear Water Adjustment Timeout Error?";
                clearMessage = $"Water Adjustment Timeout Error was cleared";
            }
            else if (_instrumentStatus.CriticalChillerError)
            {
                attentionMessage = $"This error should be cleared only after the root cause has been found and corrected." + Environment.NewLine + waterSupplyCheckMessage;
                attentionMessageTitle = $"Clear Coolant Low Flow Error?";
                clearMessage = $"Coolant Low Flow Error was cleared";
            }
            else if (_instrumentStatus.WaterPressureTooLow)
            {
                attentionMessage = $"This error should be cleared only after the root cause has been found and corrected." + Environment.NewLine + waterSupplyCheckMessage;
                attentionMessageTitle = $"Clear Low Water Pressure Error?";
                clearMessage = $"Low Water Pressure Error was cleared";
            }

            //Give the user an opportunity to not clear the critical error.
            var dialogResult = StaticDialogBoxManager.ShowMessage(attentionMessage + seperator + "Press OK to clear the error." + Environment.NewLine + "Press Cancel to dismiss this message.",
                attentionMessageTitle, MessageBoxButton.OKCancel, MessageBoxImage.Warning);
            // Only OK clears the errors; Cancel or closing the dialog leaves them in place and
            // shows nothing further.
            if (dialogResult == MessageBoxResult.OK)
            {
                // After clearing, a property change is raised so bindings refresh, then a
                // confirmation naming the specific error is shown.
                _instrument.ClearCriticalErrors();

                //re-raise changed events to refresh settings
                RaisePropertyChanged("ShowCriticalErrorReset");

                //display status message box with summary results
                StaticDialogBoxManager.ShowMessage(clearMessage);
            } 

        }

        #endregion


    }
}
