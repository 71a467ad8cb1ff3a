/*
 * Derives two traits of a plate family: whether its consumable has more than one column, and the
 * display name of its consumable type.
 */
using Taldarix.Common.Interfaces;

namespace Taldarix.Common.Interfaces
{
    public static class InstrumentPlateFamilyExtensionMethods
    {
        public static bool HasMultipleColumns(this InstrumentPlateFamily plateFamily)
        {
            switch (plateFamily)
            {
                // ML230 and None have a single column. Every other family counts as multi-column,
                // including families without a case in GetConsumableTypeName.
                case InstrumentPlateFamily.ML230:
                case InstrumentPlateFamily.None:
                    return false;
                default:
                    return true;
            }
        }

        public static string GetConsumableTypeName(this InstrumentPlateFamily plateFamily)
        {
            switch (plateFamily)
            {
                case InstrumentPlateFamily.R230:
                case InstrumentPlateFamily.LE_E220P:
                    return "Plate";
                case InstrumentPlateFamily.ML230:
                    return "Strip";
                // Families without a case, None included, get "Unknown" rather than an exception.
                default:
                    return "Unknown";
            }
        }
    }
}
