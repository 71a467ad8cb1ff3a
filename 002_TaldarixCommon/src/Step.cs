/*
 * Base for all steps: visiting applies the predicate to the step itself, and by default a step has
 * no children and no positions.
 */
using System;
using System.Collections.Generic;
using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
    public abstract class Step : IStep
    {
        public Guid ID { get; set; }

        public virtual bool VisitSteps(Func<IStep, bool> func) => func.Invoke(this);

        public virtual bool HasChild(IStep possibleChildStep) => false;

        public virtual IEnumerable<HolderPosition> GetPositions() => null;
    }
}
