namespace Taldarix.Common
{
    /// <summary>
    /// Extension methods for AcousticExceptionType and nested types
    /// </summary>
    public static class AcousticExceptionTypeExtensionMethods
    {
        /// <summary>
        /// Returns true if this AcousticExceptionType corresponds to a failure when calling StartTreatment.
        /// </summary>
        /// <param name="acousticExceptionType"></param>
        /// <returns> True if this AcousticExceptionType corresponds to a failure when calling StartTreatment. </returns>
        public static bool StartTreatmentCommandFailed(this AcousticExceptionType acousticExceptionType)
        {
            return acousticExceptionType == AcousticExceptionType.StartTreatmentCommandFailed ||
                   acousticExceptionType == AcousticExceptionType.StartTreatmentCommandFailed_InterlockError ||
                   acousticExceptionType == AcousticExceptionType.StartTreatmentCommandFailed_ExtensionBoardError ||
                   acousticExceptionType == AcousticExceptionType.StartTreatmentCommandFailed_PowerBoardError;
        }

        /// <summary>
        /// Returns true if the TreatmentDidNotStart.  Usually because StartTreatment was unsuccessul or TreatmentCouldNotStartPreConditions
        /// </summary>
        /// <param name="acousticExceptionType"></param>
        /// <returns> True if the TreatmentDidNotStart.  Usually because StartTreatment was unsuccessul or TreatmentCouldNotStartPreConditions </returns>
        public static bool TreatmentDidNotStart(this AcousticExceptionType acousticExceptionType)
        {
            return acousticExceptionType == AcousticExceptionType.StartTreatmentCommandFailed ||
                   acousticExceptionType == AcousticExceptionType.StartTreatmentCommandFailed_InterlockError ||
                   acousticExceptionType == AcousticExceptionType.StartTreatmentCommandFailed_ExtensionBoardError ||
                   acousticExceptionType == AcousticExceptionType.StartTreatmentCommandFailed_PowerBoardError ||
                   acousticExceptionType == AcousticExceptionType.TreatmentCouldNotStartPreConditions ||
                   acousticExceptionType == AcousticExceptionType.TreatmentFailedToSetParameters;
        }
    }
}
