using System;
using System.Collections.Generic;
using System.ComponentModel;
using Prism.Events;
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab
{
    /// <summary>
    /// Computes the status icons' values (true: good, false: bad, null: unknown or not applicable) and the
    /// overall instrument and system status from the instrument status, and raises PropertyChanged for each value
    /// that changes when a status event arrives.
    /// </summary>
    public class SystemStatusManager : ISystemStatusManager
    {
        /// <summary>
        /// The status items that make up the instrument status.
        /// </summary>
        public enum StatusType
        {
            None,
            AcousticsConnected,
            MotionConnected,
            Homed,
            WCSConnected,
            WCSOk,
            WaterTank,
            LightCurtain,
            DoorOrCoverClosed,
            SupplyReservoir,
            WasteReservoir,
            WaterLevel,
            CriticalError
        }

        private static readonly ILogger _logger = LoggerManager.GetLogger();

        private readonly IInstrumentStatus _instrumentStatus;
        private readonly Dictionary<string, object> _lastValues = new Dictionary<string, object>();
        private readonly object _lock = new object();
        private MethodValidationResult _methodValidationResult = MethodValidationResult.NoError;

        public event PropertyChangedEventHandler PropertyChanged;

        public SystemStatusManager(IEventAggregator eventAggregator, IInstrumentStatus instrumentStatus)
        {
            _instrumentStatus = instrumentStatus;

            Subscribe<StatusAcousticsConnectedChanged, bool>(eventAggregator);
            Subscribe<StatusMotionConnectedChanged, MotionConnectionState>(eventAggregator);
            Subscribe<StatusHomedChanged, bool>(eventAggregator);
            Subscribe<StatusConnectedToChillerChanged, bool>(eventAggregator);
            Subscribe<StatusExtChillerErrorChanged, bool>(eventAggregator);
            Subscribe<StatusWaterTank1FaultChanged, bool>(eventAggregator);
            Subscribe<StatusLightCurtainCrossedChanged, bool>(eventAggregator);
            Subscribe<StatusDoorOrCoverOpenChanged, bool>(eventAggregator);
            Subscribe<StatusWaterSupplyEmptyChanged, bool>(eventAggregator);
            Subscribe<StatusWaterWasteFullChanged, bool>(eventAggregator);
            Subscribe<StatusWaterIsDegassedChanged, bool>(eventAggregator);
            Subscribe<StatusWaterOverrideDegasChanged, bool>(eventAggregator);
            Subscribe<StatusWaterOverrideTempChanged, bool>(eventAggregator);
            Subscribe<StatusMethodWaterTempHighChanged, bool>(eventAggregator);
            Subscribe<StatusMethodWaterTempLowChanged, bool>(eventAggregator);
            Subscribe<StatusUvDetectFaultChanged, bool>(eventAggregator);
            Subscribe<StatusCriticalErrorChanged, bool>(eventAggregator);
            Subscribe<StatusWaterLevelHighChanged, bool>(eventAggregator);
            Subscribe<StatusWaterLevelLowChanged, bool>(eventAggregator);
            Subscribe<StatusWaterLevelSensorFaultChanged, bool>(eventAggregator);
            Subscribe<MethodStateChanged, MethodState>(eventAggregator);
            eventAggregator.GetEvent<MethodValidationResultChanged>().Subscribe(result =>
            {
                _methodValidationResult = result;
                Update();
            });

            Update();
        }

        private void Subscribe<TEvent, TPayload>(IEventAggregator eventAggregator) where TEvent : PubSubEvent<TPayload>, new()
        {
            eventAggregator.GetEvent<TEvent>().Subscribe(_ => Update());
        }

        private static WaterControlScheme Scheme => InstrumentConfiguration.Instrument.GetWaterControlScheme();
        private static bool HasMotion => InstrumentConfiguration.Motion_System != MotionSystem.None;

        public bool? AcousticsConnectedStatus => _instrumentStatus.AcousticsConnected;
        public bool? MotionConnectedStatus => HasMotion ? _instrumentStatus.MotionConnected == MotionConnectionState.Connected : null;
        public bool? HomedStatus => HasMotion ? _instrumentStatus.IsHomeEstablished : null;

        public bool HasWCS => Scheme.IsChillerSupported();
        public bool? WCSConnectedStatus => HasWCS ? _instrumentStatus.ConnectedToChiller : null;
        public bool? WCSOkStatus => HasWCS && Scheme.IsChillerErrorsSupported() ? !(_instrumentStatus.ExtChillerError || _instrumentStatus.CriticalChillerError) : null;

        public bool HasWaterTankStatus => !Scheme.IsChillerSupported();
        public bool? WaterTankStatus => HasWaterTankStatus ? !_instrumentStatus.WaterTank1Fault : null;

        public bool IsLightCurtainSupported => InstrumentConfiguration.Instrument_LightCurtainSupported;
        public bool? LightCurtainStatus => IsLightCurtainSupported ? !_instrumentStatus.LightCurtainCrossed : null;

        public bool ShowDoorOrCoverClosedStatus => InstrumentConfiguration.Instrument_Cover != CoverType.None && InstrumentConfiguration.Instrument_Cover != CoverType.Unknown;
        public bool? DoorOrCoverClosedStatus => ShowDoorOrCoverClosedStatus ? !_instrumentStatus.DoorOrCoverOpen : null;

        public bool AreWaterReservoirsSupported => Scheme.AreSupplyAndWasteReservoirsSupported();
        public bool? SupplyReservoirLowStatus => AreWaterReservoirsSupported ? !_instrumentStatus.SupplyReservoirEmpty : null;
        public bool? WasteReservoirFullStatus => AreWaterReservoirsSupported ? !_instrumentStatus.WasteReservoirFull : null;

        public bool? DegasStatus => InstrumentConfiguration.Instrument.SupportsDegas() ? _instrumentStatus.WaterIsDegassed || _instrumentStatus.OverrideDegas : null;
        public bool? TempStatus => !_instrumentStatus.MethodWaterTempOutOfRange || _instrumentStatus.OverrideTemp;

        public bool? MethodValidStatus => _methodValidationResult.IsValid();

        public bool IsUVLightSupported => InstrumentConfiguration.Instrument_UVLightSupported;
        public bool? UVLightStatus => IsUVLightSupported ? !_instrumentStatus.UvDetectFault : null;

        public bool CriticalError => _instrumentStatus.CriticalError;
        public bool CanResetCriticalError => _instrumentStatus.CriticalError && _instrumentStatus.CurrentMethodState.IsntExecuting();

        public bool? WaterLevelGoodStatus => !(_instrumentStatus.WaterLevelTooHigh || _instrumentStatus.WaterLevelTooLow || _instrumentStatus.BadWaterLevelSensor);

        public OkWarningError InstrumentStatus => ComputeInstrumentStatus(StatusType.None);

        /// <summary>
        /// The instrument status, leaving out one status item (e.g. Homed when homing is about to be done).
        /// </summary>
        public OkWarningError ComputeInstrumentStatus(StatusType statusToIgnore)
        {
            var items = new Dictionary<StatusType, bool?>
            {
                { StatusType.AcousticsConnected, AcousticsConnectedStatus },
                { StatusType.MotionConnected, MotionConnectedStatus },
                { StatusType.Homed, HomedStatus },
                { StatusType.WCSConnected, WCSConnectedStatus },
                { StatusType.WCSOk, WCSOkStatus },
                { StatusType.WaterTank, WaterTankStatus },
                { StatusType.LightCurtain, LightCurtainStatus },
                { StatusType.DoorOrCoverClosed, DoorOrCoverClosedStatus },
                { StatusType.SupplyReservoir, SupplyReservoirLowStatus },
                { StatusType.WasteReservoir, WasteReservoirFullStatus },
                { StatusType.WaterLevel, WaterLevelGoodStatus },
                { StatusType.CriticalError, !CriticalError },
            };

            foreach (var item in items)
            {
                if (item.Key != statusToIgnore && item.Value == false)
                    return OkWarningError.Error;
            }

            return UVLightStatus == false ? OkWarningError.Warning : OkWarningError.OK;
        }

        /// <summary>
        /// The instrument status, and a warning while the water is not ready or the method is not valid.
        /// </summary>
        public OkWarningError SystemStatus
        {
            get
            {
                var status = InstrumentStatus;
                if (status == OkWarningError.OK && (DegasStatus == false || TempStatus == false || MethodValidStatus == false))
                    status = OkWarningError.Warning;
                return status;
            }
        }

        private void Update()
        {
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                var changed = new List<string>();
                lock (_lock)
                {
                    foreach (var property in typeof(ISystemStatusManager).GetProperties())
                    {
                        var value = property.GetValue(this);
                        if (!_lastValues.TryGetValue(property.Name, out var last) || !Equals(last, value))
                        {
                            _lastValues[property.Name] = value;
                            changed.Add(property.Name);
                        }
                    }
                }

                foreach (var name in changed)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
                }
            }, _logger);
        }
    }
}
