/*
 * A composite step that carries an iteration count, defaulted from TagLookup, which also decides
 * whether the step can be visited.
 */
using System;
using System.Collections.Generic;

namespace Taldarix.Common
{

    public class RepeatStep : CompositeStep
    {
        private int _iterations;

        [Parameter("Repeat.Iterations")]
        public int Iterations
        {
            get => _iterations;
            set => _iterations = value;
        }

        public RepeatStep()
        {
            Iterations = Convert.ToInt32(TagLookup.Singleton.GetDefault(this, "Iterations"));
        }

        /// <summary>
        /// Iterations stays 0 here, so the block is invisible to visits until the count is set.
        /// </summary>
        public RepeatStep(IEnumerable<Step> stepList)
            : base(stepList)
        {
            ID = Guid.NewGuid();
        }

        public RepeatStep(IEnumerable<Step> stepList, int iterations)
            : base(stepList)
        {
            ID = Guid.NewGuid();
            Iterations = iterations;
        }

        public override bool VisitSteps(Func<Interfaces.IStep, bool> func)
        {
            // With 0 iterations func is never called, neither on this step nor on anything
            // base.VisitSteps would reach, so every method query ignores the whole block.
            if (Iterations == 0) return false;
            return base.VisitSteps(func);
        }
    }
}
