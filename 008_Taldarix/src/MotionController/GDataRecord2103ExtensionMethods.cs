/*
 * Extension methods that unpack a controller data record into per-axis lists. Each method collects
 * the eight fields for axes a through h in that order and then keeps the first
 * InstrumentConfiguration.Motion_NumberOfAxes entries. Index i of every returned list therefore
 * refers to the same axis. GetEncoderPositionInMm builds on GetEncoderPosition and scales its
 * counts with two configuration tables.
 */
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Taldarix.MotionController
{
    public static class GDataRecord2103ExtensionMethods
    {
        /// <summary>
        /// Fixed divisor applied to every raw velocity field; for example a raw 6400 becomes 100.
        /// </summary>
        const int conversion = 64;

        public static List<double> GetVelocities(this ref MotionCommunicator.GDataRecord2103 record)
        {
            List<double> velocities = new() { record.axis_a_velocity / conversion, record.axis_b_velocity / conversion,
                                              record.axis_c_velocity / conversion, record.axis_d_velocity / conversion,
                                              record.axis_e_velocity / conversion, record.axis_f_velocity / conversion,
                                              record.axis_g_velocity / conversion, record.axis_h_velocity / conversion };
            // GetRange keeps axes from index 0; an axis count above 8 throws ArgumentException and
            // a negative one throws ArgumentOutOfRangeException.
            return velocities.GetRange(0, InstrumentConfiguration.Motion_NumberOfAxes);
        }

        public static List<double> GetPosition(this ref MotionCommunicator.GDataRecord2103 record)
        {
            List<double> positions = new() { record.axis_a_reference_position, record.axis_b_reference_position, 
                                            record.axis_c_reference_position, record.axis_d_reference_position, 
                                            record.axis_e_reference_position, record.axis_f_reference_position, 
                                            record.axis_g_reference_position, record.axis_h_reference_position };
            return positions.GetRange(0, InstrumentConfiguration.Motion_NumberOfAxes);
        }

        public static List<StopCode> GetStopCodes(this ref MotionCommunicator.GDataRecord2103 record)
        {
            // Raw stop-code numbers are cast to StopCode without validation, so a value with no
            // named member passes through as a bare number.
            List<StopCode> StopCodes = new()
            {
                (StopCode)record.axis_a_stop_code,
                (StopCode)record.axis_b_stop_code,
                (StopCode)record.axis_c_stop_code,
                (StopCode)record.axis_d_stop_code,
                (StopCode)record.axis_e_stop_code,
                (StopCode)record.axis_f_stop_code,
                (StopCode)record.axis_g_stop_code,
                (StopCode)record.axis_h_stop_code
            };
            return StopCodes.GetRange(0, InstrumentConfiguration.Motion_NumberOfAxes);
        }

        public static List<DataRecordAxisSwitchStates> GetSwitchStates(this ref MotionCommunicator.GDataRecord2103 record)
        {
            // Each switches field is cast straight to the flags type, so every bit the controller
            // reports is kept.
            List<DataRecordAxisSwitchStates> SwitchStates = new()
            {
                (DataRecordAxisSwitchStates)record.axis_a_switches,
                (DataRecordAxisSwitchStates)record.axis_b_switches,
                (DataRecordAxisSwitchStates)record.axis_c_switches,
                (DataRecordAxisSwitchStates)record.axis_d_switches,
                (DataRecordAxisSwitchStates)record.axis_e_switches,
                (DataRecordAxisSwitchStates)record.axis_f_switches,
                (DataRecordAxisSwitchStates)record.axis_g_switches,
                (DataRecordAxisSwitchStates)record.axis_h_switches
            };
            return SwitchStates.GetRange(0, InstrumentConfiguration.Motion_NumberOfAxes);
        }

        public static List<DataRecordAxisStatus> GetAxisStates(this ref MotionCommunicator.GDataRecord2103 record)
        {
            List<DataRecordAxisStatus> AxisStates = new()
            {
                (DataRecordAxisStatus)record.axis_a_status,
                (DataRecordAxisStatus)record.axis_b_status,
                (DataRecordAxisStatus)record.axis_c_status,
                (DataRecordAxisStatus)record.axis_d_status,
                (DataRecordAxisStatus)record.axis_e_status,
                (DataRecordAxisStatus)record.axis_f_status,
                (DataRecordAxisStatus)record.axis_g_status,
                (DataRecordAxisStatus)record.axis_h_status
            };
            return AxisStates.GetRange(0, InstrumentConfiguration.Motion_NumberOfAxes);
        }

        public static List<double> GetEncoderPosition(this ref MotionCommunicator.GDataRecord2103 record)
        {
            // These are the motor (encoder) positions, as distinct from the reference positions
            // returned by GetPosition.
            List<double> encoderPositions = new()
            {
                record.axis_a_motor_position,
                record.axis_b_motor_position,
                record.axis_c_motor_position,
                record.axis_d_motor_position,
                record.axis_e_motor_position,
                record.axis_f_motor_position,
                record.axis_g_motor_position,
                record.axis_h_motor_position
            };
            return encoderPositions.GetRange(0, InstrumentConfiguration.Motion_NumberOfAxes);
        }

        public static List<double> GetEncoderPositionInMm(this ref MotionCommunicator.GDataRecord2103 record)
        {
            // The counts are already cut to the configured axis count before any scaling happens.
            List<double> encoderPositionsinMs = GetEncoderPosition(ref record);

            // Counts are multiplied by microsteps per encoder count, then divided by microsteps
            // per mm; for example 1000 counts × 2 = 2000 microsteps, / 400 = 5 mm. Zip stops at
            // the shortest sequence, so a configuration table shorter than the axis count silently
            // drops the trailing axes.
            IEnumerable<double> encoderPositionsInMM = encoderPositionsinMs
                .Zip(InstrumentConfiguration.Motion_MicrostepsPerEncoderCounts, (ec, msPerEC) => ec * msPerEC)
                .Zip(InstrumentConfiguration.Motion_MicrostepsPerMM, (edInMS, msPerMM) => edInMS / msPerMM );

            // ToList evaluates the lazy Zip chain once, so the configuration tables are read at
            // this point.
            return encoderPositionsInMM.ToList();
        }
    }
}
