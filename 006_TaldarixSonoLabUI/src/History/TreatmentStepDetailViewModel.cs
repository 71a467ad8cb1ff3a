/*
 * Presents a treatment step from the run history. Duration, peak power, duty factor and cycles per
 * burst come from the TreatmentStep and fall back to 0 for any other step type. The averages and
 * the plate location come from the readings that match this step. How the plate location is
 * formatted, labelled and whether it is shown at all depend on the instrument model's transducer
 * shape and motion system.
 */
using System;
using Taldarix.Common;
using Taldarix.Common.Helpers;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.History;
using System.Windows;
using System.Linq;
using MethodEditorGUI.Helpers;

namespace Taldarix.SonoLab.UI.History
{
    public class TreatmentStepDetailViewModel : MeasuredStepDetailViewModel
    {
        public TreatmentStepDetailViewModel(IStepDetail detail, IPowerDisplayManager powerDisplayManager, float acousticEfficiency)
            : base(detail, powerDisplayManager, acousticEfficiency)
        {
        }
        public override string DisplayText
        {
            get => "Treatment";
        }

        public float DurationInSeconds
        {
            get
            {
                if (StepDetails.MethodStep is TreatmentStep)
                    return (StepDetails.MethodStep as TreatmentStep).Duration;

                return 0.0f;
            }
        }

        public float PeakIncidentPower
        {
            get
            {
                if (StepDetails.MethodStep is TreatmentStep)
                {
                    TreatmentStep ts = (TreatmentStep)StepDetails.MethodStep;
                    return ts.PIP;
                }
                return 0.0f;
            }
        }
        public float DutyFactor
        {
            get
            {
                if (StepDetails.MethodStep is TreatmentStep)
                {
                    TreatmentStep ts = (TreatmentStep)StepDetails.MethodStep;
                    return ts.DF;
                }
                return 0.0f;
            }
        }
        public float CyclesPerBurst
        {
            get
            {
                if (StepDetails.MethodStep is TreatmentStep)
                {
                    TreatmentStep ts = (TreatmentStep)StepDetails.MethodStep;
                    return ts.CPB;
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

        /// <summary>
        /// Reads only the first measurement belonging to this step and its first space-separated
        /// location token. For a line-shaped transducer the result is "-" on an X_Y_Z_XPrime motion
        /// system and the full holder position text otherwise; other shapes show just the holder
        /// position's column number. Returns "N/A" when there are no measurements or none matches
        /// this step.
        /// </summary>
        public string PlateLocation
        {
            get
            {
                if (StepDetails.Measurements.Count == 0) return "N/A";
                foreach (var measurementInfo in StepDetails.Measurements)
                {
                    if (measurementInfo.StepID == _stepGuid && measurementInfo.StepIndex == Index)
                    {
                        var spositions = measurementInfo.PlateLocations.Split(' ');
                        if (spositions.Length == 0)
                        {
                            continue;
                        }
                        if (InstrumentTypeHelper.InstrumentModelToType(StepDetails.MethodRunSummary.InstrumentSummary.InstrumentModel).GetTransducerShape() == TransducerShape.Line)
                        {
                            return InstrumentTypeHelper.InstrumentModelToMotionSystem(StepDetails.MethodRunSummary.InstrumentSummary.InstrumentModel) == MotionSystem.X_Y_Z_XPrime ? "-" : HolderPositionHelper.StringToHolderPosition(spositions[0]).ToString();
                        }
                        return HolderPositionHelper.StringToHolderPosition(spositions[0]).GetColumnNumber().ToString();
                    }
                }
                return "N/A";
            }
        }

        /// <summary>
        /// The label text comes from the transducer shape of the run's instrument model.
        /// </summary>
        public string PlateLocationLabel
        {
            get
            {
                return InstrumentTypeHelper.InstrumentModelToType(StepDetails.MethodRunSummary.InstrumentSummary.InstrumentModel)
                    .GetTransducerShape()
                    .GetPositionName();
            }
        }

        /// <summary>
        /// Collapsed for X_Y_Z_XPrime motion systems, and visible for every other motion system.
        /// </summary>
        public Visibility PlateLocationVisibility
        {
            get
            {
                return InstrumentTypeHelper.InstrumentModelToMotionSystem(StepDetails.MethodRunSummary.InstrumentSummary.InstrumentModel) == MotionSystem.X_Y_Z_XPrime ? Visibility.Collapsed : Visibility.Visible;
            }
        }
    }
}
