/*
 * Reads a method validation result through four independent tests: whether the method can be
 * loaded, whether the plate can be loaded, whether the problem concerns the plate, and whether the
 * method can still be edited. Only NoError counts as valid, yet many other results still allow
 * loading or editing. The sets overlap. WrongPlateSoftwareVersion, for example, blocks plate
 * loading and is plate-related, while the method stays loadable.
 */
using Taldarix.Common.Interfaces;

namespace Taldarix.Common.Interfaces
{
    public static class MethodValidationResultExtensionMethods
    {
        /// <summary>
        /// Returns a bool when true means that the result was Valid.
        /// </summary>
        /// <param name="validationResult">Result of the validation operation</param>
        /// <returns>True if Valid, otherwise False</returns>
        public static bool IsValid(this MethodValidationResult validationResult)
        {
            return validationResult == MethodValidationResult.NoError;
        }

        public static bool IsLoadableMethod(this MethodValidationResult validationResult)
        {
            switch (validationResult)
            {
                // Only these four results block loading the method. Every other result still loads
                // it, plate mismatches included.
                case MethodValidationResult.Unknown:
                case MethodValidationResult.NoPrimeMethodInFile:
                case MethodValidationResult.WrongMethodSoftwareVersion:
                case MethodValidationResult.InvalidMethodData:
                    return false;
                default:
                    return true;
            }
        }

        public static bool IsLoadablePlate(this MethodValidationResult validationResult)
        {
            switch (validationResult)
            {
                // Only these two results block loading the plate. Other plate-related results,
                // such as PlateMismatch, still let it load.
                case MethodValidationResult.MissingPlateHolderInformation:
                case MethodValidationResult.WrongPlateSoftwareVersion:
                    return false;
                default:
                    return true;
            }
        }

        public static bool IsPlateRelated(this MethodValidationResult validationResult)
        {
            switch (validationResult)
            {
                case MethodValidationResult.TransducerPlateMismatch:
                case MethodValidationResult.MissingPlateHolderInformation:
                case MethodValidationResult.TransducerMismatch:
                case MethodValidationResult.WellPositionMismatch:
                case MethodValidationResult.HolderMismatch:
                case MethodValidationResult.PlateMismatch:
                case MethodValidationResult.CenterPositionIncorrect:
                case MethodValidationResult.WrongPlateSoftwareVersion:
                    return true;
                default:
                    return false;
            }
        }
        
        public static bool IsEditable(this MethodValidationResult validationResult)
        {
            switch (validationResult)
            {
                // The editable results include three that block loading, so a method that cannot
                // be loaded may still be edited. No plate-related result is editable.
                case MethodValidationResult.NoError:
                case MethodValidationResult.MethodRequiresHandheldRFID:
                case MethodValidationResult.InvalidMethodData:
                case MethodValidationResult.NoPrimeMethodInFile:
                case MethodValidationResult.WrongMethodSoftwareVersion:
                    return true;
                default:
                    return false;
            }
        }
    }
}
