/*
 * Declares a contract for reading and writing named values on one device, one method per value,
 * with no logic or state of its own. Getters take no arguments and return the value. Setters take
 * a single argument named value and return nothing. Some values come as a Set and Get pair sharing
 * one suffix; others, such as the reset, uptime, status and sensor readings, have only a getter,
 * so callers can read them but never write them through this contract. The tag comment above each
 * member names the value kind: ARRAY_CHAR and STRING map to string, UINT32 to uint, INT32 to int,
 * UINT64 to ulong, FLOAT to float and BOOL to bool.
 */
namespace Taldarix.Common.Interfaces
{

/// <summary>
/// Implementers must supply every member, so adding or removing one here breaks each existing
/// implementation until it is updated. When adding a value, keep the tag comment and the C# type in
/// step using the mapping above. A setter's parameter type must match its getter's return type; for
/// example, SetEnetMacAddr takes a ulong and GetEnetMacAddr returns a ulong. This keeps a written
/// value readable back in the same form. Nothing here says when a set value takes effect or whether
/// a later get returns it.
/// </summary>
public interface IAcoustic230Command
{

	// TYPE_ARRAY_CHAR
	string GetParamsDigest();


	// TYPE_ARRAY_CHAR
	string GetSccsRevision();


	// TYPE_ARRAY_CHAR
	string GetMiscHardwareFirmwareInfo0();


	// TYPE_ARRAY_CHAR
	string GetMiscHardwareFirmwareInfo1();


	// TYPE_ARRAY_CHAR
	string GetMiscHardwareFirmwareInfo2();


	// TYPE_UINT32
	uint GetLowSpeedOscillatorConfig();


	// TYPE_STRING
	void SetRealTimeClock( string value);

	// TYPE_STRING
	string GetRealTimeClock();


	// TYPE_UINT32
	void SetInvalidatePersistence( uint value);

	// TYPE_UINT32
	uint GetInvalidatePersistence();


	// TYPE_UINT64
	void SetDebugModulesLevels( ulong value);

	// TYPE_UINT64
	ulong GetDebugModulesLevels();


	// TYPE_UINT32
	void SetDebugMarkersOutput( uint value);

	// TYPE_UINT32
	uint GetDebugMarkersOutput();


	// TYPE_STRING
	string GetLastResetDateTime();


	// TYPE_UINT32
	uint GetLastResetCauseCode();


	// TYPE_STRING
	string GetLastResetFatalErrorInfo();


	// TYPE_STRING
	string GetLastResetFaultRegsInfo();


	// TYPE_UINT32
	uint GetInterruptionCode();


	// TYPE_INT32
	int GetInterruptionTreatmentCid();


	// TYPE_FLOAT
	float GetInterruptionTreatmentRemainingTime();


	// TYPE_BOOL
	void SetInterruptionClear( bool value);

	// TYPE_BOOL
	bool GetInterruptionClear();


	// TYPE_UINT32
	uint GetUpTimeSeconds();


	// TYPE_BOOL
	void SetSystemReset( bool value);

	// TYPE_BOOL
	bool GetSystemReset();


	// TYPE_UINT32
	uint GetResetRequest();


	// TYPE_INT32
	void SetConnectionClose( int value);

	// TYPE_INT32
	int GetConnectionClose();


	// TYPE_STRING
	string GetConnectionOpenList();


	// TYPE_UINT32
	void SetClientExclusive( uint value);

	// TYPE_UINT32
	uint GetClientExclusive();


	// TYPE_UINT32
	void SetErrorsCommand( uint value);

	// TYPE_UINT32
	uint GetErrorsCommand();


	// TYPE_UINT32
	void SetEnetRxPoolStatsCollectInterval( uint value);

	// TYPE_UINT32
	uint GetEnetRxPoolStatsCollectInterval();


	// TYPE_UINT32
	void SetEnetRxPoolStatsCollectIntervalInit( uint value);

	// TYPE_UINT32
	uint GetEnetRxPoolStatsCollectIntervalInit();


	// TYPE_STRING
	string GetEnetRxPoolStats();


	// TYPE_BOOL
	bool GetInTestMode();


	// TYPE_UINT64
	ulong GetUartsTestsResults();


	// TYPE_INT32
	int GetHardwareStep();


	// TYPE_UINT32
	void SetBathTemperatureSensor( uint value);

	// TYPE_UINT32
	uint GetBathTemperatureSensor();


	// TYPE_UINT32
	void SetThrmCtrlController( uint value);

	// TYPE_UINT32
	uint GetThrmCtrlController();


	// TYPE_UINT32
	void SetSignalFunctionExpansionSpare1( uint value);

	// TYPE_UINT32
	uint GetSignalFunctionExpansionSpare1();


	// TYPE_UINT32
	void SetWaterSystemPumpDegas( uint value);

	// TYPE_UINT32
	uint GetWaterSystemPumpDegas();


	// TYPE_UINT32
	void SetWaterSystemPumpCirc( uint value);

	// TYPE_UINT32
	uint GetWaterSystemPumpCirc();


	// TYPE_UINT32
	void SetWaterSystemCtrlMethod( uint value);

	// TYPE_UINT32
	uint GetWaterSystemCtrlMethod();


	// TYPE_FLOAT
	void SetSpeedSetpointDefaultPump1( float value);

	// TYPE_FLOAT
	float GetSpeedSetpointDefaultPump1();


	// TYPE_FLOAT
	void SetSpeedSetpointDefaultPump2( float value);

	// TYPE_FLOAT
	float GetSpeedSetpointDefaultPump2();


	// TYPE_FLOAT
	void SetAuxSpeedSetpointPump1( float value);

	// TYPE_FLOAT
	float GetAuxSpeedSetpointPump1();


	// TYPE_FLOAT
	void SetAuxSpeedSetpointPump2( float value);

	// TYPE_FLOAT
	float GetAuxSpeedSetpointPump2();


	// TYPE_UINT64
	void SetEnetMacAddr( ulong value);

	// TYPE_UINT64
	ulong GetEnetMacAddr();


	// TYPE_BOOL
	void SetIpUseDhcp( bool value);

	// TYPE_BOOL
	bool GetIpUseDhcp();


	// TYPE_UINT32
	void SetIpAddress( uint value);

	// TYPE_UINT32
	uint GetIpAddress();


	// TYPE_UINT32
	void SetIpNetMask( uint value);

	// TYPE_UINT32
	uint GetIpNetMask();


	// TYPE_UINT32
	void SetIpGateway( uint value);

	// TYPE_UINT32
	uint GetIpGateway();


	// TYPE_UINT32
	void SetIpPortRmtCtl( uint value);

	// TYPE_UINT32
	uint GetIpPortRmtCtl();


