/*
 * Holds the instrument's live status as one mutable record: tank water and temperature, pump and
 * valve states, interlock flags, board and chiller health, motion position and faults, power-board
 * errors, and RFID and barcode scan results. Most members are plain get/set properties, so any
 * holder of the interface can both read and overwrite them. A few members are read-only or are
 * methods, and these give back derived values or text. The contract imposes no order of calls.
 */
using System;
using System.Collections.Generic;

namespace Taldarix.Common.Interfaces
{
    public interface IInstrumentStatus
    {
        #region fields
        #region Instrument

        bool CriticalError { get; set; }
        MethodStatusReason MethodStatusReasonMessage { get; set; }
        bool BoardSettingsMismatch { get; set; }
        InstrumentSubState SubState { get; set; }

        #region Remote API
        bool RemoteApiIsConnected { get; set; }
        bool RemoteApiIsRunning { get; set; }
        string RemoteApiIPAddress { get; set; }
        /// <summary>
        /// A ushort port covers exactly 0 to 65535, so there are no negative values to check.
        /// </summary>
        ushort RemoteApiPortNumber { get; set; }
        #endregion Remote API

        #region Boards Connected?
        bool AcousticsConnected { get; set; }

        bool AcousticsOn { get; set; }
        bool IsDTREnabled { get; set; }

        /// <summary>
        /// Timestamp paired with AcousticsOn; each has its own setter, so a writer has to set both
        /// for them to agree.
        /// </summary>
        DateTime AcousticsOnChangedTime { get; set; }
        bool ParameterUpdatesStopped { get; set; }

        #endregion Boards Connected?

        InstrumentTaskResult TreatmentTaskResult { get; set; }
        WaterTask WaterLevelTask { get; set; }
        WaterFlowState WaterFlowStatus { get; set; }
        MethodState CurrentMethodState { get; set; }

        float TempSetpoint { get; set; }
        float CurrentWaterTemp { get; set; }
        float CurrentPower { get; set; }
        float CurrentHumidity { get; set; }
        float CurrentWaterLevel { get; set; }
        /// <summary>
        /// Getter only, unlike CurrentWaterLevel, so callers cannot assign it and its value comes
        /// from the implementation.
        /// </summary>
        float AverageWaterLevel { get; }
        bool BadWaterLevelSensor { get; set; }

        float CurrentWaterPressure { get; set; }

        bool DegasPumpOn { get; set; }
        bool CirculationPumpOn { get; set; }
        bool WaterFlowControlOn { get; set; }
        bool ChillerTempControlOn { get; set; }
        bool WasteValveOpen { get; set; }
        bool SupplyValveOpen { get; set; }
        bool BypassValveOpen { get; set; }
        bool OverrideDegas { get; set; }
        bool OverrideTemp { get; set; }

        bool MoveToLoadAtMethodEnd { get; set; }
        bool ConsumableBasedMethodSelection { get; set; }


        bool LightOn { get; set; }
        bool UVLightOn { get; set; }
        bool HWTemperatureControl { get; set; }

        #region Device Health
        /// <summary>
        /// Board errors and status are 64-bit values, and the three read-only strings below give
        /// them as text. GetDetailedBoardErrors turns any value passed in into a string, not only
        /// the current BoardErrors.
        /// </summary>
        ulong BoardErrors { get; set; }
        ulong BoardStatus { get; set; }
        string BoardStatusString { get; }
        string BoardErrorsString { get; }
        string BoardErrorsDetails { get; }
        string GetDetailedBoardErrors(ulong boardErrors);
        #region Chillers
        bool ConnectedToChiller { get; set; }
        bool ExtChillerError { get; set; }

        bool WaterIsDegassed { get; set; }
        bool TemperatureControlFault { get; set; }
        bool UvDetectFault { get; set; }

        Chiller220StatusFlags Chiller220Status { get; set; }

        /// <summary>
        /// Chiller230 status and faults are 64-bit values like the board fields.
        /// ChillerFaultsString is read-only, while GetChiller230FaultsString accepts any value, for
        /// example one stored earlier.
        /// </summary>
        ulong Chiller230Status { get; set; }
        ulong Chiller230Faults { get; set; }
        string ChillerFaultsString { get; }
        string GetChiller230FaultsString(ulong chillerFaults);
        bool CriticalChillerError { get; set; }

        #endregion Chillers
        #endregion Device Health

        float AcousticEfficiency { get; set; }

        #region Interlocks

        bool WaterLevelTooHigh { get; set; }
        bool WaterLevelTooLow { get; set; }
        bool WaterPressureTooHigh { get; set; }
        bool WaterPressureTooLow { get; set; }
        bool SupplyReservoirEmpty { get; set; }
        bool WasteReservoirFull { get; set; }
        bool DoorOrCoverOpen { get; set; }
        bool LightCurtainCrossed { get; set; }
        /// <summary>
        /// Kept as its own settable flag beside LightCurtainCrossed, so the two values can differ
        /// at any moment.
        /// </summary>
        bool LatchedLightCurtainCrossed { get; set; }
        bool StopSwitchPressed { get; set; }
        bool WaterTank1Fault { get; set; }
        bool MethodWaterTempTooHigh { get; set; }
        bool MethodWaterTempTooLow { get; set; }
        /// <summary>
        /// Read-only, next to the settable TooHigh and TooLow flags, so it cannot be set on its
        /// own.
        /// </summary>
        bool MethodWaterTempOutOfRange { get; }
        bool HumidityTooHigh { get; set; }
        bool WaterAdjustTimeout { get; set; }
        bool ValveLeakError { get; set; }
        bool WaterControlOpError { get; set; }
        bool CoolantFlowLow { get; set; }
        bool LegacyLowWaterLevel { get; set; }

