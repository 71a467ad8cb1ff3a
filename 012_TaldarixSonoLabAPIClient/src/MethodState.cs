/*
 * Lists the method states a device status can report, each with display text in a Description
 * attribute. Members from Completed to Unknown take implicit values 0 to 21 in declaration order,
 * so inserting one in the middle renumbers every later member. The aliases at the end are bound by
 * name and follow along.
 */
using System.ComponentModel;

namespace Taldarix.SonoLab.APIClient.Interfaces
{
    public enum MethodState
    {
        /// <summary>
        /// Completed is 0, the default, so the empty DeviceStatus built by a new Reply reads as
        /// Completed, which IsStopped counts as finished.
        /// </summary>
        [Description("Completed")]
        Completed,
        [Description("Aborted")]
        Aborted,
        [Description("Failed")]
        Failed,
        [Description("Running")]
        Running,
        [Description("Paused")]
        Paused,
        [Description("RFID Scanning")]
        RFIDScanning,
        [Description("Abort Requested")]
        AbortRequested,
        [Description("Pause Requested")]
        PauseRequested,
        [Description("Resume Requested")]
        ResumeRequested,
        [Description("Idle")]
        Idle,
        [Description("Waiting for Target Water Level")]
        WaitingForWaterLevel,
        [Description("Waiting for Target Water Temperature")]
        WaitingForWaterTemperature,
        [Description("Waiting for Water Degas")]
        WaitingForWaterDegas,
        [Description("Starting")]
        Starting,
        [Description("Waiting for Water Level to Stabilize")]
        WaitingForWaterStabilization,
        [Description("Finishing")]
        Finishing,
        [Description("Waiting for Method Selection")]
        WaitingForMethodSelection,
        [Description("Waiting for Water to be added to Tank")]
        WaitingForManualFill,
        [Description("Waiting for Periodic Fill")]
        WaitingForPeriodicFill,
        [Description("Moving to Start Position")]
        MovingToFirstPosition,
        [Description("Cancelled")]
        Cancelled,
        [Description("Unknown")]
        Unknown,
        // Names the server's DeviceStatusManager maps its own method states to; same values as above
        [Description("Idle")]
        IDLE = Idle,
        [Description("Idle")]
        READY = Idle,
        /// <summary>
        /// STOPPED equals Paused, so a reported STOPPED is paused and still executing, not stopped
        /// in the IsStopped sense.
        /// </summary>
        [Description("Paused")]
        STOPPED = Paused,
        [Description("Pause Requested")]
        Pausing = PauseRequested,
        [Description("Pause Requested")]
        DelayedPauseRequested = PauseRequested
    }
}
