/*
 * Holds one runnable method: its temperature and water-adjustment settings, authorship and lock
 * data, holder name, signatures and an ordered list of steps that XmlSerializer persists. Most
 * queries run through VisitSteps, which passes a predicate to each top-level step and stops at the
 * first visit that returns true. The lookup queries use that early stop to find a first match,
 * while GetPositions always returns false so that every step is visited. The validation-style
 * checks negate the visit, so they answer true when no offending step is found, including when
 * there are no steps at all. GetExpandedPositions then widens the gathered positions using the
 * assigned Holder, which is not serialized and must be set before column expansion can apply.
 */
using Taldarix.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Unity;

namespace Taldarix.Common
{
    /// <summary>
    /// XmlSerializer only handles the Step subclasses listed here inside MethodSteps, so any new
    /// Step subtype placed in a method needs its own XmlInclude or serialization throws.
    /// </summary>
    [XmlInclude(typeof(TreatmentStep))]
    [XmlInclude(typeof(DelayStep))]
    [XmlInclude(typeof(RepeatStep))]
    [XmlInclude(typeof(PromptStep))]
    [XmlInclude(typeof(ProcessStep))]
    [XmlInclude(typeof(ScanStep))]
    public class Method : IMethod
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public bool IsTaldarix { get; set; }
        public InstrumentType Instrument { get; set; }
        public string CreationNotes { get; set; }
        public bool RunDegas { get; set; }

        [Parameter("Method.TempSetpoint")]
        public float TempSetpoint { get; set; }
        public float? TempOffset { get; set; }
        public float ActualTempOffset
        {
            // Uses the method's own offset when one is stored and otherwise falls back to the
            // instrument-wide water temperature offset, so a null TempOffset follows configuration
            // changes while an offset of 0 stays at zero.
            get => TempOffset != null ? TempOffset.Value : InstrumentConfiguration.Water_TemperatureOffset;
        }
        public float MinRunningTemp { get; set; }
        public float MinTempResumeValue { get; set; }
        public float MaxRunningTemp { get; set; }
        public float MaxTempResumeValue { get; set; }

        [Parameter("Method.AdjustWaterDuringMethod")]
        public bool AdjustWaterDuringMethod { get; set; }

        [Parameter("Method.MinWaterAdjustmentInterval")]
        public float MinWaterAdjustmentInterval { get; set; } //Minimum delay between water adjustments, done per treatment and tube degas loops.

        [Parameter("Method.WaterAdjustmentLevelThreshold")]
        public float WaterAdjustmentLevelThreshold { get; set; } //Amount of vibration in mm applied to the transducer tube to cause water to self adjust


        public string CreatedBy { get; set; }

        public DateTime CreatedOn { get; set; }

        public DateTime LastEditedOn { get; set; }

        public string LastEditedBy { get; set; }

        public bool Locked { get; set; }

        /// <summary>
        /// Derived from AdvisoryMessage.
        /// </summary>
        [XmlIgnore]
        public MethodValidationResult MethodValidationResult { get; set; }

        /// <summary>
        /// Derived from AdvisoryMessage.
        /// </summary>
        [XmlIgnore]
        public MethodValidationResult HolderValidationResult { get; set; }

        public string HolderName { get; set; }
        [XmlIgnore]
        public IHolder Holder { get; set; }
        [XmlIgnore]
        public bool HasValidSignature { get; set; }
        [XmlIgnore]
        public bool IsSonoLab8Method { get; set; } = false;

        /// <summary>
        /// Used by Unity and by XmlSerializer. The setpoint and water-adjustment values come from
        /// TagLookup defaults keyed by property name and are converted from whatever object the
        /// lookup returns. The temperature limits start at 0, and CreatedOn stays at
        /// DateTime.MinValue until it is set.
        /// </summary>
        [InjectionConstructor]
        public Method()
        {
            Name = "";
            Version = "1";
            CreationNotes = string.Empty;
            TempSetpoint = Convert.ToSingle(TagLookup.Singleton.GetDefault(this, "TempSetpoint"));
            MinRunningTemp = 0;
            MinTempResumeValue = 0;
            MaxRunningTemp = 0;
            MaxTempResumeValue = 0;

            AdjustWaterDuringMethod = Convert.ToBoolean(TagLookup.Singleton.GetDefault(this, "AdjustWaterDuringMethod"));
            MinWaterAdjustmentInterval = Convert.ToSingle(TagLookup.Singleton.GetDefault(this, "MinWaterAdjustmentInterval"));
            WaterAdjustmentLevelThreshold = Convert.ToSingle(TagLookup.Singleton.GetDefault(this, "WaterAdjustmentLevelThreshold"));

            CreatedBy = string.Empty;
            LastEditedOn = DateTime.Now;
            LastEditedBy = string.Empty;

            Locked = false;
            // Starting with an empty list lets VisitSteps and the position queries run on a new
            // method without a null check.
            MethodSteps = new List<Step>();
        }

