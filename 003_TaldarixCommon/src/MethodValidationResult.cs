using System.ComponentModel;

namespace Taldarix.Common
{
    /// <summary>
    /// An enumeration of the possible results of validating a method.
    /// </summary>
    public enum MethodValidationResult
    {
        /// <summary>
        /// There were no errors in the method.
        /// </summary>
        [Description("")]
        NoError,

        /// <summary>
        /// The method was internally inconsistent.
        /// </summary>
        [Description("Invalid method parameters")]
        BadMethodParameters,

        /// <summary>
        /// The specified plate definition file could not be loaded.
        /// </summary>
        [Description("Cannot load plate definition file")]
        CannotLoadPlateFile,

        /// <summary>
        /// The specified plate definition file could not be found.
        /// </summary>
        [Description("Cannot find plate definition file")]
        MissingPlateFile,

        /// <summary>
        /// The specified plate definition file has some unknown error.
        /// </summary>
        [Description("Unknown plate definition file error")]
        UnknownPlateFileError,

        /// <summary>
        /// The specified plate definition file was not valid.
        /// </summary>
        [Description("Invalid plate definition")]
        InvalidPlateFile,

        /// <summary>
        /// The specified plate definition file version is unknown (and hence unsupported
        /// by this release).
        /// </summary>
        [Description("Unknown plate file version")]
        UnknownPlateFileVersion,

        /// <summary>
        /// No method was specified in the harness for the run.
        /// </summary>
        [Description("No method selected")]
        NoMethod,

        /// <summary>
        /// The method file was not valid.
        /// </summary>
        [Description("Invalid method file")]
        InvalidMethodFile,

        /// <summary>
        /// The method file can't be found.
        /// </summary>
        [Description("Method file cannot be found")]
        MissingMethodFile,

        /// <summary>
        /// The method file cannot be loaded (not parseable, wrong format, etc). This may
        /// be an invalid method, but we can't tell that.
        /// </summary>
        [Description("Cannot load method file")]
        CannotLoadMethodFile,

        /// <summary>
        /// The method is not compatible with the instrument's instrument family.
        /// </summary>
        [Description("Method incompatible with current instrument")]
        IncompatibleInstrumentFamily,

        /// <summary>
        /// The plate definition is not compatible with the instrument's instrument family.
        /// </summary>
        [Description("Plate definition is incompatible with current instrument")]
        IncompatiblePlateInstrumentFamily,

        /// <summary>
        /// The method has an invalid signature.
        /// </summary>
        [Description("Method has invalid signature")]
        InvalidMethodSignature,

        /// <summary>
        /// The plate definition has an invalid signature.
        /// </summary>
        [Description("Plate definition has invalid signature")]
        InvalidPlateSignature,

        /// <summary>
        /// One or more positions in the plate definition are not internally consistent.
        /// </summary>
        [Description("Invalid plate definition parameters")]
        BadPlateParameters,

        [Description("To use this 8.x plate in SonoLab 10, run the SonoLab 8.x Data Converter")]
        WrongPlateSoftwareVersion,
        [Description("To use this 8.x Method in SonoLab 10, run the SonoLab 8.x Data Converter")]
        WrongMethodSoftwareVersion,

        [Description("Plate definition has passed its expiration date")]
        ExpiredPlateFile,

        [Description("Net RFID position is invalid; check RFID scan position and RFID offset in the plate definition")]
        InvalidNetRFIDPosition,

        /// <summary>
        /// Plate def is custom vs. Taldarix
        /// </summary>
        [Description("Plate definition has invalid source. Only Taldarix plates are allowed")]
        InvalidPlateDefinitionSource,

        /// <summary>
        /// One of the plate's water levels is not valid
        /// </summary>
        [Description("Plate definition has invalid water level(s)")]
        InvalidPlateWaterLevel,

        /// <summary>
        /// The method needs a handheld RFID reader, but none is detected or enabled.
        /// </summary>
        [Description("Method requires use of a handheld RFID, but handheld RFID not detected or enabled")]
        MethodRequiresHandheldRFID,

        /// <summary>
        /// A method refers to a position that is not defined in the plate.
        /// </summary>
        [Description("Method refers to positions not defined in plate")]
        InvalidMethodPositions,
    }
}
