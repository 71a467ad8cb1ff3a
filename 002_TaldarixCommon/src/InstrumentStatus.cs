using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
    /// <summary>
    /// Instrument state data that needs to be shared across the instrument. Setting a value that has an
    /// event publishes that event when the value changes; list values publish on every set.
    /// </summary>
    public class InstrumentStatus : IInstrumentStatus
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IStateLock _stateLock;
        private readonly TimeAveragedFloat _averageWaterLevel;

        public InstrumentStatus(IEventAggregator eventAggregator, IStateLock stateLock)
        {
            _eventAggregator = eventAggregator;
            _stateLock = stateLock;
            _averageWaterLevel = new TimeAveragedFloat(Math.Max(1, InstrumentConfiguration.Water_TimeBetweenCheckWaterLevelSampling_sec), 1000);
        }

        private void Set<TEvent, T>(ref T field, T value) where TEvent : PubSubEvent<T>, new()
        {
            // field may be null, so null is compared here
            if (field == null ? value == null : value != null && field.Equals(value)) return;
            field = value;
            _eventAggregator.GetEvent<TEvent>().Publish(value);
        }

        private void SetAlways<TEvent, T>(ref T field, T value) where TEvent : PubSubEvent<T>, new()
        {
            field = value;
            _eventAggregator.GetEvent<TEvent>().Publish(value);
        }

        #region Instrument

        private bool _criticalError;
        public bool CriticalError { get => _criticalError; set => Set<StatusCriticalErrorChanged, bool>(ref _criticalError, value); }
        public MethodStatusReason MethodStatusReasonMessage { get; set; }
        public bool BoardSettingsMismatch { get; set; }
        private InstrumentSubState _subState;
        public InstrumentSubState SubState { get => _subState; set => Set<SubstateChanged, InstrumentSubState>(ref _subState, value); }

        private bool _remoteApiIsConnected;
        public bool RemoteApiIsConnected { get => _remoteApiIsConnected; set => Set<RemoteApiIsConnectedChanged, bool>(ref _remoteApiIsConnected, value); }
        private bool _remoteApiIsRunning;
        public bool RemoteApiIsRunning { get => _remoteApiIsRunning; set => Set<RemoteApiIsRunningChanged, bool>(ref _remoteApiIsRunning, value); }
        private string _remoteApiIPAddress;
        public string RemoteApiIPAddress { get => _remoteApiIPAddress; set => Set<RemoteApiIPChanged, string>(ref _remoteApiIPAddress, value); }
        private ushort _remoteApiPortNumber;
        public ushort RemoteApiPortNumber { get => _remoteApiPortNumber; set => Set<RemoteApiPortChanged, ushort>(ref _remoteApiPortNumber, value); }

        private bool _acousticsConnected;
        public bool AcousticsConnected { get => _acousticsConnected; set => Set<StatusAcousticsConnectedChanged, bool>(ref _acousticsConnected, value); }
        private bool _acousticsOn;
        public bool AcousticsOn
        {
            get => _acousticsOn;
            set
            {
                if (_acousticsOn != value) AcousticsOnChangedTime = DateTime.Now;
                Set<StatusAcousticsOnChanged, bool>(ref _acousticsOn, value);
            }
        }
        private bool _isDTREnabled;
        public bool IsDTREnabled { get => _isDTREnabled; set => Set<StatusDTREnabledChanged, bool>(ref _isDTREnabled, value); }
        public DateTime AcousticsOnChangedTime { get; set; }
        public bool ParameterUpdatesStopped { get; set; }

        private InstrumentTaskResult _treatmentTaskResult;
        public InstrumentTaskResult TreatmentTaskResult { get => _treatmentTaskResult; set => Set<StatusTreatmentResultChanged, InstrumentTaskResult>(ref _treatmentTaskResult, value); }
        private WaterTask _waterLevelTask = new WaterTask(InstrumentTaskResult.Unknown, InstrumentTaskStatus.Unknown);
        public WaterTask WaterLevelTask { get => _waterLevelTask; set => Set<StatusWaterLevelTaskChanged, WaterTask>(ref _waterLevelTask, value); }
        private WaterFlowState _waterFlowStatus = WaterFlowState.Unknown;
        public WaterFlowState WaterFlowStatus { get => _waterFlowStatus; set => Set<StatusWaterFlowStateChanged, WaterFlowState>(ref _waterFlowStatus, value); }
        private MethodState _currentMethodState;
        public MethodState CurrentMethodState { get => _currentMethodState; set => Set<MethodStateChanged, MethodState>(ref _currentMethodState, value); }

        private float _tempSetpoint;
        public float TempSetpoint { get => _tempSetpoint; set => Set<StatusWaterTempSetpointChanged, float>(ref _tempSetpoint, value); }
        private float _currentWaterTemp;
        public float CurrentWaterTemp { get => _currentWaterTemp; set => Set<StatusWaterTemperatureChanged, float>(ref _currentWaterTemp, value); }
        private float _currentPower;
        public float CurrentPower { get => _currentPower; set => Set<StatusPowerChanged, float>(ref _currentPower, value); }
        private float _currentHumidity;
        public float CurrentHumidity { get => _currentHumidity; set => Set<StatusHumidityChanged, float>(ref _currentHumidity, value); }
        private float _currentWaterLevel;
        public float CurrentWaterLevel
        {
            get => _currentWaterLevel;
            set
            {
                _averageWaterLevel.AddSample(value);
                Set<StatusWaterLevelChanged, float>(ref _currentWaterLevel, value);
            }
        }
        public float AverageWaterLevel => _averageWaterLevel.Average;
        private bool _badWaterLevelSensor;
        public bool BadWaterLevelSensor { get => _badWaterLevelSensor; set => Set<StatusWaterLevelSensorFaultChanged, bool>(ref _badWaterLevelSensor, value); }

        private float _currentWaterPressure;
        public float CurrentWaterPressure { get => _currentWaterPressure; set => Set<StatusWaterPressureChanged, float>(ref _currentWaterPressure, value); }

        private bool _degasPumpOn;
        public bool DegasPumpOn { get => _degasPumpOn; set => Set<StatusWaterDegasPumpChanged, bool>(ref _degasPumpOn, value); }
        private bool _circulationPumpOn;
        public bool CirculationPumpOn { get => _circulationPumpOn; set => Set<StatusWaterCirculationPumpChanged, bool>(ref _circulationPumpOn, value); }
        private bool _waterFlowControlOn;
        public bool WaterFlowControlOn { get => _waterFlowControlOn; set => Set<StatusWaterFlowControlOnChanged, bool>(ref _waterFlowControlOn, value); }
        private bool _chillerTempControlOn;
        public bool ChillerTempControlOn { get => _chillerTempControlOn; set => Set<StatusWaterTempControlOnChanged, bool>(ref _chillerTempControlOn, value); }
        private bool _wasteValveOpen;
        public bool WasteValveOpen { get => _wasteValveOpen; set => Set<StatusWaterWasteValveChanged, bool>(ref _wasteValveOpen, value); }
        private bool _supplyValveOpen;
        public bool SupplyValveOpen { get => _supplyValveOpen; set => Set<StatusWaterSupplyValveChanged, bool>(ref _supplyValveOpen, value); }
        private bool _bypassValveOpen;
        public bool BypassValveOpen { get => _bypassValveOpen; set => Set<StatusWaterBypassValveChanged, bool>(ref _bypassValveOpen, value); }
        private bool _overrideDegas;
        public bool OverrideDegas { get => _overrideDegas; set => Set<StatusWaterOverrideDegasChanged, bool>(ref _overrideDegas, value); }
        private bool _overrideTemp;
        public bool OverrideTemp { get => _overrideTemp; set => Set<StatusWaterOverrideTempChanged, bool>(ref _overrideTemp, value); }

        public bool MoveToLoadAtMethodEnd { get; set; }
        private bool _consumableBasedMethodSelection;
        public bool ConsumableBasedMethodSelection { get => _consumableBasedMethodSelection; set => Set<MethodConsumableBasedMethodSelectionChanged, bool>(ref _consumableBasedMethodSelection, value); }

        private bool _lightOn;
        public bool LightOn { get => _lightOn; set => Set<StatusLightChanged, bool>(ref _lightOn, value); }
        private bool _uvLightOn;
        public bool UVLightOn { get => _uvLightOn; set => Set<StatusUVLightChanged, bool>(ref _uvLightOn, value); }
        private bool _hwTemperatureControl;
        public bool HWTemperatureControl { get => _hwTemperatureControl; set => Set<StatusHWTemperatureControlChanged, bool>(ref _hwTemperatureControl, value); }

        #endregion Instrument

        #region Device Health

        private ulong _boardErrors;
        public ulong BoardErrors { get => _boardErrors; set => Set<StatusBoardErrors230Changed, ulong>(ref _boardErrors, value); }
        private ulong _boardStatus;
        public ulong BoardStatus { get => _boardStatus; set => Set<StatusBoardStatus230Changed, ulong>(ref _boardStatus, value); }
        public string BoardStatusString => $"0x{BoardStatus:X} ({(Acoustic230Status)BoardStatus})";
        public string BoardErrorsString => $"0x{BoardErrors:X} ({(Acoustic230Errors)BoardErrors})";
        public string BoardErrorsDetails => GetDetailedBoardErrors(BoardErrors);

        /// <summary>
        /// One line per error flag that is set, with its description.
        /// </summary>
        public string GetDetailedBoardErrors(ulong boardErrors)
        {
            return DescribeFlags<Acoustic230Errors>(boardErrors, Environment.NewLine);
        }

        private bool _connectedToChiller;
        public bool ConnectedToChiller { get => _connectedToChiller; set => Set<StatusConnectedToChillerChanged, bool>(ref _connectedToChiller, value); }
        private bool _extChillerError;
        public bool ExtChillerError { get => _extChillerError; set => Set<StatusExtChillerErrorChanged, bool>(ref _extChillerError, value); }
        private bool _waterIsDegassed;
        public bool WaterIsDegassed { get => _waterIsDegassed; set => Set<StatusWaterIsDegassedChanged, bool>(ref _waterIsDegassed, value); }
        private bool _temperatureControlFault;
        public bool TemperatureControlFault { get => _temperatureControlFault; set => Set<StatusTemperatureFaultChanged, bool>(ref _temperatureControlFault, value); }
        private bool _uvDetectFault;
        public bool UvDetectFault { get => _uvDetectFault; set => Set<StatusUvDetectFaultChanged, bool>(ref _uvDetectFault, value); }

        private Chiller220StatusFlags _chiller220Status;
        public Chiller220StatusFlags Chiller220Status { get => _chiller220Status; set => Set<StatusChiller220StatusChanged, Chiller220StatusFlags>(ref _chiller220Status, value); }
        private ulong _chiller230Status;
        public ulong Chiller230Status { get => _chiller230Status; set => Set<StatusChiller230StatusChanged, ulong>(ref _chiller230Status, value); }
        private ulong _chiller230Faults;
        public ulong Chiller230Faults { get => _chiller230Faults; set => Set<StatusChiller230FaultsChanged, ulong>(ref _chiller230Faults, value); }
        public string ChillerFaultsString => GetChiller230FaultsString(Chiller230Faults);

        public string GetChiller230FaultsString(ulong chillerFaults)
        {
            return DescribeFlags<Acoustics230ChillerError>(chillerFaults, ", ");
        }

        public bool CriticalChillerError { get; set; }
        public float AcousticEfficiency { get; set; }

        private static string DescribeFlags<TFlags>(ulong value, string separator) where TFlags : Enum
        {
            var descriptions = Enum.GetValues(typeof(TFlags)).Cast<TFlags>()
                .Where(flag => Convert.ToUInt64(flag) != 0 && (value & Convert.ToUInt64(flag)) == Convert.ToUInt64(flag))
                .Select(flag => flag.ToDescription());
            return string.Join(separator, descriptions);
        }

        #endregion Device Health

        #region Interlocks

        private bool _waterLevelTooHigh;
        public bool WaterLevelTooHigh { get => _waterLevelTooHigh; set => Set<StatusWaterLevelHighChanged, bool>(ref _waterLevelTooHigh, value); }
        private bool _waterLevelTooLow;
        public bool WaterLevelTooLow { get => _waterLevelTooLow; set => Set<StatusWaterLevelLowChanged, bool>(ref _waterLevelTooLow, value); }
        private bool _waterPressureTooHigh;
        public bool WaterPressureTooHigh { get => _waterPressureTooHigh; set => Set<StatusWaterPressureHighChanged, bool>(ref _waterPressureTooHigh, value); }
        private bool _waterPressureTooLow;
        public bool WaterPressureTooLow { get => _waterPressureTooLow; set => Set<StatusWaterPressureLowChanged, bool>(ref _waterPressureTooLow, value); }
        private bool _supplyReservoirEmpty;
        public bool SupplyReservoirEmpty { get => _supplyReservoirEmpty; set => Set<StatusWaterSupplyEmptyChanged, bool>(ref _supplyReservoirEmpty, value); }
        private bool _wasteReservoirFull;
        public bool WasteReservoirFull { get => _wasteReservoirFull; set => Set<StatusWaterWasteFullChanged, bool>(ref _wasteReservoirFull, value); }
        private bool _doorOrCoverOpen;
        public bool DoorOrCoverOpen { get => _doorOrCoverOpen; set => Set<StatusDoorOrCoverOpenChanged, bool>(ref _doorOrCoverOpen, value); }
        private bool _lightCurtainCrossed;
        public bool LightCurtainCrossed { get => _lightCurtainCrossed; set => Set<StatusLightCurtainCrossedChanged, bool>(ref _lightCurtainCrossed, value); }
        public bool LatchedLightCurtainCrossed { get; set; }
        private bool _stopSwitchPressed;
        public bool StopSwitchPressed { get => _stopSwitchPressed; set => Set<StatusStopSwitchPressedChanged, bool>(ref _stopSwitchPressed, value); }
        private bool _waterTank1Fault;
        public bool WaterTank1Fault { get => _waterTank1Fault; set => Set<StatusWaterTank1FaultChanged, bool>(ref _waterTank1Fault, value); }
        private bool _methodWaterTempTooHigh;
        public bool MethodWaterTempTooHigh { get => _methodWaterTempTooHigh; set => Set<StatusMethodWaterTempHighChanged, bool>(ref _methodWaterTempTooHigh, value); }
        private bool _methodWaterTempTooLow;
        public bool MethodWaterTempTooLow { get => _methodWaterTempTooLow; set => Set<StatusMethodWaterTempLowChanged, bool>(ref _methodWaterTempTooLow, value); }
        public bool MethodWaterTempOutOfRange => MethodWaterTempTooHigh || MethodWaterTempTooLow;
        private bool _humidityTooHigh;
        public bool HumidityTooHigh { get => _humidityTooHigh; set => Set<StatusHumidityHighChanged, bool>(ref _humidityTooHigh, value); }
        private bool _waterAdjustTimeout;
        public bool WaterAdjustTimeout { get => _waterAdjustTimeout; set => Set<StatusWaterAdjustTimeoutChanged, bool>(ref _waterAdjustTimeout, value); }
        private bool _valveLeakError;
        public bool ValveLeakError { get => _valveLeakError; set => Set<StatusValveLeakErrorChanged, bool>(ref _valveLeakError, value); }
        public bool WaterControlOpError { get; set; }
        public bool CoolantFlowLow { get; set; }
        private bool _legacyLowWaterLevel;
        public bool LegacyLowWaterLevel { get => _legacyLowWaterLevel; set => Set<StatusWaterLevelLegacyChanged, bool>(ref _legacyLowWaterLevel, value); }

        #endregion Interlocks

        #region Motion

        private MotionConnectionState _motionConnected;
        public MotionConnectionState MotionConnected { get => _motionConnected; set => Set<StatusMotionConnectedChanged, MotionConnectionState>(ref _motionConnected, value); }
        private ICoordinate _position;
        public ICoordinate Position { get => _position; set => Set<StatusPositionChanged, ICoordinate>(ref _position, value); }
        private ICoordinate _encoderPosition;
        public ICoordinate EncoderPosition { get => _encoderPosition; set => Set<StatusEncoderPositionChanged, ICoordinate>(ref _encoderPosition, value); }
        private bool _inMotion;
        public bool InMotion { get => _inMotion; set => Set<StatusMovingChanged, bool>(ref _inMotion, value); }
        private bool _inAtomicMotion;
        public bool InAtomicMotion
        {
            get => _inAtomicMotion;
            set
            {
                PhysicallyMoving = value && !Dithering;
                Set<StatusAtomicMovingChanged, bool>(ref _inAtomicMotion, value);
            }
        }
        public bool PhysicallyMoving { get; set; }
        private bool _dithering;
        public virtual bool Dithering { get => _dithering; set => Set<StatusDitheringChanged, bool>(ref _dithering, value); }
        private bool _isHomeEstablished;
        public bool IsHomeEstablished { get => _isHomeEstablished; set => Set<StatusHomedChanged, bool>(ref _isHomeEstablished, value); }
        private bool _isHomingInProgress;
        public bool IsHomingInProgress { get => _isHomingInProgress; set => Set<StatusHomingInProgress, bool>(ref _isHomingInProgress, value); }

        private List<DataRecordAxisSwitchStates> _axisStates = new List<DataRecordAxisSwitchStates>();
        public List<DataRecordAxisSwitchStates> AxisStates { get => _axisStates; set => SetAlways<StatusMotionAxisStateChanged, List<DataRecordAxisSwitchStates>>(ref _axisStates, value); }
        private List<StopCode> _stopCodes = new List<StopCode>();
        public List<StopCode> StopCodes { get => _stopCodes; set => SetAlways<StatusMotionStopCodeChanged, List<StopCode>>(ref _stopCodes, value); }
        private List<LimitState> _limitStates = new List<LimitState>();
        public List<LimitState> LimitStates { get => _limitStates; set => SetAlways<StatusMotionLimitStateChanged, List<LimitState>>(ref _limitStates, value); }
        private bool _motionManuallyStopped;
        public bool MotionManuallyStopped { get => _motionManuallyStopped; set => Set<StatusMotionStopped, bool>(ref _motionManuallyStopped, value); }
        public int EncoderUses { get; set; }

        private bool _motionFault;
        public bool MotionFault { get => _motionFault; set => Set<StatusMotionFaultChanged, bool>(ref _motionFault, value); }
        private bool _ditherFault;
        public bool DitherFault { get => _ditherFault; set => Set<StatusDitherFaultChanged, bool>(ref _ditherFault, value); }
        private EncoderStates _encoderStates;
        public EncoderStates EncoderStates { get => _encoderStates; set => Set<StatusEncoderStatesChanged, EncoderStates>(ref _encoderStates, value); }
        public bool HomingFailed { get; set; }
        private bool _motorDisabled;
        public bool MotorDisabled { get => _motorDisabled; set => Set<StatusMotorDisabledChanged, bool>(ref _motorDisabled, value); }
        private bool _invalidEncoderPositionIgnored;
        public bool InvalidEncoderPositionIgnored
        {
            get => _invalidEncoderPositionIgnored;
            set
            {
                bool raised = value && !_invalidEncoderPositionIgnored;
                _invalidEncoderPositionIgnored = value;
                if (raised) _eventAggregator.GetEvent<StatusInvalidEncoderPositionIgnored>().Publish();
            }
        }
        private string _criticalMotionError;
        public string CriticalMotionError { get => _criticalMotionError; set => Set<StatusCriticalMotionError, string>(ref _criticalMotionError, value); }

        /// <summary>
        /// Checks for interlocks on the motion itself: Motor disabled, home not established.
        /// </summary>
        public bool MotionInterlocksTriggered()
        {
            return MotorDisabled || !IsHomeEstablished;
        }

        public string GetMotionInterlockErrorMessage()
        {
            if (MotorDisabled) return "The motors are disabled";
            if (!IsHomeEstablished) return "Home has not been established";
            return string.Empty;
        }

        /// <summary>
        /// The limit states of the axes that this instrument has.
        /// </summary>
        public List<LimitState> GetUsableLimitStates()
        {
            return LimitStates.Take(InstrumentConfiguration.Motion_NumberOfAxes).ToList();
        }

        #endregion Motion

        #region RFID and Power Board

        private bool _rfidDetected;
        public bool RFID_Detected { get => _rfidDetected; set => Set<StatusRFIDConnectedChanged, bool>(ref _rfidDetected, value); }
        private bool _isRFIDHostDown;
        public bool IsRFIDHostDown { get => _isRFIDHostDown; set => Set<StatusRFIDHostIsDownChanged, bool>(ref _isRFIDHostDown, value); }
        private List<IScannedTag> _scannedTags = new List<IScannedTag>();
        public List<IScannedTag> ScannedTags { get => _scannedTags; set => SetAlways<StatusScannedTagsChanged, List<IScannedTag>>(ref _scannedTags, value); }

        private bool _powerBoardError;
        public bool PowerBoardError { get => _powerBoardError; set => Set<StatusPowerBoardErrorChanged, bool>(ref _powerBoardError, value); }

        /// <summary>
        /// The names of the power board errors that are set.
        /// </summary>
        public string PowerBoardErrorString()
        {
            var errors = new StringBuilder();
            foreach (PropertyInfo property in typeof(InstrumentStatus).GetProperties().Where(p => p.Name.StartsWith("PowerBoard") && p.PropertyType == typeof(bool)))
            {
                if (property.Name != nameof(PowerBoardError) && (bool)property.GetValue(this))
                {
                    errors.Append(errors.Length > 0 ? ", " : "").Append(property.Name.Replace("PowerBoard_", "").Replace("PowerBoard", ""));
                }
            }
            return errors.ToString();
        }

        public bool PowerBoardDisabledByDTR { get; set; }
        public bool PowerBoardCommError { get; set; }
        public bool PowerBoard_FanFailure { get; set; }
        public bool PowerBoard_WatchdogError { get; set; }
        public bool PowerBoard_Unknown_PCA_State { get; set; }
        public bool PowerBoard_InvalidBurstParameter { get; set; }
        public bool PowerBoard_Bad_VA_Command { get; set; }
        public bool PowerBoard_Invalid_VCO_Frequency { get; set; }
        public bool PowerBoard_InvalidCyclesPerBurst { get; set; }
        public bool PowerBoard_InvalidDutyFactor { get; set; }
        public bool PowerBoard_FrequencyTooLow { get; set; }
        public bool PowerBoard_FrequencyTooHigh { get; set; }
        public bool PowerBoard_DutyFactorTooLow { get; set; }
        public bool PowerBoard_DutyFactorTooHigh { get; set; }
        public bool PowerBoard_CyclesPerBurstTooLow { get; set; }
        public bool PowerBoard_CyclesPerBurstTooHigh { get; set; }
        public bool PowerBoard_RF_ShutdownError { get; set; }
        public bool PowerBoard_ErrorInVoltage { get; set; }
        public bool PowerBoard_Max_RF_Errors { get; set; }

        #endregion RFID and Power Board

        #region Barcodes

        private bool _isBarcodingOn;
        public bool IsBarcodingOn { get => _isBarcodingOn; set => Set<StatusIsBarcodingOnChanged, bool>(ref _isBarcodingOn, value); }
        private List<ScannedBarcode> _scannedBarcodes = new List<ScannedBarcode>();
        public List<ScannedBarcode> ScannedBarcodes { get => _scannedBarcodes; set => SetAlways<StatusScannedBarcodesChanged, List<ScannedBarcode>>(ref _scannedBarcodes, value); }

        #endregion Barcodes

        public bool IsMethodEditorVisible { get; set; }

        /// <summary>
        /// Every status value by name, for the diagnostic report.
        /// </summary>
        public IEnumerable<InstrumentStatusInfo> GetCurrentStatus()
        {
            return typeof(IInstrumentStatus).GetProperties()
                .OrderBy(property => property.Name)
                .Select(property => new InstrumentStatusInfo(property.Name, property.GetValue(this) ?? ""))
                .ToList();
        }
    }
}
