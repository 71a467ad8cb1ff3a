/*
 * Turns an Instrument220StatusFlags value into text for display or logs, either as the names of
 * its set flags or as a string of binary digits. TranslateStatusCode tests each known flag in turn
 * with HasFlag and appends one tab-indented line per match, in the fixed order written below.
 * StatusCodeAsBits formats the raw numeric value in base 2.
 */
using System;
using System.Text;

namespace Taldarix.Common
{
    /// <summary>
    /// Class that provides helper extension methods to the Instrument220StatusFlags enumeration class.
    /// </summary>
    public static class Instrument220StatusExtensionMethods
    {
        /// <summary>
        /// Converts the StatusFlags to a string
        /// </summary>
        /// <returns></returns>
        public static string TranslateStatusCode(this Instrument220StatusFlags flags)
        {
            // Collects one line per matching flag; stays empty if none of the tested flags is set.
            var statusString = new StringBuilder();

            // Each test is independent, with no else, so every set flag adds its own line. For
            // example, a value with SupplyValveOn and UVOn set yields a tab, "SupplyValveOn", a
            // newline, then a tab, "UVOn", a newline.
            if (flags.HasFlag(Instrument220StatusFlags.SupplyValveOn))
            {
                statusString.AppendLine("\tSupplyValveOn");
            }

            if (flags.HasFlag(Instrument220StatusFlags.WasteValveOn))
            {
                statusString.AppendLine("\tWasteValveOn");
            }

            if (flags.HasFlag(Instrument220StatusFlags.BypassValveOn))
            {
                statusString.AppendLine("\tBypassValveOn");
            }

            if (flags.HasFlag(Instrument220StatusFlags.UVOn))
            {
                statusString.AppendLine("\tUVOn");
            }

            if (flags.HasFlag(Instrument220StatusFlags.SupplyReservoirEmpty))
            {
                statusString.AppendLine("\tSupplyReservoirEmpty");
            }

            if (flags.HasFlag(Instrument220StatusFlags.WasteReservoirFull))
            {
                statusString.AppendLine("\tWasteReservoirFull");
            }

            // HasFlag is true only when every bit of the argument is also set in flags, so the
            // result depends on each member's bit value in the enum.
            if (flags.HasFlag(Instrument220StatusFlags.UVIntensityLow))
            {
                statusString.AppendLine("\tUVIntensityLow");
            }

            if (flags.HasFlag(Instrument220StatusFlags.WaterPressureTooHigh))
            {
                statusString.AppendLine("\tWaterPressureTooHigh");
            }

            if (flags.HasFlag(Instrument220StatusFlags.WaterPressureTooLow))
            {
                statusString.AppendLine("\tWaterPressureTooLow");
            }

            if (flags.HasFlag(Instrument220StatusFlags.HumidityHigh))
            {
                statusString.AppendLine("\tHumidityHigh");
            }

            if (flags.HasFlag(Instrument220StatusFlags.CabinetTempHigh))
            {
                statusString.AppendLine("\tCabinetTempHigh");
            }

            if (flags.HasFlag(Instrument220StatusFlags.CabinetTempLow))
            {
                statusString.AppendLine("\tCabinetTempLow");
            }

            if (flags.HasFlag(Instrument220StatusFlags.FlowRateLow))
            {
                statusString.AppendLine("\tFlowRateLow");
            }

            if (flags.HasFlag(Instrument220StatusFlags.BathLow))
            {
                statusString.AppendLine("\tBathLow");
            }

            if (flags.HasFlag(Instrument220StatusFlags.BathHigh))
            {
                statusString.AppendLine("\tBathHigh");
            }

            // The order of these checks sets the order of lines in the output, not the bit order
            // of the enum.
            if (flags.HasFlag(Instrument220StatusFlags.WaterWorksShutDown))
            {
                statusString.AppendLine("\tWaterWorksShutDown");
            }

            if (flags.HasFlag(Instrument220StatusFlags.WaterWorksDisabledByDTR))
            {
                statusString.AppendLine("\tWaterWorksDisabledByDTR");
            }

            if (flags.HasFlag(Instrument220StatusFlags.PumpIsStarved))
            {
                statusString.AppendLine("\tPumpIsStarved");
            }

            if (flags.HasFlag(Instrument220StatusFlags.WaterWorksOverflow))
            {
                statusString.AppendLine("\tWaterWorksOverflow");
            }

            if (flags.HasFlag(Instrument220StatusFlags.DoorOrCoverOpenFault))
            {
                statusString.AppendLine("\tDoorOrCoverOpenFault");
            }

            // The appended text is the enum member name exactly as written, including its
            // lower-case first letter, so anything that parses this output must match that
            // spelling.
            if (flags.HasFlag(Instrument220StatusFlags.waterTank1Fault_Error))
            {
                statusString.AppendLine("\twaterTank1Fault_Error");
            }

            if (flags.HasFlag(Instrument220StatusFlags.degasPumpIsOff))
            {
                statusString.AppendLine("\tdegasPumpIsOff");
            }

            if (flags.HasFlag(Instrument220StatusFlags.waterLevelLow))
            {
                statusString.AppendLine("\twaterLevelLow");
            }

            if (flags.HasFlag(Instrument220StatusFlags.StopSwitchPressed))
            {
                statusString.AppendLine("\tStopSwitchPressed");
            }

            if (flags.HasFlag(Instrument220StatusFlags.MotorsDisabled))
            {
                statusString.AppendLine("\tMotorsDisabled");
            }

            // Each appended name matches the flag tested just above it; a flag member with no
            // check here never appears in the output.
            if (flags.HasFlag(Instrument220StatusFlags.PowerBoardError))
            {
                statusString.AppendLine("\tPowerBoardError");
            }

            if (flags.HasFlag(Instrument220StatusFlags.waterTempLow))
            {
                statusString.AppendLine("\twaterTempLow");
            }

            if (flags.HasFlag(Instrument220StatusFlags.waterTempHigh))
            {
                statusString.AppendLine("\twaterTempHigh");
            }

            if (flags.HasFlag(Instrument220StatusFlags.waterNotDegassed))
            {
                statusString.AppendLine("\twaterNotDegassed");
            }

            if (flags.HasFlag(Instrument220StatusFlags.waterLevelHigh))
            {
                statusString.AppendLine("\twaterLevelHigh");
            }

            if (flags.HasFlag(Instrument220StatusFlags.PowerBoardDisabledByDTR))
            {
                statusString.AppendLine("\tPowerBoardDisabledByDTR");
            }

            // Adding a new check keeps the same pattern: a HasFlag test followed by a tab-prefixed
            // AppendLine with the member name.
            if (flags.HasFlag(Instrument220StatusFlags.interlockFault))
            {
                statusString.AppendLine("\tinterlockFault");
            }

            if (flags.HasFlag(Instrument220StatusFlags.PowerBoardCommError))
            {
                statusString.AppendLine("\tPowerBoardCommError");
            }

            if (flags.HasFlag(Instrument220StatusFlags.tempUnregulated))
            {
                statusString.AppendLine("\ttempUnregulated");
            }

            if (flags.HasFlag(Instrument220StatusFlags.TempControlFault))
            {
                statusString.AppendLine("\tTempControlFault");
            }

            if (flags.HasFlag(Instrument220StatusFlags.tempDefaultSetpoint))
            {
                statusString.AppendLine("\ttempDefaultSetpoint");
            }

            // Each line ends with AppendLine's newline, so a non-empty result always ends with a
            // line break that callers may want to trim.
            return statusString.ToString();
        }

        /// <summary>
        /// Converts the StatusFlags value to a bit string of 1's and 0's
        /// </summary>
        public static string StatusCodeAsBits(this Instrument220StatusFlags flags)
        {
            // Converts through long in base 2 with no leading zeros: a value of 5 gives "101" and
            // zero gives "0". A negative long prints as its full 64-bit two's complement pattern.
            return Convert.ToString((long)flags, 2);
        }
    }
}
