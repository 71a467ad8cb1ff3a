/*
 * Declares the Prism event types through which instrument status, method runs, the remote API,
 * users, history, barcode and RFID scanning, watched files, UI dialogs and cluster settings are
 * announced across the program. In Prism, a publisher and its subscribers find the same event by
 * asking an event aggregator for its type, so each empty class serves only as a key. The generic
 * argument fixes what the publisher passes and what each subscriber receives. The file also
 * declares payload classes: FileChangeEventArg maps file watcher arguments onto FileChangeType,
 * and IsModified groups those kinds.
 */
using Taldarix.Common.History;
using Taldarix.Common.Interfaces;
using Taldarix.Common.UI;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.IO;

namespace Taldarix.Common.Events
{
    /// <summary>
    /// Every class in this run is an empty subclass with no state of its own. Its type tells events
    /// apart, and its generic argument sets the payload type, here a bool.
    /// </summary>
    public class StatusAcousticsConnectedChanged : PubSubEvent<bool> { }
    /// <summary>
    /// A non-generic PubSubEvent carries no payload, so subscribers learn only that it was
    /// published.
    /// </summary>
    public class RetryingAcousticConnection : PubSubEvent { }
    public class StatusTreatmentResultChanged : PubSubEvent<InstrumentTaskResult> { }
    public class StatusAcousticsOnChanged : PubSubEvent<bool> { }
    public class StatusDTREnabledChanged : PubSubEvent<bool> { }
    public class StatusApplyingAFAChanged : PubSubEvent<bool> { }

    public class StatusLightChanged : PubSubEvent<bool> { }
    public class StatusPowerChanged : PubSubEvent<float> { }
    public class StatusHumidityChanged : PubSubEvent<float> { }
    public class StatusDoorOrCoverOpenChanged : PubSubEvent<bool> { }
    public class StatusLightCurtainCrossedChanged : PubSubEvent<bool> { }
    public class StatusStopSwitchPressedChanged : PubSubEvent<bool> { }
    public class StatusPowerBoardErrorChanged : PubSubEvent<bool> { }
    public class StatusCabinetTempHighChanged : PubSubEvent<bool> { }
    public class StatusCabinetTempLowChanged : PubSubEvent<bool> { }
    public class StatusHumidityHighChanged : PubSubEvent<bool> { }
    public class StatusTemperatureFaultChanged : PubSubEvent<bool> { }
    public class StatusUvDetectFaultChanged : PubSubEvent<bool> { }
    public class StatusWaterAdjustTimeoutChanged : PubSubEvent<bool> { }
    public class StatusValveLeakErrorChanged : PubSubEvent<bool> { }
    /// <summary>
    /// The status and error words are passed as raw ulong values; subscribers get the number
    /// itself, not a decoded structure.
    /// </summary>
    public class StatusBoardStatus230Changed : PubSubEvent<ulong> { }
    public class StatusBoardErrors230Changed : PubSubEvent<ulong> { }

    // WaterSection
    public class StatusWaterCirculationPumpChanged : PubSubEvent<bool> { }
    public class StatusWaterDegasPumpChanged : PubSubEvent<bool> { }
    public class StatusWaterDegasPumpSpeedChanged : PubSubEvent<float> { }
    public class StatusWaterOverrideDegasChanged : PubSubEvent<bool> { }
    public class StatusWaterOverrideTempChanged : PubSubEvent<bool> { }
    public class StatusWaterSupplyValveChanged : PubSubEvent<bool> { }
    public class StatusWaterWasteValveChanged : PubSubEvent<bool> { }
    public class StatusWaterBypassValveChanged : PubSubEvent<bool> { }
    public class StatusWaterUVLightChanged : PubSubEvent<bool> { }
    public class StatusWaterTempSetpointChanged : PubSubEvent<float> { }
    public class StatusWaterPressureChanged : PubSubEvent<float> { }
    public class StatusWaterLevelChanged : PubSubEvent<float> { }
    public class StatusWaterTemperatureChanged : PubSubEvent<float> { }
    public class StatusWaterIsDegassedChanged : PubSubEvent<bool> { }
    /// <summary>
    /// The remaining degassing time travels as a TimeSpan, so subscribers receive a duration rather
    /// than a count in some unit.
    /// </summary>
    public class StatusWaterDegasTimeRemainingChanged : PubSubEvent<TimeSpan> { }
    public class StatusWaterTank1FaultChanged : PubSubEvent<bool> { }
    public class StatusWaterTank2FaultChanged : PubSubEvent<bool> { }
    public class StatusWaterLevelHighChanged : PubSubEvent<bool> { }
    public class StatusWaterLevelLowChanged : PubSubEvent<bool> { }
    public class StatusWaterLevelSensorFaultChanged : PubSubEvent<bool> { }
    public class StatusMethodWaterTempHighChanged : PubSubEvent<bool> { }
    public class StatusMethodWaterTempLowChanged : PubSubEvent<bool> { }
    public class StatusWaterPressureHighChanged : PubSubEvent<bool> { }
    public class StatusWaterPressureLowChanged : PubSubEvent<bool> { }
    public class StatusWaterSupplyEmptyChanged : PubSubEvent<bool> { }
    public class StatusWaterWasteFullChanged : PubSubEvent<bool> { }
    public class StatusWaterTempControlOnChanged : PubSubEvent<bool> { }