        /// <summary>
        /// Copies the scalar settings, authorship data and HolderName, but Signature,
        /// MultipartSignature, Holder, the validation results and the other XmlIgnore flags keep
        /// their defaults.
        /// </summary>
        public Method(Method method)
        {
            Name = method.Name;
            Version = method.Version;
            IsTaldarix = method.IsTaldarix;
            Instrument = method.Instrument;
            RunDegas = method.RunDegas;
            TempOffset = method.TempOffset;
            CreationNotes = method.CreationNotes;
            TempSetpoint = method.TempSetpoint;
            MinRunningTemp = method.MinRunningTemp;
            MinTempResumeValue = method.MinTempResumeValue;
            MaxRunningTemp = method.MaxRunningTemp;
            MaxTempResumeValue = method.MaxTempResumeValue;

            AdjustWaterDuringMethod = method.AdjustWaterDuringMethod;
            MinWaterAdjustmentInterval = method.MinWaterAdjustmentInterval;
            WaterAdjustmentLevelThreshold = method.WaterAdjustmentLevelThreshold;

            CreatedBy = method.CreatedBy;
            CreatedOn = method.CreatedOn;
            LastEditedOn = method.LastEditedOn;
            LastEditedBy = method.LastEditedBy;

            Locked = method.Locked;
            Name = method.Name;
            HolderName = method.HolderName;
            MethodSteps = new List<Step>();
            // The new list holds the same Step objects, so editing a step through the copy also
            // changes it in the source method; only adding or removing steps is independent.
            foreach (var step in method.MethodSteps)
            {
                MethodSteps.Add(step);
            }
        }

        /// <summary>
        /// Each top-level step runs its own VisitSteps with func, and a plain Step just calls func
        /// on itself. The first true result ends the walk and is returned; with no steps or no
        /// match the result is false.
        /// </summary>
        public bool VisitSteps(Func<IStep, bool> func)
        {
            foreach (var step in MethodSteps)
            {
                if (step.VisitSteps(func))
                {
                    return true;
                }
            }
            return false;
        }

        public bool DoesPositionFallWithinScanStep(HolderPosition pos)
        {
            return VisitSteps(step =>
            {
                if(step is ScanStep)
                {
                    ScanStep ss = step as ScanStep;
                    // This is an inclusive test on HolderPosition's ordering, so for a scan from
                    // A1 to A12 both A1 and A12 count as inside. Only scan steps can match, and
                    // the first hit stops the visit.
                    if(pos >= ss.StartPosition && pos <= ss.EndPosition) { return true; }
                }

                return false;
            });
        }

        /// <summary>
        /// Gives the first TreatmentStep or ScanStep in visit order, or null when there is none.
        /// The lambda stores the match in a captured local because VisitSteps only returns a bool.
        /// </summary>
        public IStep FirstAfaStep
        {
            get
            {
                IStep firstAfaStep = null;
                VisitSteps(s =>
                {
                    if (s is TreatmentStep || s is ScanStep)
                    {
                        firstAfaStep = s;
                        return true;
                    }
                    return false;
                });
                return firstAfaStep;
            }
        }

        /// <summary>
        /// Works like FirstAfaStep, but only a ProcessStep matches.
        /// </summary>
        public IStep FirstProcessStep
        {
            get
            {
                IStep firstProcessStep = null;
                VisitSteps(s =>
                {
                    if (s is ProcessStep)
                    {
                        firstProcessStep = s;
                        return true;
                    }
                    return false;
                });
                return firstProcessStep;
            }
        }

        [XmlIgnore]
        public int StepInstanceCount { get; set; }

        public bool HasScanSteps() => VisitSteps(step => step is ScanStep);

