using Taldarix.Common.Interfaces;
using System.Text;

namespace Taldarix.Common
{
    /// <summary>
    /// Class that provides helper extension methods to the EncoderStates enumeration class.
    /// </summary>
    public static class EncoderStatesExtensionMethods
    {
        /// <summary>
        /// Determines whether the specified is axis within range
        /// </summary>
        /// <param name="states">The encoder states of all axes.</param>
        /// <param name="axis">The axis to check for range.  Expected to be passed in one of the InstrumentConfiguration <see cref="IInstrumentConfiguration.Motion_XAxis"/>, <see cref="IInstrumentConfiguration.Motion_YAxis"/>, <see cref="IInstrumentConfiguration.Motion_ZAxis"/>  or <see cref="IInstrumentConfiguration.Motion_FourthAxis"/></param>
        /// <returns>
        ///   <c>true</c> in the the specified axis is in range; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsAxisInTolerance(this EncoderStates states, int axis)
        {
            bool inRange = true;
            switch (axis)
            {
                // If an axis has active encoders installed and on, then see if it is in range.
                // If an axis does not have active encoders installed or has them off, then in-range is defaulted to true
                case InstrumentConfigurationConstants.X_AXIS:
                    inRange = states.HasFlag(EncoderStates.XEncoderInstalledAndActive | EncoderStates.XEncoderInRange) ||
                        !states.HasFlag(EncoderStates.XEncoderInstalledAndActive);
                    break;
                case InstrumentConfigurationConstants.Y_AXIS:
                    inRange = states.HasFlag(EncoderStates.YEncoderInstalledAndActive | EncoderStates.YEncoderInRange) ||
                        !states.HasFlag(EncoderStates.YEncoderInstalledAndActive);
                    break;
                case InstrumentConfigurationConstants.Z_AXIS:
                    inRange = states.HasFlag(EncoderStates.ZEncoderInstalledAndActive | EncoderStates.ZEncoderInRange) ||
                        !states.HasFlag(EncoderStates.ZEncoderInstalledAndActive);
                    break;
                case InstrumentConfigurationConstants.FOURTH_AXIS:
                    inRange = states.HasFlag(EncoderStates.FourthEncoderInstalledAndActive | EncoderStates.FourthEncoderInRange) ||
                        !states.HasFlag(EncoderStates.FourthEncoderInstalledAndActive);
                    break;
            }
            return inRange;
        }

        /// <summary>
        /// Gets a string representation of the axes that are in tolerance. For example "X Y"
        /// </summary>
        /// <param name="states">The states.</param>
        /// <returns></returns>
        public static string GetAxesInTolerance(this EncoderStates states)
        {
            var stringBuilder = new StringBuilder();
            if (states.HasFlag(EncoderStates.XEncoderInstalledAndActive | EncoderStates.XEncoderInRange))
            {
                stringBuilder.Append(InstrumentConfiguration.Motion_FirstAxisName + " ");
            }
            if (states.HasFlag(EncoderStates.YEncoderInstalledAndActive | EncoderStates.YEncoderInRange))
            {
                stringBuilder.Append(InstrumentConfiguration.Motion_SecondAxisName + " ");
            }
            if (states.HasFlag(EncoderStates.ZEncoderInstalledAndActive | EncoderStates.ZEncoderInRange))
            {
                stringBuilder.Append(InstrumentConfiguration.Motion_ThirdAxisName + " ");
            }
            if (states.HasFlag(EncoderStates.FourthEncoderInstalledAndActive | EncoderStates.FourthEncoderInRange))
            {
                stringBuilder.Append(InstrumentConfiguration.Motion_FourthAxisName + " ");
            }
            return stringBuilder.ToString().TrimEnd();
        }

        /// <summary>
        /// Gets a string representation of the axes that are out of tolerance. For example "X Y"
        /// </summary>
        /// <param name="states">The states.</param>
        /// <returns></returns>
        public static string GetAxesOutOfTolerance(this EncoderStates states)
        {
            var stringBuilder = new StringBuilder();
            if (!states.HasFlag(EncoderStates.XEncoderInstalledAndActive | EncoderStates.XEncoderInRange)
                && states.HasFlag(EncoderStates.XEncoderInstalledAndActive))
            {
                stringBuilder.Append(InstrumentConfiguration.Motion_FirstAxisName + " ");
            }
            if (!states.HasFlag(EncoderStates.YEncoderInstalledAndActive | EncoderStates.YEncoderInRange)
                && states.HasFlag(EncoderStates.YEncoderInstalledAndActive))
            {
                stringBuilder.Append(InstrumentConfiguration.Motion_SecondAxisName + " ");
            }
            if (!states.HasFlag(EncoderStates.ZEncoderInstalledAndActive | EncoderStates.ZEncoderInRange)
                && states.HasFlag(EncoderStates.ZEncoderInstalledAndActive))
            {
                stringBuilder.Append(InstrumentConfiguration.Motion_ThirdAxisName + " ");
            }
            if (!states.HasFlag(EncoderStates.FourthEncoderInstalledAndActive | EncoderStates.FourthEncoderInRange)
                && states.HasFlag(EncoderStates.FourthEncoderInstalledAndActive))
            {
                stringBuilder.Append(InstrumentConfiguration.Motion_FourthAxisName + " ");
            }
            return stringBuilder.ToString().TrimEnd();
        }

