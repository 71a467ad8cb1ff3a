/*
 * Wraps a list of steps in a CompositeStep subtype with no extra state, built either empty or from
 * the given steps.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Taldarix.Common
{
    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    public class MethodPseudoStep : CompositeStep
    {
        public MethodPseudoStep() { }

        public MethodPseudoStep(IEnumerable<Step> steps)
            : base(steps)
        {
        }
    }
}
