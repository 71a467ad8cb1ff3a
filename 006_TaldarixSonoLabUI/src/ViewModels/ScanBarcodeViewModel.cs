using System;
using System.Collections.Generic;
using System.Linq;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Prism.Commands;

namespace Taldarix.SonoLab.UI.ViewModels
{
    /// <summary>
    /// View model for scan barcode dialog view
    /// </summary>
    public class ScanBarcodeViewModel : DialogViewModelBase
    {
        #region Constants

        private const string DESCRIPTION_SINGLE = "Use the handheld barcode scanner to scan the barcode on the consumable";
        private const string DESCRIPTION_COLUMN_OR_POSITION = "Use the handheld barcode scanner to scan the barcode on the consumable at:";
        private const string DONE_LABEL = "Done";
        private const string NEXT_COLUMN_LABEL = "Next Column";
        private const string NEXT_POSITION_LABEL = "Next Position";

        #endregion // Constants

        #region Fields

        private readonly ILogger _logger;               
        
        private IInstrumentStatus _instrumentStatus;
        private BarcodeScanLevel _scanLevel;
        private List<HolderPosition> _positionsToScan;
        private HolderPosition _currentPosition;
        private string _nextButtonLabel;
        private bool _isBarcodeTextInFocus;
        private bool _isOrderEnabled;
        private bool _isColumnsFirst;
        private bool _isRowsFirst;
        private string _positionText = "";
        private string _barcodeText = "";
        private bool _onScreenKeyboardEnabled;
        private string _barcodeTag;

        #endregion // Fields

        #region Constructor

        /// <summary>
        /// ConStructor
        /// </summary>
        public ScanBarcodeViewModel(IInstrumentStatus instrumentStatus, BarcodeScanLevel scanLevel, List<HolderPosition> positionsToScan = null)
        {
            _logger = LoggerManager.GetLogger();

            _instrumentStatus = instrumentStatus;
            _scanLevel = scanLevel;
            _positionsToScan = positionsToScan;
            if (_positionsToScan == null && (_scanLevel == BarcodeScanLevel.Column || _scanLevel == BarcodeScanLevel.Position))
                throw new ArgumentNullException("positionsToScan");
            if (_positionsToScan != null && _scanLevel == BarcodeScanLevel.Single)
                throw new ArgumentException("positionsToScan must be null for Single scan level");
            if (_positionsToScan != null && _positionsToScan.Count == 0)
                throw new ArgumentException("positionsToScan cannot be empty");

            NextCommand = new DelegateCommand(Next);
            CancelCommand = new DelegateCommand(Cancel);
            EnableOnScreenKeyboardCommand = new DelegateCommand(Exec_EnableOnScreenKeyboardCommand, CanExec_EnableOnScreenKeyboardCommand);

            IsColumnsFirst = true;
            IsRowsFirst = false;

            if (_scanLevel == BarcodeScanLevel.Single)
            {
                _currentPosition = HolderPosition.A1;
                SetNextButtonLabel();
            }
            else
            {
                SortPositions();
                IsOrderEnabled = true;
            }
            IsBarcodeTextInFocus = true;
            _onScreenKeyboardEnabled = false;
            _barcodeTag = null;
        }
        #endregion // Constructor

        #region Properties

        /// <summary>
        /// Gets the command to be executed by the Next button
        /// </summary>
        public DelegateCommand NextCommand { get; private set; }

        /// <summary>
        /// Gets the command to be executed by the Cancel button
        /// </summary>
        public DelegateCommand CancelCommand { get; private set; }

        /// <summary>
        /// Gets a description of the barcode scanning instructions
        /// </summary>
        public String Description => (_scanLevel == BarcodeScanLevel.Single ? DESCRIPTION_SINGLE : DESCRIPTION_COLUMN_OR_POSITION);

        /// <summary>
        /// Gets or sets the label of the Next button
        /// </summary>
        public string NextButtonLabel
        {
            get => _nextButtonLabel;
            set => SetProperty(ref _nextButtonLabel, value);
        }

        /// <summary>
        /// Determines whether the Position field is visible
        /// </summary>
        public bool IsPositionVisible => (_scanLevel == BarcodeScanLevel.Column || _scanLevel == BarcodeScanLevel.Position);

        /// <summary>
        /// Gets the label for the Position field
        /// </summary>
        public string PositionLabel => (_scanLevel == BarcodeScanLevel.Column ? "Column" : "Position");

        /// <summary>
        /// Gets or sets the Position field text
        /// </summary>
        public string PositionText
        {
            get => _positionText;
            set => SetProperty(ref _positionText, value);
        }

        /// <summary>
        /// Gets or sets the barcode text
        /// </summary>
        public string BarcodeText
        {
            get => _barcodeText;
            set => SetProperty(ref _barcodeText, value.Trim());
        }

        /// <summary>
        /// Gets or sets a property determining whether the BarcodeText text block is in focus
        /// </summary>
        public bool IsBarcodeTextInFocus
        {
            get => _isBarcodeTextInFocus; 
            set
            {
                if (value && _isBarcodeTextInFocus)
                    SetProperty(ref _isBarcodeTextInFocus, false);

                SetProperty(ref _isBarcodeTextInFocus, value);
            }
        }
        
