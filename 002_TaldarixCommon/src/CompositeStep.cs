/*
 * Groups steps into a tree and walks it depth-first, visiting the composite before its children in
 * list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
    public class CompositeStep : Step
    {
        public List<Step> InnerSteps { get; set; }

        public CompositeStep()
        {
            InnerSteps = new List<Step>();
        }

        public CompositeStep(IEnumerable<Step> steps)
        {
            InnerSteps = steps.ToList();
        }

        /// <summary>
        /// Pre-order walk that stops at the first node, nested or not, for which func returns true.
        /// </summary>
        public override bool VisitSteps(Func<IStep, bool> func)
        {
            if (func(this)) return true;
            foreach (var step in InnerSteps)
            {
                if(step.VisitSteps(func))
                    return true;
            }
            return false;
        }

        public override bool HasChild(IStep possibleChildStep)
        {
            // Checks direct children only; the cast throws InvalidCastException for an IStep that
            // is not a Step.
            return InnerSteps.Contains((Step)possibleChildStep);
        }
    }
}
