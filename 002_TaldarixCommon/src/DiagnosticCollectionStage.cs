/*
 * Stages reported while diagnostic data is gathered, each with lowercase DescriptionAttribute
 * text. Values are implicit: WaitingForUserInput is 0, the nine Collecting_ stages take 1 to 9 in
 * the order listed, and the two end states follow.
 */
using System.ComponentModel;

namespace Taldarix.Common
{
    public enum DiagnosticCollectionStage
    {
        [Description("waiting for user input")]
        WaitingForUserInput,
        [Description("collecting SonoLab configuration data")]
        Collecting_ConfigAndDatabase,
        [Description("collecting history files")]
        Collecting_HistoryFiles,
        [Description("collecting plate and method files")]
        Collecting_PlateAndMethodFiles,
        [Description("collecting board setting files")]
        Collecting_BoardSettingFiles,
        [Description("collecting Windows statistics")]
        Collecting_WindowsStatistics,
        [Description("collection system status")]
        Collecting_SystemStatus,
        [Description("collecting instrument status")]
        Collecting_InstrumentStatus,
        [Description("collecting log files")]
        Collecting_LogFiles,
        [Description("collecting method failure report files")]
        Collecting_MethodFailureReportFiles,
        /// <summary>
        /// Collection_Complete is 10 and Collection_AlreadyCompleted is 11, separating data
        /// finished now from data found already finished.
        /// </summary>
        [Description("collection complete")]
        Collection_Complete,
        [Description("diagnostic data already collected")]
        Collection_AlreadyCompleted
    }
}