	// TYPE_UINT32
	void SetIpPortNetloader( uint value);

	// TYPE_UINT32
	uint GetIpPortNetloader();


	// TYPE_BOOL
	void SetQuadraticCalEnabled( bool value);

	// TYPE_BOOL
	bool GetQuadraticCalEnabled();


	// TYPE_FLOAT
	void SetQuadraticCalCoefficient0( float value);

	// TYPE_FLOAT
	float GetQuadraticCalCoefficient0();


	// TYPE_FLOAT
	void SetQuadraticCalCoefficient1( float value);

	// TYPE_FLOAT
	float GetQuadraticCalCoefficient1();


	// TYPE_FLOAT
	void SetQuadraticCalCoefficient2( float value);

	// TYPE_FLOAT
	float GetQuadraticCalCoefficient2();


	// TYPE_FLOAT
	void SetVoltageDacScalingGain( float value);

	// TYPE_FLOAT
	float GetVoltageDacScalingGain();


	// TYPE_FLOAT
	void SetVoltageDacScalingOffset( float value);

	// TYPE_FLOAT
	float GetVoltageDacScalingOffset();


	// TYPE_FLOAT
	void SetIntensityScalingGain( float value);

	// TYPE_FLOAT
	float GetIntensityScalingGain();


	// TYPE_FLOAT
	void SetIntensityScalingOffset( float value);

	// TYPE_FLOAT
	float GetIntensityScalingOffset();


	// TYPE_FLOAT
	void SetTransducerImpedance( float value);

	// TYPE_FLOAT
	float GetTransducerImpedance();


	// TYPE_FLOAT
	void SetCalibrationImpedance( float value);

	// TYPE_FLOAT
	float GetCalibrationImpedance();


	// TYPE_FLOAT
	void SetCalibrationFrequency( float value);

	// TYPE_FLOAT
	float GetCalibrationFrequency();


	// TYPE_FLOAT
	void SetAcousticEfficiency( float value);

	// TYPE_FLOAT
	float GetAcousticEfficiency();


	// TYPE_UINT32
	void SetPreTreatmentVadjSetTries( uint value);

	// TYPE_UINT32
	uint GetPreTreatmentVadjSetTries();


	// TYPE_BOOL
	void SetVadjPwrMeasErrAbortsTreatment( bool value);

	// TYPE_BOOL
	bool GetVadjPwrMeasErrAbortsTreatment();


	// TYPE_UINT32
	void SetRfWatchdogTripsIgnoreCountSlow( uint value);

	// TYPE_UINT32
	uint GetRfWatchdogTripsIgnoreCountSlow();


	// TYPE_UINT32
	void SetRfWatchdogTripsClearBurstCountSlow( uint value);

	// TYPE_UINT32
	uint GetRfWatchdogTripsClearBurstCountSlow();


	// TYPE_UINT32
	void SetRfWatchdogTripsIgnoreCountFast( uint value);

	// TYPE_UINT32
	uint GetRfWatchdogTripsIgnoreCountFast();


	// TYPE_UINT32
	void SetRfWatchdogTripsClearBurstCountFast( uint value);

	// TYPE_UINT32
	uint GetRfWatchdogTripsClearBurstCountFast();


	// TYPE_UINT32
	void SetRfWatchdogTripsIgnoreCountNone( uint value);

	// TYPE_UINT32
	uint GetRfWatchdogTripsIgnoreCountNone();


	// TYPE_UINT32
	void SetRfWatchdogTripsClearBurstCountNone( uint value);

	// TYPE_UINT32
	uint GetRfWatchdogTripsClearBurstCountNone();


	// TYPE_UINT32
	void SetRfWatchdogTripsAllLimitBase( uint value);

	// TYPE_UINT32
	uint GetRfWatchdogTripsAllLimitBase();


	// TYPE_FLOAT
	void SetRfWatchdogTripsAllLimitAddPerSecDur( float value);

	// TYPE_FLOAT
	float GetRfWatchdogTripsAllLimitAddPerSecDur();


	// TYPE_FLOAT
	void SetAcousticFrequency( float value);

	// TYPE_FLOAT
	float GetAcousticFrequency();


	// TYPE_FLOAT
	void SetPeakIncidentPower( float value);

	// TYPE_FLOAT
	float GetPeakIncidentPower();


	// TYPE_FLOAT
	void SetDutyFactor( float value);

	// TYPE_FLOAT
	float GetDutyFactor();


	// TYPE_INT32
	void SetCyclesPerBurst( int value);

	// TYPE_INT32
	int GetCyclesPerBurst();


	// TYPE_FLOAT
	void SetAcousticTreatmentDuration( float value);

	// TYPE_FLOAT
	float GetAcousticTreatmentDuration();


	// TYPE_BOOL
	void SetUseDynamicBraking( bool value);

	// TYPE_BOOL
	bool GetUseDynamicBraking();


	// TYPE_INT32
	void SetBurstSyncMeasurementDelay( int value);

	// TYPE_INT32
	int GetBurstSyncMeasurementDelay();


	// TYPE_BOOL
	void SetUseExternalGate( bool value);

	// TYPE_BOOL
	bool GetUseExternalGate();


	// TYPE_BOOL
	void SetDoNotDropVadjAtTreatmentEnd( bool value);

	// TYPE_BOOL
	bool GetDoNotDropVadjAtTreatmentEnd();


	// TYPE_BOOL
	void SetDoNotSendToVadjDacIfSame( bool value);

	// TYPE_BOOL
	bool GetDoNotSendToVadjDacIfSame();


	// TYPE_INT32
	void SetVadjRawValueOverride( int value);

	// TYPE_INT32
	int GetVadjRawValueOverride();


	// TYPE_FLOAT
	void SetFreqHoppingExcursion( float value);

	// TYPE_FLOAT
	float GetFreqHoppingExcursion();


	// TYPE_FLOAT
	void SetFreqHoppingPeriod( float value);

	// TYPE_FLOAT
	float GetFreqHoppingPeriod();


	// TYPE_BOOL
	void SetFreqHoppingMultiStepped( bool value);

	// TYPE_BOOL
	bool GetFreqHoppingMultiStepped();


	// TYPE_BOOL
	void SetFreqHoppingUniformTimes( bool value);

	// TYPE_BOOL
	bool GetFreqHoppingUniformTimes();


	// TYPE_FLOAT
	void SetStartRampupTimeDF( float value);

	// TYPE_FLOAT
	float GetStartRampupTimeDF();


	// TYPE_FLOAT
	void SetStartRampupTimePIP( float value);

	// TYPE_FLOAT
	float GetStartRampupTimePIP();


	// TYPE_UINT32
	void SetEngCfgFastCaptLogRfPwrISqrMeas( uint value);

