/*
 * Holds the editable state of one plate definition as string-backed properties for data binding,
 * with bool flags standing for radio-button choices and display visibility. Setters of plate
 * values call ValidateParameter only when SetProperty reports a real change, and then set
 * ChangesMade, which publishes a PlateChanged event on every write. Visibility, label and enable
 * properties only raise change notifications and never mark the plate as changed. SetDefaults
 * walks the public writable properties by reflection and fills them from tag defaults. Turning on
 * UseFreqHopping pulls tag defaults for the hopping period and excursion when they are zero or
 * unparsable. ComputeBarcodeScanLevel and ComputeRFIDScanLevel turn the radio-button flags into
 * single enum values.
 */
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using System;
using System.Reflection;

namespace MethodEditorGUI.ViewModels
{
    /// <summary>
    /// Relies on the base class for SetProperty, ValidateParameter, RaisePropertyChanged and the
    /// event aggregator. Every edit to plate data ends in a write to ChangesMade, so the rest of
    /// the editor learns about unsaved changes through the PlateChanged event rather than by
    /// polling this object.
    /// </summary>
    public class PlateViewModel : ViewModelBase
    {
        #region Private Variables
        
        /// <summary>
        /// Tag names used only by SetFreqHoppingDefaults to look up default values. They carry the
        /// same strings as the Parameter attributes on FreqHoppingPeriod and FreqHoppingExcursion,
        /// so both routes reach the same tags; a change to one must be made to the other.
        /// </summary>
        private const string FREQ_HOPPING_PERIOD_PROP_NAME = "Plate.FreqHoppingPeriod";
        private const string FREQ_HOPPING_EXCURSION_PROP_NAME = "Plate.FreqHoppingExcursion";
        /// <summary>
        /// Dirty flag for the whole plate. It is written only through the ChangesMade property, so
        /// every write also publishes PlateChanged.
        /// </summary>
        private bool _changesMade = false;
        private string _name;
        private string _version;
        private string _creator;
        private string _creationDate;
        private string _editDate;
        /// <summary>
        /// Numeric plate values are held as strings, exactly as bound. This class parses none of
        /// them except the frequency hopping pair inside SetFreqHoppingDefaults.
        /// </summary>
        private string _numberOfColumns;
        private string _numberOfRows;
        private string _plateOffset;
        private string _maxPIP;
        private string _maxAIP;
        private string _columnPitch;
        private string _rowPitch;
        private string _maxADither;
        private string _maxBDither;
        private string _maxCDither;
        /// <summary>
        /// The holder and consumable names start as empty strings, while the other text fields
        /// start null. Their setters also skip TrimIfNotNull, so the text is stored as typed.
        /// </summary>
        private string _holderName = "";
        private string _holderPartNumber;
        private string _consumableName = "";
        private string _consumablePartNumber;
        private bool _isSingleBarcode;
        private string _loadWaterLevel;
        private string _runWaterLevel;
        private bool _requiresIPValidation;
        private bool _rfidTypeIsLabel;
        private bool _rfidTypeIsChip;
        private string _minimumWaterLevel;
        /// <summary>
        /// Axis labels are built once per instance from InstrumentConfiguration, when the fields
        /// are initialized. For a first axis named X the label reads "Max X Dither(mm)". Later
        /// changes to the configuration reach the screen only through the AxisXName, AxisYName and
        /// AxisZName setters.
        /// </summary>
        private string _axisXName = "Max " + InstrumentConfiguration.Motion_FirstAxisName + " Dither(mm)";
        private string _axisYName = "Max " + InstrumentConfiguration.Motion_SecondAxisName + " Dither(mm)";
        private string _axisZName = "Max " + InstrumentConfiguration.Motion_ThirdAxisName + " Dither(mm)";
        private bool _useFreqHopping;
        private string _freqHoppingExcursion;
        private string _freqHoppingPeriod;
        private bool _freqHoppingMultiStepped;
        private string _rFIDOffsetX;
        private string _rFIDOffsetY;
        private string _rFIDOffsetZ;
        /// <summary>
        /// Source, barcode scan level and RFID scan level are each a group of separate flags.
        /// Nothing in this class clears the other flags of a group when one is set, so the compute
        /// methods below decide which flag wins.
        /// </summary>
        private bool _sourceIsTaldarix;
        private bool _sourceIsOther;
        private bool _barcodeScanLevelIsNone;
        private bool _barcodeScanLevelIsSingle;
        private bool _barcodeScanLevelIsColumn;
        private bool _barcodeScanLevelIsPosition;
        private bool _isRfidScanLevelEnabled;
        private bool _isRfidScanLevelVisible;
        private bool _rfidScanLevelIsSingle;
        private bool _rfidScanLevelIsColumn;
        private bool _rfidScanLevelIsPosition;
        /// <summary>
        /// Visibility flags are display state only. Their setters never touch ChangesMade, so
        /// showing or hiding a field never makes the plate dirty.
        /// </summary>
        private bool _isMinimumWaterLevelVisible;
        private bool _isLoadWaterLevelVisible;
        private bool _isRunWaterLevelVisible;
        private bool _isRFIDTypeVisible;
        private bool _isFreqHoppingVisible;
        private bool _isFreqHopping230;
        private bool _isSingleBarcodeVisible;
        private bool _isMaxUsagesVisible;
        private bool _isMaxUsagesPerPositionVisible;
        private bool _isExpirationDateVisible;
        private bool _isMaxADitherVisible;
        private bool _isMaxBDitherVisible;
        private bool _isMaxCDitherVisible;
        private bool _isNumberOfColumnsVisible;
        private bool _isNumberOfRowsVisible;
        private bool _isColumnPitchVisible;
        private bool _isRowPitchVisible;
        private bool _isSourceVisible;
        private bool _isRFIDOffsetXVisible;
        private bool _isRFIDOffsetYVisible;
        private bool _isRFIDOffsetZVisible;
        private bool _isBarcodeScanLevelVisible;
        private bool _isColumnBarcodeScanLevelVisible;
        private string _maxUsages;
        private string _maxUsagesPerPosition;
        private string _maxUsagesPerPositionLabel;
        private string _maxUsagesPerPositionNote;
        private string _expirationDate;
        private bool _isEnforceVisible;
        private bool _enforceMaxPIP;
        private bool _enforceMaxAIP;
        private bool _enforceMax_A_DitherDistance;
        private bool _enforceMax_B_DitherDistance;
        private bool _enforceMax_C_DitherDistance;

