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
                    inRange = states.HasFlag(EncoderStates.AxisAOutOfTolerance | EncoderStates.AxisANotInUse) ||
                        !states.HasFlag(EncoderStates.AxisAOutOfTolerance);
                    break;
                case InstrumentConfigurationConstants.Y_AXIS:
                    inRange = states.HasFlag(EncoderStates.AxisBOutOfTolerance | EncoderStates.AxisBNotInUse) ||
                        !states.HasFlag(EncoderStates.AxisBOutOfTolerance);
                    break;
                case InstrumentConfigurationConstants.Z_AXIS:
                    inRange = states.HasFlag(EncoderStates.AxisCOutOfTolerance | EncoderStates.AxisCNotInUse) ||
                        !states.HasFlag(EncoderStates.AxisCOutOfTolerance);
                    break;
                case InstrumentConfigurationConstants.FOURTH_AXIS:
                    inRange = states.HasFlag(EncoderStates.AxisDOutOfTolerance | EncoderStates.AxisDNotInUse) ||
                        !states.HasFlag(EncoderStates.AxisDOutOfTolerance);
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
            if (states.HasFlag(EncoderStates.AxisAOutOfTolerance | EncoderStates.AxisANotInUse))
            {
                stringBuilder.Append(InstrumentConfiguration.Motion_FirstAxisName + " ");
            }
            if (states.HasFlag(EncoderStates.AxisBOutOfTolerance | EncoderStates.AxisBNotInUse))
            {
                stringBuilder.Append(InstrumentConfiguration.Motion_SecondAxisName + " ");
            }
            if (states.HasFlag(EncoderStates.AxisCOutOfTolerance | EncoderStates.AxisCNotInUse))
            {
                stringBuilder.Append(InstrumentConfiguration.Motion_ThirdAxisName + " ");
            }
            if (states.HasFlag(EncoderStates.AxisDOutOfTolerance | EncoderStates.AxisDNotInUse))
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
            if (!states.HasFlag(EncoderStates.AxisAOutOfTolerance | EncoderStates.AxisANotInUse)
                && states.HasFlag(EncoderStates.AxisAOutOfTolerance))
            {
                stringBuilder.Append(InstrumentConfiguration.Motion_FirstAxisName + " ");
            }
            if (!states.HasFlag(EncoderStates.AxisBOutOfTolerance | EncoderStates.AxisBNotInUse)
                && states.HasFlag(EncoderStates.AxisBOutOfTolerance))
            {
                stringBuilder.Append(InstrumentConfiguration.Motion_SecondAxisName + " ");
            }
            if (!states.HasFlag(EncoderStates.AxisCOutOfTolerance | EncoderStates.AxisCNotInUse)
                && states.HasFlag(EncoderStates.AxisCOutOfTolerance))
            {
                stringBuilder.Append(InstrumentConfiguration.Motion_ThirdAxisName + " ");
            }
            if (!states.HasFlag(EncoderStates.AxisDOutOfTolerance | EncoderStates.AxisDNotInUse)
                && states.HasFlag(EncoderStates.AxisDOutOfTolerance))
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
            if (!states.HasFlag(EncoderStates.AxisAOutOfTolerance | EncoderStates.AxisANotInUse)
                && states.HasFlag(EncoderStates.AxisANotInUse))
            {
                stringBuilder.Append(InstrumentConfiguration.Motion_FirstAxisName + " ");
            }
            if (!states.HasFlag(EncoderStates.AxisBOutOfTolerance | EncoderStates.AxisBNotInUse)
                && states.HasFlag(EncoderStates.AxisBNotInUse))
            {
                stringBuilder.Append(InstrumentConfiguration.Motion_SecondAxisName + " ");
            }
            if (!states.HasFlag(EncoderStates.AxisCOutOfTolerance | EncoderStates.AxisCNotInUse)
                && states.HasFlag(EncoderStates.AxisCNotInUse))
            {
                stringBuilder.Append(InstrumentConfiguration.Motion_ThirdAxisName + " ");
            }
            if (!states.HasFlag(EncoderStates.AxisDOutOfTolerance | EncoderStates.AxisDNotInUse)
                && states.HasFlag(EncoderStates.AxisDNotInUse))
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
            var outOfTolerance = !states.HasFlag(EncoderStates.AxisAOutOfTolerance | EncoderStates.AxisANotInUse)
                && states.HasFlag(EncoderStates.AxisAOutOfTolerance);
            outOfTolerance = outOfTolerance || !states.HasFlag(EncoderStates.AxisBOutOfTolerance | EncoderStates.AxisBNotInUse)
                && states.HasFlag(EncoderStates.AxisBOutOfTolerance);
            outOfTolerance = outOfTolerance || !states.HasFlag(EncoderStates.AxisCOutOfTolerance | EncoderStates.AxisCNotInUse)
                && states.HasFlag(EncoderStates.AxisCOutOfTolerance);
            outOfTolerance = outOfTolerance || !states.HasFlag(EncoderStates.AxisDOutOfTolerance | EncoderStates.AxisDNotInUse)
                && states.HasFlag(EncoderStates.AxisDOutOfTolerance);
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
            if (states.HasFlag(EncoderStates.AxisAOutOfTolerance) || states.HasFlag(EncoderStates.AxisANotInUse))
                if (states.HasFlag(EncoderStates.AxisBOutOfTolerance) || states.HasFlag(EncoderStates.AxisBNotInUse))
                    if (states.HasFlag(EncoderStates.AxisCOutOfTolerance) || states.HasFlag(EncoderStates.AxisCNotInUse))
                    {
                        configuredMatchesActive =
                            (states.HasFlag(EncoderStates.AxisDOutOfTolerance) || states.HasFlag(EncoderStates.AxisDNotInUse));
                    }

            if (configuredMatchesActive == false)
            {
                return false;
            }
            return true;
        }
    }
}
