using System.ComponentModel;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab
{
    /// <summary>
    /// The overall status of the system, computed from the instrument status, as the status icons show it.
    /// </summary>
    public interface ISystemStatusManager : INotifyPropertyChanged
    {
        OkWarningError SystemStatus { get; }
        OkWarningError InstrumentStatus { get; }
        OkWarningError ComputeInstrumentStatus(SystemStatusManager.StatusType statusToIgnore);

        bool? AcousticsConnectedStatus { get; }
        bool? MotionConnectedStatus { get; }
        bool HasWCS { get; }
        bool? WCSConnectedStatus { get; }
        bool? WCSOkStatus { get; }
        bool? HomedStatus { get; }
        bool HasWaterTankStatus { get; }
        bool? WaterTankStatus { get; }
        bool IsLightCurtainSupported { get; }
        bool? LightCurtainStatus { get; }
        bool ShowDoorOrCoverClosedStatus { get; }
        bool? DoorOrCoverClosedStatus { get; }
        bool AreWaterReservoirsSupported { get; }
        bool? SupplyReservoirLowStatus { get; }
        bool? WasteReservoirFullStatus { get; }
        bool? DegasStatus { get; }
        bool? TempStatus { get; }
        bool? MethodValidStatus { get; }
        bool IsUVLightSupported { get; }
        bool? UVLightStatus { get; }
        bool CriticalError { get; }
        bool CanResetCriticalError { get; }
        bool? WaterLevelGoodStatus { get; }
    }
}
