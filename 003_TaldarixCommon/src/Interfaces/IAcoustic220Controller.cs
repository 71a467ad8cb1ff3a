using System;

namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// A public interface (or public API) for the 220 controller object.
    /// Specifies the methods and properties for controlling the Acoustic 220 device.
    /// </summary>
    /// <remarks>Used by the SonoLab and Server project to manage the Acoustic Controller.</remarks>
    public interface IAcoustic220Controller : ICenterPositionProvider, IAcoustic220Comm
    {
        #region Methods
        void Init();     // Initialize the comm objects.

        void GetInitialStatus();
        void StartStatusUpdates();
        void StopStatusUpdates();

        /// <summary>Gets the current Status Code.</summary>
        /// <returns>This is the Status Code mask.</returns>
        Instrument220StatusFlags GetStatusCode();
        void ConnectToController();
        bool Connected { get; }
        void DisconnectFromController(bool shuttingDown = true);
        string ControllerPortName { get; }
        bool ClearWatchDog();
        string GetWatchdogCause();
        string GetRfBoardErrorString();
        bool ClearLatchedErrors();
        ValueTuple<bool, Chiller220StatusFlags> GetChillerOnOffErrorStatus();
        bool IsLightOn(out bool querySucceeded);
        void Light(bool on);
        bool DegasPump(bool on);
        void LockDoor(bool lockDoor);
        void ClearTreatmentParametersCache();
        bool SetTreatmentParameters(float pip, uint cpb, float df);
        void SetTempSetpoint(float setpoint);
        void SetUpperTempLimit(float limit);
        void SetLowerTempLimit(float limit);
        bool SetChillerRemoteControlState(bool setRemoteMode);
        void StartTreatment();
        bool StopTreatment();
        string GetInstrumentSerialNumber();
        string GetInstrumentModel();
        string GetControllerSerialNumber();
        string GetControllerBoardVersion();
        string GetControllerFirmwareVersion();
        float GetTempSetpoint();

        void SetControllerSerialNumber(string serial, bool doSave = true);
        void SetInstrumentModel(string model, bool doSave = true);
        void SetInstrumentSerialNumber(string serial, bool doSave = true);
        int  GetTransducer_OnTime(out bool querySucceeded);
        void SetDegasSerialNumber(string serial, bool doSave = true);
        string GetDegasSerialNumber();
        float GetDegasPumpSpeed(out bool querySucceeded);
        bool SetDegasPumpSpeedSetpoint(float rps);
        float GetDegasPumpSpeedSetpoint(out bool querySucceeded);
        void ClearTransducer_OnTime();
        float GetTransducerCenterFrequency();
        string GetPowerBoardSerialNumber();
        string GetPowerBoardVersion();
        string GetPowerBoardFirmwareVersion();
        string GetTransducerSerialNumber();
        float GetTransducerImpedance();
        float GetFrequencySweepingPeriod();
        float GetFrequencySweepingExcursion();
        string GetTransducerModel();
        float GetTransducerAcousticEfficiency();
        float GetCalibrationImpedance();

        void SetPowerBoardSerialNumber(string serial, bool doSave = true);
        void SetTransducerCenterFrequency(float center, bool doSave = true);
        void SetTransducerSerialNumber(string serial, bool doSave = true);
        void SetTransducerImpedance(float impedance, bool doSave = true);
        void SetFrequencySweepingExcursion(float excursion);
        void SetFrequencySweepingPeriod(float period);
        void SetTransducerModel(string model, bool doSave = true);
        void SetTransducerAcousticEfficiency(float efficiency, bool doSave = true);
        void SetCalibrationImpedance(float impedance, bool doSave = true);

        float GetVoltageAdjustDacGain();
        float GetVoltageAdjustDacOffset();
        float GetISquaredADCGain();
        float GetISquaredADCOffset();
        float GetRfPowerADCGain();
        float GetRfPowerADCOffset();
        float GetIntensityScaleGain();
        float GetIntensityScaleOffset();
        float GetVoltageAdjustAdcGain();
        float GetVoltageAdjustAdcOffset();
        float GetInputPowerAdcGain();
        float GetInputPowerAdcOffset();

        void SetVoltageAdjustDacGain(float adjustDacGain, bool doSave = true);
        void SetVoltageAdjustDacOffset(float adjustDacOffset, bool doSave = true);
        void SetISquaredADCGain(float iSquaredADCGain, bool doSave = true);
        void SetISquaredADCOffset(float iSquaredADCOffset, bool doSave = true);
        void SetRfPowerADCGain(float rfPowerADCGain, bool doSave = true);
        void SetRfPowerADCOffset(float rfPowerADCOffset, bool doSave = true);
        void SetIntensityScaleGain(float intensityScaleGain, bool doSave = true);
        void SetIntensityScaleOffset(float intensityScaleOffset, bool doSave = true);
        void SetVoltageAdjustAdcGain(float voltageAdjustAdcGain, bool doSave = true);
        void SetVoltageAdjustAdcOffset(float voltageAdjustAdcOffset, bool doSave = true);
        void SetInputPowerAdcGain(float inputPowerAdcGain, bool doSave = true);
        void SetInputPowerAdcOffset(float inputPowerAdcOffset, bool doSave = true);

        void SaveAllFlash();

        /// <summary>Valve On or Off</summary>
        /// <param name="on">True to latch, False to unlatch.</param>
        void SupplyValve(bool on);

        /// <summary>Supply Valve On or Off</summary>
        bool SupplyValveOn();

        /// <summary>Gets the Supply water count.</summary>
        /// <param name="querySucceeded">Reports if Flow Meter responded.</param>
        /// <remarks>The response from the device is a 9 byte string - Only concerned about last 8 bytes</remarks>
        int GetSupplyCount(out bool querySucceeded);

        /// <summary>Resets the Supply water count.</summary>
        void ClearSupplyCount();

        /// <summary>Waste Valve On or Off</summary>
        /// <param name="on">True to latch, False to unlatch.</param>
        void  WasteValve(bool on);

        /// <summary>Waste Valve On or Off</summary>
        bool WasteValveOn();
        
        /// <summary>By-Pass Valve On or Off</summary>
        /// <param name="onOff">True to latch, False to unlatch.</param>
        void BypassValve(bool onOff);

        /// <summary>By-Pass Valve On or Off</summary>
        bool BypassValveOn();

        /// <summary>Gets the Waste water count.</summary>
        /// <param name="querySucceeded">Reports if Flow Meter responded.</param>
        /// <remarks>The response from the device is a 9 byte string - Only concerned about last 8 bytes</remarks>
        int GetWasteCount(out bool querySucceeded);

        /// <summary>Resets the Waste water count.</summary>
        void ClearWasteCount();

        /// <summary>Returns true if water level is good.</summary>
        bool SupplyReservoir();

        /// <summary>Returns true if water level is good.</summary>
        bool WasteReservoir();

        /// <summary>Returns the humidity in percent.</summary>
        float GetCurrentHumidity();

        /// <summary>Returns the specific power, in Watts.</summary>
        float GetCurrentPower();

        float GetCurrentTemp(out bool querySucceeded);

        /// <summary>Returns the specific cabinet temp at the motion controller</summary>
        float GetCurrentCabinetTemp();

        /// <summary>Returns the Water Level, in inches.</summary>
        float GetWaterLevel(out bool querySucceeded);

        /// <summary>Returns the supply water pressure.</summary>
        float GetCurrentWaterPressure(out bool querySucceeded);

        /// <summary>Circulating Pump On or Off</summary>
        /// <param name="on">True to latch, False to unlatch.</param>
        void CirculationPump(bool on);

        /// <summary>Sets the Circulation Pump Speed Setpoint.</summary>
        /// <param name="speed">The Speed in RPS.</param>
        void SetCirculationSpeed(float speed);

        float GetCirculationSpeed(out bool querySucceeded);

        /// <summary>Gets the time the pump has been on (in minutes).</summary>
        int GetPumpOnTime();

        /// <summary>Resets the circulation pump time counter.</summary>
        void ClearPumpOnTime();

        bool AllowAcoustics { get; set; }

        /// <summary>Returns true if the lock door is ON (closed)</summary>
        bool LockDoorOn();

        /// <summary>Returns True if the Degas Pump is On, otherwise False</summary>
        bool DegasPumpOn();

        /// <summary>Returns True if the Circulation Pump is On, otherwise False</summary>
        bool CirculationPumpOn();

        /// <summary>Tells the instrument to start level control.</summary>
        void StartWaterLevelControl();

        /// <summary>Tells the instrument to abort level control.</summary>
        void AbortWaterLevelControl();

        /// <summary>Gets the Current Water Level Setpoint (in inches)</summary>
        float GetWaterLevelSetpoint();

        /// <summary>Sets the Water Level Setpoint with the specified value.</summary>
        /// <remarks>The instrument also updates its property database.</remarks>
        void SetWaterLevelSetpoint(float setpoint);

        /// <summary>Sets the Method Water Temperature Error Limit Low value.</summary>
        /// <remarks>The instrument also updates its property database.</remarks>
        void SetMethodWaterTemp_ErrLimitLow(float lowerLimit);

        /// <summary>Gets the Method Water Temperature Error Limit Low value.</summary>
        float GetMethodWaterTemp_ErrLimitLow();

        /// <summary>Sets the Method Water Temperature Error Limit High value.</summary>
        /// <remarks>The instrument also updates its property database.</remarks>
        void SetMethodWaterTemp_ErrLimitHigh(float upperLimit);

        /// <summary>Gets the Method Water Temperature Error Limit High value.</summary>
        float GetMethodWaterTemp_ErrLimitHigh();

        /// <summary>Get or set the poll rate for the acoustic status
        /// Returns the interval (in ms) at which this controller checks
        /// the power monitor registers.</summary>
        int PowerMonitorRate { get; set; }

        /// <summary>This is an indication if an error was found while trying to pull data from
        /// the 220 controller
        /// </summary>
        bool PowerBoardErrorDetected { get; }

        /// <summary>
        /// This method will log a message of all parameters stored in the power board
        /// </summary>
        void QueryAndLogPowerRelatedParameters();

        #endregion
    }
}