        #endregion Interlocks


        #endregion Instrument

        #region Motion
        MotionConnectionState MotionConnected { get; set; }
        /// <summary>
        /// Position and EncoderPosition are separate settable coordinates, so they may disagree.
        /// </summary>
        ICoordinate Position { get; set; }
        ICoordinate EncoderPosition { get; set; }
        bool InMotion { get; set; }
        bool InAtomicMotion { get; set; }

        /// <summary>
        /// Returns true when the instrument is ACTUALLY moving.   When InAtomicMotion is true, PhysicallyMoving is true unless the Dither
        /// flag is on - in which case it will be false during the half second motion commands.
        /// </summary>
        bool PhysicallyMoving { get; set; }
        bool Dithering { get; set; }
        bool IsHomeEstablished { get; set; }
        bool IsHomingInProgress { get; set; }

        /// <summary>
        /// These list properties have setters, so a caller can replace a whole list; a List is also
        /// mutable, so its entries can change without any set.
        /// </summary>
        List<DataRecordAxisSwitchStates> AxisStates { get; set; }
        List<StopCode> StopCodes { get; set; }
        List<LimitState> LimitStates { get; set; }
        bool MotionManuallyStopped { get; set; }
        int EncoderUses { get; set; }

        #region Errors
        bool MotionFault { get; set; }
        bool DitherFault { get; set; }
        EncoderStates EncoderStates { get; set; }
        bool HomingFailed { get; set; }
        bool MotorDisabled { get; set; }
        bool InvalidEncoderPositionIgnored { get; set; }
        /// <summary>
        /// Held as a string rather than as a flag like CriticalError.
        /// </summary>
        string CriticalMotionError { get; set; }
        #endregion Errors



        /// <summary>
        /// Checks for interlocks on the motion itself: Motor disabled, home not established.
        /// </summary>
        /// <returns>Answer to "should we not allow motion?"</returns>
        bool MotionInterlocksTriggered();


        /// <summary>
        /// Checks the motion interlocks and returns a string indicating the problem or an empty string for none
        /// </summary>
        string GetMotionInterlockErrorMessage();
        #endregion Motion

        #region Barcode Scanner
        bool RFID_Detected { get; set; }
        bool IsRFIDHostDown { get; set; }
        List<IScannedTag> ScannedTags { get; set; }

        #region Power Board
        bool PowerBoardError { get; set; }
        /// <summary>
        /// A method rather than a property, so the text is built when called.
        /// </summary>
        string PowerBoardErrorString();
        bool PowerBoardDisabledByDTR { get; set; }
        bool PowerBoardCommError { get; set; }
        bool PowerBoard_FanFailure { get; set; }
        bool PowerBoard_WatchdogError { get; set; }
        bool PowerBoard_Unknown_PCA_State { get; set; }
        bool PowerBoard_InvalidBurstParameter { get; set; }
        bool PowerBoard_Bad_VA_Command { get; set; }
        bool PowerBoard_Invalid_VCO_Frequency { get; set; }
        bool PowerBoard_InvalidCyclesPerBurst { get; set; }
        bool PowerBoard_InvalidDutyFactor { get; set; }
        bool PowerBoard_FrequencyTooLow { get; set; }
        bool PowerBoard_FrequencyTooHigh { get; set; }
        bool PowerBoard_DutyFactorTooLow { get; set; }
        bool PowerBoard_DutyFactorTooHigh { get; set; }
        bool PowerBoard_CyclesPerBurstTooLow { get; set; }
        bool PowerBoard_CyclesPerBurstTooHigh { get; set; }
        bool PowerBoard_RF_ShutdownError { get; set; }
        bool PowerBoard_ErrorInVoltage { get; set; }
        bool PowerBoard_Max_RF_Errors { get; set; }

        #endregion Power Board

        #endregion Barcode Scanner

        #region Barcodes
        bool IsBarcodingOn { get; set; }
        List<ScannedBarcode> ScannedBarcodes { get; set; }
        #endregion Barcodes

        #endregion Fields


        /// <summary>
        /// Returns an IEnumerable; a caller that needs a count or several passes should copy it to
        /// a list first.
        /// </summary>
        IEnumerable<InstrumentStatusInfo> GetCurrentStatus();

        /// <summary>
        /// Returns a List that is separate from the settable LimitStates property.
        /// </summary>
        List<LimitState> GetUsableLimitStates();

        bool IsMethodEditorVisible { get; set; }
    }


}
