/*
 * Classifies tag scan outcomes. Every outcome that FailedValidation accepts also makes TagDetected
 * true. Success is the only detected outcome that does not fail validation, and all other outcomes
 * give false to both.
 */
using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
    public static class ScanOutcomeExtensionMethods
    {
        public static bool FailedValidation(this ScanOutcome scanOutcome)
        {
            return scanOutcome == ScanOutcome.PartNumberMismatch
                || scanOutcome == ScanOutcome.InvalidCryptoHash
                || scanOutcome == ScanOutcome.PlateNotProgrammed;
        }

        public static bool TagDetected(this ScanOutcome outcome) {
            switch (outcome) {
                case ScanOutcome.Success:
                case ScanOutcome.PartNumberMismatch:
                case ScanOutcome.InvalidCryptoHash:
                case ScanOutcome.PlateNotProgrammed:
                    return true;
                default:
                    return false;
            }
        }
    }
}
