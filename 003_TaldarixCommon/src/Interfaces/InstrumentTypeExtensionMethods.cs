using System;
using System.Linq;

namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// What an instrument type is made of, read from the attributes on its InstrumentType member
    /// (electronics, transducer shape, motion system, water control scheme, instrument and plate family).
    /// </summary>
    public static class InstrumentTypeExtensionMethods
    {
        private static T GetAttribute<T>(InstrumentType instrumentType) where T : Attribute
        {
            var member = typeof(InstrumentType).GetField(instrumentType.ToString());
            return member?.GetCustomAttributes(typeof(T), false).Cast<T>().FirstOrDefault();
        }

        public static ElectronicsType GetElectronicsType(this InstrumentType instrumentType)
            => GetAttribute<ElectronicsTypeAttribute>(instrumentType)?.ElectronicsType ?? ElectronicsType.Unknown;

        public static TransducerShape GetTransducerShape(this InstrumentType instrumentType)
            => GetAttribute<TransducerShapeAttribute>(instrumentType)?.TransducerShape ?? TransducerShape.Unknown;

        public static MotionSystem GetMotionSystem(this InstrumentType instrumentType)
            => GetAttribute<MotionSystemAttribute>(instrumentType)?.MotionSystem ?? MotionSystem.Unknown;

        public static WaterControlScheme GetWaterControlScheme(this InstrumentType instrumentType)
            => GetAttribute<WaterControlSchemeAttribute>(instrumentType)?.WaterControlScheme ?? WaterControlScheme.Unknown;

        public static InstrumentFamily GetInstrumentFamily(this InstrumentType instrumentType)
            => GetAttribute<InstrumentFamilyAttribute>(instrumentType)?.InstrumentFamily ?? InstrumentFamily.INVALID;

        public static InstrumentPlateFamily GetInstrumentPlateFamily(this InstrumentType instrumentType)
            => GetAttribute<InstrumentPlateFamilyAttribute>(instrumentType)?.InstrumentPlateFamily ?? InstrumentPlateFamily.Unknown;

        public static bool Is220Type(this InstrumentType instrumentType)
            => instrumentType.GetElectronicsType() == ElectronicsType.Electronics220;

        public static bool Is230Type(this InstrumentType instrumentType)
            => instrumentType.GetElectronicsType() == ElectronicsType.Electronics230;

        public static bool IsValidInstrument(this InstrumentType instrumentType)
            => instrumentType.GetInstrumentFamily() != InstrumentFamily.INVALID;

        /// <summary>
        /// Methods and plates of one instrument family run on every instrument of that family; a type of no
        /// (valid) family is only in its own.
        /// </summary>
        public static bool IsInSameFamily(this InstrumentType instrumentType, InstrumentType other)
            => instrumentType == other
               || (instrumentType.IsValidInstrument() && instrumentType.GetInstrumentFamily() == other.GetInstrumentFamily());

        public static bool UsesPlates(this InstrumentType instrumentType)
        {
            var plateFamily = instrumentType.GetInstrumentPlateFamily();
            return plateFamily != InstrumentPlateFamily.None && plateFamily != InstrumentPlateFamily.Unknown;
        }

        public static bool SupportsMotion(this InstrumentType instrumentType)
        {
            var motionSystem = instrumentType.GetMotionSystem();
            return motionSystem != MotionSystem.None && motionSystem != MotionSystem.Unknown;
        }

        /// <summary>
        /// The water control schemes of the water control systems (WCS) have a degas pump; the internal and
        /// temperature-only schemes have none.
        /// </summary>
        public static bool SupportsDegas(this InstrumentType instrumentType)
        {
            switch (instrumentType.GetWaterControlScheme())
            {
                case WaterControlScheme.WCS2_0:
                case WaterControlScheme.WCS3_0:
                case WaterControlScheme.WCS3_05:
                case WaterControlScheme.WCS3_1:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Every known scheme but the temperature-only one runs both the water flow and its temperature.
        /// </summary>
        public static bool ControlsWaterFlowAndTemperature(this InstrumentType instrumentType)
        {
            var scheme = instrumentType.GetWaterControlScheme();
            return scheme != WaterControlScheme.Unknown && scheme != WaterControlScheme.NoWaterControl && scheme != WaterControlScheme.TemperatureOnly;
        }

        /// <summary>
        /// The internal water system reports only whether the water is at its level, not a level.
        /// </summary>
        public static bool IsWaterLevelBinary(this InstrumentType instrumentType)
            => instrumentType.GetWaterControlScheme() == WaterControlScheme.INTERNAL1_0;

        /// <summary>
        /// 230 instruments that take plates read their RFID tags with their own reader.
        /// </summary>
        public static bool IsInternalRFIDSupported(this InstrumentType instrumentType)
            => instrumentType.Is230Type() && instrumentType.UsesPlates();

        /// <summary>
        /// Instruments with motion and a degassing water system offer the advanced method options.
        /// </summary>
        public static bool SupportsAdvancedMethodOptions(this InstrumentType instrumentType)
            => instrumentType.SupportsMotion() && instrumentType.SupportsDegas();
    }
}