    // ChillerSection
    public class StatusConnectedToChillerChanged : PubSubEvent<bool> { }
    public class StatusExtChillerErrorChanged : PubSubEvent<bool> { }
    public class StatusChiller230FaultsChanged : PubSubEvent<ulong> { }
    public class StatusChiller230StatusChanged : PubSubEvent<ulong> { }
    /// <summary>
    /// Unlike the two chiller events above, which pass raw ulong values, this one passes a
    /// Chiller220StatusFlags value.
    /// </summary>
    public class StatusChiller220StatusChanged : PubSubEvent<Chiller220StatusFlags> { }
    public class StatusHWTemperatureControlChanged : PubSubEvent<bool> { }
    public class StatusUVLightChanged : PubSubEvent<bool> { }

    public class StatusWaterFlowStateChanged : PubSubEvent<WaterFlowState> { }
    public class StatusWaterLevelStatusChanged : PubSubEvent<InstrumentTaskStatus> { }
    public class StatusWaterLevelResultChanged : PubSubEvent<InstrumentTaskResult> { }
    public class StatusWaterLevelTaskChanged : PubSubEvent<WaterTask> { }
    /// <summary>
    /// This event carries a ManualFillRequirements object, whereas the satisfied and aborted events
    /// below carry a bool or nothing.
    /// </summary>
    public class StatusWaterManualFillRequired : PubSubEvent<ManualFillRequirements> { }
    public class StatusWaterManualFillSatisfied : PubSubEvent<bool> { }
    public class StatusWaterManualFillAborted : PubSubEvent { }
    public class StatusWaterFlowControlOnChanged : PubSubEvent<bool> { }
    public class StatusWaterLevelLegacyChanged : PubSubEvent<bool> { }
    public class StatusWaterLevelAdjustedInMethod : PubSubEvent { }
    public class StatusWaterAdjustmentFailed : PubSubEvent { }
    public class StatusCriticalCoolantFlowError : PubSubEvent<String> { }
    public class StatusChillerRTDError : PubSubEvent { }

