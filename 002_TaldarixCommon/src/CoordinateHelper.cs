using System;
using System.Linq;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
// ReSharper disable ArrangeThisQualifier

namespace Taldarix.Common
{
    /// <summary>
    /// Class that includes helper extension methods to the <see cref="ICoordinate"/> interface.
    /// </summary>
    public static class CoordinateHelper
    {
        private const int COORDINATE_NUM_OF_FRACTIONAL_DIGITS = 2;

        private const double PositionEpsilon = 0.01;

        /// <summary>
        /// Rounds the specified <paramref name="target"/> <see cref="ICoordinate"/>'s <see cref="x"/> and <see cref="y"/>
        /// values to a fixed number of fractional digits.  This is needed because the Foo tends to round numbers to four
        /// or five fractional digits, but the MC tends to 12 or 13 fractional digits.
        /// </summary>
        /// <param name="target">The target <see cref="ICoordinate"/></param>
        public static ICoordinate Round(this ICoordinate target)
        {
            return new Coordinate(target.Select(x => Math.Round(x, COORDINATE_NUM_OF_FRACTIONAL_DIGITS)));
        }

        /// <summary>
        /// Coerces values in target that are beyond limits
        /// </summary>
        public static ICoordinate CoerceTarget(this ICoordinate target)
        {
            Coordinate coercedTarget = Coordinate.CreateCoordinateOfLength(InstrumentConfiguration.Motion_NumberOfAxes);

            // For each axis, if the target has a value that is more than the axis limits, adjust it accordingly
            for (int axis = 0; axis < InstrumentConfiguration.Motion_NumberOfAxes; axis++)
            {
                double higherLimitForAxis = InstrumentConfiguration.Motion_ForwardLimits[axis];
                double lowerLimitForAxis = InstrumentConfiguration.Motion_ReverseLimits[axis];
                coercedTarget[axis] = Math.Min(Math.Max(lowerLimitForAxis, target[axis]), higherLimitForAxis);
            }

            return coercedTarget;
        }

        /// <summary>
        /// Determines whether the <paramref name="target" /> is [required to move the X and Y axes] based on the the
        /// <paramref name="currentPosition" />.
        /// </summary>
        /// <param name="currentPosition">The current position.</param>
        /// <param name="target">The target position.</param>
        /// <returns>
        /// true if the <paramref name="target" /> <see cref="ICoordinate" /> is different from the <paramref name="currentPosition" />
        /// <see cref="ICoordinate" />.
        /// </returns>
        public static bool IsXYMoveRequired(this ICoordinate currentPosition, ICoordinate target)
        {
            bool xyMoveRequired =
                Math.Abs(currentPosition[InstrumentConfiguration.Motion_XAxis] - target[InstrumentConfiguration.Motion_XAxis])
                    > PositionEpsilon
                || Math.Abs(currentPosition[InstrumentConfiguration.Motion_YAxis] - target[InstrumentConfiguration.Motion_YAxis])
                    > PositionEpsilon;

            return xyMoveRequired;
        }

        /// <summary>
        /// Determines whether the <paramref name="target" /> is [required to move the cover axis] based on the the
        /// <paramref name="currentPosition" />.
        /// </summary>
        /// <param name="currentPosition">The current position.</param>
        /// <param name="target">The target position.</param>
        /// <returns>
        /// true if the <paramref name="target" /> <see cref="ICoordinate" /> is different from the <paramref name="currentPosition" />
        /// <see cref="ICoordinate" />.
        /// </returns>
        public static bool IsCoverMoveRequired(this ICoordinate currentPosition, ICoordinate target)
        {
            switch (InstrumentConfiguration.Motion_System)
            {
                case MotionSystem.X_Y_Z_XPrime:
                {
                    return Math.Abs(currentPosition[InstrumentConfiguration.Motion_CoverAxis] - target[InstrumentConfiguration.Motion_CoverAxis]) > PositionEpsilon;
                }
                case MotionSystem.YDither_Z:
                case MotionSystem.X_Y_Z_ZPrime:
                {
                    return false;                    
                }
                default:
                    throw new SonoLabInvalidStateException(
                        $"Invalid motion system ({InstrumentConfiguration.Motion_System}) specified.");
            }
        }