	// TYPE_UINT32
	uint GetEngCfgFastCaptLogRfPwrISqrMeas();


	// TYPE_UINT32
	void SetEngCfgFastCaptLogRfPwrISqrSize( uint value);

	// TYPE_UINT32
	uint GetEngCfgFastCaptLogRfPwrISqrSize();


	// TYPE_STRING
	void SetRunTreatment( string value);

	// TYPE_STRING
	string GetRunTreatment();


	// TYPE_FLOAT
	float GetActualAcousticFrequency();


	// TYPE_FLOAT
	float GetActualDutyFactor();


	// TYPE_UINT32
	uint GetActualRawVadjLastSentToDac();


	// TYPE_UINT32
	uint GetRunTreatmentCid();


	// TYPE_UINT32
	uint GetRunTreatmentFlags();


	// TYPE_UINT32
	uint GetTreatmentProgressPct();


	// TYPE_FLOAT
	float GetTmtVadjInitExpectedVadj();


	// TYPE_FLOAT
	float GetTmtVadjInitMeasuredVadj();


	// TYPE_UINT32
	uint GetTmtVadjInitVoltMonLmtErrsMsk();


	// TYPE_UINT32
	uint GetRfWatchdogTripsDuringTreatmentSlow();


	// TYPE_UINT32
	uint GetRfWatchdogTripsDuringTreatmentFast();


	// TYPE_UINT32
	uint GetRfWatchdogTripsDuringTreatmentNone();


	// TYPE_STRING
	string GetRfWatchdogTripsDuringTreatmentList();


	// TYPE_UINT32
	void SetUnusedVadjForcedDropTimeout( uint value);

	// TYPE_UINT32
	uint GetUnusedVadjForcedDropTimeout();


	// TYPE_BOOL
	void SetWaterLevelMonitorOn( bool value);

	// TYPE_BOOL
	bool GetWaterLevelMonitorOn();


	// TYPE_UINT32
	void SetWaterLevelControlMode( uint value);

	// TYPE_UINT32
	uint GetWaterLevelControlMode();


	// TYPE_FLOAT
	void SetWaterLevelSetpoint( float value);

	// TYPE_FLOAT
	float GetWaterLevelSetpoint();


	// TYPE_FLOAT
	void SetWaterLevelDeviationMax( float value);

	// TYPE_FLOAT
	float GetWaterLevelDeviationMax();


	// TYPE_FLOAT
	void SetWaterLevelTargetOffsetFilling( float value);

	// TYPE_FLOAT
	float GetWaterLevelTargetOffsetFilling();


	// TYPE_FLOAT
	void SetWaterLevelTargetOffsetEmptying( float value);

	// TYPE_FLOAT
	float GetWaterLevelTargetOffsetEmptying();


	// TYPE_FLOAT
	void SetWaterLevelDrainEvacLevelThreshold( float value);

	// TYPE_FLOAT
	float GetWaterLevelDrainEvacLevelThreshold();


	// TYPE_UINT32
	void SetWaterLevelDrainEvacEvacuationTime( uint value);

	// TYPE_UINT32
	uint GetWaterLevelDrainEvacEvacuationTime();


	// TYPE_FLOAT
	void SetWaterLevelSpeedLevelingPumpBoard( float value);

	// TYPE_FLOAT
	float GetWaterLevelSpeedLevelingPumpBoard();


	// TYPE_FLOAT
	void SetWaterLevelSpeedLevelingSlowBoard( float value);

	// TYPE_FLOAT
	float GetWaterLevelSpeedLevelingSlowBoard();


	// TYPE_FLOAT
	void SetWaterLevelCloseLevelingSlowBoard( float value);

	// TYPE_FLOAT
	float GetWaterLevelCloseLevelingSlowBoard();


	// TYPE_STRING
	void SetControlWaterLevel( string value);

	// TYPE_STRING
	string GetControlWaterLevel();


	// TYPE_UINT32
	uint GetControlWaterLevelCid();


	// TYPE_UINT32
	uint GetControlWaterLevelFlags();


	// TYPE_STRING
	string GetChillerIDN();


	// TYPE_BOOL
	bool GetIsHomed();


	// TYPE_FLOAT
	float GetSpeedPump1();


	// TYPE_FLOAT
	float GetSpeedPump2();


	// TYPE_FLOAT
	float GetVoltageMonitor_p48V();


	// TYPE_FLOAT
	float GetVoltageMonitor_p24V();


	// TYPE_FLOAT
	float GetVoltageMonitor_p12V();


	// TYPE_FLOAT
	float GetVoltageMonitor_p5V();


	// TYPE_FLOAT
	float GetVoltageMonitor_n5V();


	// TYPE_FLOAT
	float GetVoltageMonitor_n12V();


	// TYPE_UINT32
	uint GetVoltageMonitorLimitErrorsMask();


	// TYPE_FLOAT
	float GetBatteryVoltage();


	// TYPE_FLOAT
	float GetMcuTemperature();


	// TYPE_FLOAT
	float GetVRefPinVoltage();


	// TYPE_FLOAT
	float GetHseLseNormRatio();


	// TYPE_UINT32
	uint GetHseLseNormRatioStatus();


	// TYPE_FLOAT
	float GetMeasuredVadj();


	// TYPE_FLOAT
	float GetPowerLevelInstantaneous();


	// TYPE_FLOAT
	float GetPowerLevel();


	// TYPE_FLOAT
	float GetISquared();


	// TYPE_FLOAT
	float GetHumidity();


	// TYPE_FLOAT
	float GetWaterPressureInstantaneous();


	// TYPE_FLOAT
	float GetWaterPressure();


	// TYPE_FLOAT
	float GetWaterLevel();


	// TYPE_FLOAT
	float GetWaterTemperatureReadings();


	// TYPE_FLOAT
	float GetWaterTemperature();


	// TYPE_FLOAT
	float GetUvLampCurrent();


	// TYPE_FLOAT
	float GetAmbientTemperature();


	// TYPE_FLOAT
	float GetThermistorTemperatureMeasured();


	// TYPE_FLOAT
	float GetRdtTemperatureMeasured();


	// TYPE_FLOAT
	float GetChillerTemperatureMeasured();


	// TYPE_UINT32
	uint GetChillerStatusWord();


	// TYPE_UINT32
	uint GetChillerFaultsWord();


	// TYPE_BOOL
	bool GetChillerConsistent();


	// TYPE_FLOAT
	float GetTemperatureMeasuredHBridge();


	// TYPE_FLOAT
	float GetTemperatureMeasuredVadjReg();


	// TYPE_UINT32
	uint GetExpansionAdcValue0();


	// TYPE_UINT32
	uint GetExpansionAdcValue1();


	// TYPE_UINT32
	uint GetLevelAxisAdcValue1();