    // MotionSection
    public class StatusMotionConnectedChanged : PubSubEvent<MotionConnectionState> { }
    public class StatusHomedChanged : PubSubEvent<bool> { }
    public class StatusMotorDisabledChanged : PubSubEvent<bool> { }
    public class StatusMovingChanged : PubSubEvent<bool> { }
    public class StatusAtomicMovingChanged : PubSubEvent<bool> { }
    public class StatusDitheringChanged : PubSubEvent<bool> { }
    /// <summary>
    /// The coordinate is passed by reference, so every subscriber receives the same ICoordinate
    /// object that the publisher handed over.
    /// </summary>
    public class StatusPositionChanged : PubSubEvent<ICoordinate> { }
    public class StatusEncoderPositionChanged : PubSubEvent<ICoordinate> { }
    public class StatusMotionFaultChanged : PubSubEvent<bool> { }
    public class StatusDitherFaultChanged : PubSubEvent<bool> { }
    public class StatusEncoderStatesChanged : PubSubEvent<EncoderStates> { }
    public class StatusEncodersInstalledChanged : PubSubEvent { }
    public class StatusInvalidEncoderPositionIgnored : PubSubEvent { }
    /// <summary>
    /// Each of these list payloads is a single list object passed to every subscriber. A subscriber
    /// that adds to or removes from it changes what later subscribers see.
    /// </summary>
    public class StatusMotionAxisStateChanged : PubSubEvent<List<DataRecordAxisSwitchStates>> { }
    public class StatusMotionStopCodeChanged : PubSubEvent<List<StopCode>> { }
    public class StatusMotionLimitStateChanged : PubSubEvent<List<LimitState>> { }
    public class StatusMotionSoftLimitStateChanged : PubSubEvent { }
    public class StatusHomingInProgress : PubSubEvent<bool> { }
    public class StatusMotionStopped : PubSubEvent<bool> { }
    public class StatusMotionLocalReconnectFailed : PubSubEvent { }
    public class StatusMotionLoadPositionChanged : PubSubEvent { }
    public class StatusCriticalMotionError : PubSubEvent<String> { }

    // MethodManager
    public class MethodBeginNiblet : PubSubEvent<INiblet> { }
    public class MethodEndNiblet : PubSubEvent<INiblet> { }
    public class MethodStateChanged : PubSubEvent<MethodState> { }
    public class MethodCurrentMethodChanged : PubSubEvent<IMethod> { }
    public class MethodValidationResultChanged : PubSubEvent<MethodValidationResult> { }
    public class MethodElapsedTime : PubSubEvent<float> { }
    public class MethodErrorMessageChanged : PubSubEvent<String> { }
    /// <summary>
    /// The remaining run time is published as a plain long.
    /// </summary>
    public class MethodRemainingRunTimeChanged : PubSubEvent<long> { }
    public class MethodWaterStabilizationTimeChanged : PubSubEvent<TimeSpan> { }
    public class PositionRestrictionsChanged : PubSubEvent<String> { }
    public class MethodDeleted : PubSubEvent<String> { }
    /// <summary>
    /// The payload is the MethodState to which the post-run wait applies.
    /// </summary>
    public class WaitForPostRunActionsDone : PubSubEvent<MethodState> { }

    /// <summary>
    /// Indicates if consumable based method selection is turned on
    /// </summary>
    public class MethodConsumableBasedMethodSelectionChanged : PubSubEvent<Boolean> { }

    /// <summary>
    /// Argument sent with the method selection event
    /// </summary>
    public class MethodSelectionEventArg
    {
        /// <summary>
        /// The setter is private and the class declares no constructor, so only members of this
        /// class can assign this value. IsMethodSelected, by contrast, can be set by any holder of
        /// the object.
        /// </summary>
        public string ConsumablePartNumber { get; private set; }
        public bool IsMethodSelected { get; set; }
    }

    /// <summary>
    /// All three flags are plain auto-properties, so a new instance starts with every flag false
    /// until the publisher sets it.
    /// </summary>
    public class TreatmentOutputOutOfRangeEventArg
    {
        public bool LaunchedFromAPI { get; set; }
        public bool DelayedPause { get; set; }
        public bool PowerTooHigh { get; set; }
    }

    public class TreatmentOutputOutOfRange : PubSubEvent<TreatmentOutputOutOfRangeEventArg> { }

    /// <summary>
    /// Tag defaults to null and CancelMethod to false. Because the object is shared with
    /// subscribers, a value a subscriber sets on it stays on the same instance the publisher holds.
    /// </summary>
    public class PlateExpirationEventArg
    {
        public IRFIDTag Tag { get; set; }
        public bool LaunchedFromAPI { get; set; }
        public bool CancelMethod { get; set; }
    }

    public class PlateExpired : PubSubEvent<PlateExpirationEventArg> { }

    public class CommandFaultDuringTreatment : PubSubEvent { }

    // ApiRunner
    public class RemoteApiIsRunningChanged : PubSubEvent<bool> { }
    public class RemoteApiIsConnectedChanged : PubSubEvent<bool> { }
    public class RemoteApiIPChanged : PubSubEvent<string> { }
    public class RemoteApiPortChanged : PubSubEvent<ushort> { }

