using System;
using System.Collections.Generic;
using System.Linq;
using Taldarix.Common.Interfaces;

namespace Taldarix.Common.Helpers
{
    public static class InstrumentTypeHelper
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        public static InstrumentType InitialInstrumentType { get; set; }
        public static List<InstrumentFamily> InitialInstrumentSupportedFamilies { get; set; }

        public static InstrumentType InstrumentModelToType(string model)
        {
            model = string.IsNullOrEmpty(model) ? "" : model.ToUpper();
            switch (model)
            {
                //Models that are expected to be returned by the instrument
                case "LE220P":
                    return InstrumentType.LE220P;
                case "LE220PR":
                case "LE220RP":
                    return InstrumentType.LE220PR;
                case "LE220PRSC":
                case "LE220RSC":
                    return InstrumentType.LE220PRSC;
                case "LE220PRSCO":
                case "LE220RSCO":
                    return InstrumentType.LE220PRSCO;
                case "E220P":
                    return InstrumentType.E220P;
                case "E220PR":
                case "E220RP":
                    return InstrumentType.E220PR;
                case "E220X":
                    return InstrumentType.E220X;
                case "R230":
                    return InstrumentType.R230;
                case "R230X":
                    return InstrumentType.R230X;
                case "ML230":
                    return InstrumentType.ML230;
                case "M230":
                    return InstrumentType.M230;

                //Special Cases
                case "": //Support Legacy 230s with no listed model number
                    if (InstrumentConfiguration.Instrument.Is230Type()) return InstrumentType.UNKNOWN230;
                    return InstrumentType.None;
                case "UNKNOWN": //Support Legacy 220s with no listed model number
                    if (InstrumentConfiguration.Instrument.Is220Type()) return InstrumentType.UNKNOWN220;
                    return InstrumentType.None;

                default:
                    //model numbers with an unknown suffix but a known prefix are valid, neeed to publish a new list of suffixes.
                    if (model.Contains('O') && model.StartsWith("LE220PRSC")) return InstrumentType.LE220PRSCO;
                    _logger.Warn("InstrumentModelToType: undefined instrument: " + model);
                    return InstrumentType.None;
            }
        }

        public static MotionSystem InstrumentModelToMotionSystem(string model)
        {
            switch (model.ToUpper())
            {
                case "E220PR":
                case "LE220P":
                case "LE220PR":
                case "LE220PRSC":
                case "LE220PRSCO":
                    return MotionSystem.X_Y_Z_ZPrime;
                case "R230":
                case "R230X":
                    return MotionSystem.X_Y_Z_XPrime;
                case "ML230":
                    return MotionSystem.YDither_Z;
                case "M230":
                    return MotionSystem.None;
            }

            //handle special cases where model number is not exactly as expected
            if (model.ToUpper().StartsWith("E220")) return MotionSystem.X_Y_Z_ZPrime;
            if (model.ToUpper().StartsWith("LE220")) return MotionSystem.X_Y_Z_ZPrime;
            if (model.ToUpper().StartsWith("ML230")) return MotionSystem.YDither_Z;


            throw new Exception("InstrumentModelToMotionSystem: unexpected instrument model: " + model);
        }

        public static InstrumentFamily InstrumentFamilyStringToEnum(string instrumentFamilyString)
        {
            //Try to convert to an enum.  If that fails, return Unknown instrument
            InstrumentFamily parsedInstrumentType;
            if (!Enum.TryParse(instrumentFamilyString, out parsedInstrumentType))
            {
                return InstrumentFamily.INVALID;
            }
            return parsedInstrumentType;
        }

        public static bool IsSupportedInstrument(string model)
        {
            return IsSupportedInstrument(InstrumentModelToType(model.ToUpper()));

        }
        public static bool IsSupportedInstrument(InstrumentType instrumentType)
        {
            InstrumentFamily instrumentFamilyType = instrumentType.GetInstrumentFamily();

            var supportedInstrumentFamilies = InstrumentConfiguration.Instrument_SupportedInstrumentFamilies.Split(',');
            foreach (var familyString in supportedInstrumentFamilies)
            {
                if (Enum.TryParse(familyString, out InstrumentFamily configFamilyType) && configFamilyType == instrumentFamilyType)
                    return true;
            }

            return false;
        }

        public static bool IsCompatiblePlateFamily(InstrumentPlateFamily instrumentPlateFamily)
        {
            //Generic pca plate families are always ok
            if (instrumentPlateFamily == InstrumentPlateFamily.PCA) return true;

            //Only Generic plates in the Family are possible
            return instrumentPlateFamily == InstrumentConfiguration.Instrument.GetInstrumentPlateFamily();
        }

        public static IEnumerable<InstrumentType> GetAllValidInstrumentTypes()
        {
            return ((InstrumentType[])(Enum.GetValues(typeof(InstrumentType)))).Where(
                it => (it != InstrumentType.None && it != InstrumentType.INVALID)); //Remove the NONE option
        }

        public static IEnumerable<InstrumentType> GetAllSupportedInstruments()
        {
            return GetAllValidInstrumentTypes().Where(it=>IsSupportedInstrument(it)
                                                        && it!=InstrumentType.UNKNOWN220 
                                                        && it!= InstrumentType.UNKNOWN230);
        }

        public static IEnumerable<InstrumentType> GetAllInstrumentsInFamilyList(IEnumerable<InstrumentFamily> instrumentFamilies)
        {
            return GetAllValidInstrumentTypes().Where(it => instrumentFamilies.Contains(it.GetInstrumentFamily()) && it.IsValidInstrument());
        }
    }
}