	// TYPE_UINT32
	uint GetLevelAxisAdcValue2();


	// TYPE_UINT32
	uint GetDissolvedO2AdcValue();


	// TYPE_BOOL
	bool GetRfWatchdogTripped();


	// TYPE_BOOL
	bool GetAcousticWatchdogTripped();


	// TYPE_BOOL
	bool GetRfWatchdogDisabled();


	// TYPE_STRING
	string GetZeroAdjDacCalResults();


	// TYPE_UINT64
	ulong GetStatusWord();


	// TYPE_UINT64
	ulong GetErrorsWord();


	// TYPE_STRING
	void SetInstrumentModel( string value);

	// TYPE_STRING
	string GetInstrumentModel();


	// TYPE_STRING
	void SetInstrumentSerialNumber( string value);

	// TYPE_STRING
	string GetInstrumentSerialNumber();


	// TYPE_STRING
	void SetControllerBoardVersion( string value);

	// TYPE_STRING
	string GetControllerBoardVersion();


	// TYPE_STRING
	void SetBoardSerialNumber( string value);

	// TYPE_STRING
	string GetBoardSerialNumber();


	// TYPE_STRING
	void SetBoardInstallDate( string value);

	// TYPE_STRING
	string GetBoardInstallDate();


	// TYPE_STRING
	void SetSerialNumberOnDeck( string value);

	// TYPE_STRING
	string GetSerialNumberOnDeck();


	// TYPE_STRING
	void SetSerialNumberEBox( string value);

	// TYPE_STRING
	string GetSerialNumberEBox();


	// TYPE_STRING
	void SetSerialNumberWcs30( string value);

	// TYPE_STRING
	string GetSerialNumberWcs30();


	// TYPE_STRING
	void SetModelNumberPump1( string value);

	// TYPE_STRING
	string GetModelNumberPump1();


	// TYPE_STRING
	void SetSerialNumberPump1( string value);

	// TYPE_STRING
	string GetSerialNumberPump1();


	// TYPE_STRING
	void SetInstallDatePump1( string value);

	// TYPE_STRING
	string GetInstallDatePump1();


	// TYPE_UINT32
	void SetOnTimePump1( uint value);

	// TYPE_UINT32
	uint GetOnTimePump1();


	// TYPE_STRING
	void SetModelNumberPump2( string value);

	// TYPE_STRING
	string GetModelNumberPump2();


	// TYPE_STRING
	void SetSerialNumberPump2( string value);

	// TYPE_STRING
	string GetSerialNumberPump2();


	// TYPE_STRING
	void SetInstallDatePump2( string value);

	// TYPE_STRING
	string GetInstallDatePump2();


	// TYPE_UINT32
	void SetOnTimePump2( uint value);

	// TYPE_UINT32
	uint GetOnTimePump2();


	// TYPE_STRING
	void SetTransducerModel( string value);

	// TYPE_STRING
	string GetTransducerModel();


	// TYPE_STRING
	void SetTransducerSerialNumber( string value);

	// TYPE_STRING
	string GetTransducerSerialNumber();


	// TYPE_STRING
	void SetInstallDateTransducer( string value);

	// TYPE_STRING
	string GetInstallDateTransducer();


	// TYPE_UINT32
	void SetOnTimeTransducer( uint value);

	// TYPE_UINT32
	uint GetOnTimeTransducer();


	// TYPE_UINT32
	void SetOnTimeTreatments( uint value);

	// TYPE_UINT32
	uint GetOnTimeTreatments();


	// TYPE_UINT64
	void SetTotalIntegratedPower( ulong value);

	// TYPE_UINT64
	ulong GetTotalIntegratedPower();


	// TYPE_UINT64
	void SetTotalBurstCount( ulong value);

	// TYPE_UINT64
	ulong GetTotalBurstCount();


	// TYPE_STRING
	void SetModelTypeUvLamp( string value);

	// TYPE_STRING
	string GetModelTypeUvLamp();


	// TYPE_STRING
	void SetSerialNumberUvLamp( string value);

	// TYPE_STRING
	string GetSerialNumberUvLamp();


	// TYPE_STRING
	void SetInstallDateUvLamp( string value);

	// TYPE_STRING
	string GetInstallDateUvLamp();


	// TYPE_UINT32
	void SetOnTimeUvLamp( uint value);

	// TYPE_UINT32
	uint GetOnTimeUvLamp();


	// TYPE_STRING
	void SetInstallDateWaterFilter( string value);

	// TYPE_STRING
	string GetInstallDateWaterFilter();


	// TYPE_STRING
	void SetInstallDateValveSupply( string value);

	// TYPE_STRING
	string GetInstallDateValveSupply();


	// TYPE_UINT32
	void SetValveCountSupply( uint value);

	// TYPE_UINT32
	uint GetValveCountSupply();


	// TYPE_STRING
	void SetInstallDateValveWaste( string value);

	// TYPE_STRING
	string GetInstallDateValveWaste();


	// TYPE_UINT32
	void SetValveCountWaste( uint value);

	// TYPE_UINT32
	uint GetValveCountWaste();


	// TYPE_STRING
	void SetInstallDateValveBypass( string value);

	// TYPE_STRING
	string GetInstallDateValveBypass();


	// TYPE_UINT32
	void SetValveCountBypass( uint value);

	// TYPE_UINT32
	uint GetValveCountBypass();


	// TYPE_STRING
	void SetModelNumberThermoelectric( string value);

	// TYPE_STRING
	string GetModelNumberThermoelectric();


	// TYPE_STRING
	void SetSerialNumberThermoelectric( string value);

	// TYPE_STRING
	string GetSerialNumberThermoelectric();


	// TYPE_STRING
	void SetInstallDateThermoelectric( string value);

	// TYPE_STRING
	string GetInstallDateThermoelectric();


	// TYPE_STRING
	void SetChillerPumpSerialNumber( string value);

	// TYPE_STRING
	string GetChillerPumpSerialNumber();


	// TYPE_UINT32
	uint GetVadjDacValueSetReTryCount();


	// TYPE_UINT32
	uint GetZeroAdjCalReTryCount();


	// TYPE_UINT32
	uint GetVadjStatsCount_Pass();


	// TYPE_UINT32
	uint GetVadjStatsCount_Warn();


	// TYPE_UINT32
	uint GetVadjStatsCount_Fail();


	// TYPE_STRING
	string GetVadjStatsLatest_Pass();


	// TYPE_STRING
	string GetVadjStatsLatest_Warn();


	// TYPE_STRING
	string GetVadjStatsLatest_Fail();


	// TYPE_STRING
	string GetDetailsLatestCalibration();


	// TYPE_STRING
	string GetDetailsLatestNetload1();


	// TYPE_STRING
	string GetDetailsLatestNetload2();


