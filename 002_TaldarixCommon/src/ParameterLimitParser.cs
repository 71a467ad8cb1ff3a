/*
 * Turns limit text such as "if (T2Transducer) 85000 else lookup(TempSetpoint|1,2|20,3)" into a
 * ParameterLimit made of clauses. Parse strips whitespace, lowercases the text and splits it on
 * the keywords if and else. Each piece is then classified as a constant, a lookup, or a
 * parenthesised condition followed by a constant or lookup. Conditions and lookup parameters are
 * matched against fixed names, and lookup bodies become lists of data points. A lookup clause
 * reads the current temperature setpoint from the method property provider each time it is
 * evaluated.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Taldarix.Common.Exceptions;

namespace Taldarix.Common
{
    public class ParameterLimitParser
    {
        public ParameterLimit Parse(string limitText)
        {
            // Lowercasing makes the keyword split case-insensitive. The name matches below use
            // OrdinalIgnoreCase, so they still accept the lowercased text.
            limitText = limitText.RemoveWhiteSpace().ToLower();
            // For the example text the pieces are "(t2transducer)85000" and
            // "lookup(tempsetpoint|1,2|20,3)". Empty pieces, such as the one before a leading if,
            // are dropped.
            var tokens = limitText.Split(new []{"if", "else"}, StringSplitOptions.RemoveEmptyEntries);
            var clauses = new List<Clause>();
            foreach (var token in tokens)
            {
                //text=85000
                if (float.TryParse(token, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var constantValue))
                {
                    clauses.Add(new ConstantClause{Value = constantValue});
                    continue;
                }

                //text=lookup(...)
                if (token.StartsWith("lookup"))
                {
                    var lookupBody = token.ExtractParenContents();
                    clauses.Add(ParseLookupBody(lookupBody));
                    continue;
                }

                //text=(...)85000 or text=(...)lookup(...)
                if (token[0] == '(')
                {
                    var condition = token.ExtractParenContents();
                    var clause = new ConditionClause
                    {
                        Condition = ParseParameterLimitCondition(condition)
                    };
                    clauses.Add(clause);
                    // Everything after the first ')' is the clause's result. If it is neither a
                    // number nor a lookup, Value stays null and no error is raised here.
                    var closeParen = token.IndexOf(')');
                    var subToken = token.Substring(closeParen + 1);
                    if (float.TryParse(subToken, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var resultConstant))
                    {
                        clause.Value = new ConstantClause
                        {
                            Value = resultConstant
                        };
                    }
                    if (subToken.StartsWith("lookup"))
                    {
                        var lookupBody = subToken.ExtractParenContents();
                        clause.Value = ParseLookupBody(lookupBody);
                    }
                    continue;
                }

                // Any other piece, including a misspelled keyword, aborts the whole parse.
                throw new SonoLabParseException("Invalid limit text: " + token);
            }

            // At most one bare value clause is allowed, and it must come last so it acts as the
            // fallback after the conditions. "85000" alone passes, while "85000 else
            // (t2transducer)1" fails the last-position check.
            var valueClauseCount = clauses.Count(clause => clause is ValueClause);
            if (valueClauseCount > 1) throw new SonoLabParseException("There can only be one value clause (constant or lookup)");
            if (valueClauseCount == 1 && !(clauses[clauses.Count - 1] is ValueClause))
                throw new SonoLabParseException("Value clause (constant or lookup) must be last");
            return new ParameterLimit(clauses);
        }

        #region Lookup Functions
        
        private LookupClause ParseLookupBody(string lookupBody)
        {
            var lookupClause = new LookupClause{ LookupDataPoints = new List<LookupDataPoint>() };
            // The body splits on '|': the first part names the lookup parameter and each later
            // part is an "x,y" point. So "tempsetpoint|1,2|20,3" gives the parameter plus two
            // points.
            var tokens = lookupBody.Split('|');
            for (int i = 0; i < tokens.Length; i++)
            {
                if (i == 0)
                {
                    lookupClause.LookupParameter = ParseParameterLimitLookupParameter(tokens[0]);
                }
                else
                {
                    var pointTokens = tokens[i].Split(','); 
                    // Both coordinates must parse as floats. The point count is not checked here,
                    // so a table with fewer than two points fails only when LinearLookup is built
                    // at first evaluation.
                    if (float.TryParse(pointTokens[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var xValue) && float.TryParse(pointTokens[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var yValue))
                    {
                        lookupClause.LookupDataPoints.Add(new LookupDataPoint{ X = xValue, Y = yValue });
                    }
                    else throw new SonoLabParseException($"Invalid data point values X={pointTokens[0]}, Y={pointTokens[1]}");
                }
            }
            return lookupClause;
        }
        
        private ParameterLimitCondition ParseParameterLimitCondition(string text)
        {
            if (text == null)
                throw new SonoLabParseException("Invalid condition text: cannot be null");

            if (text.Equals("T2Transducer", StringComparison.OrdinalIgnoreCase))
                return ParameterLimitCondition.T2Transducer;
            if (text.Equals("T3Transducer", StringComparison.OrdinalIgnoreCase))
                return ParameterLimitCondition.T3Transducer;

            throw new SonoLabParseException("Invalid condition text: " + text);
        }

        private ParameterLimitLookupParameter ParseParameterLimitLookupParameter(string text)
        {
            if (text == null)
                throw new SonoLabParseException("Invalid lookup parameter text: cannot be null");

            if (text.Equals("TempSetpoint", StringComparison.OrdinalIgnoreCase))
                return ParameterLimitLookupParameter.TempSetpoint;

            throw new SonoLabParseException("Invalid lookup parameter text: " + text);
        }
        
        #endregion
        
        #region Clauses
        
        public abstract class Clause
        {
            public abstract bool CanEvaluate();

            public abstract float Evaluate();
        }
        
        /// <summary>
        /// Clause where the Value has a conditional to it.
        /// </summary>
        public class ConditionClause : Clause
        {
            public ParameterLimitCondition Condition { get; set; }
            
            /// <summary>
            /// A constant or lookup value.
            /// </summary>
            public ValueClause Value { get; set; }

            /// <summary>
            /// Any condition value other than the two known ones throws, though the parser only
            /// produces these two.
            /// </summary>
            public override bool CanEvaluate()
            {
                //for now assume all conditions will always be can evaluate
                switch (Condition)
                {
                    case ParameterLimitCondition.T2Transducer:
                        return true;
                    
                    case ParameterLimitCondition.T3Transducer:
                        return true;
                    
                    default:
                        throw new SonoLabParseException($"Unsupported condition: {Condition}");
                }
            }

            public override float Evaluate()
            {
                // Value is the constant or lookup that followed the condition's closing
                // parenthesis.
                return Value.Evaluate();
            }
        }
        
        /// <summary>
        /// Base clause for the two kinds of value clauses: constant or a lookup.
        /// </summary>
        public abstract class ValueClause : Clause
        {
            /// <summary>
            /// Value clauses always accept evaluation, which lets a trailing one serve as the
            /// default when evaluated in order.
            /// </summary>
            public override bool CanEvaluate() => true;
        }
        
        /// <summary>
        /// Constant value clause.
        /// </summary>
        public class ConstantClause : ValueClause
        {
            public float Value { get; set; }
            public override float Evaluate() => Value;
        }

        /// <summary>
        /// Lookup clause.
        /// </summary>
        public class LookupClause : ValueClause
        {
            private LinearLookup _linearLookup;
            
            public ParameterLimitLookupParameter LookupParameter { get; set; }
            
            public List<LookupDataPoint> LookupDataPoints { get; set; }
            
            public override float Evaluate()
            {
                // The interpolation table is built once, on first use, from a sorted copy of
                // LookupDataPoints, so later changes to that list are not seen.
                if (_linearLookup == null)
                {
                    _linearLookup = new LinearLookup(LookupDataPoints);
                }

                // The input is read fresh on every evaluation, so the result follows the current
                // setpoint.
                var lookupParameterValue = GetLookupParameterValue();
                return _linearLookup.Lookup(lookupParameterValue);
            }
            
            private float GetLookupParameterValue()
            {
                switch (LookupParameter)
                {
                    case ParameterLimitLookupParameter.TempSetpoint:
                        return MethodPropertyProvider.Instance.GetFloatValue("Method.TempSetpoint").Value; 
                    
                    default:
                        throw new SonoLabParseException($"Unsupported lookup parameter: {LookupParameter}");
                }
            }
        }
        #endregion
    }
}