        #endregion
        #region Constructors

        /// <summary>
        /// Nothing is set up here beyond the field initializers. Values arrive later through the
        /// setters or through SetDefaults.
        /// </summary>
        public PlateViewModel()
        {
        }

        #endregion

        #region Public Variables
        
        public override string PromptMessage
        {
            get => base.PromptMessage;
            set => base.PromptMessage = value;
        }

        /// <summary>
        /// The setter publishes PlateChanged with the new value on every write, even when
        /// SetProperty finds no change. Each edit therefore sends another true event, and writing
        /// false publishes false.
        /// </summary>
        public bool ChangesMade
        {
            get
            {
                return _changesMade;
            }
            set
            {
                SetProperty(ref _changesMade, value);
              _eventAggregator.GetEvent<Events.PlateChanged>().Publish(value);
            }
        }

        // Plate specific parameters

        [Parameter("Plate.PlateName")]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // Validation and the dirty flag run only when SetProperty reports a real change,
                // so assigning the same name again does nothing. The name is stored without
                // trimming.
                if (SetProperty(ref _name, value))
                {
                    ValidateParameter(value, "Name");
                    this.ChangesMade = true;
                }
            }
        }

        [Parameter("Plate.Version")]
        public string Version
        {
            get
            {
                return _version;
            }
            set
            {
                if (SetProperty(ref _version, value))
                {
                    ValidateParameter(value, "Version");
                    this.ChangesMade = true;
                }
            }
        }

        [Parameter("Plate.Creator")]
        public string Creator
        {
            get
            {
                return _creator;
            }
            set
            {
                if (SetProperty(ref _creator, value))
                {
                    ValidateParameter(value, "Creator");
                    this.ChangesMade = true;
                }
            }
        }

        // DateCreated and DateChanged are includes as properties, but do NOT include
        // as parameters since normal parameter save code will delete them to be safe!

        public string CreationDate
        {
            get
            {
                return _creationDate;
            }
            set
            {
                // Changing either date still marks the plate dirty, even though neither property
                // carries a Parameter attribute.
                if (SetProperty(ref _creationDate, value)) this.ChangesMade = true;
            }
        }

        public string EditDate
        {
            get
            {
                return _editDate;
            }
            set
            {
                if (SetProperty(ref _editDate, value)) this.ChangesMade = true;
            }
        }

        [Parameter("Plate.NumColumns")]
        public string NumberOfColumns
        {
            get
            {
                return _numberOfColumns;
            }
            set
            {
                // The value passes through TrimIfNotNull before SetProperty compares it. A
                // normalized value equal to the stored one therefore neither validates nor marks
                // the plate dirty.
                value = value.TrimIfNotNull();
                if (SetProperty(ref _numberOfColumns, value))
                {
                    // The second argument is the property's own name, not the "Plate.NumColumns"
                    // tag name used in the attribute.
                    ValidateParameter(value, "NumberOfColumns");
                    this.ChangesMade = true;
                }
            }
        }

        [Parameter("Plate.NumRows")]
        public string NumberOfRows
        {
            get
            {
                return _numberOfRows;
            }
            set
            {
                value = value.TrimIfNotNull();
                if (SetProperty(ref _numberOfRows, value))
                {
                    ValidateParameter(value, "NumberOfRows");
                    this.ChangesMade = true;
                }
            }
        }

        [Parameter("Plate.PlateOffset")]
        public string PlateOffset
        {
            get
            {
                return _plateOffset;
            }
            set
            {
                value = value.TrimIfNotNull();
                if (SetProperty(ref _plateOffset, value))
                {
                    ValidateParameter(value, "PlateOffset");
                    this.ChangesMade = true;
                }
            }
        }

        [Parameter("Plate.MaxPIP")]
        public string MaxPIP
        {
            get
            {
                return _maxPIP;
            }
            set
            {
                // The enforcement switch for this limit is the separate EnforceMaxPIP flag, which
                // this setter does not read.
                value = value.TrimIfNotNull();
                if (SetProperty(ref _maxPIP, value))
                {
                    ValidateParameter(value, "MaxPIP");
                    this.ChangesMade = true;
                }
            }
        }

        [Parameter("Plate.MaxAIP")]
        public string MaxAIP
        {
            get
            {
                return _maxAIP;
            }
            set
            {
                value = value.TrimIfNotNull();
                if (SetProperty(ref _maxAIP, value))
                {
                    ValidateParameter(value, "MaxAIP");
                    this.ChangesMade = true;
                }
            }
        }

        [Parameter("Plate.ColumnPitch")]
        public string ColumnPitch
        {
            get
            {
                return _columnPitch;
            }
            set
            {
                value = value.TrimIfNotNull();
                if (SetProperty(ref _columnPitch, value))
                {
                    ValidateParameter(value, "ColumnPitch");
                    this.ChangesMade = true;
                }
            }
        }

        [Parameter("Plate.RowPitch")]
        public string RowPitch
        {
            get
            {
                return _rowPitch;
            }
            set
            {
                value = value.TrimIfNotNull();
                if (SetProperty(ref _rowPitch, value))
                {
                    ValidateParameter(value, "RowPitch");
                    this.ChangesMade = true;
                }
            }
        }

        [Parameter("Plate.MaxDitherA")]
        public string MaxADither
        {
            get
            {
                return _maxADither;
            }
            set
            {
                value = value.TrimIfNotNull();
                if (SetProperty(ref _maxADither, value))
                {
                    ValidateParameter(value, "MaxADither");
                    this.ChangesMade = true;
                }
            }
        }

        [Parameter("Plate.MaxDitherB")]
        public string MaxBDither
        {
            get
            {
                return _maxBDither;
            }
            set
            {
                value = value.TrimIfNotNull();
                if (SetProperty(ref _maxBDither, value))
                {
                    ValidateParameter(value, "MaxBDither");
                    this.ChangesMade = true;
                }
            }
        }
        /// <summary>
        /// The attribute still applies to MaxCDither despite the blank line that follows it.
        /// </summary>
        [Parameter("Plate.MaxDitherC")]

        public string MaxCDither
        {
            get
            {
                return _maxCDither;
            }
            set
            {
                value = value.TrimIfNotNull();
                if (SetProperty(ref _maxCDither, value))
                {
                    ValidateParameter(value, "MaxCDither");
                    this.ChangesMade = true;
                }
            }
        }

        [Parameter("Plate.HolderPartNumber")]
        public string HolderPartNumber
        {
            get
            {
                return _holderPartNumber;
            }
            set
            {
                value = value.TrimIfNotNull();
                if (SetProperty(ref _holderPartNumber, value))
                {
                    // Validates the backing field rather than value. After a successful
                    // SetProperty both hold the same trimmed string, so the outcome is the same.
                    ValidateParameter(_holderPartNumber, "HolderPartNumber");
                    this.ChangesMade = true;
                }
            }
        }

        [Parameter("Plate.HolderName")]
        public string HolderName
        {
            get
            {
                return _holderName;
            }
            set
            {
                if (SetProperty(ref _holderName, value))
                {
                    ValidateParameter(value, "HolderName");
                    this.ChangesMade = true;
                }
            }
        }

        [Parameter("Plate.ConsumablePartNumber")]
        public string ConsumablePartNumber
        {
            get
            {
                return _consumablePartNumber;
            }
            set
            {
                value = value.TrimIfNotNull();
                if (SetProperty(ref _consumablePartNumber, value))
                {
                    ValidateParameter(value, "ConsumablePartNumber");
                    this.ChangesMade = true;
                }
            }
        }

        [Parameter("Plate.ConsumableName")]
        public string ConsumableName
        {
            get
            {
                return _consumableName;
            }
            set
            {
                if (SetProperty(ref _consumableName, value))
                {
                    ValidateParameter(value, "ConsumableName");
                    this.ChangesMade = true;
                }
            }
        }

        public bool IsSingleBarcode  // This is a Pseudo parameter that matches part number
        {
            get 
            { 
                return _isSingleBarcode; 
            }
            set
            { 
                // The flag carries no Parameter attribute. Toggling it still marks the plate
                // dirty.
                if (SetProperty(ref _isSingleBarcode, value)) this.ChangesMade = true;
            }
        }

        [Parameter("Plate.LoadWaterLevel")]
        public string LoadWaterLevel
        {
            get
            {
                return _loadWaterLevel;
            }
            set
            {
                value = value.TrimIfNotNull();
                if (SetProperty(ref _loadWaterLevel, value))
                {
                    ValidateParameter(value, "LoadWaterLevel");
                    this.ChangesMade = true;
                }
            }
        }

        [Parameter("Plate.RunWaterLevel")]
        public string RunWaterLevel
        {
            get
            {
                return _runWaterLevel;
            }
            set
            {
                value = value.TrimIfNotNull();
                if (SetProperty(ref _runWaterLevel, value))
                {
                    ValidateParameter(value, "RunWaterLevel");
                    this.ChangesMade = true;
                }
            }
        }

        public bool RequiresIPValidation
        {
            get
            {
                return _requiresIPValidation;
            }
            set
            {
                // Switching IP validation on or off also enables or disables the RFID scan level
                // choice. That enable flag does not mark changes by itself, but this setter does.
                if (SetProperty(ref _requiresIPValidation, value))
                {
                    IsRFIDScanLevelEnabled = value;
                    this.ChangesMade = true;
                }
            }
        }

        public bool RFIDTypeIsLabel
        {
            get
            {
                return _rfidTypeIsLabel;
            }
            set
            {
                // Setting this flag does not change RFIDTypeIsChip. Each of the two flags is
                // stored on its own.
                if (SetProperty(ref _rfidTypeIsLabel, value))
                {

                    this.ChangesMade = true;
                }
            }
        }

        public bool RFIDTypeIsChip
        {
            get
            {
                return _rfidTypeIsChip;
            }
            set
            {
                if (SetProperty(ref _rfidTypeIsChip, value))
                {

                    this.ChangesMade = true;
                }
            }
        }

        [Parameter("Plate.MinimumWaterLevel")]
        public string MinimumWaterLevel
        {
            get
            {
                return _minimumWaterLevel;
            }
            set
            {
                value = value.TrimIfNotNull();
                if (SetProperty(ref _minimumWaterLevel, value))
                {
                    ValidateParameter(value, "MinimumWaterLevel");
                    this.ChangesMade = true;
                }
            }
        }

        /// <summary>
        /// The label text is rebuilt on every read from InstrumentConfiguration. With no backing
        /// field and no setter, bindings refresh only when FormatParameters raises PropertyChanged
        /// for it.
        /// </summary>
        public string ControlFrequencyHoppingLabel
        {
            get
            {
                return "Control Frequency " + InstrumentConfiguration.Instrument_FrequencyHoppingName;
            }
        }

        public string ControlFrequencyHoppingDescription
        {
            get
            {
                return "When Off, default Frequency " + InstrumentConfiguration.Instrument_FrequencyHoppingName + " parameters are used";
            }
        }

        public string FrequencyHoppingExcursionLabel
        {
            get
            {
                return "Frequency " + InstrumentConfiguration.Instrument_FrequencyHoppingName + " Excursion (Hz)";
            }
        }

        public string FrequencyHoppingPeriodLabel
        {
            get
            {
                return "Frequency " + InstrumentConfiguration.Instrument_FrequencyHoppingName + " Period (Sec)";
            }
        }

        /// <summary>
        /// Unlike the period, excursion and multi-step settings, this switch carries no Parameter
        /// attribute.
        /// </summary>
        public bool UseFreqHopping
        {
            get
            {
                return _useFreqHopping;
            }
            set
            {
                // The backing field is updated before SetFreqHoppingDefaults runs. The period and
                // excursion setters it calls therefore see UseFreqHopping as true and validate the
                // defaults they assign. Turning hopping off leaves the current values in place.
                if (SetProperty(ref _useFreqHopping, value))
                {
                    if (_useFreqHopping)
                    {
                        SetFreqHoppingDefaults();
                    }
                    this.ChangesMade = true;
                }
            }
        }

        /// <summary>
        /// Fills each of the two values on its own. A valid period with a zero excursion keeps the
        /// period and gets only the default excursion.
        /// </summary>
        private void SetFreqHoppingDefaults()
        {
            // the user has turned frequency hopping on, 
            // let's see if the params exist out there and have actual
            // values, if not let the user know they will be using
            // the defaults
            var tag = TagLookup.Singleton.GetTag(PlateViewModel.FREQ_HOPPING_PERIOD_PROP_NAME);
            // A failed parse leaves freqPeriod at zero, so null, empty or non-numeric text is
            // treated the same as "0". For example "abc" or "" is replaced by the tag default,
            // while "2.5" is kept. Parsing follows the current culture.
            float freqPeriod = 0;
            float.TryParse(this.FreqHoppingPeriod, out freqPeriod);
            if (freqPeriod == 0)
            {
                // A null default converts to an empty or null string and fails the IsNullOrEmpty
                // test. A tag without a default therefore leaves the period as it was.
                var freqPeriodValue = Convert.ToString(tag.Default);
                if (!string.IsNullOrEmpty(freqPeriodValue))
                {
                    // Assigning through the property rather than the field trims the value,
                    // validates it and marks the plate dirty.
                    this.FreqHoppingPeriod = freqPeriodValue;
                }
            }
            // now do the excursion parameter
            var tagEx = TagLookup.Singleton.GetTag(PlateViewModel.FREQ_HOPPING_EXCURSION_PROP_NAME);
            // Same rule as the period: excursion text that is zero or unparsable is swapped for
            // the tag default when one exists.
            float freqExcursion = 0;
            float.TryParse(this.FreqHoppingExcursion, out freqExcursion);
            if (freqExcursion == 0)
            {
                var freqExcursionValue = Convert.ToString(tagEx.Default);
                if (!string.IsNullOrEmpty(freqExcursionValue))
                {
                    this.FreqHoppingExcursion = freqExcursionValue;
                }
            }
        }

        [Parameter("Plate.FreqHoppingExcursion")]
        public string FreqHoppingExcursion
        {
            get
            {
                return _freqHoppingExcursion;
            }
            set
            {
                value = value.TrimIfNotNull();
                if (SetProperty(ref _freqHoppingExcursion, value))
                {
                    // While frequency hopping is off, the value is stored and marks changes but is
                    // not validated. Such text stays unvalidated until it changes again or is
                    // replaced by a default after hopping is turned on.
                    if (this.UseFreqHopping)
                    {
                        ValidateParameter(value, "FreqHoppingExcursion");
                    }
                    this.ChangesMade = true;
                }
            }
        }

        [Parameter("Plate.FreqHoppingPeriod")]
        public string FreqHoppingPeriod
        {
            get
            {
                return _freqHoppingPeriod;
            }
            set
            {
                value = value.TrimIfNotNull();
                if (SetProperty(ref _freqHoppingPeriod, value))
                {
                    if (this.UseFreqHopping)
                    {
                        ValidateParameter(value, "FreqHoppingPeriod");
                    }
                    this.ChangesMade = true;
                }
            }
        }

        [Parameter("Plate.FreqHoppingMultiStep")]
        public bool FreqHoppingMultiStepped
        {
            get
            {
                return _freqHoppingMultiStepped;
            }
            set
            {
                if (SetProperty(ref _freqHoppingMultiStepped, value))
                {
                    this.ChangesMade = true;
                }
            }
        }

        [Parameter("Plate.RFIDOffsetX")]
        public string RFIDOffsetX
        {
            get
            {
                return _rFIDOffsetX;
            }
            set
            {
                value = value.TrimIfNotNull();
                if (SetProperty(ref _rFIDOffsetX, value))
                {
                    ValidateParameter(value, "RFIDOffsetX");
                    this.ChangesMade = true;
                }
            }
        }

        [Parameter("Plate.RFIDOffsetY")]
        public string RFIDOffsetY
        {
            get
            {
                return _rFIDOffsetY;
            }
            set
            {
                value = value.TrimIfNotNull();
                if (SetProperty(ref _rFIDOffsetY, value))
                {
                    ValidateParameter(value, "RFIDOffsetY");
                    this.ChangesMade = true;
                }
            }
        }

        [Parameter("Plate.RFIDOffsetZ")]
        public string RFIDOffsetZ
        {
            get
            {
                return _rFIDOffsetZ;
            }
            set
            {
                value = value.TrimIfNotNull();
                if (SetProperty(ref _rFIDOffsetZ, value))
                {
                    ValidateParameter(value, "RFIDOffsetZ");
                    this.ChangesMade = true;
                }
            }
        }

        public bool SourceIsTaldarix
        {
            get
            {
                return _sourceIsTaldarix;
            }
            set
            {
                // The source choice is kept as two flags. Setting one leaves the other as it was.
                if (SetProperty(ref _sourceIsTaldarix, value)) this.ChangesMade = true;
            }
        }

        public bool SourceIsOther
        {
            get
            {
                return _sourceIsOther;
            }
            set
            {
                if (SetProperty(ref _sourceIsOther, value)) this.ChangesMade = true;
            }
        }

        /// <summary>
        /// None, single, column and position are stored as independent flags.
        /// ComputeBarcodeScanLevel reads them in that order.
        /// </summary>
        public bool BarcodeScanLevelIsNone
        {
            get
            {
                return _barcodeScanLevelIsNone;
            }
            set
            {
                if (SetProperty(ref _barcodeScanLevelIsNone, value)) this.ChangesMade = true;
            }
        }

        public bool BarcodeScanLevelIsSingle
        {
            get
            {
                return _barcodeScanLevelIsSingle;
            }
            set
            {
                if (SetProperty(ref _barcodeScanLevelIsSingle, value)) this.ChangesMade = true;
            }
        }

        public bool BarcodeScanLevelIsColumn
        {
            get
            {
                return _barcodeScanLevelIsColumn;
            }
            set
            {
                if (SetProperty(ref _barcodeScanLevelIsColumn, value)) this.ChangesMade = true;
            }
        }

        public bool BarcodeScanLevelIsPosition
        {
            get
            {
                return _barcodeScanLevelIsPosition;
            }
            set
            {
                if (SetProperty(ref _barcodeScanLevelIsPosition, value)) this.ChangesMade = true;
            }
        }

        public bool IsRFIDScanLevelEnabled {
            get
            {
                return _isRfidScanLevelEnabled;
            }
            // This enable flag is driven by RequiresIPValidation and never sets ChangesMade.
            set => SetProperty(ref _isRfidScanLevelEnabled, value);
        }

        public bool IsRFIDScanLevelVisible {
            get
            {
                return _isRfidScanLevelVisible;
            }
            set => SetProperty(ref _isRfidScanLevelVisible, value);
        }

        /// <summary>
        /// This flag is stored and marks changes, but ComputeRFIDScanLevel does not read it.
        /// </summary>
        public bool RFIDScanLevelIsSingle
        {
            get
            {
                return _rfidScanLevelIsSingle;
            }
            set
            {
                if (SetProperty(ref _rfidScanLevelIsSingle, value)) this.ChangesMade = true;
            }
        }

        public bool RFIDScanLevelIsColumn
        {
            get
            {
                return _rfidScanLevelIsColumn;
            }
            set
            {
                if (SetProperty(ref _rfidScanLevelIsColumn, value)) this.ChangesMade = true;
            }
        }

        public bool RFIDScanLevelIsPosition
        {
            get
            {
                return _rfidScanLevelIsPosition;
            }
            set
            {
                if (SetProperty(ref _rfidScanLevelIsPosition, value)) this.ChangesMade = true;
            }
        }

        public bool IsMinimumWaterLevelVisible
        {
            get => _isMinimumWaterLevelVisible;
            set => SetProperty(ref _isMinimumWaterLevelVisible, value);
        }
        public bool IsLoadWaterLevelVisible
        {
            get => _isLoadWaterLevelVisible;
            set => SetProperty(ref _isLoadWaterLevelVisible, value);
        }
        public bool IsRunWaterLevelVisible
        {
            get => _isRunWaterLevelVisible;
            set => SetProperty(ref _isRunWaterLevelVisible, value);
        }
        public bool IsRFIDTypeVisible
        {
            get => _isRFIDTypeVisible;
            set => SetProperty(ref _isRFIDTypeVisible, value);
        }
        public bool IsFreqHoppingVisible
        {
            get => _isFreqHoppingVisible;
            set => SetProperty(ref _isFreqHoppingVisible, value);
        }
        public bool IsFreqHopping230
        {
            get => _isFreqHopping230;
            set => SetProperty(ref _isFreqHopping230, value);
        }
        public bool IsSingleBarcodeVisible
        {
            get => _isSingleBarcodeVisible;
            set => SetProperty(ref _isSingleBarcodeVisible, value);
        }

        /// <summary>
        /// Initial values come from the field initializers. These setters only notify bindings and
        /// never mark the plate as changed.
        /// </summary>
        public string AxisXName
        {
            get
            {
                return _axisXName;
            }
            set
            {
                SetProperty(ref _axisXName, value);
            }
        }

        public string AxisYName
        {
            get
            {
                return _axisYName;
            }
            set
            {
                SetProperty(ref _axisYName, value);
            }
        }

        public string AxisZName
        {
            get
            {
                return _axisZName;
            }
            set
            {
                SetProperty(ref _axisZName, value);
            }
        }

        public bool IsMaxUsagesVisible
        {
            get => _isMaxUsagesVisible;
            set => SetProperty(ref _isMaxUsagesVisible, value);
        }
        public bool IsMaxUsagesPerPositionVisible
        {
            get => _isMaxUsagesPerPositionVisible;
            set => SetProperty(ref _isMaxUsagesPerPositionVisible, value);
        }
        public bool IsExpirationDateVisible
        {
            get => _isExpirationDateVisible;
            set => SetProperty(ref _isExpirationDateVisible, value);
        }
        public bool IsMaxADitherVisible
        {
            get => _isMaxADitherVisible;
            set => SetProperty(ref _isMaxADitherVisible, value);
        }
        public bool IsMaxBDitherVisible
        {
            get => _isMaxBDitherVisible;
            set => SetProperty(ref _isMaxBDitherVisible, value);
        }
        public bool IsMaxCDitherVisible
        {
            get => _isMaxCDitherVisible;
            set => SetProperty(ref _isMaxCDitherVisible, value);
        }
        public bool IsNumberOfColumnsVisible
        {
            get => _isNumberOfColumnsVisible;
            set => SetProperty(ref _isNumberOfColumnsVisible, value);
        }
        public bool IsNumberOfRowsVisible
        {
            get => _isNumberOfRowsVisible;
            set => SetProperty(ref _isNumberOfRowsVisible, value);
        }
        public bool IsColumnPitchVisible
        {
            get => _isColumnPitchVisible;
            set => SetProperty(ref _isColumnPitchVisible, value);
        }
        public bool IsRowPitchVisible
        {
            get => _isRowPitchVisible;
            set => SetProperty(ref _isRowPitchVisible, value);
        }
        public bool IsSourceVisible
        {
            get => _isSourceVisible;
            set => SetProperty(ref _isSourceVisible, value);
        }
        public bool IsRFIDOffsetXVisible
        {
            get => _isRFIDOffsetXVisible;
            set => SetProperty(ref _isRFIDOffsetXVisible, value);
        }
        public bool IsRFIDOffsetYVisible
        {
            get => _isRFIDOffsetYVisible;
            set => SetProperty(ref _isRFIDOffsetYVisible, value);
        }
        public bool IsRFIDOffsetZVisible
        {
            get => _isRFIDOffsetZVisible;
            set => SetProperty(ref _isRFIDOffsetZVisible, value);
        }
        public bool IsBarcodeScanLevelVisible
        {
            get => _isBarcodeScanLevelVisible;
            set => SetProperty(ref _isBarcodeScanLevelVisible, value);
        }
        public bool IsColumnBarcodeScanLevelVisible
        {
            get => _isColumnBarcodeScanLevelVisible;
            set => SetProperty(ref _isColumnBarcodeScanLevelVisible, value);
        }

        [Parameter("Plate.MaxUsages")]
        public string MaxUsages
        {
            get
            {
                return _maxUsages;
            }
            set
            {
                value = value.TrimIfNotNull();
                // The value is validated when it changes whether or not IsMaxUsagesVisible shows
                // the field, so a hidden value still goes through ValidateParameter.
                // MaxUsagesPerPosition follows the same rule.
                if (SetProperty(ref _maxUsages, value))
                {
                    ValidateParameter(value, "MaxUsages");
                    this.ChangesMade = true;
                }
            }
        }

        [Parameter("Plate.MaxUsagesPerPosition")]
        public string MaxUsagesPerPosition
        {
            get
            {
                return _maxUsagesPerPosition;
            }
            set
            {
                value = value.TrimIfNotNull();
                if (SetProperty(ref _maxUsagesPerPosition, value))
                {
                    ValidateParameter(value, "MaxUsagesPerPosition");
                    this.ChangesMade = true;
                }
            }
        }

        /// <summary>
        /// Label and note text for the per-position usage limit. They are display state only, so
        /// setting them does not mark changes.
        /// </summary>
        public string MaxUsagesPerPositionLabel
        {
            get => _maxUsagesPerPositionLabel;
            set => SetProperty(ref _maxUsagesPerPositionLabel, value);
        }

        public string MaxUsagesPerPositionNote
        {
            get => _maxUsagesPerPositionNote;
            set => SetProperty(ref _maxUsagesPerPositionNote, value);
        }

        [Parameter("Plate.ExpirationDate")]
        public string ExpirationDate
        {
            get
            {
                return _expirationDate;
            }
            set
            {
                // The date is stored as entered, without trimming, and is validated only when it
                // changes.
                if (SetProperty(ref _expirationDate, value))
                {
                    ValidateParameter(value, "ExpirationDate");
                    this.ChangesMade = true;
                }
            }
        }

        public bool IsEnforceVisible
        {
            get
            {
                return _isEnforceVisible;
            }
            set => SetProperty(ref _isEnforceVisible, value);
        }

        /// <summary>
        /// Unlike the value setters, these enforcement setters write ChangesMade even when
        /// SetProperty reports no change. Re-applying the same flag still marks the plate dirty and
        /// publishes PlateChanged.
        /// </summary>
        public bool EnforceMaxPIP
        {
            get => _enforceMaxPIP;
            set
            {
                SetProperty(ref _enforceMaxPIP, value);
                ChangesMade = true;
            }
        }

        public bool EnforceMaxAIP
        {
            get => _enforceMaxAIP;
            set
            {
                SetProperty(ref _enforceMaxAIP, value);
                ChangesMade = true;
            }
        }

        public bool EnforceMax_A_DitherDistance
        {
            get => _enforceMax_A_DitherDistance;
            set
            {
                SetProperty(ref _enforceMax_A_DitherDistance, value);
                ChangesMade = true;
            }
        }

        public bool EnforceMax_B_DitherDistance
        {
            get => _enforceMax_B_DitherDistance;
            set
            {
                SetProperty(ref _enforceMax_B_DitherDistance, value);
                ChangesMade = true;
            }
        }

        public bool EnforceMax_C_DitherDistance
        {
            get => _enforceMax_C_DitherDistance;
            set
            {
                SetProperty(ref _enforceMax_C_DitherDistance, value);
                ChangesMade = true;
            }
        }

        /// <summary>
        /// Plain auto-properties. Writes raise no PropertyChanged and do not mark the plate dirty,
        /// so bindings do not see changes made to them in code.
        /// </summary>
        public bool IsSigned { get; set; }

        public bool NeedsToBeUpdated { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Assigns through the public setters, so each default that differs from the current value
        /// is validated, marks the plate dirty and publishes PlateChanged. GetProperties returns
        /// properties in no guaranteed order, so no default may rely on another being applied
        /// first.
        /// </summary>
        public void SetDefaults()
        {
            //   Iterate through all the properties to make sure that they all have default values.
            Type myType = this.GetType();
            foreach (var property in myType.GetProperties())
            {
                // Read-only properties, such as the frequency hopping labels, cannot take a value
                // and are skipped.
                if (!property.CanWrite) { continue; }
				// Automatically get tag name for this property.
				var tagName = TagLookup.GetTagName(property);
				// Properties for which TagLookup.GetTagName returns null keep their current value.
				if (tagName == null) { continue; }
                // The lookup uses the same shared TagLookup instance as SetFreqHoppingDefaults. A
                // missing tag or a tag without a default leaves the property unchanged.
                var info = TagLookup.Singleton.GetTag(tagName);
                if (info == null || info.Default == null) { continue; }
                // Set Property with default value (property.SetValue)
                property.SetValue(this, ConvertParameterValue(property, info.Default));
            }
        }

        public override void FormatParameters()
        {
            // Base formatting runs first. The four labels are then refreshed by name because they
            // are computed getters with no setter that could raise the notification.
            base.FormatParameters();
            // these defaults are defined as part of the data XML, 
            // formatting them after the setting is worth the cost
            // because it allows the plate view model to have the
            // parameter names in it's class definition, versus a third
            // party class
            RaisePropertyChanged("ControlFrequencyHoppingLabel");
            RaisePropertyChanged("FrequencyHoppingExcursionLabel");
            RaisePropertyChanged("FrequencyHoppingPeriodLabel");
            RaisePropertyChanged("ControlFrequencyHoppingDescription");
        }

        /// <summary>
        /// The flags are checked in a fixed order, so when several are true the earliest wins: None
        /// over Single over Column over Position. With every flag false the result is position, the
        /// same as choosing position.
        /// </summary>
        public BarcodeScanLevel ComputeBarcodeScanLevel()
        {
            if (BarcodeScanLevelIsNone) return BarcodeScanLevel.None;
            if (BarcodeScanLevelIsSingle) return BarcodeScanLevel.Single;
            if (BarcodeScanLevelIsColumn) return BarcodeScanLevel.Column;
            return BarcodeScanLevel.Position; // BarcodeScanLevelIsPosition
        }

        /// <summary>
        /// Only the column and position flags are read, and column wins if both are true. When both
        /// are false, including when RFIDScanLevelIsSingle is the selected choice, the result is
        /// Single.
        /// </summary>
        public RFIDScanLevel ComputeRFIDScanLevel()
        {
            if (RFIDScanLevelIsColumn) return RFIDScanLevel.Column;
            if (RFIDScanLevelIsPosition) return RFIDScanLevel.Position;
            else return RFIDScanLevel.Single;
        }

        #endregion

        /// <summary>
        /// Only bool properties are converted, using Convert.ToBoolean. A string default must read
        /// True or False in any letter case, so "True" becomes true while text such as "1" throws
        /// FormatException. Every other value is passed unchanged and must already match the
        /// property type, or PropertyInfo.SetValue throws.
        /// </summary>
        private object ConvertParameterValue(PropertyInfo propertyInfo, object value)
        {
            if (propertyInfo.PropertyType == typeof(bool))
                return Convert.ToBoolean(value);

            return value;
        }

    }
}