	// TYPE_INT32
	int GetVadjDacResolutionBits();


	// TYPE_FLOAT
	void SetTransducerCenterFrequency( float value);

	// TYPE_FLOAT
	float GetTransducerCenterFrequency();


	// TYPE_FLOAT
	void SetVadjDacCountsToAdcVoltsGain( float value);

	// TYPE_FLOAT
	float GetVadjDacCountsToAdcVoltsGain();


	// TYPE_FLOAT
	void SetVadjDacCountsToAdcVoltsOffset( float value);

	// TYPE_FLOAT
	float GetVadjDacCountsToAdcVoltsOffset();


	// TYPE_FLOAT
	void SetPowerSupplyMaximumAvailablePower( float value);

	// TYPE_FLOAT
	float GetPowerSupplyMaximumAvailablePower();


	// TYPE_FLOAT
	void SetMinimumUsableAveragePower( float value);

	// TYPE_FLOAT
	float GetMinimumUsableAveragePower();


	// TYPE_FLOAT
	void SetVadjAdcVoltageOffset( float value);

	// TYPE_FLOAT
	float GetVadjAdcVoltageOffset();


	// TYPE_FLOAT
	void SetVadjAdcVoltageGain( float value);

	// TYPE_FLOAT
	float GetVadjAdcVoltageGain();


	// TYPE_FLOAT
	void SetRfPowerAdcVoltageOffset( float value);

	// TYPE_FLOAT
	float GetRfPowerAdcVoltageOffset();


	// TYPE_FLOAT
	void SetRfPowerAdcVoltageGain( float value);

	// TYPE_FLOAT
	float GetRfPowerAdcVoltageGain();


	// TYPE_FLOAT
	void SetISquaredAdcVoltageOffset( float value);

	// TYPE_FLOAT
	float GetISquaredAdcVoltageOffset();


	// TYPE_FLOAT
	void SetISquaredAdcVoltageGain( float value);

	// TYPE_FLOAT
	float GetISquaredAdcVoltageGain();


	// TYPE_FLOAT
	void SetSensorHumidityPolyCoeff3( float value);

	// TYPE_FLOAT
	float GetSensorHumidityPolyCoeff3();


	// TYPE_FLOAT
	void SetSensorHumidityPolyCoeff2( float value);

	// TYPE_FLOAT
	float GetSensorHumidityPolyCoeff2();


	// TYPE_FLOAT
	void SetSensorHumidityPolyCoeff1( float value);

	// TYPE_FLOAT
	float GetSensorHumidityPolyCoeff1();


	// TYPE_FLOAT
	void SetSensorHumidityPolyCoeff0( float value);

	// TYPE_FLOAT
	float GetSensorHumidityPolyCoeff0();


	// TYPE_FLOAT
	void SetSensorPressureVoltsFull( float value);

	// TYPE_FLOAT
	float GetSensorPressureVoltsFull();


	// TYPE_FLOAT
	void SetSensorPressureVoltsZero( float value);

	// TYPE_FLOAT
	float GetSensorPressureVoltsZero();


	// TYPE_FLOAT
	void SetSensorPressureMeasMaxPsi( float value);

	// TYPE_FLOAT
	float GetSensorPressureMeasMaxPsi();


	// TYPE_FLOAT
	void SetSensorPressureMeasMinPsi( float value);

	// TYPE_FLOAT
	float GetSensorPressureMeasMinPsi();


	// TYPE_FLOAT
	void SetSensorWaterLevelVoltsFull( float value);

	// TYPE_FLOAT
	float GetSensorWaterLevelVoltsFull();


	// TYPE_FLOAT
	void SetSensorWaterLevelVoltsZero( float value);

	// TYPE_FLOAT
	float GetSensorWaterLevelVoltsZero();


	// TYPE_FLOAT
	void SetSensorWaterLevelMeasMaxMm( float value);

	// TYPE_FLOAT
	float GetSensorWaterLevelMeasMaxMm();


	// TYPE_FLOAT
	void SetSensorWaterLevelMeasMinMm( float value);

	// TYPE_FLOAT
	float GetSensorWaterLevelMeasMinMm();


	// TYPE_FLOAT
	void SetThrmWaterTempSteinhartHartA( float value);

	// TYPE_FLOAT
	float GetThrmWaterTempSteinhartHartA();


	// TYPE_FLOAT
	void SetThrmWaterTempSteinhartHartB( float value);

	// TYPE_FLOAT
	float GetThrmWaterTempSteinhartHartB();


	// TYPE_FLOAT
	void SetThrmWaterTempSteinhartHartC( float value);

	// TYPE_FLOAT
	float GetThrmWaterTempSteinhartHartC();


	// TYPE_FLOAT
	void SetThrmAmbientTempSteinhartHartA( float value);

	// TYPE_FLOAT
	float GetThrmAmbientTempSteinhartHartA();


	// TYPE_FLOAT
	void SetThrmAmbientTempSteinhartHartB( float value);

	// TYPE_FLOAT
	float GetThrmAmbientTempSteinhartHartB();


	// TYPE_FLOAT
	void SetThrmAmbientTempSteinhartHartC( float value);

	// TYPE_FLOAT
	float GetThrmAmbientTempSteinhartHartC();


	// TYPE_BOOL
	void SetRtdMeasurementEnabled( bool value);

	// TYPE_BOOL
	bool GetRtdMeasurementEnabled();


	// TYPE_FLOAT
	void SetRtdCallendarVanDusenR0( float value);

	// TYPE_FLOAT
	float GetRtdCallendarVanDusenR0();


	// TYPE_FLOAT
	void SetRtdCallendarVanDusenA( float value);

	// TYPE_FLOAT
	float GetRtdCallendarVanDusenA();


	// TYPE_FLOAT
	void SetRtdCallendarVanDusenB( float value);

	// TYPE_FLOAT
	float GetRtdCallendarVanDusenB();


	// TYPE_FLOAT
	void SetTempSensErrorLimitHBridge( float value);

	// TYPE_FLOAT
	float GetTempSensErrorLimitHBridge();


	// TYPE_FLOAT
	void SetTempSensHysteresisHBridge( float value);

	// TYPE_FLOAT
	float GetTempSensHysteresisHBridge();


	// TYPE_FLOAT
	void SetTempSensErrorLimitVadjReg( float value);

	// TYPE_FLOAT
	float GetTempSensErrorLimitVadjReg();


	// TYPE_FLOAT
	void SetTempSensHysteresisVadjReg( float value);

	// TYPE_FLOAT
	float GetTempSensHysteresisVadjReg();


	// TYPE_FLOAT
	void SetMcuTemperature_LoPassDecay( float value);

	// TYPE_FLOAT
	float GetMcuTemperature_LoPassDecay();


