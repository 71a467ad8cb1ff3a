/*
 * A step holding a duration plus the PIP, CPB and DF values from AFAStep, each defaulted from
 * TagLookup by property name.
 */
using System;
using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
    public class TreatmentStep : AFAStep, ITreatmentStep
    {
        [Parameter("Treatment.Duration")]
        public float Duration { get; set; }

        /// <summary>
        /// ID stays Guid.Empty here; only the parameterized constructor assigns one.
        /// </summary>
        public TreatmentStep()
        {
            Duration = Convert.ToSingle(TagLookup.Singleton.GetDefault(this, "Duration"));
            PIP = Convert.ToSingle(TagLookup.Singleton.GetDefault(this, "PIP"));
            CPB = (uint)Convert.ToInt32(TagLookup.Singleton.GetDefault(this, "CPB"));
            DF = (uint)Convert.ToInt32(TagLookup.Singleton.GetDefault(this, "DF"));
        }

        public TreatmentStep(float pip, uint dutyFactor, uint cyclesPerBurst, float duration)
        {
            ID = Guid.NewGuid();
            PIP = pip;
            DF = dutyFactor;
            CPB = cyclesPerBurst;
            Duration = duration;
        }
    }
}
