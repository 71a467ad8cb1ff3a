using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
    /// <summary>
    /// Extension methods for the <see cref="MethodValidationResult"/> enumeration.
    /// </summary>
    public static class MethodValidationResultExtensionMethods
    {
        /// <summary>
        /// Gets a value indicating whether the specified validation result was valid, i.e. no errors.
        /// </summary>
        /// <param name="validationResult">The validation result.</param>
        /// <returns>true if <paramref name="validationResult"/> is valid, i.e. equal to <see cref="MethodValidationResult.NoError"/>.</returns>
        public static bool IsValid(this MethodValidationResult validationResult) => validationResult == MethodValidationResult.NoError;

        /// <summary>
        /// Gets a value indicating whether <paramref name="validationResult"/> is valid for a loadable method, i.e. a method
        /// that can be loaded and / or started.
        ///
        /// A method can be loaded unless the method file itself is invalid, missing, cannot be read or does not
        /// match the current instrument.
        /// </summary>
        /// <param name="validationResult">The method validation result.</param>
        /// <returns>true unless <paramref name="validationResult"/> indicates a problem with the method file itself.</returns>
        public static bool IsLoadableMethod(this MethodValidationResult validationResult)
        {
            switch (validationResult)
            {
                /*
                 * All of these mean the method is NOT loadable
                 */
                case MethodValidationResult.InvalidMethodFile:
                case MethodValidationResult.MissingMethodFile:
                case MethodValidationResult.CannotLoadMethodFile:
                case MethodValidationResult.IncompatibleInstrumentFamily:
                    return false;

                /*
                 * All others mean the method is loadable.
                 */
                default:
                    return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the specified validation result relates to a plate, rather than
        /// a method.
        /// </summary>
        /// <param name="validationResult">The validatation result to be examined.</param>
        /// <returns>true if <paramref name="validationResult"/> indicates an error in the plate file (rather than the method).</returns>
        public static bool IsPlateRelated(this MethodValidationResult validationResult)
        {
            switch (validationResult)
            {
                case MethodValidationResult.CannotLoadPlateFile:
                case MethodValidationResult.MissingPlateFile:
                case MethodValidationResult.UnknownPlateFileError:
                case MethodValidationResult.InvalidPlateFile:
                case MethodValidationResult.UnknownPlateFileVersion:
                case MethodValidationResult.InvalidPlateSignature:
                case MethodValidationResult.BadPlateParameters:
                case MethodValidationResult.InvalidMethodPositions:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the plate of a method can be loaded.
        /// </summary>
        public static bool IsLoadablePlate(this MethodValidationResult validationResult)
        {
            switch (validationResult)
            {
                case MethodValidationResult.PlateFileNotSpecified:
                case MethodValidationResult.WrongPlateSoftwareVersion:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether a method with this validation result can be opened in the method editor.
        /// </summary>
        public static bool IsEditable(this MethodValidationResult validationResult)
        {
            switch (validationResult)
            {
                case MethodValidationResult.NoError:
                case MethodValidationResult.MethodRequiresHandheldRFID:
                case MethodValidationResult.BadMethodParameters:
                case MethodValidationResult.WrongMethodSoftwareVersion:
                    return true;
                default:
                    return false;
            }
        }
    }
}