	// TYPE_UINT32
	void SetPowerLevel_AverageWindow( uint value);

	// TYPE_UINT32
	uint GetPowerLevel_AverageWindow();


	// TYPE_FLOAT
	void SetWaterPressure_LoPassDecay( float value);

	// TYPE_FLOAT
	float GetWaterPressure_LoPassDecay();


	// TYPE_FLOAT
	void SetWaterLevel_LoPassDecay( float value);

	// TYPE_FLOAT
	float GetWaterLevel_LoPassDecay();


	// TYPE_FLOAT
	void SetWaterTemperature_InlierRange( float value);

	// TYPE_FLOAT
	float GetWaterTemperature_InlierRange();


	// TYPE_UINT32
	void SetWaterTemperature_OutlierAcceptCount( uint value);

	// TYPE_UINT32
	uint GetWaterTemperature_OutlierAcceptCount();


	// TYPE_UINT32
	void SetWaterTemperature_OutlierAcceptTime( uint value);

	// TYPE_UINT32
	uint GetWaterTemperature_OutlierAcceptTime();


	// TYPE_UINT32
	void SetWaterTemperature_ValueFreshDuration( uint value);

	// TYPE_UINT32
	uint GetWaterTemperature_ValueFreshDuration();


	// TYPE_FLOAT
	void SetPressureFloor_CircPumpOff( float value);

	// TYPE_FLOAT
	float GetPressureFloor_CircPumpOff();


	// TYPE_UINT32
	void SetPressureFloor_CircPumpOff_Config( uint value);

	// TYPE_UINT32
	uint GetPressureFloor_CircPumpOff_Config();


	// TYPE_FLOAT
	void SetUnexpectedWaterLevelChangeThreshold( float value);

	// TYPE_FLOAT
	float GetUnexpectedWaterLevelChangeThreshold();


	// TYPE_BOOL
	void SetThrmCtrlPidEnabled( bool value);

	// TYPE_BOOL
	bool GetThrmCtrlPidEnabled();


	// TYPE_FLOAT
	void SetThrmCtrlPidGainProportionalCool( float value);

	// TYPE_FLOAT
	float GetThrmCtrlPidGainProportionalCool();


	// TYPE_FLOAT
	void SetThrmCtrlPidGainIntegralCool( float value);

	// TYPE_FLOAT
	float GetThrmCtrlPidGainIntegralCool();


	// TYPE_FLOAT
	void SetThrmCtrlPidGainDerivativeCool( float value);

	// TYPE_FLOAT
	float GetThrmCtrlPidGainDerivativeCool();


	// TYPE_FLOAT
	void SetThrmCtrlPidIntegralRangeCnstrFactor( float value);

	// TYPE_FLOAT
	float GetThrmCtrlPidIntegralRangeCnstrFactor();


	// TYPE_FLOAT
	void SetThrmCtrlPidDerivativeLoPassDecay( float value);

	// TYPE_FLOAT
	float GetThrmCtrlPidDerivativeLoPassDecay();


	// TYPE_FLOAT
	void SetThrmCtrlPidGainProportionalHeat( float value);

	// TYPE_FLOAT
	float GetThrmCtrlPidGainProportionalHeat();


	// TYPE_FLOAT
	void SetThrmCtrlPidGainIntegralHeat( float value);

	// TYPE_FLOAT
	float GetThrmCtrlPidGainIntegralHeat();


	// TYPE_FLOAT
	void SetThrmCtrlPidGainDerivativeHeat( float value);

	// TYPE_FLOAT
	float GetThrmCtrlPidGainDerivativeHeat();


	// TYPE_FLOAT
	void SetThrmCtrlPidProcessTempControlledMin( float value);

	// TYPE_FLOAT
	float GetThrmCtrlPidProcessTempControlledMin();


	// TYPE_FLOAT
	void SetThrmCtrlPidProcessTempControlledMax( float value);

	// TYPE_FLOAT
	float GetThrmCtrlPidProcessTempControlledMax();


	// TYPE_FLOAT
	void SetVoltageMonitor_p48V_CriticalLow( float value);

	// TYPE_FLOAT
	float GetVoltageMonitor_p48V_CriticalLow();


	// TYPE_FLOAT
	void SetVoltageMonitor_p48V_ErrLimitLow( float value);

	// TYPE_FLOAT
	float GetVoltageMonitor_p48V_ErrLimitLow();


	// TYPE_FLOAT
	void SetVoltageMonitor_p48V_ErrLimitHigh( float value);

	// TYPE_FLOAT
	float GetVoltageMonitor_p48V_ErrLimitHigh();


	// TYPE_FLOAT
	void SetVoltageMonitor_p24V_ErrLimitLow( float value);

	// TYPE_FLOAT
	float GetVoltageMonitor_p24V_ErrLimitLow();


	// TYPE_FLOAT
	void SetVoltageMonitor_p24V_ErrLimitHigh( float value);

	// TYPE_FLOAT
	float GetVoltageMonitor_p24V_ErrLimitHigh();


	// TYPE_FLOAT
	void SetVoltageMonitor_p12V_ErrLimitLow( float value);

	// TYPE_FLOAT
	float GetVoltageMonitor_p12V_ErrLimitLow();


	// TYPE_FLOAT
	void SetVoltageMonitor_p12V_ErrLimitHigh( float value);

	// TYPE_FLOAT
	float GetVoltageMonitor_p12V_ErrLimitHigh();


	// TYPE_FLOAT
	void SetVoltageMonitor_p5V_ErrLimitLow( float value);

	// TYPE_FLOAT
	float GetVoltageMonitor_p5V_ErrLimitLow();


	// TYPE_FLOAT
	void SetVoltageMonitor_p5V_ErrLimitHigh( float value);

	// TYPE_FLOAT
	float GetVoltageMonitor_p5V_ErrLimitHigh();


	// TYPE_FLOAT
	void SetVoltageMonitor_n5V_ErrLimitLow( float value);

	// TYPE_FLOAT
	float GetVoltageMonitor_n5V_ErrLimitLow();


	// TYPE_FLOAT
	void SetVoltageMonitor_n5V_ErrLimitHigh( float value);

	// TYPE_FLOAT
	float GetVoltageMonitor_n5V_ErrLimitHigh();


	// TYPE_FLOAT
	void SetVoltageMonitor_n12V_ErrLimitLow( float value);

	// TYPE_FLOAT
	float GetVoltageMonitor_n12V_ErrLimitLow();


	// TYPE_FLOAT
	void SetVoltageMonitor_n12V_ErrLimitHigh( float value);

	// TYPE_FLOAT
	float GetVoltageMonitor_n12V_ErrLimitHigh();


	// TYPE_FLOAT
	void SetBatteryVoltage_ErrLimitLow( float value);

