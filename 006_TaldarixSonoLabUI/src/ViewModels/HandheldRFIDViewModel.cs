/*
 * Drives the UI state for a handheld RFID scanner: whether it is used, how many tags must be
 * scanned and have been scanned, and the one button that retries the connection or, on a cluster
 * instrument, captures or releases the shared scanner. Prism events from the instrument, method
 * and cluster layers feed the handlers, which update the shared IHandheldRFIDManager flags and the
 * scanned-tag list in IInstrumentStatus and then raise change notifications for the dependent
 * bound properties. ScanTags, ResetScannedTags and the ScanningState property move the scan
 * through NoTagsScanned, ScanningTags and AllTagsScanned, or Off when the handheld is not used.
 * Dialogs for scanning, discovery and reviewing untreated positions are built here and shown
 * through StaticDialogBoxManager.
 */
#region using

using System.Collections.Generic;
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.Cluster;
using Taldarix.SonoLab.MethodManager;
using Taldarix.SonoLab.UI.Method;
using Prism.Commands;
using Prism.Events;
using Unity;
using System.ComponentModel.DataAnnotations;

using Taldarix.SonoLab.APIServer;
using Taldarix.SonoLab.APIClient.Interfaces;

#endregion

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class HandheldRFIDViewModel : ViewModelBase, IHandheldRFIDViewModel
    {
        #region fields

        /// <summary>
        /// Button labels chosen by RetryOrCaptureOrReleaseButtonLabel from the manager's Available,
        /// Captured, Connected and DiscoveryAttempted flags.
        /// </summary>
        private const string IN_USE_BUTTON_TEXT = "Handheld in Use";
        private const string CAPTURE_BUTTON_TEXT = "Capture Handheld";
        private const string RELEASE_BUTTON_TEXT = "Release Handheld";
        private const string RETRY_BUTTON_TEXT = "Connect Handheld";
        /// <summary>
        /// Tooltips paired with the labels above, chosen by RetryOrCaptureOrReleaseButtonTooltip.
        /// </summary>
        private const string RETRY_TOOLTIP = "After connecting handheld RFID cables, click to retry the connection";
        private const string CAPTURE_TOOLTIP = "Click to use handheld for this instance of SonoLab only";
        private const string RELEASE_TOOLTIP = "Click to allow handheld to be captured for other instruments in the cluster";
        private const string IN_USE_TOOLTIP = "Handheld is in use for another instrument in the cluster";
        /// <summary>
        /// Tooltips for the use-handheld selection, chosen by HandheldRFIDSelectionTooltip from
        /// detection and the plate's scan level.
        /// </summary>
        private const string TOOLTIP_IF_HANDHELD_DETECTED = "Enable or disable handheld RFID scanning";
        private const string TOOLTIP_IF_HANDHELD_NOT_DETECTED = "Connection to handheld RFID not detected";
        private const string TOOLTIP_IF_HANDHELD_REQUIRED = "Handheld RFID is required for this method, cannot be disabled";

        private readonly IHandheldRFIDManager _handheldRFIDManager;
        private readonly IInstrumentStatus _instrumentStatus;
        private readonly ICurrentMethodManager _currentMethodManager;
        private readonly IMethodParser _methodParser;
        private readonly IPositionsManager _positionsManager;
        private readonly IMethodWillRunChecker _methodWillRunChecker;
        private readonly MethodOptionsViewModel _methodOptionsViewModel;
        private readonly IConsumableUsageDetector _consumableUsageDetector;
        private readonly IClusterManagement _clusterManagement;
        private readonly IDialogBoxManager _dialogBoxManager;
        private readonly ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// Published through the ScanningState property on each change. ResetScannedTags returns it
        /// to NoTagsScanned or Off, depending on UseHandheldRFID.
        /// </summary>
        private HandheldScanningState _scanningState = HandheldScanningState.NoTagsScanned;
        /// <summary>
        /// Position-restriction text last received from PositionRestrictionsChanged. When it is
        /// empty, GetPositions applies no filter.
        /// </summary>
        private string _positionRestrictions = string.Empty;
        private string _handheldDetectedTooltip = TOOLTIP_IF_HANDHELD_NOT_DETECTED;
        private bool _useHandheldRFID = false;
        /// <summary>
        /// Set from MethodState.IsExecuting. While it is true, HandleCurrentMethodChanged does
        /// nothing.
        /// </summary>
        private bool _methodIsRunning = false;
        /// <summary>
        /// True while the manager reports that the handheld is initializing. It disables the
        /// RetryConnection form of the command.
        /// </summary>
        private bool _discoveringHandheld = false;
        /// <summary>
        /// Set by DisableRetryOrCapture and cleared in the finally blocks of PerformCapture and
        /// PerformRelease. It blocks a second capture or release while one is pending.
        /// </summary>
        private bool _capturingOrReleasing = false;
        private readonly Brush _handheldIconEnabledBrush = new SolidColorBrush(Color.FromArgb(0xFF, 0x48, 0x68, 0x87));
        private readonly Brush _handheldIconDisabledBrush = new SolidColorBrush(Colors.LightGray);
        /// <summary>
        /// Starts true until a connection event says otherwise. On a non-cluster instrument it
        /// decides whether the command button shows.
        /// </summary>
        private bool _connectionNeeded = true;

        #endregion

        #region ctor

        // Cluster Manager can be null
        public HandheldRFIDViewModel(IHandheldRFIDManager handheldRFIDManager,
                                     IInstrumentStatus instrumentStatus,
                                     ICurrentMethodManager currentMethodManager,
                                     IPositionsManager positionsManager,
                                     IMethodParser methodParser,
                                     IMethodWillRunChecker methodWillRunChecker,
                                     MethodOptionsViewModel methodOptionsViewModel,
                                     IConsumableUsageDetector consumableUsageDetector,
                                     IClusterManagement clusterManager,
                                     IDialogBoxManager dialogBoxManager)
        {
            // Stores the services. The manager's CheckConsumableUsage delegate is set before any
            // scan can run, so tag scans reach the consumable detector.
            _instrumentStatus = instrumentStatus;
            _currentMethodManager = currentMethodManager;
            _positionsManager = positionsManager;
            _methodParser = methodParser;
            _methodWillRunChecker = methodWillRunChecker;
            _handheldRFIDManager = handheldRFIDManager;
            _methodOptionsViewModel = methodOptionsViewModel;
            _consumableUsageDetector = consumableUsageDetector;
            // Hands the detector's RFIDTagScanned method to the manager as its
            // CheckConsumableUsage callback.
            _handheldRFIDManager.CheckConsumableUsage = _consumableUsageDetector.RFIDTagScanned;
            _clusterManagement = clusterManager;
            _dialogBoxManager = dialogBoxManager;

            // Starts from the manager's current selection. The setter also writes the value back
            // to the manager and resets tags if it differs from the field's default.
            UseHandheldRFID = _handheldRFIDManager.UsingHandheld;

            RaisePropertyChanged("UsingHandheldRFIDAndConnected");
            RaisePropertyChanged("IsHandheldCommandButtonDisplayed");

            _eventAggregator.GetEvent<HandheldRFIDIsSupportedChanged>().Subscribe(HandleHandheldIsSupportedChanged);
            _eventAggregator.GetEvent<StatusHandheldRFIDConnectedChanged>().Subscribe(HandleHandheldRFIDConnectionChanged);
            _eventAggregator.GetEvent<HandheldRFIDInitializing>().Subscribe(HandleHandheldInitializingEvent);
            _eventAggregator.GetEvent<MethodCurrentMethodChanged>().Subscribe(HandleCurrentMethodChanged);
            _eventAggregator.GetEvent<MethodStateChanged>().Subscribe(HandleMethodStateChanged);
            _eventAggregator.GetEvent<PositionRestrictionsChanged>().Subscribe(HandlePositionRestrictionsChanged);
            _eventAggregator.GetEvent<StatusScannedTagsChanged>().Subscribe(HandleScannedTagsChanged);
            _eventAggregator.GetEvent<UseHandheldRFIDSelectionChanged>().Subscribe(HandleUsingHandheldChanged);
            _eventAggregator.GetEvent<StatusDoorOrCoverOpenChanged>().Subscribe(HandleCoverOpenEvent);

            // Capture and availability events only matter on a cluster instrument, so other
            // instruments never subscribe to them.
            if (InstrumentConfiguration.IsClusterInstrument)
            {
                _eventAggregator.GetEvent<HandheldRFIDCapturedChanged>().Subscribe(HandleHandheldCapturedChanged);
                _eventAggregator.GetEvent<HandheldRFIDAvailableChanged>().Subscribe(HandleHandheldAvailableChanged);
            }

            // The command must exist before the two handler calls below, because both of them call
            // RaiseCanExecuteChanged on it.
            RetryOrCaptureOrReleaseCommand = new DelegateCommand(Exec_RetryOrCaptureOrReleaseCommand, CanExec_RetryOrCaptureOrReleaseCommand);
            
            ReviewUntreatedPositionsCommand = new DelegateCommand(Exec_ReviewUntreatedPositionsCommand);

            // Brings ScanningState into line with the selection: NoTagsScanned when the handheld
            // is used, otherwise Off.
            ResetScannedTags();

            // Applies the manager's present connection and initialization state through the same
            // handlers that the events use.
            HandleHandheldRFIDConnectionChanged(_handheldRFIDManager.HandheldRFID_Connected);
            HandleHandheldInitializingEvent(_handheldRFIDManager.HandheldRFID_IsInitializing);
        }


        /// <summary>
        /// Records whether discovery is in progress and re-queries CanExecute, so Connect Handheld
        /// is disabled during discovery.
        /// </summary>
        void HandleHandheldInitializingEvent(bool isInitializing)
        {
            _discoveringHandheld = isInitializing;
            _logger.Info($"HandleHandheldInitializingEvent({isInitializing})");
            this.RetryOrCaptureOrReleaseCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Availability changes can switch the label to or from Handheld in Use, and they change
        /// whether Capture can execute.
        /// </summary>
        void HandleHandheldAvailableChanged(bool isAvailable)
        {
            RaisePropertyChanged("RetryOrCaptureOrReleaseButtonLabel");
            RetryOrCaptureOrReleaseCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Keeps local availability in step with the cluster. If another instrument captured the
        /// handheld (isCaptured true, local Captured false), this instrument marks it unavailable.
        /// A release makes it available again. A capture that this instrument already holds leaves
        /// availability unchanged.
        /// </summary>
        void HandleHandheldCapturedChanged(bool isCaptured)
        {
            if (isCaptured && !_handheldRFIDManager.HandheldRFID_Captured)
            {
                _handheldRFIDManager.HandheldRFID_Available = false;
            }
            else if (!isCaptured)
            {
                _handheldRFIDManager.HandheldRFID_Available = true;
            }
            RaisePropertyChanged("RetryOrCaptureOrReleaseButtonLabel");
        }

        /// <summary>
        /// Tracks whether a method is executing and clears tags once a method stops while the
        /// handheld is in use. Then it re-evaluates the selection, because the toggle is disabled
        /// during execution.
        /// </summary>
        void HandleMethodStateChanged(Common.Interfaces.MethodState state)
        {
            _methodIsRunning = state.IsExecuting();

            if (state.IsStopped() && _handheldRFIDManager.UsingHandheld)
            {
                ResetScannedTags();
            }

            UpdateHandheldRFIDSelection();
            RaisePropertyChanged("UserCanToggleUseHandheldSelection");
        }

        /// <summary>
        /// Support status feeds several bound properties at once, so each of them is refreshed.
        /// </summary>
        void HandleHandheldIsSupportedChanged(bool isSupported)
        {
            RaisePropertyChanged("IsHandheldCommandButtonDisplayed");
            RaisePropertyChanged("IsHandheldRFIDSupported");
            RaisePropertyChanged("UseHandheldRFID");
            RaisePropertyChanged("UsingHandheldRFIDAndConnected");
            RaisePropertyChanged("DisplayHandheldRFIDSelection");               
        }

        /// <summary>
        /// A disconnect makes ConnectionNeeded true, which on a non-cluster instrument shows the
        /// button. UpdateHandheldRFIDSelection then raises IsHandheldCommandButtonDisplayed along
        /// with the other dependent properties.
        /// </summary>
        void HandleHandheldRFIDConnectionChanged(bool connected)
        {         
            ConnectionNeeded = !connected;
            UpdateHandheldRFIDSelection();
            RetryOrCaptureOrReleaseCommand.RaiseCanExecuteChanged();
        }

        void HandleScannedTagsChanged(List<IScannedTag> scannedTags)
        {
            RaisePropertyChanged("NumberOfRFIDsScannedText");
        }

        /// <summary>
        /// Opening the door or cover while no method executes discards the scanned tags, so they
        /// must be scanned again. During execution they are kept.
        /// </summary>
        void HandleCoverOpenEvent(bool isDoorOrCoverOpen)
        {
            if (isDoorOrCoverOpen && _instrumentStatus.CurrentMethodState.IsntExecuting())
            {
                ResetScannedTags();
            }
        }

        /// <summary>
        /// New restrictions change the number of scans needed. With the handheld in use, existing
        /// tags are always cleared. The user is told only when tags existed and the scan level is
        /// Column or Position, so a cleared Single scan goes unannounced.
        /// </summary>
        void HandlePositionRestrictionsChanged(string positionRestrictions)
        {
            _positionRestrictions = positionRestrictions;
            
            TotalScansNeeded = CalcTotalScansNeeded();

            if (UseHandheldRFID && _instrumentStatus.ScannedTags != null)
            {
                bool hadScannedTags = _instrumentStatus.ScannedTags.Count > 0;
                ResetScannedTags();
                var scanLevel = GetCurrentPlateScanLevel();
                if (hadScannedTags &&
                    (scanLevel == RFIDScanLevel.Column || scanLevel == RFIDScanLevel.Position))
                {
                    StaticDialogBoxManager.ShowMessage("Scanned tags have been cleared\n\nPlease re-scan tags", "Position Restrictions Changed", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }

        /// <summary>
        /// Ignored entirely while a method runs, so the selection and the tags are not altered
        /// mid-run. The body is wrapped in ExcessiveDurationHelper.LogIfExcessiveDuration together
        /// with this handler's name and the logger.
        /// </summary>
        void HandleCurrentMethodChanged(IMethod currentMethod)
        {
            ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
            {
                if (!_methodIsRunning)
                {
                    // A method that requires the handheld turns it on only if it is supported and
                    // connected, and otherwise turns it off. Other methods keep the current
                    // selection.
                    if (((Taldarix.Common.Method) currentMethod).RequiresHandheldRFID())
                    {
                        UseHandheldRFID = _handheldRFIDManager.IsSupported &&
                                          _handheldRFIDManager.HandheldRFID_Connected;
                    }

                    RaisePropertyChanged("UsingHandheldRFIDAndConnected");
                    TotalScansNeeded = CalcTotalScansNeeded();
                    ResetScannedTags();
                    RaisePropertyChanged("ConsumableScanLevel");
                    RaisePropertyChanged("UserCanToggleUseHandheldSelection");
                    RaisePropertyChanged("HandheldRFIDSelectionTooltip");
                    RaisePropertyChanged("NumScannedBackgroundColor");
                    RaisePropertyChanged("NumScannedForegroundColor");
                    RaisePropertyChanged("NumberOfRFIDsScannedText");
                }
            }, "HandheldRFIDViewModel.HandleCurrentMethodChanged", _logger, 10 * 1000);
        }

        #endregion


        #region Scanning

        /// <summary>
        /// Clears the shared tag list and publishes the change only when the list is non-empty,
        /// which avoids a redundant event. The state and the count bindings are refreshed every
        /// time.
        /// </summary>
        public void ResetScannedTags()
        {
            if (_instrumentStatus.ScannedTags.Count != 0)
            {
                _instrumentStatus.ScannedTags.Clear();
                _eventAggregator.GetEvent<StatusScannedTagsChanged>().Publish(_instrumentStatus.ScannedTags);
            }

            ScanningState = UseHandheldRFID ? HandheldScanningState.NoTagsScanned : HandheldScanningState.Off;
            RaisePropertyChanged("NumberOfRFIDsScanned");
            RaisePropertyChanged("NumberOfRFIDsScannedText");
            RaisePropertyChanged("NumScannedBackgroundColor");
            RaisePropertyChanged("NumScannedForegroundColor");
        }


        /// <summary>
        /// Scanning is offered only when all five of these hold: the handheld is used, it is
        /// connected, nothing has been scanned yet, the restrictions leave at least one treated
        /// position, and the current plate has an RFID scan level.
        /// </summary>
        public bool CanScanTags
        {
            get
            {
                return _handheldRFIDManager.UsingHandheld &&
                       _handheldRFIDManager.HandheldRFID_Connected &&
                       ScanningState == HandheldScanningState.NoTagsScanned &&
                       _positionsManager.CalcTreatedPositions(_positionRestrictions).Count > 0 &&
                       GetCurrentPlateScanLevel() != RFIDScanLevel.None;
            }
        }

        /// <summary>
        /// A plate that requires the handheld shows the Scan text until scanning completes, even if
        /// the handheld is not selected. Otherwise the text needs the handheld in use, a state of
        /// NoTagsScanned or ScanningTags, and no holder or a holder requiring IP validation. A
        /// Single-level plate also needs a connection.
        /// </summary>
        public bool CanDisplayScanButtonText
        {
            get
            {
                if (!_handheldRFIDManager.IsSupported) return false;

                Plate plate = _currentMethodManager.CurrentHolder as Plate;

                if (plate != null && plate.RequiresHandheld() && !ScanningState.IsTagScanningComplete())
                    return true;

                if (!_handheldRFIDManager.UsingHandheld) return false;
                if (ScanningState != HandheldScanningState.NoTagsScanned && ScanningState != HandheldScanningState.ScanningTags) return false;
                if (_currentMethodManager.CurrentHolder != null && !_currentMethodManager.CurrentHolder.RequiresIPValidation) return false;

                var scanLevel = GetCurrentPlateScanLevel();

                return scanLevel != RFIDScanLevel.Single || _handheldRFIDManager.HandheldRFID_Connected;
            }
        }

        /// <summary>
        /// Both branches reduce to the same test: the handheld is in use, the holder is absent or
        /// requires IP validation, and scanning is in progress. Every other case returns false.
        /// </summary>
        public bool CanDisplayRescanButtonText
        {
            get
            {
                if (!_handheldRFIDManager.IsSupported) return false;

                Plate plate = _currentMethodManager.CurrentHolder as Plate;

                bool plateRequiresHandheld = plate != null && plate.RequiresHandheld();

                if (plateRequiresHandheld)
                {
                    if (!_handheldRFIDManager.UsingHandheld) return false;
                    if (_currentMethodManager.CurrentHolder != null && !_currentMethodManager.CurrentHolder.RequiresIPValidation) return false;
                    return ScanningState.IsScanningTags();
                }

                if (_handheldRFIDManager.UsingHandheld)
                {
                    if (_currentMethodManager.CurrentHolder != null && !_currentMethodManager.CurrentHolder.RequiresIPValidation) return false;
                    return ScanningState.IsScanningTags();
                }

                return false;
            }
        }

        public bool IsHandheldRFIDSupported
        {
            get
            {
                return _handheldRFIDManager.IsSupported; 
            }
        }

        #endregion

        #region ScanTags

        /// <summary>
        /// None when the current holder is not a Plate or does not require IP validation. Otherwise
        /// it is the plate's own level. Most of the scan logic relies on this single value.
        /// </summary>
        RFIDScanLevel GetCurrentPlateScanLevel()
        {
            Plate plate = _currentMethodManager.CurrentHolder as Plate;
            if (plate == null || !plate.RequiresIPValidation) return RFIDScanLevel.None;
            return plate.RFIDScanLevel;
        }

        /// <summary>
        /// Builds the scan-level caption. For example, a Column plate gives "Scan Columns", and a
        /// method whose holder is not a Plate gives "Method has no " followed by the lowercased
        /// consumable type name. Instruments that do not use plates always show "Scan Consumable".
        /// </summary>
        string CalcScanLevel()
        {
            if (InstrumentConfiguration.Instrument.UsesPlates())
            {
                var method = _currentMethodManager.CurrentMethod;
                if (method == null) return string.Empty;
                var usingWhat = InstrumentConfiguration.Instrument.GetInstrumentPlateFamily().GetConsumableTypeName(); // "plate" or "holder"?

                var plate = method.Holder as Plate;
                if (plate == null) return "Method has no " + usingWhat.ToLower();

                switch (GetCurrentPlateScanLevel())
                {
                    case RFIDScanLevel.Single:
                        return "Scan " + usingWhat.ToLower().InitialCap();
                    case RFIDScanLevel.Column:
                        return "Scan Columns";
                    case RFIDScanLevel.Position:
                        return "Scan Tubes";
                    case RFIDScanLevel.None:
                        return usingWhat + ": no RFID";
                    default:
                        return "";
                }
            }
            return "Scan Consumable";
        }

        /// <summary>
        /// Single needs one scan. Column and Position both count the restricted positions rather
        /// than the columns, so 8 positions spread over 2 columns give 8. None needs 0, which hides
        /// the counter text and colors.
        /// </summary>
        int CalcTotalScansNeeded()
        {
            var scanLevel = GetCurrentPlateScanLevel();
            switch (scanLevel)
            {
                case RFIDScanLevel.Single:
                    return 1;
                case RFIDScanLevel.Column:
                case RFIDScanLevel.Position:
                {
                    List<HolderPosition> positions = GetPositions(_positionRestrictions);
                    return positions == null ? 0 : positions.Count;
                }
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Cached value that is recomputed only on a position-restriction change and on a method
        /// change.
        /// </summary>
        int TotalScansNeeded { get; set; }

        public Brush NumScannedBackgroundColor
        {
            get
            {
                // Zero needed gives transparent. Fewer scanned than needed gives yellow, for
                // example 3 of 8. Otherwise, including more scanned than needed, it is green.
                if (TotalScansNeeded == 0)
                    return Brushes.Transparent;
                if (NumberOfRFIDsScanned < TotalScansNeeded)
                    return new SolidColorBrush(Color.FromArgb(0xFF, 0xFF, 0xD4, 0x2A));   // yellow
                return new SolidColorBrush(Color.FromArgb(0xFF, 0x48, 0xA6, 0x1A));       // green
            }
        }

        /// <summary>
        /// Foreground matches the background rule: transparent, black on yellow, white on green.
        /// </summary>
        public Brush NumScannedForegroundColor
        {
            get
            {
                if (TotalScansNeeded == 0)
                    return Brushes.Transparent;
                if (NumberOfRFIDsScanned < TotalScansNeeded)
                    return new SolidColorBrush(Colors.Black);
                return new SolidColorBrush(Colors.White);
            }
        }

        public string ConsumableScanLevel
        {
            get { return CalcScanLevel(); }
        }

        /// <summary>
        /// Counts only entries that carry a Tag. Entries that are null or have a null Tag are the
        /// skipped ones counted by GetNumberOfRFIDsSkipped, so the two counts together equal the
        /// list size.
        /// </summary>
        private int GetNumberOfRFIDsScanned()
        {
            if (_instrumentStatus.ScannedTags == null)
                return 0;

            int count = 0;
            foreach (IScannedTag tag in _instrumentStatus.ScannedTags)
            {
                if (tag != null && tag.Tag != null)
                    count += 1;
            }
            return count;
        }

        public int NumberOfRFIDsScanned
        {
            get { return GetNumberOfRFIDsScanned(); }
        }

        /// <summary>
        /// For example, 3 tags of 8 needed gives "3 / 8 scanned". It is empty when no scans are
        /// needed.
        /// </summary>
        public string NumberOfRFIDsScannedText
        {
            get
            {
                if (TotalScansNeeded == 0)
                    return string.Empty;

                return string.Format("{0} / {1} scanned", NumberOfRFIDsScanned, TotalScansNeeded);
            }
        }

        private int GetNumberOfRFIDsSkipped()
        {
            if (_instrumentStatus.ScannedTags == null)
                return 0;

            int count = 0;
            foreach (IScannedTag tag in _instrumentStatus.ScannedTags)
            {
                if (tag == null || tag.Tag == null)
                    count += 1;
            }
            return count;
        }

        /// <summary>
        /// Lists the positions of the entries that have a tag, comma separated and in list order.
        /// At Position level each position is written out, and at Column level its column number.
        /// Nothing is merged, so two tags in column 1 give "1,1". It is empty for the None and
        /// Single levels.
        /// </summary>
        public string GetUnskippedPositions()
        {
            if (_instrumentStatus.ScannedTags == null)
                return string.Empty;

            var scanLevel = GetCurrentPlateScanLevel();

            if (scanLevel == RFIDScanLevel.None || scanLevel == RFIDScanLevel.Single)
                return string.Empty;

            StringBuilder stringBuilder = new StringBuilder();
            foreach (IScannedTag tag in _instrumentStatus.ScannedTags)
            {
                if (tag == null || tag.Tag == null)
                    continue;

                string positionText = scanLevel == RFIDScanLevel.Position ? String.Format("{0}", tag.Position) : String.Format("{0}", tag.Position.GetColumnNumber());
                if (String.IsNullOrEmpty(stringBuilder.ToString()))
                    stringBuilder.Append(positionText);
                else
                {
                    stringBuilder.Append("," + positionText);
                }
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// True once scanning has completed, or mid-scan when the list has any entry. Skipped
        /// entries count toward this as well.
        /// </summary>
        public bool TagsHaveBeenScanned
        {
            get
            {
                return (ScanningState == HandheldScanningState.AllTagsScanned ||
                   (ScanningState == HandheldScanningState.ScanningTags && _instrumentStatus.ScannedTags.Count > 0));
            }
        }

        /// <summary>
        /// Logs and publishes HandheldScanningStateChanged only when the value actually changes.
        /// </summary>
        HandheldScanningState ScanningState
        {
            get { return _scanningState; }
            set
            {
                if (_scanningState != value)
                {
                    _logger.Info(string.Format("Changing ScanningState from {0} to {1}", _scanningState, value));
                    _scanningState = value;
                    _eventAggregator.GetEvent<HandheldScanningStateChanged>().Publish(value);
                }
            }
        }

        /// <summary>
        /// Opens the scan dialog for the plate's level and moves the state to ScanningTags. A null
        /// dialog result counts as aborted: tags are reset and, if the scanner is disconnected, the
        /// user is told to use the current button label. Any true or false result marks
        /// AllTagsScanned. An exception, including the one for an unsupported level, resets the
        /// tags before being rethrown to the handler.
        /// </summary>
        public void ScanTags(string positionRestrictions)
        {
            ExceptionHandler.ExecuteLogAndDisplayException(() =>
            {
                try
                {
                    var scanLevel = GetCurrentPlateScanLevel();

                    var viewModel = CreateScanTagsViewModel(scanLevel, positionRestrictions);
                    if (viewModel == null) return;
                    ScanningState = HandheldScanningState.ScanningTags;

                    bool? result = StaticDialogBoxManager.ShowDialog(viewModel);
                    if (!result.HasValue)
                    {
                        ResetScannedTags();
                        if (!_handheldRFIDManager.HandheldRFID_Connected)
                        {
                            StaticDialogBoxManager.ShowMessage(
                                "Plug the handheld RFID cable(s) in, then click " + RetryOrCaptureOrReleaseButtonLabel + "." + Environment.NewLine +
                                "When the handheld is again connected, click Scan RFIDs to restart scanning.",
                                "Handheld RFID scanner is not connected",
                                MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                    else
                    {
                        ScanningState = HandheldScanningState.AllTagsScanned;
                        RaisePropertyChanged("NumScannedBackgroundColor");
                        RaisePropertyChanged("NumScannedForegroundColor");
                    }
                }
                catch
                {
                    ResetScannedTags();
                    throw;
                }
            }, _logger, "SonoLab Error");
        }

        /// <summary>
        /// Starts from the method's expanded positions and keeps those named in the parsed
        /// restriction text, in the method's order. Empty text or a parse that does not return
        /// Success leaves every position, so invalid restrictions apply no filter.
        /// </summary>
        private List<HolderPosition> GetPositions(string positionRestrictionsText)
        {
            var positions = _currentMethodManager.CurrentMethod.GetExpandedPositions().ToList();

            if (!String.IsNullOrEmpty(positionRestrictionsText))
            {
                List<HolderPosition> positionRestrictions;
                StatusCode statusCode =
                    MethodPositionsParser.TryParseMethodPositions(positionRestrictionsText,
                        _currentMethodManager.CurrentMethod,
                        out positionRestrictions);
                if (statusCode == StatusCode.Success)
                {
                    var restrictedPositions =
                        positions.Where(position => positionRestrictions.Contains(position)).ToList();
                    positions = restrictedPositions;
                }
            }
            return positions;
        }

        /// <summary>
        /// The None level and any other level that is not listed throw here. ScanTags catches this,
        /// resets the tags and rethrows.
        /// </summary>
        private ScanRFIDViewModel CreateScanTagsViewModel(RFIDScanLevel scanLevel, string positionRestrictionsText)
        {
            switch (scanLevel)
            {
                case RFIDScanLevel.Single:
                    return CreateSingleScanTagViewModel();

                case RFIDScanLevel.Column:
                    return CreateColumnScanTagViewModel(positionRestrictionsText);

                case RFIDScanLevel.Position:
                    return CreatePositionScanTagViewModel(positionRestrictionsText);

                default:
                    throw new SonoLabException($"Unsupported RFIDScanLevel: {scanLevel}");

            }
        }

        /// <summary>
        /// A single scan has no position list, so null is passed.
        /// </summary>
        private ScanRFIDViewModel CreateSingleScanTagViewModel()
        {
            return new ScanRFIDViewModel(_instrumentStatus, _currentMethodManager, _handheldRFIDManager, _dialogBoxManager,
                RFIDScanLevel.Single, null);
        }

        private ScanRFIDViewModel CreateColumnScanTagViewModel(string positionRestrictionsText)
        {
            var positions = GetPositions(positionRestrictionsText);
            if (positions == null)
                return null;

            return new ScanRFIDViewModel(_instrumentStatus, _currentMethodManager, _handheldRFIDManager, _dialogBoxManager,
                RFIDScanLevel.Column, positions);
        }

        private ScanRFIDViewModel CreatePositionScanTagViewModel(string positionRestrictionsText)
        {
            var positions = GetPositions(positionRestrictionsText);
            if (positions == null)
                return null;

            return new ScanRFIDViewModel(_instrumentStatus, _currentMethodManager, _handheldRFIDManager, _dialogBoxManager,
                RFIDScanLevel.Position, positions);
        }

        #endregion

        #region UsingHandheldRFID (selection)

        /// <summary>
        /// The old value is compared before SetProperty, because after that call the field already
        /// holds the new value. The manager's flag is written on every set, but tags are reset only
        /// on a real change. A reset also moves ScanningState between Off and NoTagsScanned.
        /// </summary>
        public bool UseHandheldRFID
        {
            get { return _useHandheldRFID; }
            set
            {
                // Logs the selection as a UI action only when SystemHelpers.IsCalledFromSystem()
                // returns true.
                if (SystemHelpers.IsCalledFromSystem())
                {
                    UILogger.LogValue(UICommand.UseHandheld, value);
                }

                bool shouldClearScannedTags = value != _useHandheldRFID;
                SetProperty(ref _useHandheldRFID, value, "UseHandheldRFID");
                _handheldRFIDManager.UsingHandheld = value;
                if (shouldClearScannedTags)
                {
                    ResetScannedTags();
                }
                RaisePropertyChanged("UsingHandheldRFIDAndConnected");
            }
        }

        public bool UsingHandheldRFIDAndConnected
        {
            get
            {
                return _handheldRFIDManager.UsingHandheld && _handheldRFIDManager.HandheldRFID_Connected;
            }
        }

        /// <summary>
        /// Applies the selection only when it differs, so repeating the current value neither
        /// rewrites the manager flag nor resets tags.
        /// </summary>
        void HandleUsingHandheldChanged(bool usingHandheld)
        {
            if (usingHandheld != UseHandheldRFID)
            {
                UseHandheldRFID = usingHandheld;
            }
        }

        /// <summary>
        /// On a cluster instrument: when unavailable the label is Handheld in Use. When captured it
        /// is Release if connected and Connect if not. When not captured it is Capture if connected
        /// or not yet tried, and Connect after a failed discovery. Non-cluster instruments only
        /// ever retry.
        /// </summary>
        public string RetryOrCaptureOrReleaseButtonLabel
        {
            get
            {
                if (InstrumentConfiguration.IsClusterInstrument)
                {
                    if (!_handheldRFIDManager.HandheldRFID_Available)
                        return IN_USE_BUTTON_TEXT;

                    if (_handheldRFIDManager.HandheldRFID_Captured)
                    {
                        return _handheldRFIDManager.HandheldRFID_Connected ? RELEASE_BUTTON_TEXT : RETRY_BUTTON_TEXT;
                    }

                    return _handheldRFIDManager.HandheldRFID_Connected || !_handheldRFIDManager.HandheldRFID_DiscoveryAttempted ? CAPTURE_BUTTON_TEXT : RETRY_BUTTON_TEXT;
                }
                return RETRY_BUTTON_TEXT; // not a cluster instrument, so no HH release code path
            }
        }

        /// <summary>
        /// Same decision as the label, except that it tests HandheldRFID_Detected, and for the
        /// captured case both Detected and Connected.
        /// </summary>
        public string RetryOrCaptureOrReleaseButtonTooltip
        {
            get
            {
                if (InstrumentConfiguration.IsClusterInstrument)
                {
                    if (!_handheldRFIDManager.HandheldRFID_Available)
                        return IN_USE_TOOLTIP;

                    if (_handheldRFIDManager.HandheldRFID_Captured)
                    {
                        return _handheldRFIDManager.HandheldRFID_Detected && _handheldRFIDManager.HandheldRFID_Connected
                                ? RELEASE_TOOLTIP
                                : RETRY_TOOLTIP;
                    }

                    return _handheldRFIDManager.HandheldRFID_Detected || !_handheldRFIDManager.HandheldRFID_DiscoveryAttempted ? CAPTURE_TOOLTIP : RETRY_TOOLTIP;
                }
                return RETRY_TOOLTIP; // not a cluster instrument, so no HH release code path
            }
        }

        /// <summary>
        /// Cluster instruments show the button whenever the handheld is supported, because capture
        /// and release apply even when it is connected. Other instruments show it only while a
        /// connection is needed.
        /// </summary>
        public bool IsHandheldCommandButtonDisplayed
        {
            get
            {
                if (InstrumentConfiguration.IsClusterInstrument)
                    return _handheldRFIDManager.IsSupported;
                return _handheldRFIDManager.IsSupported &&
                       ConnectionNeeded;
            }
        }

        /// <summary>
        /// Logs changes but raises no change notification itself.
        /// HandleHandheldRFIDConnectionChanged calls UpdateHandheldRFIDSelection next, and that
        /// raises IsHandheldCommandButtonDisplayed.
        /// </summary>
        public bool ConnectionNeeded
        {
            get { return _connectionNeeded; }
            private set
            {
                if (_connectionNeeded != value)
                {
                    _logger.Info(string.Format("Changing ConnectionNeeded from {0} to {1}", _connectionNeeded, value));
                }
                _connectionNeeded = value;
            }
        }

        /// <summary>
        /// The toggle is disabled when the scanner is disconnected, when a method is executing,
        /// when the holder does not require IP validation, or when the plate scans per Column or
        /// Position. For those two levels HandheldRFIDSelectionTooltip reports that the handheld is
        /// required.
        /// </summary>
        public bool UserCanToggleUseHandheldSelection
        {
            get
            {
                if (!_handheldRFIDManager.HandheldRFID_Connected)
                    return false;
                if (_instrumentStatus.CurrentMethodState.IsExecuting())
                    return false;
                if (_currentMethodManager.CurrentHolder != null && !_currentMethodManager.CurrentHolder.RequiresIPValidation)
                    return false;

                var scanLevel = GetCurrentPlateScanLevel();

                return scanLevel != RFIDScanLevel.Column && scanLevel != RFIDScanLevel.Position;
            }
        }

        public string HandheldRFIDSelectionTooltip
        {
            get
            {
                if (_handheldRFIDManager.HandheldRFID_Detected)
                {
                    var scanLevel = GetCurrentPlateScanLevel();
                    return scanLevel == RFIDScanLevel.Column || scanLevel == RFIDScanLevel.Position ? TOOLTIP_IF_HANDHELD_REQUIRED : TOOLTIP_IF_HANDHELD_DETECTED;
                }
                else
                {
                    return TOOLTIP_IF_HANDHELD_NOT_DETECTED;
                }
            }
        }

        public string HandheldDetectedTooltip
        {
            get { return _handheldDetectedTooltip; }
            set { SetProperty(ref _handheldDetectedTooltip, value, "HandheldDetectedTooltip"); }
        }

        public bool DisplayHandheldRFIDSelection => _handheldRFIDManager.IsSupported;

        /// <summary>
        /// Forces the handheld on when the method requires it and it is supported and connected.
        /// Otherwise it re-reads the manager's flag, which may have been changed elsewhere; the
        /// setter resets tags only if that value differs. It then refreshes every property that
        /// depends on the connection or the selection.
        /// </summary>
        void UpdateHandheldRFIDSelection()
        {
            if (((Taldarix.Common.Method)_currentMethodManager.CurrentMethod).RequiresHandheldRFID() &&
                _handheldRFIDManager.IsSupported && _handheldRFIDManager.HandheldRFID_Connected)
            {
                UseHandheldRFID = true;
            }
            else
            {
                UseHandheldRFID = _handheldRFIDManager.UsingHandheld;
            }

            RaisePropertyChanged("UsingHandheldRFIDAndConnected");
            RaisePropertyChanged("IsHandheldCommandButtonDisplayed");
            RaisePropertyChanged("HandheldIconBrush");
            RaisePropertyChanged("HandheldDetectedTooltip");
            RaisePropertyChanged("HandheldRFIDSelectionTooltip");
            RaisePropertyChanged("UserCanToggleUseHandheldSelection");
            RaisePropertyChanged("RetryOrCaptureOrReleaseButtonLabel");
            RaisePropertyChanged("RetryOrCaptureOrReleaseButtonTooltip");
        }

        // Enabled color from: SolidColor.Enabled.Icon #486887
        public Brush HandheldIconBrush => _handheldRFIDManager.HandheldRFID_Detected
            ? _handheldIconEnabledBrush
            : _handheldIconDisabledBrush;

        /// <summary>
        /// Re-synchronizes the selection and all dependent bindings whenever the view is activated.
        /// </summary>
        public void ActivateView()
        {
            UpdateHandheldRFIDSelection();
        }
        #endregion

        #region RetryCaptureRelease

        public DelegateCommand RetryOrCaptureOrReleaseCommand { get; }
          
        /// <summary>
        /// Chooses the action without checking availability. Captured gives Release when connected
        /// and Retry when not. Not captured gives Capture when connected and Retry when not.
        /// Non-cluster instruments always retry. CanExec and PerformCapture apply the availability
        /// check.
        /// </summary>
        internal RetryCaptureReleaseCmd WhichRetryCaptureReleaseCmdIsActive()
        {
            if (InstrumentConfiguration.IsClusterInstrument)
            {
                if (_handheldRFIDManager.HandheldRFID_Captured)
                {
                    return _handheldRFIDManager.HandheldRFID_Connected
                        ? RetryCaptureReleaseCmd.ReleaseHH
                        : RetryCaptureReleaseCmd.RetryConnection;
                }

                return _handheldRFIDManager.HandheldRFID_Connected
                    ? RetryCaptureReleaseCmd.CaptureHH
                    : RetryCaptureReleaseCmd.RetryConnection;
            }

            return RetryCaptureReleaseCmd.RetryConnection;
        }

        /// <summary>
        /// Runs discovery and explains three failure outcomes. Other outcomes show nothing, and
        /// exceptions are only logged as warnings. If the device is then detected on a cluster
        /// instrument that still holds the capture, it is captured again. The result is whether the
        /// device is detected.
        /// </summary>
        private async Task<bool> PerformRetry()
        {
            try
            {
                IHandheldDiscoveryResult discoveryResult = await _handheldRFIDManager.TestForHandheld("");
                if (discoveryResult.Outcome == HandheldDiscoveryOutcome.NoPortsDetected)
                {
                    StaticDialogBoxManager.ShowMessage("No serial ports detected\n\nIs the handheld device plugged in?", "Handheld device not detected", MessageBoxButton.OK, MessageBoxImage.Question);
                }
                else if (discoveryResult.Outcome == HandheldDiscoveryOutcome.PortInUse)
                {
                    StaticDialogBoxManager.ShowMessage ("Is the handheld device plugged in?", "Handheld device not detected", MessageBoxButton.OK, MessageBoxImage.Question);
                }
                else if (discoveryResult.Outcome == HandheldDiscoveryOutcome.NoDeviceDetected)
                {
                    StaticDialogBoxManager.ShowMessage("Invalid port specified?", "Handheld device not detected", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception exception)
            {
                _logger.Warn("Exception while trying to connect to handheld RFID", exception);
            }

            if (_handheldRFIDManager.HandheldRFID_Detected && InstrumentConfiguration.IsClusterInstrument && _handheldRFIDManager.HandheldRFID_Captured)
            {
                // We were retried, and the device was detected, so
                // auto-capture device for this instrument (because we already owned it)
                _logger.Info("PerformRetry succeeded; performing automatic re-capture");
                await PerformCapture();
            }

            return _handheldRFIDManager.HandheldRFID_Detected;
        }

        /// <summary>
        /// Disables release while a capture or release is pending.
        /// Exec_RetryOrCaptureOrReleaseCommand also reads the flag to skip a repeated capture.
        /// </summary>
        private void DisableRetryOrCapture()
        {
            _capturingOrReleasing = true;
            RetryOrCaptureOrReleaseCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Returns false only when this is not a cluster instrument or the handheld is unavailable.
        /// Once attempted it returns true even if capture failed. The cluster is told whether the
        /// capture succeeded, and the finally block re-enables the command even if an exception
        /// occurs.
        /// </summary>
        private async Task<bool> PerformCapture()
        {
            if (!InstrumentConfiguration.IsClusterInstrument || !_handheldRFIDManager.HandheldRFID_Available)
                return false;

            DisableRetryOrCapture();

            try
            {
                CaptureReleaseOutcome result = await _handheldRFIDManager.ToggleHandheldRFIDCapture(true);
                bool isCaptured = result == CaptureReleaseOutcome.Captured;
                if (result == CaptureReleaseOutcome.FailedToCapture)
                {
                    _logger.Warn("Failed to capture the handheld RFID device");
                }
                else
                {
                    _logger.Info("Handheld RFID captured by " + InstrumentConfiguration.ClusterInstrumentName);
                }
                _clusterManagement.NotifyHandheldCaptureChange(isCaptured);
            }
            finally
            {
                _capturingOrReleasing = false;
                RetryOrCaptureOrReleaseCommand.RaiseCanExecuteChanged();
            }

            return true;
        }

        /// <summary>
        /// Captures only a handheld that is detected, available and not yet held by this
        /// instrument. Otherwise it returns false.
        /// </summary>
        private async Task<bool> PerformAutoCapture()
        {
            if (!InstrumentConfiguration.IsClusterInstrument)
                return false;

            if (_handheldRFIDManager.HandheldRFID_Detected && _handheldRFIDManager.HandheldRFID_Available && !_handheldRFIDManager.HandheldRFID_Captured)
            {
                // Auto-capture the HH - only takes place when Connect Handheld button is pressed and a new HH is newly detected
                UILogger.LogCommand(UICommand.Handheld_Capture);
                Trace.WriteLine("PerformRetry returned; attempting auto-capture");
                return await PerformCapture();
            }
            return await Task.FromResult(false); ;
        }

        /// <summary>
        /// Requires a cluster instrument, an available handheld and a capture held by this
        /// instrument. The cluster is notified that the handheld is not captured whatever the
        /// outcome, and the pending flag is cleared in the finally block.
        /// </summary>
        private async void PerformRelease()
        {
            if (!InstrumentConfiguration.IsClusterInstrument || !_handheldRFIDManager.HandheldRFID_Available || !_handheldRFIDManager.HandheldRFID_Captured)
                return;

            DisableRetryOrCapture();

            try
            {
                CaptureReleaseOutcome result = await _handheldRFIDManager.ToggleHandheldRFIDCapture(false);
                if (result == CaptureReleaseOutcome.Released)
                {
                    _logger.Info("Handheld RFID released by " + InstrumentConfiguration.ClusterInstrumentName);
                }
                _clusterManagement.NotifyHandheldCaptureChange(false);
            }
            finally
            {
                _capturingOrReleasing = false;
                RetryOrCaptureOrReleaseCommand.RaiseCanExecuteChanged();
            }
        }
 
        /// <summary>
        /// Retry is blocked during discovery, and Release is blocked while a capture or release is
        /// pending. Capture is allowed when the handheld is available; CaptureHH only arises on
        /// cluster instruments. Any other value returns false.
        /// </summary>
        private bool CanExec_RetryOrCaptureOrReleaseCommand()
        {
            switch (WhichRetryCaptureReleaseCmdIsActive())
            {
                case RetryCaptureReleaseCmd.RetryConnection:
                    _logger.Info($"CanExec_RetryOrCaptureOrReleaseCommand: RetryConnection (_discoveringHandheld={_discoveringHandheld})");
                    return !_discoveringHandheld;
                case RetryCaptureReleaseCmd.ReleaseHH:
                    _logger.Info($"CanExec_RetryOrCaptureOrReleaseCommand: ReleaseHH (_capturingOrReleasing={_capturingOrReleasing})");
                    return !_capturingOrReleasing;
                case RetryCaptureReleaseCmd.CaptureHH:
                    _logger.Info("CanExec_RetryOrCaptureOrReleaseCommand");
                    return !InstrumentConfiguration.IsClusterInstrument ||
                           _handheldRFIDManager.HandheldRFID_Available;
            }

            _logger.Info("CanExec_RetryOrCaptureOrReleaseCommand: UnavailableHH");
            return false; 
        }

        /// <summary>
        /// Runs the work through Task.Run inside UseWaitCursor and picks the action again at run
        /// time, so a state change after the click can alter it. Capture and release are skipped
        /// while one is pending. Retry opens the discovery dialog.
        /// </summary>
        private async void Exec_RetryOrCaptureOrReleaseCommand()
        {
            await Task.Run(() =>
            {
                UIHelpers.UseWaitCursor(async () =>
                {
                    switch (WhichRetryCaptureReleaseCmdIsActive())
                    {
                        case RetryCaptureReleaseCmd.CaptureHH:
                            if (_capturingOrReleasing)
                                return;

                            UILogger.LogCommand(UICommand.Handheld_Capture);
                            await PerformCapture();
                            break;
                        case RetryCaptureReleaseCmd.ReleaseHH:
                        {
                            if (_capturingOrReleasing) return;

                            UILogger.LogCommand(UICommand.Handheld_Release);
                            PerformRelease();
                        }
                            break;
                        case RetryCaptureReleaseCmd.RetryConnection:
                        {
                            UILogger.LogCommand(UICommand.Handheld_ConnectHandheld);
                            HandheldDiscoveryViewModel viewModel = new HandheldDiscoveryViewModel(_eventAggregator, _dialogBoxManager, _handheldRFIDManager);
                            StaticDialogBoxManager.ShowDialog(viewModel);
                        }
                            break;
                    }
                });
            });
        }
        #endregion

        #region ReviewUntreatedPositionsCommand

        /// <summary>
        /// Opens the untreated-positions review dialog.
        /// </summary>
        public DelegateCommand ReviewUntreatedPositionsCommand { get; }

        /// <summary>
        /// Tells the review dialog whether any tags were skipped. A non-null result acts on the
        /// user's choice: RescanTags clears tags, which with the handheld in use returns the state
        /// to NoTagsScanned so CanScanTags can become true again. EditPositionRestrictions opens
        /// method options at the restrictions. Other choices change nothing.
        /// </summary>
        private void Exec_ReviewUntreatedPositionsCommand()
        {
            ExceptionHandler.ExecuteLogAndDisplayException(() =>
            {
                var tagsWereSkipped = GetNumberOfRFIDsSkipped() > 0;
                UntreatedPositionsViewModel viewModel = new UntreatedPositionsViewModel(_instrumentStatus, _currentMethodManager,
                    _positionsManager,
                    _methodParser, _methodWillRunChecker,
                    _positionRestrictions,
                    tagsWereSkipped);

                bool? result = StaticDialogBoxManager.ShowDialog(viewModel);
                if (result.HasValue)
                {
                    switch (viewModel.ReviewResult)
                    {
                        case UntreatedPositionsViewModel.UserReviewChoice.RescanTags:
                            ResetScannedTags();
                            break;
                        case UntreatedPositionsViewModel.UserReviewChoice.EditPositionRestrictions:
                            UILogger.LogCommand(UICommand.OpenMethodOptions);
                            _methodOptionsViewModel.OpenAndEditPositionRestrictions();
                            break;
                    }
                }
            }, _logger, "SonoLab Error");
        }
        #endregion
    }
}
