/*
 * Selects a limit set by transducer; Unknown is 0 and the default.
 */
namespace Taldarix.Common
{
    public enum ParameterLimitCondition
    {
        Unknown,
        T2Transducer,
        T3Transducer
    }
}
