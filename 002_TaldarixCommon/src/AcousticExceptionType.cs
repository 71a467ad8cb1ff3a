/*
 * Classifies where an acoustic instrument failure came from, with each member carrying a
 * DescriptionAttribute holding readable text. Values are implicit, running in declaration order
 * from 0 (None) to 39 (InstrumentReplyFormatError). Inserting a member anywhere but the end
 * therefore renumbers every member after it, which matters wherever the integer is stored or
 * compared.
 */
using System;
using System.ComponentModel;

namespace Taldarix.Common
{
    /// <summary>
    /// Describes what kind/points to the origin of the Exception.
    /// </summary>
    public enum AcousticExceptionType
    {
        /// <summary>
        /// None is 0, so a default-initialized field of this type reads as None.
        /// </summary>
        [Description("Unspecified error")]
        None,

        [Description("Failed to connect")]
        FailedToConnect,

        [Description("Instrument type is invalid")]
        InvalidInstrument,

        [Description("Not connected to Instrument")]
        NotConnected,

        [Description("WCS is not connected")]
        ChillerNotConnected,

        /// <summary>
        /// Values 5 through 9 cover failures to start a treatment; the suffixed members add the
        /// reason, such as an interlock error (7) or failed preconditions (9).
        /// </summary>
        [Description("Treatment could not start - Could not set parameters")]
        TreatmentFailedToSetParameters,

        [Description("Start Treatment command failed")]
        StartTreatmentCommandFailed,

        [Description("Start Treatment command failed - Interlock Error")]
        StartTreatmentCommandFailed_InterlockError,

        [Description("Treatment could not start")]
        TreatmentCouldNotStart,

        [Description("Treatment could not start - PreConditions Errors")]
        TreatmentCouldNotStartPreConditions,

        /// <summary>
        /// Values 10 through 16 cover water adjustment, from start failures through the timeout
        /// (13) and operation errors to reservoir state (16).
        /// </summary>
        [Description("Water adjustment could not start")]
        WaterControlCouldNotStart,

        [Description("Water adjustment could not start - PreConditions Errors")]
        WaterControlCouldNotStartPreConditions,

        [Description("Water adjustment could not start - Could not set parameters")]
        WaterControlFailedToSetParameters,

        [Description("Water adjustment timed out")]
        WaterControlTimeout,

        [Description("Error adjusting water level or flow")]
        WaterControlOpError,

        [Description("Error adjusting water level because of inconsistent valve state")]
        WaterControlOpError_InconsistentValves,

        [Description("Waste reservoir is full or supply reservoir is empty")]
        WaterReservoirError,

        [Description("User must add water to tank before running method")]
        ManualFillRequired,

        [Description("Not enough water in tank to continue to run method")]
        WaterTooLowToAdjustStageHeightToWaterLevel,

        [Description("Error running treatment - Operational Error")]
        RunTreatmentErrorOpError,

        [Description("Error running treatment")]
        RunTreatmentError,

        [Description("Treatment timed out")]
        RunTreatmentTimeout,

        /// <summary>
        /// Values 22 through 30 describe faults in a single command exchange, from a malformed
        /// command (22) to a rejected SET value (30).
        /// </summary>
        [Description("Malformed Command Sent to instrument")]
        MalformedCommand,

        [Description("Command failure")]
        CommandFailure,

        [Description("Bad value in command")]
        BadValue,

        [Description("Guix in GET/SET is not recognized")]
        InvalidGuixInCommand,

        [Description("Value in GET/SET is out of range")]
        ValueOutOfRange,

        [Description("No permission to change parameter in SET command")]
        NoPermission,

        [Description("Invalid command sent to instrument")]
        InvalidCommand,

        [Description("Command/Response mismatch")]
        CommandMismatch,

        [Description("Controller rejected SET command value")]
        SetValueRejected,

        [Description("Water Fill was interrupted")]
        WaterFillInterrupted,

        [Description("User stopped the AFA")]
        User_Stopped_AFA,

        [Description("Water level is not changing when it should")]
        UnchangingWaterLevel,

        /// <summary>
        /// Because values follow declaration order, the extension-board and power-board variants of
        /// a failed start sit at 34 and 35, away from the other start failures at 6 through 9.
        /// </summary>
        [Description("Start Treatment command failed - Extension Board Error")]
        StartTreatmentCommandFailed_ExtensionBoardError,

        [Description("Start Treatment command failed - Power Board Error")]
        StartTreatmentCommandFailed_PowerBoardError,

        [Description("Cannot turn on circulation pump")]
        CannotTurnOnCirculationPump,
        [Description("Control voltage output disabled")]
        ControlVoltageOutputDisabled,
        /// <summary>
        /// MethodStarted (38) belongs to the same type although its text describes an event rather
        /// than an error.
        /// </summary>
        [Description("A method has started")]
        MethodStarted,

        /// <summary>
        /// Last member, value 39; a member appended after it takes 40 without shifting any existing
        /// value.
        /// </summary>
        [Description("Reply from instrument could not be parsed")]
        InstrumentReplyFormatError
    };
}