    public class UserCurrentUserChanged : PubSubEvent<User> { }
    public class LoginRequiredChanged : PubSubEvent<bool> { }

    public class ScheduleIsEnabledChanged : PubSubEvent<bool> { }
    public class PeriodicFillIsEnabledChanged : PubSubEvent<bool> { }

    // HistoryManager
    public class HistorySelectionChanged : PubSubEvent<HistorySelection> { }
    public class HistoryStarted : PubSubEvent<bool> { }
    public class HistoryDone : PubSubEvent<bool> { }
    /// <summary>
    /// Progress is reported as a long passed as it stands; its scale is whatever the publisher
    /// uses.
    /// </summary>
    public class LoadHistoryFilesProgress : PubSubEvent<long> { }
    public class LoadHistoryFilesDone : PubSubEvent { }

    public class StatusIsBarcodingOnChanged : PubSubEvent<bool> { }
    public class IsBarcodingSupportedChanged : PubSubEvent<bool> { }
    public class StatusScannedBarcodesChanged : PubSubEvent<List<ScannedBarcode>> { }

    // RFIDManager
    public class HandheldRFIDIsSupportedChanged : PubSubEvent<bool> { }
    public class StatusHandheldRFIDDetectedChanged : PubSubEvent<bool> { }
    public class StatusHandheldRFIDConnectedChanged : PubSubEvent<bool> { }
    public class HandheldRFIDCommandResultEvent : PubSubEvent<bool> { }
    public class UseHandheldRFIDSelectionChanged : PubSubEvent<bool> { }
    public class HandheldScanningStateChanged : PubSubEvent<HandheldScanningState> { }
    public class HandheldRFIDCapturedChanged : PubSubEvent<bool> { }
    public class HandheldRFIDAvailableChanged : PubSubEvent<bool> { }
    public class HandheldRFIDInitializing : PubSubEvent<bool> { }

    public class StatusRFIDConnectedChanged : PubSubEvent<bool> { }
    public class StatusRFIDHostIsDownChanged : PubSubEvent<bool> { }
    public class StatusScannedTagsChanged : PubSubEvent<List<IScannedTag>> { }

    public class StatusCriticalErrorChanged : PubSubEvent<bool> { }
    public class StatusRestartRequested : PubSubEvent<bool> { }
    
    /// <summary>
    /// Converts a FileSystemEventArgs into a small, settable record that can be batched into the
    /// list carried by MethodOrPlateDefFilesChanged.
    /// </summary>
    public class FileChangeEventArg
    {
        public FileChangeEventArg (FileSystemEventArgs e)
        {
            // The as cast yields null for anything that is not a RenamedEventArgs. For a rename,
            // the old full path is kept and the new path is dropped. For example, renaming a.xml
            // to b.xml stores the path ending in a.xml.
            RenamedEventArgs renamedEventArgs = e as RenamedEventArgs;
            FilePath = renamedEventArgs != null ? renamedEventArgs.OldFullPath : e.FullPath;

            // None is assigned first so that any ChangeType value not matched below stays None. An
            // example is a combined flag value such as WatcherChangeTypes.All, which equals no
            // single case.
            ChangeType = FileChangeType.None;
            switch (e.ChangeType)
            {
                case WatcherChangeTypes.Created: ChangeType = FileChangeType.Created; break;
                case WatcherChangeTypes.Deleted: ChangeType = FileChangeType.Deleted; break;
                case WatcherChangeTypes.Changed: ChangeType = FileChangeType.Changed; break;
                case WatcherChangeTypes.Renamed: ChangeType = FileChangeType.Renamed; break;
            }
        }
        /// <summary>
        /// Both properties stay settable after construction, so a holder can overwrite the values
        /// the constructor derived.
        /// </summary>
        public string FilePath { get; set; }
        public FileChangeType ChangeType { get; set; }
        public override string ToString ()
        {
            // For a deleted file, this produces "ChangeType: Deleted, FilePath: " followed by the
            // stored path.
            return $"ChangeType: {ChangeType}, FilePath: {FilePath}";
        }
    }
    /// <summary>
    /// The payload is a list, so one publish can report several file changes at once.
    /// </summary>
    public class MethodOrPlateDefFilesChanged : PubSubEvent<List<FileChangeEventArg>> { }
    /// <summary>
    /// None is first and therefore has the value zero, which is also the default of an unassigned
    /// FileChangeType.
    /// </summary>
    public enum FileChangeType { None, Created, Deleted, Changed, Renamed }
    public static class FileChangeTypeExtensionMethods
    {
    /// <summary>
    /// Returns true for Changed, Deleted and Renamed, and false for Created and None. Since a
    /// rename stores the old path, a Renamed entry marks that old path as no longer holding the
    /// same file.
    /// </summary>
    public static bool IsModified(this FileChangeType fileChangeType)
    {
        return fileChangeType == FileChangeType.Changed || fileChangeType == FileChangeType.Deleted || fileChangeType == FileChangeType.Renamed;
    }
    }
    public class ActivityStateChanged : PubSubEvent<ActivityState> { }

