/*
 * Records one method run: its start and end times, total treatment time, user, end state and
 * error, RFID tag data, position restrictions, water level and temperature at start and end,
 * frequency-hopping settings and heights. The treatment time is held as a TimeSpan, but XML
 * serialization goes through a string property written under the TotalTreatmentTime element in
 * hours:minutes:seconds form.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Taldarix.Common.Interfaces;
using System.Text.RegularExpressions;

namespace Taldarix.SonoLab.History
{
    public class MethodRunDetails : IMethodRunDetails
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        private TimeSpan _totalTreatmentTime;

        /// <summary>
        /// Kept out of XML; TotalTimeRunningTreatments carries this value instead.
        /// </summary>
        [XmlIgnore]
        public TimeSpan TotalTreatmentTime
        {
            get { return _totalTreatmentTime; }
            set { _totalTreatmentTime = value; }
        }

        [XmlElement("TotalTreatmentTime")]
        public string TotalTimeRunningTreatments
        {
            // The "hh" format writes only the hours component, so a day or more is dropped: 1 day
            // 2 hours is written as "02:00:00".
            get { return _totalTreatmentTime.ToString(@"hh\:mm\:ss"); }
            set
            {
                // Each part needs exactly two digits, and the first match anywhere in the text is
                // used. "01:30:05" gives 1h 30m 5s, while "1:30:05" does not match. Out-of-range
                // parts such as 75 minutes are carried into hours by the TimeSpan constructor.
                Match match = new Regex(@"(\d\d):(\d\d):(\d\d)").Match(value);
                if (match.Success)
                {
                    int hours = Int32.Parse(match.Groups[1].Value);
                    int minutes = Int32.Parse(match.Groups[2].Value);
                    int seconds = Int32.Parse(match.Groups[3].Value);
                    _totalTreatmentTime = new TimeSpan(hours, minutes, seconds);
                }
                else
                {
                    // Text that does not match reads as zero rather than raising an error.
                    _totalTreatmentTime = TimeSpan.Zero;
                }
            }
        }

        public string UserName { get; set; }
        public string UserFirstName { get; set; }
        public string UserLastName { get; set; }

        public string EndState { get; set; }
        public string MethodErrorMessage { get; set; }
        public string RFIDSerialNumber { get; set; }
        public string RFIDLotNumber { get; set; }
        public string RFIDBuildDate { get; set; }
        public List<HolderPosition> PositionRestrictions { get; set; }
        public float StartWaterLevel { get; set; }
        public float EndWaterLevel { get; set; }
        public float StartWaterTemperature { get; set; }
        public float EndWaterTemperature { get; set; }
        /// <summary>
        /// The nullable hopping settings can be left unset, unlike the other numeric fields.
        /// </summary>
        public float? FrequencyHoppingExcursion { get; set; }
        public float? FrequencyHoppingPeriod { get; set; }
        public bool? FrequencyHoppingMultiStepped { get; set; }
        public double StartSampleHolderHeight { get; set; }
        public string StartTransducerHeight { get; set; }
        public bool OverrideDegasTime { get; set; } = false;
        public bool OverrideTemperature { get; set; } = false;
    }
}