        /// <summary>
        /// Determines whether the well order options are visible
        /// </summary>
        public bool IsOrderVisible => (_scanLevel == BarcodeScanLevel.Position);

        /// <summary>
        /// Determines whether the well order options can be changed
        /// </summary>
        public bool IsOrderEnabled
        {
            get => _isOrderEnabled;
            set => SetProperty(ref _isOrderEnabled, value);
        }

        /// <summary>
        /// Gets or sets whether columns should be scanned first
        /// </summary>
        public bool IsColumnsFirst
        {
            get => _isColumnsFirst;
            set
            {
                if (SetProperty(ref _isColumnsFirst, value))
                {
                    SortPositions();
                    IsBarcodeTextInFocus = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether rows should be scanned first
        /// </summary>
        public bool IsRowsFirst
        {
            get => _isRowsFirst;
            set
            {
                if (SetProperty(ref _isRowsFirst, value))
                {
                    SortPositions();
                    IsBarcodeTextInFocus = true;
                }
            }
        }

        public string BarcodeTag
        {
            get { return _barcodeTag; }
            set
            {
                SetProperty(ref _barcodeTag, value);
            }
        }

        public bool IsInstrumentTouchScreen => InstrumentConfiguration.Instrument_IsTouchScreen;

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Validates and performs the Next button action
        /// </summary>
        private void Next()
        {
            ExceptionHandler.ExecuteLogAndDisplayException(() =>
            {
                // Save the scanned barcode
                var barcodes = _instrumentStatus.ScannedBarcodes ?? new List<ScannedBarcode>();
                barcodes.Add(new ScannedBarcode(_currentPosition, BarcodeText));
                _instrumentStatus.ScannedBarcodes = barcodes;

                if (_positionsToScan == null || _currentPosition == _positionsToScan.Last())
                {
                    // All positions have been scanned - close the dialog
                    DialogResult = true;
                    RequestClose();
                }
                else
                {
                    MoveToNextPosition();
                }
            }, _logger);
        }

        /// <summary>
        /// Moves to the next position in the list for scanning
        /// </summary>
        private void MoveToNextPosition()
        {
            if (_scanLevel == BarcodeScanLevel.Single || _currentPosition == _positionsToScan.Last())
                return;

            var index = _positionsToScan.IndexOf(_currentPosition);
            SetCurrentPosition(_positionsToScan[index + 1]);

            BarcodeText = "";
            IsOrderEnabled = false;
            IsBarcodeTextInFocus = false;       // ensure the text change event is triggered
            IsBarcodeTextInFocus = true;
        }

        /// <summary>
        /// Sets the current position value
        /// </summary>
        private void SetCurrentPosition(HolderPosition newPosition)
        {
            _currentPosition = newPosition;

            if (_scanLevel == BarcodeScanLevel.Column)
            {
                PositionText = _currentPosition.GetColumnNumber().ToString();
            }
            else if (_scanLevel == BarcodeScanLevel.Position)
            {
                PositionText = _currentPosition.ToString();               
            }

            SetNextButtonLabel();
        }

        /// <summary>
        /// Sets the Next button label
        /// </summary>
        private void SetNextButtonLabel()
        {
            if (_positionsToScan == null || _currentPosition == _positionsToScan.Last())
            {
                NextButtonLabel = DONE_LABEL;
            }
            else
            {
                NextButtonLabel = (_scanLevel == BarcodeScanLevel.Column ? NEXT_COLUMN_LABEL : NEXT_POSITION_LABEL);
            }
        }

        /// <summary>
        /// Sorts and sets the current positions
        /// </summary>
        private void SortPositions()
        {
            if (_scanLevel == BarcodeScanLevel.Single)
                return;     // no positions to sort

            if (_scanLevel == BarcodeScanLevel.Column)
            {
                _positionsToScan = _positionsToScan.OrderBy(holderPosition => holderPosition.GetColumnIndex()).ToList();
            }
            else if (_scanLevel== BarcodeScanLevel.Position)
            {
                if (IsColumnsFirst)
                {
                    _positionsToScan = _positionsToScan.OrderBy(holderPosition => holderPosition.GetRowIndex())
                                                       .ThenBy(holderPosition => holderPosition.GetColumnIndex()).ToList();
                }
                else
                {
                    _positionsToScan = _positionsToScan.OrderBy(holderPosition => holderPosition.GetColumnIndex())
                                                       .ThenBy(holderPosition => holderPosition.GetRowIndex()).ToList();
                }
            }

            SetCurrentPosition(_positionsToScan[0]);
        }

        /// <summary>
        /// Performs the Cancel button action and discards the scanned barcodes
        /// </summary>
        protected override void Cancel()
        {
            _instrumentStatus.ScannedBarcodes = null;
            base.Cancel();
        }

        public DelegateCommand EnableOnScreenKeyboardCommand { get; set; }

        private void Exec_EnableOnScreenKeyboardCommand()
        {
            _onScreenKeyboardEnabled = true;
            BarcodeTag = _onScreenKeyboardEnabled ? "BarCode.BarCode" : null;
            IsBarcodeTextInFocus = true;
        }

        private bool CanExec_EnableOnScreenKeyboardCommand()
        {
            return true;
        }

        #endregion // Methods
    }
}
