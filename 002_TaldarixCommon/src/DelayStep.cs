/*
 * Step holding a Duration: the parameterless constructor loads its default through TagLookup,
 * while the other takes it directly and assigns a new Guid ID.
 */
using Taldarix.Common.Interfaces;
using System;

namespace Taldarix.Common
{
    public class DelayStep : Step, IDelayStep
    {
        [Parameter("Delay.Duration")]
        public float Duration { get; set; }

        public DelayStep()
        {
            Duration = Convert.ToSingle(TagLookup.Singleton.GetDefault(this, "Duration"));
        }

        public DelayStep(float duration)
        {
            ID = Guid.NewGuid();
            Duration = duration;
        }
    }
}
