/*
 * Validation outcome; Success is 0, so an unset result reads as Success.
 */
namespace Taldarix.Common
{
    public enum ParameterValidationResult
    {
        Success,
        Failure
    }
}
