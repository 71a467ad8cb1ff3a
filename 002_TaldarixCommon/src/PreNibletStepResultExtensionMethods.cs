namespace Taldarix.Common
{
    /// <summary>
    /// Class that provides helper extension methods to the PreNibletStepResult enumeration class.
    /// </summary>
    public static class PreNibletStepResultExtensionMethods
    {
        /// <summary>
        /// Returns whether this result requires the pre-niblet steps to be repeated
        /// </summary>
        /// <param name="result">A <see cref="PreNibletStepResult"/></param>
        /// <returns>True if the pre-niblet steps must be repeated</returns>
        public static bool RequiresPrenibletStepsRepeated(this PreNibletStepResult result)
        {
            switch (result)
            {
                case PreNibletStepResult.RetryingWaterLevel:
                case PreNibletStepResult.RetryingDegas:
                case PreNibletStepResult.RetryingTemperature:
                case PreNibletStepResult.RetryingHoming:
                case PreNibletStepResult.RetryingAutoFill:

                    return true;

                default:

                    return false;
            }
        }
    }
}
