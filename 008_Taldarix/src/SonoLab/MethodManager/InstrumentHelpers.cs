using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using System;

namespace Taldarix.SonoLab.MethodManager
{
    public static class InstrumentHelpers
    {
        /// <summary>
        /// Gives the x position where the forward/reverse scan should start.
        /// </summary>
        public static ICoordinate CalculateScanStart(HolderPosition position, IHolder holder, ICoordinate centerPosition, bool isForwardDirection)
        {
            Plate plate = (Plate)holder;
            int directionInt = isForwardDirection ? 1 : -1;
            double x = CalculateXValue(position, plate, centerPosition) + directionInt * InstrumentConfiguration.Method_ScanStartMotionOffset;
            double y = CalculateYValue(centerPosition);
            double z = CalculateZValue(plate, centerPosition);
            return InstrumentConfiguration.Motion_System == MotionSystem.X_Y_Z_XPrime ? new Coordinate(x, y, z) : new Coordinate(x, y, z, 0.0);
        }

        /// <summary>
        /// Gives the x position where the forward/reverse scan should end.
        /// </summary>
        public static ICoordinate CalculateScanEnd(HolderPosition position, IHolder holder, ICoordinate centerPosition, bool isForwardDirection)
        {
            Plate plate = (Plate)holder;
            int directionInt = isForwardDirection ? -1 : 1;
            double x = CalculateXValue(position, plate, centerPosition) + directionInt * InstrumentConfiguration.Method_ScanEndMotionOffset;
            double y = CalculateYValue(centerPosition);
            double z = CalculateZValue(plate, centerPosition);
            return InstrumentConfiguration.Motion_System == MotionSystem.X_Y_Z_XPrime ? new Coordinate(x, y, z) : new Coordinate(x, y, z, 0.0);
        }

        /// <summary>
        /// Gives the x position where the AFA should start as the transducer is scanning horizontally.
        /// </summary>
        public static double CalculateScanAFAStartX(HolderPosition position, IHolder holder, ICoordinate centerPosition, bool isForwardDirection)
        {
            Plate plate = (Plate)holder;
            int directionInt = isForwardDirection ? 1 : -1;
            return CalculateXValue(position, plate, centerPosition) + directionInt * InstrumentConfiguration.Method_ScanStartAFAOffset;
        }

        /// <summary>
        /// Gives the x position where the AFA should end as the transducer is scanning horizontally.
        /// </summary>
        public static double CalculateScanAFAEndX(HolderPosition position, IHolder holder, ICoordinate centerPosition, bool isForwardDirection)
        {
            Plate plate = (Plate)holder;
            int directionInt = isForwardDirection ? -1 : 1;
            return CalculateXValue(position, plate, centerPosition) + directionInt * InstrumentConfiguration.Method_ScanEndAFAOffset;
        }

        /// <summary>
        /// Gives the motion stage coordinates for the position
        /// </summary>
        public static ICoordinate CalculateSampleCoordinate(HolderPosition position, IHolder holder, ICoordinate centerPosition)
        {
            if (holder == null)
                throw new ArgumentNullException(nameof(holder));

            Plate plate = (Plate)holder;
            switch (InstrumentConfiguration.Motion_System)
            {
                case MotionSystem.X_Y_Z_XPrime:
                case MotionSystem.X_Y_Z_ZPrime:
                    double x = CalculateXValue(position, plate, centerPosition);
                    double y = CalculateYValue(centerPosition);
                    if (InstrumentConfiguration.Instrument_TransducerShape == TransducerShape.Point)
                    {
                        y += plate.EffectiveRowPitch.Value / 2 * (plate.EffectiveNumberOfRows - 1 - 2 * position.GetRowIndex());
                    }

                    double z = CalculateZValue(plate, centerPosition);
                    return InstrumentConfiguration.Motion_System == MotionSystem.X_Y_Z_XPrime ? new Coordinate(x, y, z) : new Coordinate(x, y, z, 0.0);
                case MotionSystem.YDither_Z:
                    y = CalculateYValue(centerPosition);
                    z = CalculateZValue(plate, centerPosition);
                    return new Coordinate(y, z);
                default:
                    throw new SonoLabInvalidStateException($"Coordinate creation for Instrument type {InstrumentConfiguration.Instrument} is not supported.");
            }
        }

        /// <summary>
        /// Gets the X value for the position. Will also config the match with the holder.
        /// </summary>
        public static double CalculateXValue(HolderPosition position, Plate plate, ICoordinate centerPosition)
        {
            return plate == null ?
                centerPosition[InstrumentConfiguration.Motion_XAxis] :
                centerPosition[InstrumentConfiguration.Motion_XAxis] + plate.EffectiveColumnPitch.Value / 2 * (plate.EffectiveNumberOfColumns - 2 * position.GetColumnIndex() - 1);
        }

        /// <summary>
        /// Gets the Y value for the position. Will also config the match with the holder.
        /// </summary>
        public static double CalculateYValue(ICoordinate centerPosition)
        {
            return centerPosition[InstrumentConfiguration.Motion_YAxis];
        }

        /// <summary>
        /// Gets the Z value for the position. Will also config the match with the holder.
        /// </summary>
        public static double CalculateZValue(Plate plate, ICoordinate centerPosition)
        {
            return plate == null ? centerPosition[InstrumentConfiguration.Motion_ZAxis] : centerPosition[InstrumentConfiguration.Motion_ZAxis] + plate.PlateOffset;
        }

        /// <summary>
        /// Checks whether there is support for horizontal scan.
        /// </summary>
        public static bool CanUseScanSteps()
        {
            return InstrumentConfiguration.Method_ScanStepSupported && InstrumentConfiguration.Instrument.GetTransducerShape() == TransducerShape.Line;
        }

        /// <summary>
        /// Verifies whether the current position is the same position as the service area.
        /// </summary>
        public static bool IsTransducerMoveRequired(ICoordinate currPosition)
        {
            if (!InstrumentConfiguration.Instrument_ServicePositionSupported)
            {
                return false;
            }
            if (InstrumentConfiguration.Instrument_FixedTransducer)
            {
                return false;
            }
            return !CoordinateHelper.IsTransducerMoveRequired(currPosition.Round(), InstrumentConfiguration.Motion_ServicePosition.Round());
        }
    }
}
