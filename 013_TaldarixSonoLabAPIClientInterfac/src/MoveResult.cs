using System.ComponentModel;

namespace Taldarix.SonoLab.APIClient.Interfaces
{
    /// <summary>
    /// Result of the last move as the API reports it (DeviceStatus.LastMoveResult).
    /// </summary>
    public enum MoveResult
    {
        [Description("No move yet")]
        None = 0,
        [Description("Move has not completed")]
        MoveInProgress,
        [Description("Move completed")]
        MoveCompleted,
        [Description("Move not required")]
        MoveNotRequired,
        [Description("Move blocked")]
        MoveBlocked,
        [Description("Move partially completed")]
        PartiallyCompleted,
        [Description("Target not reachable")]
        TargetNotReachable,
        [Description("Actuator failure")]
        ActuatorFailure,
        [Description("Water must be degassed first")]
        DegasRequired,
        [Description("Emergency stop")]
        EmergencyStop
    }
}