        /// <summary>
        /// Determines whether the <paramref name="target" /> is [required to move the transducer axis] based on the the
        /// <paramref name="currentPosition" />.
        /// </summary>
        /// <param name="currentPosition">The current position.</param>
        /// <param name="target">The target position.</param>
        /// <returns>
        /// true if the <paramref name="target" /> <see cref="ICoordinate" /> is different from the <paramref name="currentPosition" />
        /// <see cref="ICoordinate" />.
        /// </returns>
        public static bool IsTransducerMoveRequired(this ICoordinate currentPosition, ICoordinate target)
        {
            switch (InstrumentConfiguration.Motion_System)
            {
                case MotionSystem.X_Y_Z_XPrime:
                case MotionSystem.YDither_Z:
                {
                    return false;
                }
                case MotionSystem.X_Y_Z_ZPrime:
                {
                    return Math.Abs(currentPosition[InstrumentConfiguration.Motion_TransducerAxis] - target[InstrumentConfiguration.Motion_TransducerAxis]) > PositionEpsilon;
                }
                default:
                    throw new SonoLabInvalidStateException(
                        $"Invalid motion system ({InstrumentConfiguration.Motion_System}) specified.");
            }
        }

        /// <summary>
        /// Determines whether the <paramref name="target" /> is [required to move the z axis] based on the the
        /// <paramref name="currentPosition" />.
        /// </summary>
        /// <param name="currentPosition">The current position.</param>
        /// <param name="target">The target position.</param>
        /// <returns>
        /// true if the <paramref name="target" /> <see cref="ICoordinate" /> is different from the <paramref name="currentPosition" />
        /// <see cref="ICoordinate" />.
        /// </returns>
        public static bool IsZMoveRequired(this ICoordinate currentPosition, ICoordinate target)
        {
            bool zMoveRequired =
                Math.Abs(currentPosition[InstrumentConfiguration.Motion_ZAxis] - target[InstrumentConfiguration.Motion_ZAxis])
                    > PositionEpsilon;

            return zMoveRequired;
        }

        /// <summary>
        /// Determines whether the <paramref name="target" /> is [required to move the XY axes] based on the the
        /// <paramref name="currentPosition" />.
        /// </summary>
        /// <param name="currentPosition">The current position.</param>
        /// <param name="target">The target position.</param>
        /// <returns>
        /// true if the <paramref name="target" /> <see cref="ICoordinate" /> is different from the <paramref name="currentPosition" />
        /// <see cref="ICoordinate" />.
        /// </returns>
        public static bool IsTransducerXYMoveRequired(this ICoordinate currentPosition, ICoordinate target)
        {
            bool xyMoveRequired =
                Math.Abs(currentPosition[InstrumentConfiguration.Motion_XAxis] - target[InstrumentConfiguration.Motion_XAxis])
                    > PositionEpsilon
                || Math.Abs(currentPosition[InstrumentConfiguration.Motion_YAxis] - target[InstrumentConfiguration.Motion_YAxis])
                    > PositionEpsilon;
            bool transducerMoveRequired =
                Math.Abs(currentPosition[InstrumentConfiguration.Motion_TransducerAxis] - target[InstrumentConfiguration.Motion_TransducerAxis])
                    > PositionEpsilon;

            return xyMoveRequired || transducerMoveRequired;
        }

