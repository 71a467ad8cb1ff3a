/*
 * Builds the read-only history view of one measured step. It picks this step's readings out of the
 * run's shared measurement list by step ID and index, turns them into power and temperature
 * series, and wraps those series in OxyPlot models whose axis ranges are sized from the data.
 * Times and temperatures are gathered once and cached. Powers are reconverted through the power
 * display manager on every access, so a change of display setting shows up after RefreshPower
 * raises its notifications. Each axis maximum is read before its major step, because the range
 * calculation is what sets the step.
 */
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.History;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Taldarix.SonoLab.UI.History
{
    public abstract class MeasuredStepDetailViewModel : StepDetailViewModel
    {
        /// <summary>
        /// Y value given to every plotted power point when no reading is above zero; the axis
        /// maximum still follows the real readings.
        /// </summary>
        protected const float JUST_ABOVE_ZERO = 0.03f;

        protected readonly IPowerDisplayManager _powerDisplayManager;

        /// <summary>
        /// Passed with each raw power reading to the display manager's conversion in Powers.
        /// </summary>
        protected readonly float _acousticEfficiency;

        /// <summary>
        /// float.MinValue marks "not computed"; PowerPoints and CalculatePowerRange overwrite it.
        /// </summary>
        protected float _axisMaxPower = float.MinValue;

        /// <summary>
        /// Holds float.MinValue until AxisMaxTemperature first runs CalculateTemperatureRange; the
        /// getter uses that value as its not-yet-computed flag.
        /// </summary>
        protected float _axisMaxTemperature = float.MinValue;

        /// <summary>
        /// Headroom over the highest power as a fraction of it: 0.2 adds 20 percent before rounding
        /// up.
        /// </summary>
        protected static readonly float BAND_ABOVE_MAX_POWER = 0.2f;

        /// <summary>
        /// Degrees added to the highest temperature to get the axis top; also used as the initial
        /// temperature major step.
        /// </summary>
        protected static readonly float BAND_ABOVE_MAX_TEMPERATURE = 5.0f;

        /// <summary>
        /// Each axis maximum is divided by this to get its major step, which puts ticks at thirds
        /// of the range.
        /// </summary>
        protected static readonly int PLOT_Y_AXIS_NUMBER_OF_LABELS = 3;

        protected List<float> _temperatureList = new List<float>();

        protected List<float> _powerList = new List<float>();

        /// <summary>
        /// Offset of this step's first reading, paired with _earliestReadingSoFar;
        /// DateTime.MaxValue in that field means StartTime has not yet found a reading.
        /// </summary>
        protected float _earliestOffset = 0f;

        protected DateTime _earliestReadingSoFar = DateTime.MaxValue;

        //the times over which the power and temperature statistics are calculated
        protected List<float> _times = new List<float>();

        /// <summary>
        /// Cache for TemperaturePoints; it is filled on first access and kept afterwards.
        /// </summary>
        protected List<DataPoint> _temperaturePoints = new List<DataPoint>();

        /// <summary>
        /// AxisMaxTime comes from the last entry of the whole measurement list, not only this
        /// step's readings, and stays 0 when the list is empty. The major steps start at 10 W and 5
        /// degrees until the range calculations replace them.
        /// </summary>
        public MeasuredStepDetailViewModel(IStepDetail detail, IPowerDisplayManager powerDisplayManager, float acousticEfficiency) : base(detail)
        {
            _powerDisplayManager = powerDisplayManager;
            _acousticEfficiency = acousticEfficiency;
            _axisMaxPower = float.MinValue;
            AxisMaxTemperature = float.MinValue;
            var measurements = detail.Measurements;
            if (measurements.Count > 0)
            {
                AxisMaxTime = measurements.Last().TimeOffset;
            }
            PowerAxisMajorStep = 10.0f;
            TemperatureAxisMajorStep = BAND_ABOVE_MAX_TEMPERATURE;
        }

        /// <summary>
        /// The base value is 0; the scan and treatment subclasses override it with
        /// CalculateAvgPower.
        /// </summary>
        public virtual float AvgIncidentPower
        {
            get => 0.0f;
        }
        /// <summary>
        /// Both notified properties are recomputed on each get, so raising them makes bound views
        /// fetch powers converted with the current display setting.
        /// </summary>
        public override void RefreshPower()
        {
            RaisePropertyChanged(nameof(AvgIncidentPower));
            RaisePropertyChanged(nameof(PowerPlotModel));
        }

        /// <summary>
        /// Formats with one decimal in the current culture, e.g. 2.5 becomes "2.5" and 10 becomes
        /// "10.0"; both plot axes and LabelFormatter use it.
        /// </summary>
        protected static string YAxisFormatter(double value)
        {
            return string.Format("{0:F1}", value);
        }
        public Func<double, string> LabelFormatter
        {
            get => YAxisFormatter;
        }

        /// <summary>
        /// Returns -1 when the detail is not an IndexedStepDetail; the measurement filters then
        /// match only readings whose StepIndex is -1.
        /// </summary>
        public int Index
        {
            get
            {
                if (StepDetails is IndexedStepDetail)
                    return (StepDetails as IndexedStepDetail).Index;
                return -1;
            }
        }

        /// <summary>
        /// Time offsets of this step's readings, in measurement-list order, so position i lines up
        /// with Powers and Temperatures. The list is filled once; if nothing matches it stays empty
        /// and the scan repeats on the next access.
        /// </summary>
        protected List<float> Times
        {
            get
            {
                if (_times.Count == 0)
                {
                    foreach (var measurement in StepDetails.Measurements)
                    {
                        if (measurement.StepID == _stepGuid && measurement.StepIndex == Index )
                        {
                            _times.Add(measurement.TimeOffset);
                        }
                    }
                }
                return _times;
            }
        }

        /// <summary>
        /// Seconds from the run's start to this step's start. The first matching reading's
        /// wall-clock time minus its own offset gives the step start, and the run start time is
        /// subtracted from that. Example: a first reading taken 12.5 s into the run with offset 2.5
        /// s gives 10.0. Returns 0 when no reading matches.
        /// </summary>
        public float StartTime
        {
            get
            {
                if (_earliestReadingSoFar == DateTime.MaxValue)
                {
                    foreach (var measurement in StepDetails.Measurements)
                    {
                        if (measurement.StepID == _stepGuid && measurement.StepIndex == Index)
                        {
                            _times.Add(measurement.TimeOffset);
                            // Only the first matching reading sets the reference pair.
                            if ( _earliestReadingSoFar == DateTime.MaxValue )
                            {
                                _earliestOffset = measurement.TimeOffset;
                                _earliestReadingSoFar = measurement.MeasurementTime;
                            }
                        }
                    }
                }

                if (_times.Count == 0 || _earliestReadingSoFar == DateTime.MaxValue) return 0.0f;
                    
                // The offset is in seconds and is converted here through milliseconds.
                var offsetTS = TimeSpan.FromMilliseconds(_earliestOffset * 1000.0f);
                var startTimeAsDateTime = _earliestReadingSoFar.Subtract(offsetTS);
                var start = startTimeAsDateTime - (StepDetails.MethodRunSummary as MethodRunSummary).MethodRunDetails.StartTime;
                return Convert.ToSingle(start.TotalSeconds);
            }
        }


        public float AxisMaxTime
        {
            get;
            private set;
        }

        /// <summary>
        /// True when this step has neither power nor temperature readings.
        /// </summary>
        public bool MethodWasAborted
        {
            get
            {
                return (Powers.Count == 0 && Temperatures.Count == 0);
            }
        }

        /// <summary>
        /// Rebuilt from the measurements on every access and returned as the same shared list
        /// instance, so a caller holding the result sees it cleared and refilled by the next
        /// access. Each raw power goes through the display manager with the acoustic efficiency.
        /// </summary>
        protected List<float> Powers
        {
            get
            {
                _powerList.Clear();
                foreach (var measurement in StepDetails.Measurements)
                {
                    if (measurement.StepID == _stepGuid && measurement.StepIndex == Index)
                    {
                        var cpd = _powerDisplayManager.ConvertMeasuredPowerToCurrentPowerDisplay(measurement.Power, _acousticEfficiency);
                        _powerList.Add(cpd);
                    }
                }
                return _powerList;
            }
        }

        /// <summary>
        /// Pairs each converted power with the time at the same index. If no power is above zero,
        /// every point is plotted at JUST_ABOVE_ZERO instead. A copy of the first point is put at
        /// time 0 so the curve starts at the left edge; a step with no readings gives an empty
        /// list.
        /// </summary>
        public List<DataPoint> PowerPoints
        {
            get
            {
                var atLeastOneNonZero = false;
                for (int pwrIdx = 0; pwrIdx < Powers.Count; pwrIdx++)
                {
                    if (Powers[pwrIdx] > 0.0f)
                    {
                        atLeastOneNonZero = true;
                        break;
                    }
                }
                // Tracks the raw maximum while the points are built; AxisMaxPower recomputes it
                // with headroom.
                _axisMaxPower = float.MinValue;
                var pointList = new List<DataPoint>();
                for (int powerIdx = 0; powerIdx < Powers.Count; powerIdx++)
                {
                    var power = Powers[powerIdx];
                    if (atLeastOneNonZero)
                    {
                        pointList.Add(new DataPoint(Times[powerIdx], power));
                    }
                    else
                    {
                        pointList.Add(new DataPoint(Times[powerIdx], JUST_ABOVE_ZERO));
                    }
                    if (power > _axisMaxPower)
                    { 
                        _axisMaxPower = power; 
                    }
                }
                if (pointList.Count > 0)
                {
                    pointList.Insert(0, new DataPoint(0.0f, pointList[0].Y));
                }
                return pointList;
            }
        }

        /// <summary>
        /// Averages the readings between the first and last non-zero power, so leading and trailing
        /// zeros are left out but zeros inside that span count. Example: 0,0,4,6,0,5,0 gives the
        /// span 4,6,0,5 and an average of 3.75. Empty or all-zero input gives 0, and a single
        /// non-zero reading is returned as is. Negative readings count as non-zero.
        /// </summary>
        protected float CalculateAvgPower()
        {
            //return if the power list is empty
            if (Powers.Count == 0) return 0.0f;

            //find the first non-zero power
            int firstNonZeroIdx = 0;
            while (firstNonZeroIdx < Powers.Count && Powers[firstNonZeroIdx] == 0.0f)
            {
                firstNonZeroIdx++;
            }

            //return 0.0f if the power list contains all 0s
            if (firstNonZeroIdx == Powers.Count) return 0.0f;

            //find the last non-zero power
            int lastNonZeroIdx = Powers.Count - 1;
            // Stops no lower than firstNonZeroIdx, since that index holds a non-zero value.
            while (lastNonZeroIdx > 0 && Powers[lastNonZeroIdx] == 0.0f)
            {
                lastNonZeroIdx--;
            }

            //return the non-zero power if the power list contains only one non-zero power
            if (lastNonZeroIdx == firstNonZeroIdx) return Powers[firstNonZeroIdx];

            //return the average of the total power range
            var powerRange = Powers.GetRange(firstNonZeroIdx, lastNonZeroIdx - firstNonZeroIdx + 1);
            return powerRange.Average();
        }

        /// <summary>
        /// Recalculated on every get, which also sets PowerAxisMajorStep as a side effect.
        /// </summary>
        public float AxisMaxPower
        {
            get
            {
                CalculatePowerRange();
                return _axisMaxPower;
            }
        }

        /// <summary>
        /// Pads the highest power by 20 percent and rounds up, with a floor of 1. Example: a
        /// maximum of 12.3 gives 12.3 + 2.46 = 14.76, ceiling 15, major step 5. Any maximum below
        /// 1, or no readings, gives 1 and a step of about 0.33.
        /// </summary>
        protected virtual void CalculatePowerRange()
        {
            _axisMaxPower = Powers.Count == 0 ? 0.0f : Powers.Max();
            if (_axisMaxPower < 1.0f)
            {
                _axisMaxPower = 1.0f;
            }
            else
            {
                var bandAMP2 = BAND_ABOVE_MAX_POWER * _axisMaxPower;
                _axisMaxPower = Convert.ToSingle(Math.Ceiling(_axisMaxPower + bandAMP2));
            }
            var majorStep = _axisMaxPower / PLOT_Y_AXIS_NUMBER_OF_LABELS;
            // After the branch above the maximum is at least 1, so the fallback of 10 applies only
            // when the division is not a positive number, such as NaN.
            PowerAxisMajorStep = majorStep > 0 ? majorStep : 10.0f;
        }

        public float PowerAxisMajorStep
        {
            get;
            protected set;
        }

        /// <summary>
        /// Bath temperatures of this step's readings in measurement-list order, cached after the
        /// first non-empty fill.
        /// </summary>
        protected List<float> Temperatures
        {
            get
            {
                if (_temperatureList.Count == 0)
                {
                    foreach (var measurement in StepDetails.Measurements)
                    {
                        if (measurement.StepID == _stepGuid && measurement.StepIndex == Index)
                        {
                            _temperatureList.Add(measurement.BathTemperatureInC);
                        }
                    }
                }
                return _temperatureList;
            }
        }

        /// <summary>
        /// Cached after the first non-empty build. It makes one point per power reading, pairing
        /// Times[i] with Temperatures[i], and places a copy of the first point at time 0 as
        /// PowerPoints does.
        /// </summary>
        public List<DataPoint> TemperaturePoints
        {
            get
            {
                if (_temperaturePoints.Count == 0)
                {
                    for ( int i=0; i<Powers.Count; i++)
                    { 
                        _temperaturePoints.Add(new DataPoint(Times[i], Temperatures[i]));
                    }
                    if (_temperaturePoints.Count > 0)
                    {
                        _temperaturePoints.Insert(0, new DataPoint(0.0f, _temperaturePoints[0].Y));
                    }
                }
                return _temperaturePoints;
            }
        }

        /// <summary>
        /// Computed lazily: the first get that finds the sentinel value runs
        /// CalculateTemperatureRange, which sets both this value and TemperatureAxisMajorStep;
        /// later gets return the cached value.
        /// </summary>
        public float AxisMaxTemperature
        {
            get
            {
                if (_axisMaxTemperature == float.MinValue)
                {
                    CalculateTemperatureRange();
                }
                return _axisMaxTemperature;
            }
            protected set
            {
                // Skips the assignment when the value is unchanged; no change notification is
                // raised in either case.
                if (_axisMaxTemperature == value) return;
                _axisMaxTemperature = value;
            }
        }

        /// <summary>
        /// Adds 5 degrees to the highest temperature and rounds up; a maximum of exactly 0, or no
        /// readings, is treated as 1. Example: a maximum of 22.4 gives the ceiling of 27.4, which
        /// is 28, and a step of about 9.33; no readings give 6 and a step of 2. A non-positive step
        /// falls back to 1.
        /// </summary>
        protected virtual void CalculateTemperatureRange()
        {
            var maxTemperature = Temperatures.Count == 0 ? 0.0f : Temperatures.Max();
            if (maxTemperature == 0.0f)
            {
                maxTemperature = 1.0f;
            }
            AxisMaxTemperature = Convert.ToSingle(Math.Ceiling(maxTemperature + BAND_ABOVE_MAX_TEMPERATURE));
            var majorStep = AxisMaxTemperature / PLOT_Y_AXIS_NUMBER_OF_LABELS;
            TemperatureAxisMajorStep = majorStep > 0 ? majorStep : 1.0f;
        }

        public float TemperatureAxisMajorStep
        {
            get;
            protected set;
        }

        /// <summary>
        /// Turns a WPF colour name into an "A,R,G,B" string for OxyColor.Parse, and returns black
        /// if parsing throws.
        /// </summary>
        protected static OxyColor OxyColorFromKnownColor(string knownColor)
        {
            var color = (Color)ColorConverter.ConvertFromString(knownColor);
            var s = string.Format("{0},{1},{2},{3}", color.A, color.R, color.G, color.B);
            try
            {
                return OxyColor.Parse(s);
            }
            catch (Exception)
            {
                return OxyColors.Black;
            }
        }
        /// <summary>
        /// Built afresh on each get, so every binding refresh creates a new model from the current
        /// data.
        /// </summary>
        public PlotModel PowerPlotModel
        {
            get
            {
                return CreatePowerPlotModelFromData();
            }
        }

        protected PlotModel CreatePowerPlotModelFromData()
        {
            var plotModel = new PlotModel();

            var axisLeft = new LinearAxis()
            {
                Position = AxisPosition.Left,
                Title = "AIP (W)",
                TickStyle = TickStyle.Inside,
                IsZoomEnabled = false,
                IsPanEnabled = false,
                MinorGridlineStyle = LineStyle.None,
                MajorGridlineStyle = LineStyle.None,
                MinorTickSize = 3.0,
                Minimum = 0.0,
                LabelFormatter = YAxisFormatter,
            };

            // Reading AxisMaxPower first runs CalculatePowerRange, which sets the
            // PowerAxisMajorStep read on the next line.
            axisLeft.Maximum = AxisMaxPower;
            axisLeft.MajorStep = PowerAxisMajorStep;
            var axisBottom = new LinearAxis()
            {
                Position = AxisPosition.Bottom,
                Title = "Time (s)",
                Minimum = 0.0,
                MinimumDataMargin = 8.0,
                TickStyle = TickStyle.Inside,
                MajorGridlineStyle = LineStyle.None,
                MinorGridlineStyle = LineStyle.None,
                IsZoomEnabled = false,
                IsPanEnabled = false,
            };
            plotModel.Axes.Add(axisBottom);
            plotModel.Axes.Add(axisLeft);
            // Delay steps show a text annotation instead of the power series.
            if (StepDetails != null && StepDetails.MethodStep is DelayStep)
            {
                var tbAnnotationDelayStep = new OxyPlotGraphAnnotation("No power applied during a delay step")
                {
                    Font = "Times New Roman",
                    FontSize = 20.0,
                    FontWeight = 700,
                    TextColor = OxyColors.LightBlue,

                };
                plotModel.Annotations.Add(tbAnnotationDelayStep);

            }
            else
            {
                // The line and the filled area are given the same points.
                var maxPowerLS = new LineSeries { Color = OxyColorFromKnownColor("Blue") };
                var maxPowerAS = new AreaSeries() { Color = OxyColorFromKnownColor("LightBlue") };

                foreach (var point in PowerPoints)
                {
                    maxPowerLS.Points.Add(point);
                    maxPowerAS.Points.Add(point);
                }
                plotModel.Series.Add(maxPowerLS);
                plotModel.Series.Add(maxPowerAS);
            }
            return plotModel;
        }

        /// <summary>
        /// Same layout as the power plot, but the vertical axis has no fixed minimum, so OxyPlot
        /// takes it from the data.
        /// </summary>
        protected PlotModel CreateTemperaturePlotModelFromData()
        {
            var plotModel = new PlotModel();
            var vertAxis = new LinearAxis()
            {
                Position = AxisPosition.Left,
                Title = "°C",
                TickStyle = TickStyle.Inside,
                MinorGridlineStyle = LineStyle.None,
                MajorGridlineStyle = LineStyle.None,
                MinorTickSize = 3.0,
                IsZoomEnabled = false,
                IsPanEnabled = false,
                LabelFormatter = YAxisFormatter,
            };
            // The first read of AxisMaxTemperature computes TemperatureAxisMajorStep, which is
            // read next.
            vertAxis.Maximum = AxisMaxTemperature;
            vertAxis.MajorStep = TemperatureAxisMajorStep;
            var horizAxis = new LinearAxis()
            {
                Position = AxisPosition.Bottom,
                Title = "Time (s)",
                Minimum = 0.0,
                MinimumDataMargin = 8.0,
                TickStyle = TickStyle.Inside,
                MajorGridlineStyle = LineStyle.None,
                MinorGridlineStyle = LineStyle.None,
                IsZoomEnabled = false,
                IsPanEnabled = false,
             };
            var tempLS = new LineSeries { Color = OxyColorFromKnownColor("Blue") };
            var tempAS = new AreaSeries() { Color = OxyColorFromKnownColor("LightBlue") };

            foreach (var point in TemperaturePoints)
            {
                tempLS.Points.Add(point);
                tempAS.Points.Add(point);
            }
            plotModel.Axes.Add(vertAxis);
            plotModel.Axes.Add(horizAxis);
            plotModel.Series.Add(tempLS);
            plotModel.Series.Add(tempAS);
            return plotModel;
        }
        /// <summary>
        /// A new model is built on each get.
        /// </summary>
        public PlotModel TemperaturePlotModel
        {
            get
            {
                return CreateTemperaturePlotModelFromData();
            }
        }

    }
}
