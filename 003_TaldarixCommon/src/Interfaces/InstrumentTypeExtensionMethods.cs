namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// What an instrument type is built with, read from the attributes on its InstrumentType member,
    /// and the features that follow from that.
    /// </summary>
    public static class InstrumentTypeExtensionMethods
    {
        public static ElectronicsType GetElectronicsType(this InstrumentType instrumentType)
            => instrumentType.GetAttribute<ElectronicsTypeAttribute>()?.ElectronicsType ?? ElectronicsType.Unknown;

        public static MotionSystem GetMotionSystem(this InstrumentType instrumentType)
            => instrumentType.GetAttribute<MotionSystemAttribute>()?.MotionSystem ?? MotionSystem.Unknown;

        public static WaterControlScheme GetWaterControlScheme(this InstrumentType instrumentType)
            => instrumentType.GetAttribute<WaterControlSchemeAttribute>()?.WaterControlScheme ?? WaterControlScheme.Unknown;

        public static TransducerShape GetTransducerShape(this InstrumentType instrumentType)
            => instrumentType.GetAttribute<TransducerShapeAttribute>()?.TransducerShape ?? TransducerShape.Unknown;

        public static InstrumentFamily GetInstrumentFamily(this InstrumentType instrumentType)
            => instrumentType.GetAttribute<InstrumentFamilyAttribute>()?.InstrumentFamily ?? InstrumentFamily.INVALID;

        public static InstrumentPlateFamily GetInstrumentPlateFamily(this InstrumentType instrumentType)
            => instrumentType.GetAttribute<InstrumentPlateFamilyAttribute>()?.InstrumentPlateFamily ?? InstrumentPlateFamily.Unknown;

        public static bool Is220Type(this InstrumentType instrumentType) => instrumentType.GetElectronicsType() == ElectronicsType.Electronics220;

        public static bool Is230Type(this InstrumentType instrumentType) => instrumentType.GetElectronicsType() == ElectronicsType.Electronics230;

        public static bool IsInSameFamily(this InstrumentType instrumentType, InstrumentType otherInstrumentType)
            => instrumentType.GetInstrumentFamily() == otherInstrumentType.GetInstrumentFamily();

        /// <summary>
        /// A real instrument: its family is neither INVALID nor one of the UNKNOWN families.
        /// </summary>
        public static bool IsValidInstrument(this InstrumentType instrumentType)
        {
            var family = instrumentType.GetInstrumentFamily();
            return family != InstrumentFamily.INVALID && family != InstrumentFamily.UNKNOWN220 && family != InstrumentFamily.UNKNOWN230;
        }

        public static bool CanBeClustered(this InstrumentType instrumentType) => instrumentType.IsValidInstrument();

        public static bool SupportsMotion(this InstrumentType instrumentType) => instrumentType.GetMotionSystem().IsMotionSupported();

        public static bool UsesPlates(this InstrumentType instrumentType) => instrumentType.GetMotionSystem().PlateSupported();

        /// <summary>
        /// Process steps treat sample positions, which needs motion.
        /// </summary>
        public static bool CanHaveProcessSteps(this InstrumentType instrumentType) => instrumentType.SupportsMotion();

        /// <summary>
        /// The RFID reader sits at a scan position that the stage moves the holder to.
        /// </summary>
        public static bool IsInternalRFIDSupported(this InstrumentType instrumentType) => instrumentType.SupportsMotion();

        public static bool SupportsAdvancedMethodOptions(this InstrumentType instrumentType) => instrumentType.UsesPlates();

        /// <summary>
        /// ML230 consumables come only from Taldarix.
        /// </summary>
        public static bool RequiresTaldarixPlates(this InstrumentType instrumentType)
            => instrumentType.GetInstrumentPlateFamily() == InstrumentPlateFamily.ML230;

        public static bool SupportsDegas(this InstrumentType instrumentType) => instrumentType.GetWaterControlScheme().IsDegasPumpSupported();

        /// <summary>
        /// The 220 water control only reports whether the water level is low, not a level.
        /// </summary>
        public static bool IsWaterLevelBinary(this InstrumentType instrumentType) => instrumentType.GetWaterControlScheme() == WaterControlScheme.WCS2_0;

        public static bool ControlsWaterFlowAndTemperature(this InstrumentType instrumentType)
        {
            var scheme = instrumentType.GetWaterControlScheme();
            return scheme != WaterControlScheme.Unknown && scheme != WaterControlScheme.TemperatureOnly;
        }
    }
}
