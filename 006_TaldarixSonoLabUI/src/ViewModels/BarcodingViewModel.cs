/*
 * Runs the barcoding panel. It decides whether barcoding can be switched on, what prompt to show
 * and when a scan may start, based on the current method's plate scan level and the shared
 * instrument status. The constructor restores the on/off setting from the key-value store and
 * subscribes to status and method events. Each handler updates the private BarcodingState and the
 * scanned count, then raises property notifications through UpdateUI. ScanBarcodes builds a scan
 * dialog view model for the plate's scan level and shows it. It then marks the scan complete or
 * calls Reset, which returns to NoBarcodesScanned and clears the status's scanned barcodes.
 */
using Taldarix.Common;
using Taldarix.Common.Database;
using Taldarix.Common.Events;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.APIClient.Interfaces;
using Taldarix.SonoLab.APIServer;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class BarcodingViewModel : ViewModelBase
    {
        private IInstrumentStatus _instrumentStatus;
        private ICurrentMethodManager _currentMethodManager;

        /// <summary>
        /// Counts only scanned entries whose Barcode text is non-empty. It is set by
        /// HandleScannedBarcodesChanged and zeroed by Reset and by HandleIsBarcodingOnChanged.
        /// </summary>
        private int _numberOfBarcodesScanned;

        /// <summary>
        /// Starts as Off, the enum's first member, and stays Off on instruments whose configuration
        /// lacks barcoding, because the constructor then skips Reset. Reset sets NoBarcodesScanned
        /// whatever the on/off setting is; only the on/off and support handlers set Off.
        /// </summary>
        private BarcodingState _barcodingState;

        private readonly ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// Write-through store for the DatabaseKey.BarcodingIsOn entry. The constructor reads it
        /// back to restore the on/off choice.
        /// </summary>
        private BoolWriteThroughCache _isBarcodingOnCache;

        /// <summary>
        /// Starts from the configuration value and is later replaced by
        /// HandleBarcodingSupportedChanged.
        /// </summary>
        private bool _isBarcodingSupported = InstrumentConfiguration.Barcoding_IsSupported;
        public bool IsBarcodingSupported
        {
            get
            {
                return _isBarcodingSupported;
            }
            set
            {
                SetProperty(ref _isBarcodingSupported, value);
            }
        }

        public bool IsBarcodingEnabled
        {
            get
            {
                return _instrumentStatus.CurrentMethodState.IsntExecuting();
            }
        }

        public bool UserCanToggleUseBarcodingSelection
        {
            get
            {
                // With no current method, or a holder that is not a Plate, the level is None, so
                // the toggle stays locked even while idle.
                if (GetBarcodeScanLevel() == BarcodeScanLevel.None)
                    return false;

                return !_instrumentStatus.CurrentMethodState.IsExecuting();
            }
        }

        /// <summary>
        /// Writes the value to the persisted cache first and then to the instrument status. The
        /// helper logs and displays any failure with a message naming the requested value.
        /// </summary>
        private void SetIsBarcodingOn(bool isBarcodingOn)
        {
            ExceptionHandler.ExecuteLogAndDisplayExceptionAsync(
            () =>
            {
                _isBarcodingOnCache.Value = isBarcodingOn;
                _instrumentStatus.IsBarcodingOn = isBarcodingOn;
            },
            _logger,
            $"Exception while updating IsBarcodingOn to {isBarcodingOn} in database.");
        }

        /// <summary>
        /// The getter reads the instrument status, not the cache. The setter logs the UI action
        /// before changing anything.
        /// </summary>
        public bool IsBarcodingOn
        {
            get
            {
                return _instrumentStatus.IsBarcodingOn;
            }
            set
            {
                ExceptionHandler.ExecuteLogAndDisplayExceptionAsync(
                () =>
                {
                    UILogger.LogValue(UICommand.BarcodingOn, value);
                    SetIsBarcodingOn(value);
                },
                _logger,
                $"Exception while changing barcoding to {value}.");
            }
        }

        public bool BarcodingDetailsAreVisible
        {
            get
            {
                return IsBarcodingSupported && IsBarcodingOn;
            }
        }

        public string NumberOfBarcodesScannedText
        {
            get
            {
                return $"# Barcodes Scanned: {_numberOfBarcodesScanned}";
            }
        }

        /// <summary>
        /// The checks run in a fixed order: no method, an instrument without plates (plain "Scan
        /// barcode"), a holder that is not a Plate, and then the plate's scan level. For example, a
        /// Column-level plate reads "Scan column barcodes", and a level outside the four cases
        /// falls through to an empty string.
        /// </summary>
        public string Description
        {
            get
            {
                IMethod method = _currentMethodManager.CurrentMethod;

                if (method == null)
                    return "Cannot scan: No method selected";

                if (InstrumentConfiguration.Instrument.UsesPlates() == false)
                    return "Scan barcode";

                // The plate family name is lower-cased in every message that includes it.
                string plateTypeName = InstrumentConfiguration.Instrument.GetInstrumentPlateFamily().GetConsumableTypeName();

                Plate plate = method.Holder as Plate;
                if (plate == null)
                    return $"Cannot scan: Method has no {plateTypeName.ToLower()}";

                switch (plate.BarcodeScanLevel)
                {
                    case BarcodeScanLevel.Single:
                        return $"Scan {plateTypeName.ToLower()} barcode";
                    case BarcodeScanLevel.Column:
                        return "Scan column barcodes";
                    case BarcodeScanLevel.Position:
                        return "Scan tube barcodes";
                    case BarcodeScanLevel.None:
                        return $"Cannot scan: {plateTypeName.ToLower()} has no barcodes";
                }

                return "";
            }
        }

        /// <summary>
        /// The button shows while barcoding is on, before or during a scan, and only for a usable
        /// scan level. It disappears once the state reaches BarcodesScanned, until Reset.
        /// </summary>
        public bool CanDisplayScanButton
        {
            get
            {
                return (_instrumentStatus.IsBarcodingOn == true &&
                        (_barcodingState == BarcodingState.NoBarcodesScanned || _barcodingState == BarcodingState.ScanningBarcodes) &&
                        GetBarcodeScanLevel() != BarcodeScanLevel.None);
            }
        }

        /// <summary>
        /// This reads the configuration flag directly rather than the IsBarcodingSupported
        /// property. Unlike the scan button, it stays true after barcodes are scanned: any state
        /// except Off passes.
        /// </summary>
        public bool CanDisplayRescanButtonText
        {
            get
            {
                if (InstrumentConfiguration.Barcoding_IsSupported == false)
                    return false;

                if (_instrumentStatus.IsBarcodingOn == false)
                    return false;

                if (GetBarcodeScanLevel() == BarcodeScanLevel.None)
                    return false;

                if (_barcodingState == BarcodingState.Off)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// During a scan this is true only when the status already holds at least one scanned
        /// entry, even if that entry's barcode is blank. States other than BarcodesScanned and
        /// ScanningBarcodes give false.
        /// </summary>
        public bool BarcodesHaveBeenScanned
        {
            get
            {
                switch (_barcodingState)
                {
                    case BarcodingState.BarcodesScanned:
                        return true;

                    case BarcodingState.ScanningBarcodes:
                        return _instrumentStatus.ScannedBarcodes != null && _instrumentStatus.ScannedBarcodes.Count > 0;
                }

                return false;
            }
        }

        /// <summary>
        /// This is stricter than CanDisplayScanButton because it requires NoBarcodesScanned. A new
        /// scan cannot start while the dialog is open or after a scan until Reset runs.
        /// </summary>
        public bool CanScanBarcodes
        {
            get
            {
                return (_instrumentStatus.IsBarcodingOn == true &&
                        _barcodingState == BarcodingState.NoBarcodesScanned &&
                        GetBarcodeScanLevel() != BarcodeScanLevel.None);
            }
        }

        /// <summary>
        /// Empty restriction text means every position of the current method. The state becomes
        /// ScanningBarcodes just before the modal dialog opens. Afterwards a dialog result with no
        /// value resets, and any true or false result counts as complete.
        /// </summary>
        public void ScanBarcodes(string positionRestrictionsText)
        {
            //NOTE: Not logging SonoLabExceptions because they will be logged in FriendlyErrorMessage.ToShortString
            //NOTE: SonoLabExceptions already have a FriendlyErrorMessage attribute, so don't provide a friendlyMessage.

            ExceptionHandler.ExecuteLogAndDisplayException(
            () =>
            {
                try
                {
                    BarcodeScanLevel barcodeScanLevel = GetBarcodeScanLevel();

                    ScanBarcodeViewModel scanBarcodeViewModel = CreateScanBarcodeViewModel(barcodeScanLevel, positionRestrictionsText);
                    // Null means the restriction text failed to parse; GetPositions has already
                    // shown the error and reset.
                    if (scanBarcodeViewModel == null)
                        return;

                    _barcodingState = BarcodingState.ScanningBarcodes;
                    bool? result = StaticDialogBoxManager.ShowDialog(scanBarcodeViewModel);
                    // Only a missing result resets; a false result still goes to ScanningComplete.
                    if (result.HasValue == false)
                    {
                        Reset();
                    }
                    else
                    {
                        ScanningComplete();
                    }
                }
                catch
                {
                    // Resetting before the rethrow keeps the state from staying in
                    // ScanningBarcodes after a failure. The outer handler then logs and displays
                    // the exception.
                    Reset();
                    throw;
                }
            },
            _logger);
        }

        /// <summary>
        /// A None or unknown level throws SonoLabException, which ScanBarcodes catches, resets and
        /// rethrows.
        /// </summary>
        private ScanBarcodeViewModel CreateScanBarcodeViewModel(BarcodeScanLevel barcodeScanLevel, string positionRestrictionsText)
        {
            switch (barcodeScanLevel)
            {
                case BarcodeScanLevel.Single:
                    return CreateSingleScanBarcodeViewModel();

                case BarcodeScanLevel.Column:
                    return CreateColumnScanBarcodeViewModel(positionRestrictionsText);

                case BarcodeScanLevel.Position:
                    return CreatePositionScanBarcodeViewModel(positionRestrictionsText);

                default:
                    throw new SonoLabException($"Unsupported barcodeScanLevel: {barcodeScanLevel}");
            }
        }
        
        private ScanBarcodeViewModel CreateSingleScanBarcodeViewModel()
        {
            // A single barcode covers the whole holder, so no position list is passed.
            return new ScanBarcodeViewModel(_instrumentStatus, BarcodeScanLevel.Single, null);
        }

        private ScanBarcodeViewModel CreateColumnScanBarcodeViewModel(string positionRestrictionsText)
        {
            var loadingPositions = GetPositions(positionRestrictionsText);
            if (loadingPositions == null)
                return null;

            return new ScanBarcodeViewModel(_instrumentStatus, BarcodeScanLevel.Column, loadingPositions);
        }

        private ScanBarcodeViewModel CreatePositionScanBarcodeViewModel(string positionRestrictionsText)
        {
            var loadingPositions = GetPositions(positionRestrictionsText);
            if (loadingPositions == null)
                return null;

            // A line-shaped transducer reads whole columns, so each selected position expands to
            // every row of its column. For example, positions in columns 2 and 5 on a plate with 8
            // effective rows become 16 positions: rows 1 to 8 of column 2, then of column 5. Two
            // selected positions in the same column add that column twice.
            if (InstrumentConfiguration.Instrument_TransducerShape == TransducerShape.Line)
            {
                var convertedLoadingPositions = new List<HolderPosition>();

                IHolder mHolder = _currentMethodManager.CurrentHolder;
                Plate mPlate = mHolder as Plate;
                int numRows = mPlate.EffectiveNumberOfRows;

                foreach (var position in loadingPositions)
                {
                    int columnNumber = position.GetColumnNumber();

                    for (int rowNumber = 1; rowNumber <= numRows; rowNumber++)
                    {
                        convertedLoadingPositions.Add(HolderPositionHelper.ColumnAndRowNumbersToHolderPosition(columnNumber, rowNumber));
                    }
                }

                loadingPositions = convertedLoadingPositions;
            }

            return new ScanBarcodeViewModel(_instrumentStatus, BarcodeScanLevel.Position, loadingPositions);
        }

        /// <summary>
        /// Returns the method's positions, filtered by the parsed restrictions when text is given.
        /// Filtering runs over GetPositions, so the method's order is kept, and restricted
        /// positions the method lacks are dropped. On a parse failure it returns null after showing
        /// the status description and resetting.
        /// </summary>
        private List<HolderPosition> GetPositions(string positionRestrictionsText)
        {
            List<HolderPosition> loadingPositions = null;

            if (string.IsNullOrEmpty(positionRestrictionsText))
            {
                loadingPositions = _currentMethodManager.CurrentMethod.GetPositions().ToList();
            }
            else
            {
                List<HolderPosition> positionRestrictions;
                StatusCode status = MethodPositionsParser.TryParseMethodPositions(positionRestrictionsText,
                                                                                  _currentMethodManager.CurrentMethod,
                                                                                  out positionRestrictions);
                if (status == StatusCode.Success)
                {
                    loadingPositions = _currentMethodManager.CurrentMethod.GetPositions().Where(position => positionRestrictions.Contains(position)).ToList();
                }
                else
                {
                    StaticDialogBoxManager.ShowMessage(
                        status.ToDescription(),
                        "Cannot Scan Barcodes");

                    Reset();
                    loadingPositions = null;
                }
            }

            return loadingPositions;
        }

        /// <summary>
        /// Also raises the UI notifications, so the count text and description refresh immediately.
        /// </summary>
        public void Reset()
        {
            _barcodingState = BarcodingState.NoBarcodesScanned;
            _numberOfBarcodesScanned = 0;
            _instrumentStatus.ScannedBarcodes = null;
            UpdateUI();
        }

        private void ScanningComplete()
        {
            _barcodingState = BarcodingState.BarcodesScanned;
            UpdateUI();
        }

        /// <summary>
        /// Instruments without plates always scan at the Single level, whatever the method.
        /// Otherwise the given method is used, falling back to the current method, and None is
        /// returned when there is no method or the holder is not a Plate.
        /// </summary>
        private BarcodeScanLevel GetBarcodeScanLevel(IMethod method = null)
        {
            if (InstrumentConfiguration.Instrument.UsesPlates() == false)
                return BarcodeScanLevel.Single;

            if (method == null)
            {
                method = _currentMethodManager.CurrentMethod;
            }

            if (method == null)
                return BarcodeScanLevel.None;

            Plate plate = method.Holder as Plate;
            if (plate == null)
                return BarcodeScanLevel.None;

            return plate.BarcodeScanLevel;
        }

        /// <summary>
        /// A null event method falls back to the current method inside GetBarcodeScanLevel, though
        /// the log names it "default". The duration helper logs when the body exceeds its threshold
        /// argument. Every method change ends with Reset, so barcodes scanned for the previous
        /// method are cleared.
        /// </summary>
        private void HandleCurrentMethodChanged(IMethod method)
        {
            ExcessiveDurationHelper.LogIfExcessiveDuration(
            () =>
            {
                if (GetBarcodeScanLevel(method) == BarcodeScanLevel.None)
                {
                    string name = (method == null) ? "default" : method.Name;
                    _logger.Info("Turning IsBarcodingOn off, because " + name + " BarcodeScanLevel is None");
                    SetIsBarcodingOn(false);
                }

                Reset();
            },
            "BarcodingViewModel.HandleCurrentMethodChanged",
            _logger, 
            10000);
        }

        /// <summary>
        /// Any non-executing state clears the scan, so barcodes from a finished run do not remain.
        /// While executing, only the bindings refresh, for example IsBarcodingEnabled turning
        /// false.
        /// </summary>
        private void HandleMethodStateChanged(Common.Interfaces.MethodState methodState)
        {
            if (methodState.IsntExecuting())
            {
                Reset();
            }
            else
            {
                UpdateUI();
            }
        }

        /// <summary>
        /// Any on/off change restarts the workflow: Off when switched off, otherwise
        /// NoBarcodesScanned. The count and the status's scanned barcodes are cleared either way.
        /// </summary>
        private void HandleIsBarcodingOnChanged(bool isBarcodingOn)
        {
            _numberOfBarcodesScanned = 0;
            _barcodingState = isBarcodingOn ? BarcodingState.NoBarcodesScanned : BarcodingState.Off;
            _instrumentStatus.ScannedBarcodes = null;
            UpdateUI();
        }

        private void HandleBarcodingSupportedChanged(bool isBarcodingSupported)
        {
            IsBarcodingSupported = isBarcodingSupported;
            // Losing support forces barcoding off in the status only. SetIsBarcodingOn is
            // bypassed, so the persisted cache keeps its stored value.
            _instrumentStatus.IsBarcodingOn = _instrumentStatus.IsBarcodingOn && isBarcodingSupported;
            _barcodingState = _instrumentStatus.IsBarcodingOn ? BarcodingState.NoBarcodesScanned : BarcodingState.Off;
            UpdateUI();
        }

        private void HandleScannedBarcodesChanged(List<ScannedBarcode> scannedBarcodes)
        {
            // Null or blank Barcode entries are not counted. For example, 12 entries with 3 blank
            // show "# Barcodes Scanned: 9".
            _numberOfBarcodesScanned = scannedBarcodes == null ? 0 : scannedBarcodes.Where(sbc => string.IsNullOrEmpty(sbc.Barcode) == false).Count();
            UpdateUI();
        }

        private void HandlePositionRestrictionsChanged(string s)
        {
            // Only Column and Position scans depend on positions, so only they are cleared when
            // restrictions change, and only when scanned barcodes exist. A Single scan survives.
            if (_instrumentStatus.IsBarcodingOn && _instrumentStatus.ScannedBarcodes != null)
            {
                BarcodeScanLevel barcodeScanLevel = GetBarcodeScanLevel();
                if (barcodeScanLevel == BarcodeScanLevel.Column || barcodeScanLevel == BarcodeScanLevel.Position)
                {
                    Reset();
                    StaticDialogBoxManager.ShowMessage(
                        "Scanned barcodes have been cleared\n\nPlease re-scan barcodes",
                        "Position Restrictions Changed",
                        System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                }
            }
        }

        /// <summary>
        /// Properties not listed here, such as CanDisplayScanButton, CanScanBarcodes and
        /// BarcodesHaveBeenScanned, get no notification from this method.
        /// </summary>
        protected override void UpdateUI()
        {
            RaisePropertyChanged("IsBarcodingOn");
            RaisePropertyChanged("IsBarcodingEnabled");
            RaisePropertyChanged("UserCanToggleUseBarcodingSelection");
            RaisePropertyChanged("NumberOfBarcodesScannedText");
            RaisePropertyChanged("Description");
            RaisePropertyChanged("BarcodingDetailsAreVisible");
        }

        private enum BarcodingState
        {
            Off,
            NoBarcodesScanned,
            ScanningBarcodes,
            BarcodesScanned
        }

        /// <summary>
        /// The status is seeded from the cache before the event subscriptions are made.
        /// GetValueOrDefault gives false when nothing has been stored, and the status is forced to
        /// false when the configuration lacks barcoding.
        /// </summary>
        public BarcodingViewModel(IInstrumentStatus instrumentStatus, ICurrentMethodManager currentMethodManager, IKeyValueRepository keyValueRepository)
        {
            _instrumentStatus = instrumentStatus;
            _currentMethodManager = currentMethodManager;
            _isBarcodingOnCache = new BoolWriteThroughCache(keyValueRepository, DatabaseKey.BarcodingIsOn);
            _instrumentStatus.IsBarcodingOn = InstrumentConfiguration.Barcoding_IsSupported ? _isBarcodingOnCache.Value.GetValueOrDefault() : false;

            _eventAggregator.GetEvent<StatusIsBarcodingOnChanged>().Subscribe(HandleIsBarcodingOnChanged);
            _eventAggregator.GetEvent<IsBarcodingSupportedChanged>().Subscribe(HandleBarcodingSupportedChanged);
            _eventAggregator.GetEvent<StatusScannedBarcodesChanged>().Subscribe(HandleScannedBarcodesChanged);
            _eventAggregator.GetEvent<MethodStateChanged>().Subscribe(HandleMethodStateChanged);
            _eventAggregator.GetEvent<MethodCurrentMethodChanged>().Subscribe(HandleCurrentMethodChanged);
            _eventAggregator.GetEvent<PositionRestrictionsChanged>().Subscribe(HandlePositionRestrictionsChanged);

            if (InstrumentConfiguration.Barcoding_IsSupported == false)
                return;

            Reset();
        }

    }
}
