/*
 * Declares the contract a view model offers for handheld RFID scanning, along with two enums: the
 * ManField tabs and the action a retry/capture/release command can stand for. The interface pairs
 * read-only display state such as brushes, tooltips and scan counts with two commands and four
 * methods, and defines no behavior itself.
 */
using System;
using Prism.Commands;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public interface IHandheldRFIDViewModel
    {
        bool ConnectionNeeded { get; }
        bool CanDisplayRescanButtonText { get; }
        bool CanDisplayScanButtonText { get; }
        bool CanScanTags { get; }
        string ConsumableScanLevel { get; }
        bool DisplayHandheldRFIDSelection { get; }
        string HandheldDetectedTooltip { get; set; }
        System.Windows.Media.Brush HandheldIconBrush { get; }
        string HandheldRFIDSelectionTooltip { get; }
        string RetryOrCaptureOrReleaseButtonTooltip { get; }
        bool IsHandheldCommandButtonDisplayed { get; }
        bool IsHandheldRFIDSupported { get; }
        int NumberOfRFIDsScanned { get; }
        string NumberOfRFIDsScannedText { get; }
        System.Windows.Media.Brush NumScannedBackgroundColor { get; }
        System.Windows.Media.Brush NumScannedForegroundColor { get; }
        DelegateCommand RetryOrCaptureOrReleaseCommand { get; }
        DelegateCommand ReviewUntreatedPositionsCommand { get; }
        bool TagsHaveBeenScanned { get; }
        bool UseHandheldRFID { get; set; }
        bool UserCanToggleUseHandheldSelection { get; }
        bool UsingHandheldRFIDAndConnected { get; }

        void ActivateView();
        /// <summary>
        /// Positions pass as plain strings both here and in ScanTags, and the interface fixes no
        /// format for them.
        /// </summary>
        string GetUnskippedPositions();
        void ResetScannedTags();
        void ScanTags(string positionRestrictions);
    }
    
    public enum ManFieldTabs
    {
        Setup,
        Motion,
        RFID,
        HandheldRFID,
        Water,
        Motors,
        Scripting,
        Downholder,
        Service,
        InstrumentHistory
    }

    /// <summary>
    /// Having no access modifier, this enum is internal and is visible only within this assembly.
    /// </summary>
    enum RetryCaptureReleaseCmd
    {
        /// <summary>
        /// With this member set to -1, the rest count on from 0: RetryConnection is 0, CaptureHH 1,
        /// ReleaseHH 2 and UnavailableHH 3.
        /// </summary>
        Undetermined = -1,
        RetryConnection,
        CaptureHH,
        ReleaseHH,
        UnavailableHH
    }
}
