/*
 * Holds the clauses parsed from one limit text and evaluates them in order, returning the value of
 * the first clause that reports it can be evaluated.
 */
using System.Collections.Generic;
using Taldarix.Common.Exceptions;

namespace Taldarix.Common
{
    public class ParameterLimit
    {
        private List<ParameterLimitParser.Clause> _clauses;
        
        public List<ParameterLimitParser.Clause> Clauses => _clauses;

        public ParameterLimit(List<ParameterLimitParser.Clause> clauses)
        {
            _clauses = clauses;
        }

        public float Evaluate()
        {
            foreach (var clause in _clauses)
            {
                if (clause.CanEvaluate())
                    return clause.Evaluate();
            }

            // Reached when the list is empty, as with limit text that has no pieces, or when every
            // clause declines.
            throw new SonoLabException("Could not evaluate");
        }
    }
}