    /// <summary>
    /// Subscribers can set Cancel on the shared CancelEventArg. With Prism's default
    /// PublisherThread option, subscribers run inside Publish, so the publisher can read Cancel
    /// once Publish returns.
    /// </summary>
    public class CanLogout : PubSubEvent<CancelEventArg> { }
    public class BeforeShowDialog : PubSubEvent<IDialogViewModel> { }

    public class OnscreenKeyboardInputChanged : PubSubEvent<OnscreenKeyboardStatusEventArgs> { }
    public class OnscreenKeyboardCloseRequested : PubSubEvent { }

    public class InstrumentTypeChanged : PubSubEvent<InstrumentType> { }

    public class MessageChanged : PubSubEvent<string> { }
    public class SubstateChanged : PubSubEvent<InstrumentSubState> { }
    public class StartupMessageChanged : PubSubEvent<string> { }

    public class ManFieldSetupChanged : PubSubEvent { }
    public class BoardSettingsChanged : PubSubEvent { }
    public class ConfigurationChanged : PubSubEvent { }

    public class CheckPlateSoftwareVersion : PubSubEvent<CheckPlateSoftwareVersionArg> { }

    public class CursorChanged : PubSubEvent<string> { }

    public class ConnectedToInvalidInstrument : PubSubEvent<bool> { }

    /// <summary>
    /// The payload pairs the dialog view model with a Result that a subscriber can fill in for the
    /// publisher to read.
    /// </summary>
    public class NonUIShowDialog : PubSubEvent<NonUIShowDialogArg> { }

    public class ClusterInstrumentsChanged : PubSubEvent { }
    public class ClusterModeChanged : PubSubEvent<bool> { }
    public class ClusterInstrumentMessageChanged : PubSubEvent<string> { }

    public class ClusterInstrumentScheduleChanged : PubSubEvent { }
    public class CheckUseClusterSettings : PubSubEvent<CheckUseClusterSettingsArg> { }

    public class ConfigFileSettingsChanged : PubSubEvent { }
    public class StatusPowerDisplayChanged : PubSubEvent { }
    public class ConsumableUsageLimitsEnabledChanged : PubSubEvent<bool> { }
}

namespace Taldarix.Common
{
/// <summary>
/// The explicit initialiser repeats the bool default of false, so the check is off unless the
/// creator sets it.
/// </summary>
public class CheckPlateSoftwareVersionArg
{
    public bool CheckPlateSoftwareVersion { get; set; } = false;
}

/// <summary>
/// Carries a database key together with a cluster instrument name for CheckUseClusterSettings
/// subscribers.
/// </summary>
public class CheckUseClusterSettingsArg
{
    public Database.DatabaseKey DatabaseKey { get; set; }
    public string ClusterInstrumentName { get; set; }
}

/// <summary>
/// Cancel starts false. Any subscriber may set it, and a later subscriber can set it back, so the
/// last assignment before the publisher reads it decides the outcome.
/// </summary>
public class CancelEventArg
{
    public bool Cancel { get; set; }
}

public class NonUIShowDialogArg
{
    public IDialogViewModel ViewModel { get; set; }
    /// <summary>
    /// Result starts as true, so if no subscriber changes it, the publisher reads true. Being
    /// nullable, it can also hold null as a third value.
    /// </summary>
    public bool? Result { get; set; } = true;
}
}