        /// <summary>
        /// Gets a string representation of the axes that are not in use. For example "Y Z"
        /// </summary>
        /// <param name="states">The states.</param>
        /// <returns></returns>
        public static string GetAxesNotInUse(this EncoderStates states)
        {
            var stringBuilder = new StringBuilder();
            if (!states.HasFlag(EncoderStates.XEncoderInstalledAndActive | EncoderStates.XEncoderInRange)
                && states.HasFlag(EncoderStates.XEncoderInRange))
            {
                stringBuilder.Append(InstrumentConfiguration.Motion_FirstAxisName + " ");
            }
            if (!states.HasFlag(EncoderStates.YEncoderInstalledAndActive | EncoderStates.YEncoderInRange)
                && states.HasFlag(EncoderStates.YEncoderInRange))
            {
                stringBuilder.Append(InstrumentConfiguration.Motion_SecondAxisName + " ");
            }
            if (!states.HasFlag(EncoderStates.ZEncoderInstalledAndActive | EncoderStates.ZEncoderInRange)
                && states.HasFlag(EncoderStates.ZEncoderInRange))
            {
                stringBuilder.Append(InstrumentConfiguration.Motion_ThirdAxisName + " ");
            }
            if (!states.HasFlag(EncoderStates.FourthEncoderInstalledAndActive | EncoderStates.FourthEncoderInRange)
                && states.HasFlag(EncoderStates.FourthEncoderInRange))
            {
                stringBuilder.Append(InstrumentConfiguration.Motion_FourthAxisName + " ");
            }
            return stringBuilder.ToString().TrimEnd();
        }

        /// <summary>
        /// Determines if the encoder states have one or more axes out of range
        /// </summary>
        /// <param name="states">The states.</param>
        /// <returns></returns>
        public static bool HasAxisOutOfTolerance(this EncoderStates states)
        {
            var outOfTolerance = !states.HasFlag(EncoderStates.XEncoderInstalledAndActive | EncoderStates.XEncoderInRange)
                && states.HasFlag(EncoderStates.XEncoderInstalledAndActive);
            outOfTolerance = outOfTolerance || !states.HasFlag(EncoderStates.YEncoderInstalledAndActive | EncoderStates.YEncoderInRange)
                && states.HasFlag(EncoderStates.YEncoderInstalledAndActive);
            outOfTolerance = outOfTolerance || !states.HasFlag(EncoderStates.ZEncoderInstalledAndActive | EncoderStates.ZEncoderInRange)
                && states.HasFlag(EncoderStates.ZEncoderInstalledAndActive);
            outOfTolerance = outOfTolerance || !states.HasFlag(EncoderStates.FourthEncoderInstalledAndActive | EncoderStates.FourthEncoderInRange)
                && states.HasFlag(EncoderStates.FourthEncoderInstalledAndActive);
            return outOfTolerance;
        }

        /// <summary>
        /// Determines if the encoder state has the right combination of flags 
        /// </summary>
        /// <param name="states">The states.</param>
        /// <returns>True if they are corrent</returns>
        public static bool FlagsAreValid(this EncoderStates states)
        {
            bool configuredMatchesActive = false;
            if (states.HasFlag(EncoderStates.XEncoderInstalledAndActive) || states.HasFlag(EncoderStates.XEncoderInRange))
                if (states.HasFlag(EncoderStates.YEncoderInstalledAndActive) || states.HasFlag(EncoderStates.YEncoderInRange))
                    if (states.HasFlag(EncoderStates.ZEncoderInstalledAndActive) || states.HasFlag(EncoderStates.ZEncoderInRange))
                    {
                        configuredMatchesActive =
                            (states.HasFlag(EncoderStates.FourthEncoderInstalledAndActive) || states.HasFlag(EncoderStates.FourthEncoderInRange));
                    }

            if (configuredMatchesActive == false)
            {
                return false;
            }
            return true;
        }
    }
}
