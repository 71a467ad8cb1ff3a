/*
 * Represents one measurement row of a run history. It is either parsed from CSV header and value
 * arrays or copied from another reading with its time shifted. The parsed form starts Valid as
 * true and passes _valid by reference to each CsvFileHelper call, so the helper can clear it while
 * the listed default stands in for the value.
 */
using System;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.History
{
    public class HistoryMeasurementReading : IMeasurementInfo
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();
        /// <summary>
        /// Starts true, so a reading made by the copying constructor reports Valid as true whatever
        /// its source reported.
        /// </summary>
        private bool _valid = true;

        #region Constructors
        public HistoryMeasurementReading(string[] colHeaders, string[] values)
        {
            // HistoryDataService already skips rows with a mismatched count, so this guard matters
            // only for other callers.
            if (colHeaders.Length != values.Length)
            {
                Valid = false;
                _logger.Error(string.Format("Number of columns in measurement file header ({0}) does not match number of values ({1}).", colHeaders.Length, values.Length));
            }
            else
            {
                Valid = true;
                // Each column is named by its header text, which matches the header line
                // HistoryDataService requires. The last argument is the value used when the field
                // cannot be read.
                MeasurementTime = CsvFileHelper.GetDateTimeColumnValue("Time", colHeaders, values, ref _valid, DateTime.MinValue);
                StepIndex = CsvFileHelper.GetIntColumnValue("Index", colHeaders, values, ref _valid, 0);
                StepType = CsvFileHelper.GetStringColumnValue("Step Type", colHeaders, values, ref _valid, "Step");
                StepID = CsvFileHelper.GetGuidColumnValue("StepId", colHeaders, values, ref _valid, Guid.Empty);
                PlateLocations = CsvFileHelper.GetStringColumnValue("Plate Location", colHeaders, values, ref _valid, "?");
                TimeOffset = CsvFileHelper.GetFloatColumnValue("Step Time", colHeaders, values, ref _valid, 0);
                Power = CsvFileHelper.GetFloatColumnValue("Power", colHeaders, values, ref _valid, 0);
                BathTemperatureInC = CsvFileHelper.GetFloatColumnValue("Temperature", colHeaders, values, ref _valid, 0);
                WaterLevel = CsvFileHelper.GetFloatColumnValue("Water Level", colHeaders, values, ref _valid, 0);
                InstrumentStatus = CsvFileHelper.GetStringColumnValue("Instrument Status", colHeaders, values, ref _valid, string.Empty);
                InstrumentErrors = CsvFileHelper.GetStringColumnValue("Instrument Errors", colHeaders, values, ref _valid, string.Empty);
            }
        }

        /// <summary>
        /// Copies every field of source and moves both times forward by the same amount. For
        /// example, 1500 ms adds 1.5 s to MeasurementTime and 1.5 to TimeOffset.
        /// </summary>
        public HistoryMeasurementReading(IMeasurementInfo source, int additionalMilliseconds)
        {
            MeasurementTime = source.MeasurementTime + new TimeSpan(0, 0, 0, 0, additionalMilliseconds);
            StepIndex = source.StepIndex;
            StepType = source.StepType;
            StepID = source.StepID;
            PlateLocations = source.PlateLocations;
            // TimeOffset is in seconds, so the milliseconds are divided by 1000 as a float to keep
            // fractions.
            TimeOffset = source.TimeOffset + (additionalMilliseconds / 1000.0F);
            Power = source.Power;
            BathTemperatureInC = source.BathTemperatureInC;
            WaterLevel = source.WaterLevel;
            InstrumentStatus = source.InstrumentStatus;
            InstrumentErrors = source.InstrumentErrors;
        }

        #endregion

        #region IMeasurementInfo

        public bool Valid
        {
            get { return _valid; }
            protected set { _valid = value; }
        }

        public DateTime MeasurementTime { get; protected set; }

        public int StepIndex { get; protected set; }

        public string StepType { get; protected set; }

        public Guid StepID { get; protected set; }

        public string PlateLocations { get; protected set; }

        public float TimeOffset { get; protected set; }

        public float Power { get; protected set; }

        public float BathTemperatureInC { get; protected set; }

        public float WaterLevel { get; protected set; }

        public string InstrumentStatus { get; protected set; }

        public string InstrumentErrors { get; protected set; }

        #endregion
    }
}
