using Taldarix.Common.Interfaces;

namespace Taldarix.Common.Database;

public enum DatabaseKey
{
    DatabaseKey_UnitTest_Value,

    [DiagnosticData(true)]
    LastSonoLabStartTime,

    [DiagnosticData(true)]
    LastSuccessfulHomingTime,

    LastWaterLevelChangeDateTime,

    [DiagnosticData(true)]
    HandheldRFIDIsSupported,

    [DiagnosticData(true)]
    UseHandheldRFID,

    HandheldRFID_SerialPort,

    [DiagnosticData(true)]
    BarcodingIsOn,

    Users,

    Schedule,

    ScheduleIsEnabled,

    UseCommonSchedule,

    LastScheduleReadyDateTime,

    LastScheduleOffDateTime,

    PeriodicFillIsEnabled,

    PeriodicFillInterval,

    LastTargetInstrumentSelected,

    LoginRequired,

    RemindToArchiveEvery,

    NextArchiveReminderDueDate,

    SonoLabEnabled,

    BoardSettingsFailures,

    StartupWaterBehavior,

    MoveToLoadAtMethodEnd,

    LastMethodLoaded,

    LastMethodViewed,

    ClusterModeOn,

    ClusterInstruments, // new app setting iteratively replaces ClusterInstrumentNames, ClusterInstrumentIPAddresses, ClusterInstrumentPortNumbers

    ExportFilePath,

    ImportFilePath,

    ConsumableUsageCounts, //currently per instrument (but could be made clusterwide via KeyValueTable.Default if desired)

    PMVisits, // count of PM visits

    NextPMVisitDate,

    LastPMReminderDate,

    SkipRemainingPMReminders,

    [DiagnosticData(true)]
    NumRFIDReadsAtAlternatePosition,

    DefaultPathForCustomParametersDatabase, // directory not filename

    Default230ParametersExportPath, // entire csv filename

    CapturedHandheldRFID, //in the context of a pattern plate. We need to confirm that the RFID is scanned for those plates, too.

    LastInstrumentTypeRun, //Used to support the forced presentation of a method after switching between two instrument geometries

    PowerDisplay,

    SonoLabDeletedSessions,

    SonoLabPlateHistory,

    Methods
}
