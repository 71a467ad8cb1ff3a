/*
 * Decodes the controller's TREAT_STAT error word as [Flags] over int, one fault per bit, plus
 * three masks built from those bits. Bit 14 has no member, so ToString on a word with that bit set
 * returns a number rather than names.
 */
using System;

namespace Taldarix.Common
{
    /// <summary>
    /// Enum describing controller Errors that get encoded in the TREAT_STAT reply from the controller.
    /// </summary>
    [Flags]
    public enum ControllerError
    {
        None                   = 0,
        doorOpenFault                   = 1 << 0,
        waterTank1Fault_Error                = 1 << 1,
        waterTank2Fault_Error                = 1 << 2,
        waterWorksPumpIsOff             = 1 << 3,
        waterLevelLow                   = 1 << 4,
        stopSwitchPressed_Error              = 1 << 5,
        motorsDisabled                  = 1 << 6,
        powerBoardError                 = 1 << 7,
        waterTempLow            = 1 << 8,
        waterTempHigh           = 1 << 9,
        waterNotDegassed        = 1 << 10,
        waterLevelHigh                  = 1 << 11,
        powerBoardDisabledByDTR = 1 << 12,
        interlockFault          = 1 << 13, //cover interlock fault, when door opening is done by sending an ESDC command.
        /// <summary>
        /// Jumps from bit 13 to bit 15 (0x8000), leaving bit 14 unassigned.
        /// </summary>
        powerBoardCommError     = 1 << 15,
        tempUnregulated         = 1 << 16,
        tempControlFault        = 1 << 17,
        tempDefaultSetpoint     = 1 << 18,

        /// <summary>
        /// Every named bit OR'd together, covering bits 0 to 13 and 15 to 18, which gives 0x7BFFF;
        /// bit 14 is not in it.
        /// </summary>
        All = doorOpenFault | waterTank1Fault_Error | waterTank2Fault_Error |
               waterWorksPumpIsOff | waterLevelLow |
               stopSwitchPressed_Error | motorsDisabled | powerBoardError |
               waterTempLow | waterTempHigh | waterNotDegassed | waterLevelHigh | powerBoardDisabledByDTR |
               interlockFault | powerBoardCommError | tempUnregulated | tempControlFault | tempDefaultSetpoint,

        /// <summary>
        /// A subset of All. PauseConditions below holds these same nine bits plus waterTempLow and
        /// waterTempHigh, so a word of 0x300 (only those two temperature bits) matches
        /// PauseConditions under &amp; but gives 0 against this mask.
        /// </summary>
        ManualResumeConditions = doorOpenFault | waterTank2Fault_Error |
                                 waterLevelLow | waterLevelHigh |
                                 stopSwitchPressed_Error | motorsDisabled | powerBoardError |
                                 powerBoardDisabledByDTR | powerBoardCommError,

        /// <summary>
        /// Leaves out waterTank1Fault_Error, waterWorksPumpIsOff, waterNotDegassed, interlockFault,
        /// tempUnregulated, tempControlFault and tempDefaultSetpoint; a word with only those bits
        /// set gives 0 when ANDed with this mask.
        /// </summary>
        PauseConditions = doorOpenFault | waterTank2Fault_Error |
                          waterLevelLow |
                          stopSwitchPressed_Error | motorsDisabled | powerBoardError |
                          waterTempLow | waterTempHigh | waterLevelHigh | powerBoardDisabledByDTR |
                          powerBoardCommError
    }
}
