/*
 * Presents a scan step from the run history. It reads the configured speed and pulse settings from
 * the ScanStep, which fall back to 0 for any other step type. It derives the plate-location range,
 * average incident power and average bath temperature from the recorded readings, using the base
 * class's filtered lists.
 */
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.History;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using System.Linq;

namespace Taldarix.SonoLab.UI.History
{
    public class ScanStepDetailViewModel : MeasuredStepDetailViewModel
    {
        public ScanStepDetailViewModel(IStepDetail detail, IPowerDisplayManager powerDisplayManager, float acousticEfficiency)
            : base(detail, powerDisplayManager, acousticEfficiency)
        {
        }
        public override string DisplayText
        {
            get => "Scan";
        }
        /// <summary>
        /// Uses the first measurement in the list, whatever its step, and reads the number after
        /// the leading character of its first and last space-separated tokens. Example: "A3 A4 A7"
        /// gives "3-7", and a single "B5" gives "5". A token whose remainder does not parse yields
        /// 0, since TryParse writes 0 on failure.
        /// </summary>
        public string PlateLocations
        {
            get
            {
                if (StepDetails.Measurements.Count == 0) return "N/A";
                    
                var positions = StepDetails.Measurements[0].PlateLocations.Split(' ');
                int hPosS = 1;
                int hPosE = 1;

                int.TryParse(positions.First().Substring(1), out hPosS);
                int.TryParse(positions.Last().Substring(1), out hPosE);

                if (hPosS == hPosE) return hPosS.ToString();
                return hPosS.ToString() + "-" + hPosE.ToString();
            }
        }
        public float Speed
        {
            get
            {
                if (StepDetails.MethodStep is ScanStep)
                {
                    ScanStep ss = (ScanStep)StepDetails.MethodStep;
                    return ss.Speed;
                }
                return 0.0f;
            }
        }
        public float PeakIncidentPower
        {
            get
            {
                if (StepDetails.MethodStep is ScanStep)
                {
                    ScanStep ss = (ScanStep)StepDetails.MethodStep;
                    return ss.PIP;
                }
                return 0.0f;
            }
        }
        public float DutyFactor
        {
            get
            {
                if (StepDetails.MethodStep is ScanStep)
                {
                    ScanStep ss = (ScanStep)StepDetails.MethodStep;
                    return ss.DF;
                }
                return 0.0f;
            }
        }
        public float CyclesPerBurst
        {
            get
            {
                if (StepDetails.MethodStep is ScanStep)
                {
                    ScanStep ss = (ScanStep)StepDetails.MethodStep;
                    return ss.CPB;
                }
                return 0.0f;
            }
        }
        /// <summary>
        /// Mean converted power between the first and last non-zero readings.
        /// </summary>
        public override float AvgIncidentPower
        {
            get
            {
                return CalculateAvgPower();
            }
        }

        /// <summary>
        /// Plain mean of all this step's bath temperatures, or 0 when there are none.
        /// </summary>
        public float AvgWaterTemperature
        {
            get
            {
                if (Temperatures.Count == 0) return 0.0f;
                return Temperatures.Average();
            }
        }
   }
}