        public bool HasTreatmentSteps() => VisitSteps(step => step is TreatmentStep);

        public bool HasProcessSteps() => VisitSteps(step => step is ProcessStep);

        /// <summary>
        /// True when any scan step starts or ends on the degas position, a case for which
        /// SampleColumns yields an empty list.
        /// </summary>
        public bool ScanStepHasInvalidPositions()
            => VisitSteps(step => ((step as ScanStep) is { } s) && (s.StartPosition == HolderPosition.DegasPosition || s.EndPosition == HolderPosition.DegasPosition));

        /// <summary>
        /// This is an inverted visit: the result is true unless some process step has no sample
        /// locations, so a method with no process steps also passes.
        /// </summary>
        public bool ProcessStepsHaveSamples()
            => !VisitSteps(step => ((step as ProcessStep) is { } s) && (s.SampleLocations.Count == 0));

        /// <summary>
        /// True unless some process step has no inner steps, or none of the steps its own visit
        /// reaches is a treatment or delay step.
        /// </summary>
        public bool ProcessStepsHaveTreatmentOrDelaySteps()
            => !VisitSteps(step => (step as ProcessStep) is { } s && (s.InnerSteps.Count == 0 || !s.ContainsChildTreatmentOrDelay()));

        /// <summary>
        /// A repeat step with 0 iterations is never passed to the predicate, because
        /// RepeatStep.VisitSteps returns false first, so an empty zero-iteration repeat is not
        /// reported here.
        /// </summary>
        public bool RepeatStepsHaveInnerSteps()
            => !VisitSteps(step => (step as RepeatStep) is { } s && s.InnerSteps.Count == 0);

        public bool IsInCurrentInstrumentFamily() => Instrument.IsInSameFamily(InstrumentConfiguration.Instrument);

        /// <summary>
        /// Gets all positions involved in the method
        /// </summary>
        public IEnumerable<HolderPosition> GetPositions()
        {
            // The set drops positions named by more than one step. Steps that return null, which
            // is the Step default and also a ProcessStep with no samples, add nothing.
            var positions = new HashSet<HolderPosition>();
            VisitSteps(step =>
            {
                var stepPositions = step.GetPositions();
                if (stepPositions != null)
                {
                    foreach (var selectedPosition in stepPositions)
                    {
                        positions.Add(selectedPosition);
                    }
                }

                // Always returns false so the visit reaches every step instead of stopping at the
                // first one.
                return false;
            });
            // Sorted by HolderPosition's ordering; the sort is deferred until the caller
            // enumerates the result.
            return positions.OrderBy(hp => hp);
        }

        public IEnumerable<HolderPosition> GetExpandedPositions()
        {
            // Expansion applies only to a Plate with a line-shaped transducer and column-level
            // RFID scanning. Holder is not serialized, so for a freshly deserialized method it is
            // null and the plain positions are returned.
            if (Holder is Plate && InstrumentConfiguration.Instrument_TransducerShape == TransducerShape.Line &&
                ((Plate)Holder).RFIDScanLevel == RFIDScanLevel.Column)
            {
                var positions = new List<HolderPosition>();
                // For a plate with 24 or 48 columns this is 8, whatever NumberOfRows holds.
                var rows = ((Plate)Holder).EffectiveNumberOfRows;
                foreach (var pos in GetPositions())
                {
                    var col = pos.GetColumnNumber();
                    // Each position is replaced by its whole column: with 8 rows, positions B3 and
                    // F3 both expand to rows 1 to 8 of column 3.
                    for (var row = 1; row <= rows; row++)
                    {
                        positions.Add(HolderPositionHelper.ColumnAndRowNumbersToHolderPosition(col, row));
                    }
                }

                // Distinct removes the repeats that arise when several positions share a column,
                // and it keeps first-seen order.
                return positions.Distinct();
            }
            else
            {
                return GetPositions();
            }
        }

        public IEnumerable<HolderPosition> FilterPositions(List<HolderPosition> filterPositions)
        {
            // A null filter means no filtering, whereas an empty list yields nothing.
            if (filterPositions == null) return GetExpandedPositions();
            return GetExpandedPositions().Where(position => filterPositions.Contains(position));
        }

        public string Signature { get; set; }
        public string MultipartSignature { get; set; }

        public List<Step> MethodSteps { get; set; }
        public override string ToString()
        {
            return Name;
        }
    }
}