        /// <summary>
        /// Determines whether the <paramref name="target" /> is [required to move the XYZ axes] based on the the
        /// <paramref name="currentPosition" />.
        /// </summary>
        /// <param name="currentPosition">The current position.</param>
        /// <param name="target">The target position.</param>
        /// <returns>
        /// true if the <paramref name="target" /> <see cref="ICoordinate" /> is different from the <paramref name="currentPosition" />
        /// <see cref="ICoordinate" />.
        /// </returns>
        public static bool IsMoveRequired(this ICoordinate currentPosition, ICoordinate target, bool moveFourthAxis = false)
        {
            switch (InstrumentConfiguration.Motion_System)
            {
                case MotionSystem.YDither_Z:
                {
                    bool xyzMoveRequired =
                        Math.Abs(currentPosition[InstrumentConfiguration.Motion_XAxis] - target[InstrumentConfiguration.Motion_XAxis])
                            > PositionEpsilon
                        || Math.Abs(currentPosition[InstrumentConfiguration.Motion_YAxis] - target[InstrumentConfiguration.Motion_YAxis])
                            > PositionEpsilon
                        || Math.Abs(currentPosition[InstrumentConfiguration.Motion_ZAxis] - target[InstrumentConfiguration.Motion_ZAxis])
                            > PositionEpsilon;

                    return xyzMoveRequired;
                }
                case MotionSystem.X_Y_Z_XPrime:
                {
                    bool fourthAxisMoveRequired = moveFourthAxis
                        ? (Math.Abs(currentPosition[InstrumentConfiguration.Motion_CoverAxis] - target[InstrumentConfiguration.Motion_CoverAxis])
                            > PositionEpsilon)
                        : false;

                    bool coverMoveRequired =
                        Math.Abs(currentPosition[InstrumentConfiguration.Motion_XAxis] - target[InstrumentConfiguration.Motion_XAxis])
                            > PositionEpsilon
                        || Math.Abs(currentPosition[InstrumentConfiguration.Motion_YAxis] - target[InstrumentConfiguration.Motion_YAxis])
                            > PositionEpsilon
                        || Math.Abs(currentPosition[InstrumentConfiguration.Motion_ZAxis] - target[InstrumentConfiguration.Motion_ZAxis])
                            > PositionEpsilon
                        || fourthAxisMoveRequired;

                    return coverMoveRequired;
                }
                case MotionSystem.X_Y_Z_ZPrime:
                {
                    bool fourthAxisMoveRequired = moveFourthAxis
                        ? (Math.Abs(currentPosition[InstrumentConfiguration.Motion_TransducerAxis] - target[InstrumentConfiguration.Motion_TransducerAxis])
                            > PositionEpsilon)
                        : false;

                    bool transducerMoveRequired =
                        Math.Abs(currentPosition[InstrumentConfiguration.Motion_XAxis] - target[InstrumentConfiguration.Motion_XAxis])
                            > PositionEpsilon
                        || Math.Abs(currentPosition[InstrumentConfiguration.Motion_YAxis] - target[InstrumentConfiguration.Motion_YAxis])
                            > PositionEpsilon
                        || Math.Abs(currentPosition[InstrumentConfiguration.Motion_ZAxis] - target[InstrumentConfiguration.Motion_ZAxis])
                            > PositionEpsilon
                        || fourthAxisMoveRequired;

                    return transducerMoveRequired;
                }
                default:
                    throw new SonoLabInvalidStateException(
                        $"Invalid motion system ({InstrumentConfiguration.Motion_System}) specified.");
            }
        }

        /// <summary>
        /// Determines whether the Z coordinate of the current position is at or above the specified position
        /// </summary>
        /// <param name="thisPosition">The this position.</param>
        /// <param name="thatPosition">The that position.</param>
        /// <returns>
        ///   <c>true</c> if [is at or above position] [the specified this position]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsAtOrAbove(this ICoordinate thisPosition, ICoordinate thatPosition)
        {
            return thisPosition[InstrumentConfiguration.Motion_ZAxis] >= thatPosition[InstrumentConfiguration.Motion_ZAxis]
                - PositionEpsilon;
        }

        /// <summary>
        /// Determines whether [is at same height] [the specified this position].
        /// </summary>
        /// <param name="thisPosition">The this position.</param>
        /// <param name="thatZValue">The that position.</param>
        /// <returns>
        ///   <c>true</c> if [is at same height] [the specified this position]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsAtSameHeight(this ICoordinate thisPosition, double thatZValue)
        {
            return Math.Abs(
                thisPosition[InstrumentConfiguration.Motion_ZAxis] - thatZValue) <= PositionEpsilon;
        }
    }
}
