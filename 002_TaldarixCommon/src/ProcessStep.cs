/*
 * Groups inner steps with the sample locations they apply to and the dither radii, speed and pause
 * used while processing them. Method's validation checks read SampleLocations and
 * ContainsChildTreatmentOrDelay, and GetPositions feeds the method's position list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
    public class ProcessStep : CompositeStep
    {
        public List<HolderInfo> SampleLocations { get; set; }

        [Parameter("Process.ADither")]
        public float ADitherRadius { get; set; }

        [Parameter("Process.BDither")]
        public float BDitherRadius { get; set; }

        [Parameter("Process.CDither")]
        public float CDitherRadius { get; set; }

        [Parameter("Process.Speed")]
        public float DitherSpeed { get; set; }

        [Parameter("Process.PauseDuration")]
        public uint DitherPauseDuration { get; set; }

        public bool HasDithering
        {
            // Dithering needs a positive speed and at least one positive radius, so a speed of 0
            // with an A radius of 1.5 gives false.
            get => DitherSpeed > 0f &&
                   (ADitherRadius > 0f || BDitherRadius > 0f || CDitherRadius > 0f);
        }

        /// <summary>
        /// Leaves ID as Guid.Empty, unlike the other constructors.
        /// </summary>
        public ProcessStep()
        {
            SampleLocations = new List<HolderInfo>();
            ADitherRadius = Convert.ToSingle(TagLookup.Singleton.GetDefault(this, "ADitherRadius"));
            BDitherRadius = Convert.ToSingle(TagLookup.Singleton.GetDefault(this, "BDitherRadius"));
            CDitherRadius = Convert.ToSingle(TagLookup.Singleton.GetDefault(this, "CDitherRadius"));
            DitherSpeed = Convert.ToSingle(TagLookup.Singleton.GetDefault(this, "DitherSpeed"));
            // Convert.ToUInt32 rounds the default to the nearest whole number (2.7 becomes 3) and
            // throws OverflowException on a negative value, whereas the other constructors cast
            // and truncate (2.7 becomes 2).
            DitherPauseDuration = Convert.ToUInt32(Convert.ToSingle(TagLookup.Singleton.GetDefault(this, "DitherPauseDuration")));

        }

        public ProcessStep(IEnumerable<Step> stepList, List<HolderInfo> positionList, float aDither, float bDither, float cDither, float speed, float pauseDuration)
            : base(stepList)
        {
            ID = Guid.NewGuid();
            SampleLocations = positionList;
            ADitherRadius = aDither;
            BDitherRadius = bDither;
            CDitherRadius = cDither;
            DitherSpeed = speed;
            DitherPauseDuration = (uint)pauseDuration;

        }

        public ProcessStep(List<HolderInfo> positionList, float aDither, float bDither, float cDither, float speed, float pauseDuration)
        {
            ID = Guid.NewGuid();
            SampleLocations = positionList;
            ADitherRadius = aDither;
            BDitherRadius = bDither;
            CDitherRadius = cDither;
            DitherSpeed = speed;
            DitherPauseDuration = (uint)pauseDuration;
        }

        public bool ContainsChildTreatmentOrDelay()
        {
            // True when any step reached by this step's visit is a treatment or delay step.
            return VisitSteps(step => step is TreatmentStep || step is DelayStep);
        }

        /// <summary>
        /// Returns null rather than an empty sequence when there are no samples, and
        /// Method.GetPositions skips nulls. The Select is lazy, so later changes to SampleLocations
        /// show up in the result.
        /// </summary>
        public override IEnumerable<HolderPosition> GetPositions()
        => SampleLocations.Count == 0 ? null : SampleLocations.Select(holderInfo => holderInfo.Position);
    }
}
