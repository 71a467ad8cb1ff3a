/*
 * Holds the details of a failed method run and writes them out as a plain-text failure report. The
 * constructor copies every value into settable properties. CreateMethodFailureReport then picks
 * the log folder, builds the report text line by line, appends it to a file and keeps that file's
 * path in ReportFileName.
 */
using System;
using System.IO;
using Unity;
using Taldarix.Common;
using Taldarix.Common.FileSystem;
using Taldarix.Common.Interfaces;
using File = System.IO.File;

namespace Taldarix.SonoLab.MethodManager
{
    public class MethodFailureInfo : IMethodFailureInfo
    {
        public SystemFailureErrorCodes ID { get; set; }
        public SystemFailureType Type { get; set; }
        public string Description { get; set; }
        public string DisplayDescription { get; set; }
        public string MethodName { get; set; }
        public string PlateName { get; set; }
        public INiblet FailedNiblet { get; set; }
        public MethodState FailedState { get; set; }
        public bool TreatmentApplied { get; set; }
        public ulong BoardErrors { get; set; }
        public ulong BoardStatus { get; set; }
        public string Instrument { get; set; }
        public string ExceptionMessage { get; set; }
        /// <summary>
        /// Null until CreateMethodFailureReport has run; after that, it holds the path of the last
        /// report written.
        /// </summary>
        public string ReportFileName { get; private set; }

        public MethodFailureInfo(
            SystemFailureErrorCodes id,
            SystemFailureType type,
            string description,
            string displayDescription,
            string methodName,
            string plateName,
            INiblet failedNiblet,
            MethodState failedState,
            bool treatmentApplied,
            ulong boardErrors,
            ulong boardStatus,
            string instrument,
            string exceptionMessage = null)
        {
            ID = id;
            Type = type;
            Description = description;
            DisplayDescription = displayDescription;
            MethodName = methodName;
            PlateName = plateName;
            FailedNiblet = failedNiblet;
            FailedState = failedState;
            TreatmentApplied = treatmentApplied;
            BoardErrors = boardErrors;
            BoardStatus = boardStatus;
            Instrument = instrument;
            ExceptionMessage = exceptionMessage;
        }

        public string CreateMethodFailureReport(string parameters = null)
        {
            string methodFailureLogDir = Standards.Instance.SonoLab10MethodFailureLogsDirectory;
            // On a cluster instrument, the report goes under the logs directory in a folder named
            // after the cluster instrument. Only the last folder name of the standard failure-log
            // path is reused, so a failure-log path ending in Failures becomes logs directory,
            // then cluster name, then Failures.
            if (InstrumentConfiguration.IsClusterInstrument)
            {
                var logDirName = new DirectoryInfo(Standards.Instance.SonoLab10MethodFailureLogsDirectory).Name;
                methodFailureLogDir = Path.Combine(Standards.Instance.SonoLab10LogsDirectory,
                    InstrumentConfiguration.ClusterInstrumentName);
                methodFailureLogDir = Path.Combine(methodFailureLogDir, logDirName);
            }

            FileSystemHelpers.EnsureFolder(methodFailureLogDir);
            // The timestamp only goes down to the minute, so two failures of the same method
            // within one minute get the same file name, and AppendAllText adds the second report
            // after the first.
            string errorTime = $"{DateTime.Now:MM_dd_yyyy-HH-mm}";

            string fileNamePath = Path.Combine(methodFailureLogDir,
                MethodName + "_Failure_Report_" + errorTime + ".txt");

            var report = "SonoLab Version: " + Standards.Instance.ApplicationVersionFull;
            report += "\nInstrument: " + Instrument;
            report += "\nMethod Name: " + MethodName;
            report += "\nPlate Name: " + PlateName;
            report += "\nTime: " + errorTime;
            // The enum is cast to int so the report shows the numeric error code rather than the
            // member name.
            report += $"\nError Code: {(int) ID}";
            report += "\n\nError: " + Type.ToDescription() + ".";
            report += "\n\nDetails: " + Description;
            report += $"\nMethodState when failed: {FailedState}";
            // A null niblet means the failure happened before any method step ran.
            var statusMsg = FailedNiblet == null ? "Failed before running method steps" : FailedNiblet.Name;
            report += "\nNiblet when failed: " + statusMsg;
            var treatmentApplied = TreatmentApplied ?
                "Acoustic treatment has been applied to the plate" :
                "Acoustic treatment was not yet applied to the plate";
            report += "\n" + treatmentApplied;

            // Board words are written in uppercase hexadecimal, so a status of 255 appears as
            // [0xFF].
            report += $"\n\nBoard Status: [0x{BoardStatus:X}]";
            // The instrument status is resolved from the container when the report is written and
            // expands the board error bits into readable text.
            var instrumentStatus = UnityContainerSingleton.Instance.Resolve<IInstrumentStatus>();
            report += $"\nBoard Errors: [0x{BoardErrors:X}]\n{instrumentStatus.GetDetailedBoardErrors(BoardErrors)}";
            report += "\n\nException Message: " + ExceptionMessage;

            // Extra parameters, when given, are added at the end after a ===== separator.
            if (!string.IsNullOrEmpty(parameters))
            {
                report += "\n===== ";
                report += parameters;
            }
            File.AppendAllText(fileNamePath, report);
            // The assignment expression stores the path and returns it in one step.
            return ReportFileName = fileNamePath;
        }
    }
}
