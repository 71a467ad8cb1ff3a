using System;
using System.IO;
using System.Xml.Serialization;
using Prism.Events;
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.MethodManager;

namespace Taldarix.SonoLab.History
{
    /// <summary>
    /// Writes the summary (MethodRunSummary as XML) of a method run into its history folder: as the method starts and
    /// again, complete, as it ends. HistoryDataService reads it back (LoadSummaryData).
    /// </summary>
    public class MethodRunSummaryFileWriter : BaseFileWriter, IMethodRunSummaryFileWriter
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();
        private readonly IInstrument _instrument;

        private MethodRunSummary _summary;
        private string _filePath;
        private DateTime _afaStartTime;

        public string PathToSummaryForRunningMethod { get; private set; } = string.Empty;

        public MethodRunSummaryFileWriter(IEventAggregator eventAggregator, ICurrentMethodManager currentMethodManager, IMethodRunner methodRunner,
            IInstrumentStatus instrumentStatus, ICurrentUserManager currentUserManager, IInstrument instrument)
            : base(eventAggregator, currentMethodManager, methodRunner, instrumentStatus, currentUserManager)
        {
            _instrument = instrument;
        }

        protected override void OnMethodStarting()
        {
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                string folder = HistoryFolderManager.CreateMethodRunFolder(_methodRunner, Method);
                _filePath = Path.Combine(folder, $"{Standards.Instance.HistorySummaryPrefix}_{MethodStartTime:MM_dd_yyyy-HH-mm-ss}.{Standards.Instance.HistorySummaryExtension}");
                PathToSummaryForRunningMethod = folder;

                _summary = new MethodRunSummary(Method) { WasConverted = true };
                var instrument = _summary.InstrumentSummary;
                instrument.InstrumentModel = _instrument.InstrumentModel;
                instrument.InstrumentSerialNumber = _instrument.InstrumentSerialNumber;
                instrument.ClusterInstrumentName = InstrumentConfiguration.ClusterInstrumentName;
                instrument.ControllerBoardSerialNumber = _instrument.ControllerSerialNumber;
                instrument.ControllerBoardVersion = _instrument.ControllerBoardVersion;
                instrument.ControllerBoardFirmwareVersion = _instrument.ControllerFirmwareVersion;
                instrument.AcousticEfficiency = _instrument.TransducerAcousticEfficiency;
                instrument.TransducerCenterFrequency = _instrument.TransducerCenterFrequency;
                instrument.TransducerImpedance = _instrument.TransducerImpedance;
                instrument.PowerBoardSerialNumber = _instrument.PowerBoardSerialNumber;
                instrument.PowerBoardVersion = _instrument.PowerBoardVersion;
                instrument.PowerBoardFirmwareVersion = _instrument.PowerBoardFirmwareVersion;
                instrument.MotionFirmwareVersion = _instrument.GetMotionFirmwareVersion();
                instrument.StartRampupTimePIP = _instrument.StartRampupTimePIP;
                instrument.StartRampupTimeDF = _instrument.StartRampupTimeDF;

                var details = _summary.MethodRunDetails;
                details.StartTime = MethodStartTime;
                details.UserName = _currentUserManager.CurrentUsername;
                details.UserFirstName = _currentUserManager.CurrentUserFirstName;
                details.UserLastName = _currentUserManager.CurrentUserLastName;
                details.PositionRestrictions = _methodRunner.PositionRestrictions;
                details.StartWaterLevel = _instrumentStatus.CurrentWaterLevel;
                details.StartWaterTemperature = _instrumentStatus.CurrentWaterTemp;
                details.OverrideDegasTime = _instrumentStatus.OverrideDegas;
                details.OverrideTemperature = _instrumentStatus.OverrideTemp;
                if (Plate != null && Plate.UseFrequencyHopping)
                {
                    details.FrequencyHoppingExcursion = _instrument.FreqHoppingExcursion;
                    details.FrequencyHoppingPeriod = _instrument.FreqHoppingPeriod;
                    details.FrequencyHoppingMultiStepped = _instrument.FreqHoppingMultiStepped;
                }

                WriteFile();
                _eventAggregator.GetEvent<HistoryStarted>().Publish(true);
            }, _logger);
        }

        protected override void OnNibletBegin(INiblet niblet)
        {
            if (niblet is AFANiblet)
                _afaStartTime = DateTime.Now;
        }

        protected override void OnNibletEnd(INiblet niblet)
        {
            if (niblet is AFANiblet && _summary != null)
                _summary.MethodRunDetails.TotalTreatmentTime += DateTime.Now - _afaStartTime;
        }

        protected override void OnMethodEnd(MethodState methodState)
        {
            if (_summary == null)
                return;

            ExceptionHandler.ExecuteAndLogException(() =>
            {
                var details = _summary.MethodRunDetails;
                details.EndTime = MethodEndTime;
                details.EndState = methodState.ToDescription();
                details.MethodErrorMessage = _methodRunner.MethodErrorMessage;
                details.RFIDSerialNumber = _methodRunner.RFIDSerialNumber;
                details.RFIDLotNumber = _methodRunner.RFIDLotNumber;
                details.RFIDBuildDate = _methodRunner.RFIDBuildDate?.ToString("d");
                details.EndWaterLevel = _instrumentStatus.CurrentWaterLevel;
                details.EndWaterTemperature = _instrumentStatus.CurrentWaterTemp;
                WriteFile();
                _eventAggregator.GetEvent<HistoryDone>().Publish(true);
            }, _logger);

            _summary = null;
            PathToSummaryForRunningMethod = string.Empty;
        }

        private void WriteFile()
        {
            lock (Lock)
            {
                using (StreamWriter writer = new StreamWriter(_filePath, false))
                {
                    new XmlSerializer(typeof(MethodRunSummary)).Serialize(writer, _summary);
                }
            }
        }
    }
}
