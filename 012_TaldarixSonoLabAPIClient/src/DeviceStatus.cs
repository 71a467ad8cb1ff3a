/*
 * Holds one snapshot of instrument state as plain settable properties. A Reply carries it as its
 * DeviceStatus, and the polling loops in WaitHelpers read its MethodState, WaterState and CanMove.
 * The last six properties are computed again from MethodState or WaterState on every read, so they
 * always match those two fields.
 */
namespace Taldarix.SonoLab.APIClient.Interfaces
{
    public class DeviceStatus
    {
        public string SonoLabVersion { get; set; }
        public string SerialNumber { get; set; }
        public string Model { get; set; }
        public string Name { get; set; }
        public bool IsConnected { get; set; }
        public bool IsHomed { get; set; }
        public bool CanMove { get; set; }
        public bool InMotion { get; set; }
        public bool IsLightOn { get; set; }
        public bool IsDegasOverridden { get; set; }
        public bool IsTempOverridden { get; set; }
        public bool IsUVLightOk { get; set; }
        public bool WaterLevelOk { get; set; }
        public bool WaterTempOk { get; set; }
        public bool IsWaterDegassed { get; set; }
        public bool IsDegasPumpOn { get; set; }
        public float CurrentPower { get; set; }
        public float CurrentBathTemp { get; set; }
        public bool LightCurtainCrossed { get; set; }
        public bool IsCoverOpen { get; set; }
        public bool IsMethodAllowedToRun { get; set; }
        public string CurrentMethod { get; set; }
        public MethodState MethodState { get; set; }
        public string MethodFailureInfo { get; set; }
        public long RemainingTreatmentTime { get; set; }
        public float WaterLevel { get; set; }
        public WaterState WaterState { get; set; }
        public bool AutoFillIsEnabled { get; set; }
        public bool ScheduleIsEnabled { get; set; }
        public string RFIDSerialNumber { get; set; }
        public string RFIDLotNumber { get; set; }
        public int DegasTimeRemaining { get; set; }
        public float TemperatureSetpoint { get; set; }
        public MoveResult LastMoveResult { get; set; }
        public WaterAdjustResult LastWaterAdjustResult { get; set; }
        public string Messages { get; set; }
        public string ActivityType { get; set; }
        public string ActivityState { get; set; }
        public string ActivityOrigin { get; set; }

        /// <summary>
        /// Enum ToString gives the member name, not the Description text. For values shared by
        /// aliases (Idle, IDLE and READY are all 9), which name comes back is not specified.
        /// </summary>
        public string MethodStateText => MethodState.ToString();
        public string WaterStateText => WaterState.ToString();

        // Helper properties to make MethodState checks easier to read
        public bool MethodIsStopped => MethodState.IsStopped();
        /// <summary>
        /// Always the opposite of MethodIsntExecuting: Idle, Completed, Failed, Aborted and
        /// Cancelled are not executing, and every other state, Unknown included, is executing.
        /// </summary>
        public bool MethodIsExecuting => MethodState.IsExecuting();
        public bool MethodIsntExecuting => MethodState.IsntExecuting();
        /// <summary>
        /// True only for Paused or its alias STOPPED; PauseRequested reads false here but still
        /// counts as executing.
        /// </summary>
        public bool MethodIsPaused => MethodState.IsPaused();
    }
}