	// TYPE_FLOAT
	float GetBatteryVoltage_ErrLimitLow();


	// TYPE_FLOAT
	void SetMcuTemperature_ErrLimitHigh( float value);

	// TYPE_FLOAT
	float GetMcuTemperature_ErrLimitHigh();


	// TYPE_FLOAT
	void SetHseLseNormRatio_ErrDeviationPctMax( float value);

	// TYPE_FLOAT
	float GetHseLseNormRatio_ErrDeviationPctMax();


	// TYPE_FLOAT
	void SetHseLseNormRatio_ErrDeviationPctLax( float value);

	// TYPE_FLOAT
	float GetHseLseNormRatio_ErrDeviationPctLax();


	// TYPE_UINT32
	void SetHseLseNormRatio_ErrConsecBeforeErr( uint value);

	// TYPE_UINT32
	uint GetHseLseNormRatio_ErrConsecBeforeErr();


	// TYPE_FLOAT
	void SetHumidity_ErrLimitHigh( float value);

	// TYPE_FLOAT
	float GetHumidity_ErrLimitHigh();


	// TYPE_FLOAT
	void SetWaterPressure_ErrLimitLow( float value);

	// TYPE_FLOAT
	float GetWaterPressure_ErrLimitLow();


	// TYPE_FLOAT
	void SetWaterPressure_ErrLimitHigh( float value);

	// TYPE_FLOAT
	float GetWaterPressure_ErrLimitHigh();


	// TYPE_UINT32
	void SetWaterPressure_ErrLowDelay( uint value);

	// TYPE_UINT32
	uint GetWaterPressure_ErrLowDelay();


	// TYPE_FLOAT
	void SetWaterLevel_ErrLimitLow( float value);

	// TYPE_FLOAT
	float GetWaterLevel_ErrLimitLow();


	// TYPE_FLOAT
	void SetWaterLevel_ErrLimitHigh( float value);

	// TYPE_FLOAT
	float GetWaterLevel_ErrLimitHigh();


	// TYPE_UINT32
	void SetWaterLevel_ErrHighConsecCount( uint value);

	// TYPE_UINT32
	uint GetWaterLevel_ErrHighConsecCount();


	// TYPE_UINT32
	void SetWaterLevel_ErrLowConsecCount( uint value);

	// TYPE_UINT32
	uint GetWaterLevel_ErrLowConsecCount();


	// TYPE_FLOAT
	void SetWaterTemperature_ErrLimitLow( float value);

	// TYPE_FLOAT
	float GetWaterTemperature_ErrLimitLow();


	// TYPE_FLOAT
	void SetWaterTemperature_ErrLimitHigh( float value);

	// TYPE_FLOAT
	float GetWaterTemperature_ErrLimitHigh();


	// TYPE_FLOAT
	void SetWaterTempCtrlUnreg_ErrDeviationLow( float value);

	// TYPE_FLOAT
	float GetWaterTempCtrlUnreg_ErrDeviationLow();


	// TYPE_FLOAT
	void SetWaterTempCtrlUnreg_ErrDeviationHigh( float value);

	// TYPE_FLOAT
	float GetWaterTempCtrlUnreg_ErrDeviationHigh();


	// TYPE_FLOAT
	void SetUvLampCurrent_ErrLimitLow( float value);

	// TYPE_FLOAT
	float GetUvLampCurrent_ErrLimitLow();


	// TYPE_FLOAT
	void SetVadjMeasured_ErrDeviationPctMax( float value);

	// TYPE_FLOAT
	float GetVadjMeasured_ErrDeviationPctMax();


	// TYPE_FLOAT
	void SetVadjMeasured_ErrDeviationAbsMin( float value);

	// TYPE_FLOAT
	float GetVadjMeasured_ErrDeviationAbsMin();


	// TYPE_UINT32
	void SetVadjMeasured_ErrConsecAllowPreErr( uint value);

	// TYPE_UINT32
	uint GetVadjMeasured_ErrConsecAllowPreErr();


	// TYPE_FLOAT
	void SetPwrMeasured_ErrDeviationPctMax( float value);

	// TYPE_FLOAT
	float GetPwrMeasured_ErrDeviationPctMax();


	// TYPE_FLOAT
	void SetPwrMeasured_ErrDeviationAbsMin( float value);

	// TYPE_FLOAT
	float GetPwrMeasured_ErrDeviationAbsMin();


	// TYPE_UINT32
	void SetPwrMeasured_ErrConsecAllowPreErr( uint value);

	// TYPE_UINT32
	uint GetPwrMeasured_ErrConsecAllowPreErr();


	// TYPE_FLOAT
	void SetVadjStats_ErrLimitWarn( float value);

	// TYPE_FLOAT
	float GetVadjStats_ErrLimitWarn();


	// TYPE_FLOAT
	void SetVadjStats_ErrLimitFail( float value);

	// TYPE_FLOAT
	float GetVadjStats_ErrLimitFail();


	// TYPE_FLOAT
	void SetSpeedPump1_ErrDeviationMax( float value);

	// TYPE_FLOAT
	float GetSpeedPump1_ErrDeviationMax();


	// TYPE_FLOAT
	void SetSpeedPump2_ErrDeviationMax( float value);

	// TYPE_FLOAT
	float GetSpeedPump2_ErrDeviationMax();


	// TYPE_FLOAT
	void SetMethodWaterTemp_ErrLimitLow( float value);

	// TYPE_FLOAT
	float GetMethodWaterTemp_ErrLimitLow();


	// TYPE_FLOAT
	void SetMethodWaterTemp_ErrLimitHigh( float value);

	// TYPE_FLOAT
	float GetMethodWaterTemp_ErrLimitHigh();


	// TYPE_UINT32
	void SetControlWaterLevel_ErrWaitTimeFill( uint value);

	// TYPE_UINT32
	uint GetControlWaterLevel_ErrWaitTimeFill();


	// TYPE_UINT32
	void SetControlWaterLevel_ErrWaitTimeEmpty( uint value);

	// TYPE_UINT32
	uint GetControlWaterLevel_ErrWaitTimeEmpty();


	// TYPE_FLOAT
	void SetControlWaterLevel_ErrRateOfChngMin( float value);

	// TYPE_FLOAT
	float GetControlWaterLevel_ErrRateOfChngMin();


	// TYPE_UINT32
	void SetChillerConnect_ErrRetryDelay( uint value);

	// TYPE_UINT32
	uint GetChillerConnect_ErrRetryDelay();


	// TYPE_UINT32
	void SetInhibitionDelay_Pump1( uint value);

	// TYPE_UINT32
	uint GetInhibitionDelay_Pump1();


	// TYPE_UINT32
	void SetInhibitionDelay_Pump2( uint value);

