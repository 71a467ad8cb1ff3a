/*
 * Which parameter a limit lookup targets; Unknown is 0 and TempSetpoint is 1.
 */
namespace Taldarix.Common
{
    public enum ParameterLimitLookupParameter
    {
        Unknown,
        TempSetpoint
    }
}
