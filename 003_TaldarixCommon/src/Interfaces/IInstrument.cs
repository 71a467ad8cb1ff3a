using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// The instrument: acoustics, motion, water and RFID behind one object
    /// (Taldarix.InstrumentManager.InstrumentBase and its Instrument230).
    /// </summary>
    public interface IInstrument
    {
        #region Identity and versions
        string InstrumentModel { get; set; }
        string InstrumentSerialNumber { get; set; }
        string ControllerSerialNumber { get; set; }
        string ControllerBoardVersion { get; set; }
        string ControllerFirmwareVersion { get; }
        int ControllerFirmwareVersionInt { get; }
        string PowerBoardSerialNumber { get; set; }
        string PowerBoardVersion { get; set; }
        string PowerBoardFirmwareVersion { get; set; }
        string TransducerSerialNumber { get; set; }
        string DegasPumpSerialNumber { get; set; }
        string EBoxSerialNumber { get; set; }
        string OnDeckSerialNumber { get; set; }
        string WscSerialNumber { get; set; }
        string RFIDSerialNumber { get; }
        string RFIDLotNumber { get; }
        string GetMotionFirmwareVersion();
        Task Init();
        #endregion

        #region Acoustic board
        ulong StatusWord { get; }
        ulong ErrorsWord { get; }
        float TransducerImpedance { get; set; }
        float TransducerCenterFrequency { get; set; }
        float TransducerAcousticEfficiency { get; set; }
        float CalibrationImpedance { get; set; }
        float VoltageAdjustDacGain { get; set; }
        float VoltageAdjustDacOffset { get; set; }
        float VoltageAdjustAdcGain { get; set; }
        float VoltageAdjustAdcOffset { get; set; }
        float ISquaredADCGain { get; set; }
        float ISquaredADCOffset { get; set; }
        float RfPowerADCGain { get; set; }
        float RfPowerADCOffset { get; set; }
        float IntensityScaleGain { get; set; }
        float IntensityScaleOffset { get; set; }
        float InputPowerAdcGain { get; set; }
        float InputPowerAdcOffset { get; set; }
        List<int> AmplifierGains { get; set; }
        float FreqHoppingPeriod { get; set; }
        float FreqHoppingExcursion { get; set; }
        bool FreqHoppingMultiStepped { get; set; }
        float StartRampupTimePIP { get; set; }
        float StartRampupTimeDF { get; set; }
        bool StopAFA { get; set; }
        bool SonoLabEnabled { get; set; }
        bool Light { get; set; }
        bool LockDoor { get; set; }
        bool CoverOpen { get; set; }
        bool UVControl { get; set; }
        float UVDutyCycle { get; set; }
        float UVLightCurrent { get; }
        string SendDirectMessage(string command, string value);
        void StopTreatment();
        void StartStatusUpdates();
        void DisconnectFromInstrument();
        void ClearCriticalErrors();
        string CreateCriticalErrorMessage(string msg = "");
        string CheckChillerErrors();
        void DoTreatment(float peakIncidentPower, uint cyclesPerBurst, float dutyFactor, float treatmentDuration, Func<bool> pauseHandler = null, Action resumeHandler = null);
        void DoScan(float speed, float peakIncidentPower, uint cyclesPerBurst, float dutyFactor, float bDitherRadius, float ditherSpeed, HolderPosition startPosition, HolderPosition stopPosition, ScanDirection scanDirection, IHolder holder, string pauseHandlerName = "<none>", Action pauseHandler = null);
        #endregion

        #region Water
        void WaitForWaterFlowNotRequestedState();
        float TempSetpoint { get; set; }
        float CurrentTemp { get; }
        bool TemperatureControlOn { get; set; }
        bool DegasPumpOn { get; set; }
        bool CanOperateDegasPump { get; set; }
        bool IsFillRequired { get; }
        WaterAdjustResult LastWaterAdjustResult { get; }
        bool IsDrained();
        bool CanCirculate();
        bool CanChangeWaterState();
        bool TryCirculateWater();
        void CirculateWater();
        void FillBath(double targetLevel);
        void FillBathOnStartup();
        void DrainBath();
        void ShutOffWater();
        void PurgeDegasPump();
        void PrepareWaterControl(bool controlTemperature = true);
        void SetLoadWaterLevel(IHolder holder);
        void SetMinimumWaterLevel(IHolder holder, bool mustBeAutomatic = false);
        void SetLowWaterPressureParameters();
        void SetWaterAdjustmentTimeout(WaterFlowControlType waterFlowControlType = WaterFlowControlType.None);
        void WaitForWaterAdjustmentToComplete(Action pauseHandler = null, bool exitWhenMethodStarts = false);
        void SetRunWaterLevel(IHolder holder);
        void WaitUntilDegasComplete(Action pauseHandler = null);
        #endregion

        #region Motion
        ICoordinate CenterPosition { get; set; }
        ICoordinate RFIDScanPosition { get; set; }
        List<double> ForwardSoftLimits { get; set; }
        List<double> ReverseSoftLimits { get; set; }
        bool SoftLimitsOn { get; set; }
        MoveResult LastMoveResult { get; }
        bool DownholderControl { get; set; }
        bool DownholderIsPresent { get; }
        bool DownholderIsPlatePresent { get; }
        void EstablishHome(bool suppressDialogs = false);
        void ExecuteMotion(Action action, string label = null);
        void MoveTo(InstrumentLocation location, string pauseHandlerName = "<none>", Action pauseHandler = null);
        void MoveAbsolute(ICoordinate coords, bool moveCoverAxis = false, bool checkCoordinates = true);
        void MoveAbsolute(HolderPosition position, IHolder holder);
        void MoveRelative(ICoordinate coords, bool moveCoverAxis = false, bool checkCoordinates = true);
        void WaitTillNotMoving(string stopHandlerName = "<none>", Action stopHandler = null, bool longTimeout = false);
        void StopMotion(bool manualStop = false);
        void StopMotor(int motor);
        void SetMotionSpeed(int speedLevel);
        void SetSoftLimits();
        void SetEncodersInstalled(List<double> installed, bool updateConfiguration = true);
        string SendGalilMessage(string message);
        string ReadGalilMessage();
        void MoveToFirstPosition(HolderPosition position, IHolder holder, string pauseHandlerName = "<none>", string resumeHandlerName = "<none>", Action pauseHandler = null, Action resumeHandler = null);
        void SetDitherParameters(float aDitherRadius, float bDitherRadius, float cDitherRadius, float ditherSpeed, uint ditherPauseDuration = 0);
        void StartDither();
        void StopDither();
        void WaitTilNotDithering(Action stopHandler = null);
        #endregion

        #region Method run
        void PrepareToRunMethod(IHolder holder);
        void PerformPostMethodAction(bool launchedFromAPI, MethodState finalState);
        #endregion

        #region RFID
        bool MoveToRFIDAndWait(string handlePausingRFIDName = "<none>", Action handlePausingRFID = null);

        IRFIDScanResult ScanRFIDTag(bool validateTag = false, bool validatePartNumber = true, bool resetAfterFailedReads = true, int partNumber = 0, int maxRetries = 0, Func<bool> pauseHandler = null);
        #endregion
    }
}