	// TYPE_UINT32
	uint GetInhibitionDelay_Pump2();


	// TYPE_BOOL
	void SetBatteryChargingEnabled( bool value);

	// TYPE_BOOL
	bool GetBatteryChargingEnabled();


	// TYPE_BOOL
	void SetBatteryChargingResistorLow( bool value);

	// TYPE_BOOL
	bool GetBatteryChargingResistorLow();


	// TYPE_FLOAT
	void SetBatteryChargingAutoFastThreshold( float value);

	// TYPE_FLOAT
	float GetBatteryChargingAutoFastThreshold();


	// TYPE_FLOAT
	void SetMethodTemperatureSetpoint( float value);

	// TYPE_FLOAT
	float GetMethodTemperatureSetpoint();


	// TYPE_FLOAT
	void SetChillerSetpointOffset( float value);

	// TYPE_FLOAT
	float GetChillerSetpointOffset();


	// TYPE_BOOL
	void SetChillerTemperatureControlOn( bool value);

	// TYPE_BOOL
	bool GetChillerTemperatureControlOn();


	// TYPE_UINT32
	void SetChillerPumpPwmSetpoint( uint value);

	// TYPE_UINT32
	uint GetChillerPumpPwmSetpoint();


	// TYPE_BOOL
	void SetChillerPumpOn( bool value);

	// TYPE_BOOL
	bool GetChillerPumpOn();


	// TYPE_BOOL
	void SetChillerClearAlarms( bool value);

	// TYPE_BOOL
	bool GetChillerClearAlarms();


	// TYPE_BOOL
	void SetChillerReset( bool value);

	// TYPE_BOOL
	bool GetChillerReset();


	// TYPE_FLOAT
	void SetSpeedSetpointPump1( float value);

	// TYPE_FLOAT
	float GetSpeedSetpointPump1();


	// TYPE_BOOL
	void SetTurnOnPump1( bool value);

	// TYPE_BOOL
	bool GetTurnOnPump1();


	// TYPE_INT32
	void SetOverrideRawDacPump1( int value);

	// TYPE_INT32
	int GetOverrideRawDacPump1();


	// TYPE_FLOAT
	void SetSpeedSetpointPump2( float value);

	// TYPE_FLOAT
	float GetSpeedSetpointPump2();


	// TYPE_BOOL
	void SetTurnOnPump2( bool value);

	// TYPE_BOOL
	bool GetTurnOnPump2();


	// TYPE_INT32
	void SetOverrideRawDacPump2( int value);

	// TYPE_INT32
	int GetOverrideRawDacPump2();


	// TYPE_BOOL
	void SetSupplyValve( bool value);

	// TYPE_BOOL
	bool GetSupplyValve();


	// TYPE_BOOL
	void SetWasteValve( bool value);

	// TYPE_BOOL
	bool GetWasteValve();


	// TYPE_BOOL
	void SetBypassValve( bool value);

	// TYPE_BOOL
	bool GetBypassValve();


	// TYPE_BOOL
	void SetLightControl( bool value);

	// TYPE_BOOL
	bool GetLightControl();


	// TYPE_BOOL
	void SetPressureFloor_CircPumpOff_Updated( bool value);

	// TYPE_BOOL
	bool GetPressureFloor_CircPumpOff_Updated();


	// TYPE_BOOL
	void SetWaterLevelTeachPulse( bool value);

	// TYPE_BOOL
	bool GetWaterLevelTeachPulse();


	// TYPE_BOOL
	void SetMotionSystemReset( bool value);

	// TYPE_BOOL
	bool GetMotionSystemReset();


	// TYPE_BOOL
	void SetDoorButtonPower( bool value);

	// TYPE_BOOL
	bool GetDoorButtonPower();


	// TYPE_UINT32
	void SetBoardFanMode( uint value);

	// TYPE_UINT32
	uint GetBoardFanMode();


	// TYPE_BOOL
	void SetUvControlOn( bool value);

	// TYPE_BOOL
	bool GetUvControlOn();


	// TYPE_UINT32
	void SetUvMod_TotalPeriod( uint value);

	// TYPE_UINT32
	uint GetUvMod_TotalPeriod();


	// TYPE_FLOAT
	void SetUvMod_DutyCycleOn( float value);

	// TYPE_FLOAT
	float GetUvMod_DutyCycleOn();


	// TYPE_UINT32
	void SetRfPowerZeroAdj( uint value);

	// TYPE_UINT32
	uint GetRfPowerZeroAdj();


	// TYPE_UINT32
	void SetRfISqrdZeroAdj( uint value);

	// TYPE_UINT32
	uint GetRfISqrdZeroAdj();


	// TYPE_BOOL
	void SetZeroAdjDacsCalibrate( bool value);

	// TYPE_BOOL
	bool GetZeroAdjDacsCalibrate();


	// TYPE_BOOL
	void SetVadjRawZeroImmediate( bool value);

	// TYPE_BOOL
	bool GetVadjRawZeroImmediate();


	// TYPE_FLOAT
	void SetVadjVoltageSetImmediate( float value);

	// TYPE_FLOAT
	float GetVadjVoltageSetImmediate();


	// TYPE_UINT32
	void SetExpansionDacGainA( uint value);

	// TYPE_UINT32
	uint GetExpansionDacGainA();


	// TYPE_UINT32
	void SetExpansionDacValueA( uint value);

	// TYPE_UINT32
	uint GetExpansionDacValueA();


	// TYPE_UINT32
	void SetExpansionDacGainB( uint value);

	// TYPE_UINT32
	uint GetExpansionDacGainB();


	// TYPE_UINT32
	void SetExpansionDacValueB( uint value);

	// TYPE_UINT32
	uint GetExpansionDacValueB();


	// TYPE_BOOL
	void SetRfWatchdogClear( bool value);

	// TYPE_BOOL
	bool GetRfWatchdogClear();


	// TYPE_BOOL
	void SetAcousticWatchdogClear( bool value);

	// TYPE_BOOL
	bool GetAcousticWatchdogClear();


	// TYPE_UINT32
	void SetRfWatchdogTime( uint value);

	// TYPE_UINT32
	uint GetRfWatchdogTime();


	// TYPE_BOOL
	void SetRfWatchdogDisableForced( bool value);

	// TYPE_BOOL
	bool GetRfWatchdogDisableForced();


	// TYPE_UINT64
	void SetErrorsWordMaskClear( ulong value);

	// TYPE_UINT64
	ulong GetErrorsWordMaskClear();


	// TYPE_STRING
	string GetEnetPbufAllocationDetails();


	// TYPE_UINT32
	void SetEnetPbufHistogramsControl( uint value);

	// TYPE_UINT32
	uint GetEnetPbufHistogramsControl();

}
}
