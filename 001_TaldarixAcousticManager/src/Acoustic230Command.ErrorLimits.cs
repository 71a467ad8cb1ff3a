/*
 * Reads and writes the Acoustic 230 instrument's error limits and error thresholds over the
 * class's _acoustic230Comm channel, one numbered property per call. Each getter sends a
 * tab-separated "GET 0 <id>" text command and may log the raw reply. It then parses the reply with
 * the invariant culture, treating a reply that contains lowercase "inf" as positive infinity, and
 * turns a FormatException into a SonoLabAcousticException flagged as a reply format error. Each
 * setter sends "SET 0 <id> <value>" and parses the reply as the value the controller now holds.
 * When that reply differs from the request, the setter logs a warning and returns normally. Most
 * properties have a getter and a setter that share one id, and no state is kept between calls
 * other than in the instrument itself.
 */
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using System;
using System.Globalization;

namespace Taldarix.AcousticManager
{
    /// <summary>
    /// This class implements an interface that represents a single command per Acoustic 230
    /// </summary>
    public partial class Acoustic230Command : IAcoustic230Command
    {
        #region IAcoustic230Command implementation


        /// <summary>
        /// error threshold value for WaterPressure
        /// </summary>
        /// <returns></returns>
        public virtual float GetWaterPressure_ErrLimitLow()
        {
            // read water pressure error low limit from the instrument (idProp = 115)
            const float defaultMinimumWaterPressure = 1f;
            // Holds the result. On the normal path float.Parse overwrites it before the single
            // return below. Every failure leaves the method through an exception.
            float minimumWaterPressure = defaultMinimumWaterPressure;
            // Fields are separated by tab characters: the verb, a zero field, then the property id
            // 115. The SET commands in this class use the same layout with the new value as a
            // fourth field, so a property's getter and setter must use the same id to address the
            // same setting.
            string cmd = "GET\t0\t115";

            // Only two exception kinds are handled below. Any other exception leaves the method
            // unwrapped, for example a NullReferenceException from Contains on a null reply or an
            // exception from the send call that is not a SonoLabAcousticException.
            try
            {
                //read current value from the instrument
                string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                //log the result
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    // The raw reply is logged before any parsing. A malformed reply that goes down
                    // the FormatException path still appears in the debug log next to the command
                    // that produced it.
                    _logger.Info($"GET WaterPressure_ErrLimitLow: [115] cmd={cmd}, result={response}");
                }

                // String.Contains is an ordinal, case-sensitive substring test. A reply such as
                // "inf", or one with extra text around those letters, takes this branch. "INF" or
                // "Infinity" does not match and goes straight to float.Parse.
                if (response.Contains("inf"))
                {
                    // The reply is replaced with the invariant culture's positive-infinity symbol,
                    // which float.Parse reads back with the same culture as
                    // float.PositiveInfinity. The limit is then returned as unbounded instead of
                    // raising a FormatException.
                    response = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
               
                // The invariant culture makes "." the decimal point on every host locale, so "1.5"
                // parses to 1.5f. The default number style accepts leading and trailing
                // whitespace, such as a line ending. An empty reply or text such as "abc" throws
                // FormatException.
                minimumWaterPressure = float.Parse(response, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                // Exceptions of this type from the send call are passed on unchanged with a bare
                // throw. This keeps their original stack trace and whatever error classification
                // they already carry, instead of rewrapping them as format errors.
                throw;
            }
            catch (FormatException ex)
            {
                const string errMessage = "Error parsing reply from board";
                _logger.Error(errMessage, ex);
                // A reply that cannot be parsed reaches callers as a SonoLabAcousticException
                // tagged CommError.ReplyError and
                // AcousticExceptionType.InstrumentReplyFormatError. The FormatException is kept as
                // its inner exception, and the same text is written to the error log first.
                throw new SonoLabAcousticException(errMessage, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return minimumWaterPressure;
        }

        /// <summary>
        /// error threshold value for WaterPressure
        /// </summary>
        /// <param name="value"></param>
        public virtual void SetWaterPressure_ErrLimitHigh(float value)
        {
            // set water pressure error high limit to the instrument (idProp = 116)
            string cmd = $"SET\t0\t116\t{value.ToString(CultureInfo.InvariantCulture).ToLower()}";

            // The command above formats value with the invariant culture and then lowercases it.
            // For example, 0.5f is sent as "0.5", and a float that prints in exponent form, such
            // as 1E-05, goes out as "1e-05". The reply is treated as the value property 116 now
            // holds on the controller.
            string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // Unlike the getters, this setter has no try/catch. A non-numeric reply lets
            // FormatException escape unwrapped, and the getters' "inf" mapping is not applied.
            // Math.Round has no float overload that takes digits, so both the reply and the
            // request are widened to double and rounded to two decimals.
            var respNumber = Math.Round(float.Parse(response, CultureInfo.InvariantCulture), 2);

            // Comparing at two decimals absorbs float-to-text noise. Example: 12.345f widens to
            // about 12.3450002670 and rounds to 12.35, and an echo of "12.35" also rounds to
            // 12.35, so the two match. An echo of "12.34" or a clamped "10" does not match and
            // leads to the warning.
            if (respNumber != Math.Round(value, 2))
            {
                // A mismatch is only logged, and the method returns normally. The caller gets no
                // exception or return value showing that the controller kept a different value, so
                // a later getter call is the way to read what is actually in force.
                _logger.Warn($"SET: value of  WaterPressure_ErrLimitHigh={value} was rejected by the controller and stayed as result={response}");
            }
            else
                 if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                // Because of the else-if chain, this informational line is written only when the
                // echo matched and the SET debug flag is on. The warning above is written whatever
                // the flag says.
                _logger.Info($"SET WaterPressure_ErrLimitHigh: [116] cmd={cmd}, result={response}");
            }
        }

        /// <summary>
        /// error threshold value for WaterPressure
        /// </summary>
        /// <returns></returns>
        public virtual float GetWaterPressure_ErrLimitHigh()
        {
            // read water pressure error high limit from the instrument (idProp = 116)
            const float defaultMaximumWaterPressure = 15f;
            float maximumWaterPressure = defaultMaximumWaterPressure;
            // Reads property 116, the same id that SetWaterPressure_ErrLimitHigh writes. A value
            // accepted by that setter is what this getter returns, as far as the controller
            // reports it.
            string cmd = "GET\t0\t116";

            try
            {
                //read current value from the instrument
                string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                //log the result
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET WaterPressure_ErrLimitHigh: [116] cmd={cmd}, result={response}");
                }

                // Example: a reply of "inf" is returned as float.PositiveInfinity. For any finite
                // reading x, the test x > limit is then false.
                if (response.Contains("inf"))
                {
                    response = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                maximumWaterPressure = float.Parse(response, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string errMessage = "Error parsing reply from board";
                _logger.Error(errMessage, ex);
                throw new SonoLabAcousticException(errMessage, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return maximumWaterPressure;
        }

        /// <summary>
        /// error threshold value for WaterLevel
        /// </summary>
        /// <param name="value"></param>
        public virtual void SetWaterLevel_ErrLimitLow(float value)
        {
            // set water level error low limit to the instrument (idProp = 117)
            string cmd = $"SET\t0\t117\t{value.ToString(CultureInfo.InvariantCulture).ToLower()}";

            // Writes property 117, which GetWaterLevel_ErrLimitLow reads back. The echo is parsed
            // with the invariant culture, so "5.5" means 5.5 whatever the host's regional settings
            // are.
            string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            var respNumber = Math.Round(float.Parse(response, CultureInfo.InvariantCulture), 2);

            // Example: a request of 4.999f widens to about 4.99900007 and rounds to 5.0, so it
            // matches an echo of "5". A request of 4.994f rounds to 4.99, and the same echo of "5"
            // would be logged as a rejection.
            if (respNumber != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  WaterLevel_ErrLimitLow={value} was rejected by the controller and stayed as result={response}");
            }
            else
            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET WaterLevel_ErrLimitLow: [117] cmd={cmd}, result={response}");
            }
        }

        /// <summary>
        /// error threshold value for WaterLevel
        /// </summary>
        /// <returns></returns>
        public virtual float GetWaterLevel_ErrLimitLow()
        {
            // read water level error low limit from the instrument (idProp = 117)
            const float defaultMinWaterLevel = 5f;
            float minWaterLevel = defaultMinWaterLevel;
            // Reads property 117 with the same send, log, "inf" mapping and parse sequence as the
            // other float getters. A reply of "5" is returned as 5f.
            string cmd = "GET\t0\t117";

            try
            {
                //read current value from the instrument
                string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                //log the result
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET WaterLevel_ErrLimitLow: [117] cmd={cmd}, result={response}");
                }

                if (response.Contains("inf"))
                {
                    response = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                minWaterLevel = float.Parse(response, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string errMessage = "Error parsing reply from board";
                _logger.Error(errMessage, ex);
                throw new SonoLabAcousticException(errMessage, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return minWaterLevel;
        }

        /// <summary>
        /// error threshold value for WaterLevel
        /// </summary>
        /// <param name="value"></param>
        public virtual void SetWaterLevel_ErrLimitHigh(float value)
        {
            // set water level error high limit to the instrument (idProp = 118)
            string cmd = $"SET\t0\t118\t{value.ToString(CultureInfo.InvariantCulture).ToLower()}";

            string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // Only two decimals count when the reply carries more precision than was sent. 35.3f
            // widens to about 35.29999924 and rounds to 35.3, which equals an echo of "35.300"
            // after the same rounding.
            var respNumber = Math.Round(float.Parse(response, CultureInfo.InvariantCulture), 2);

            if(respNumber != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  WaterLevel_ErrLimitHigh={value} was rejected by the controller and stayed as result={response}");
            }
            else
            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET WaterLevel_ErrLimitHigh: [118] cmd={cmd}, result={response}");
            }
        }

        /// <summary>
        /// error threshold value for WaterLevel
        /// </summary>
        /// <returns></returns>
        public virtual float GetWaterLevel_ErrLimitHigh()
        {
            // read water level error high limit from the instrument (idProp = 118)
            const float defaultMaxWaterLevel = 35.3f;
            float maxWaterLevel = defaultMaxWaterLevel;
            // Reads property 118, the id written by SetWaterLevel_ErrLimitHigh. Together with
            // property 117, it bounds the water level from below and above.
            string cmd = "GET\t0\t118";

            try
            {
                //read current value from the instrument
                string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                //log the result
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET WaterLevel_ErrLimitHigh: [118] cmd={cmd}, result={response}");
                }
                // The "inf" check here means a controller reporting an unbounded high limit yields
                // float.PositiveInfinity and not a reply format error.
                if (response.Contains("inf"))
                {
                    response = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                maxWaterLevel = float.Parse(response, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string errMessage = "Error parsing reply from board";
                _logger.Error(errMessage, ex);
                throw new SonoLabAcousticException(errMessage, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return maxWaterLevel;
        }



        /// <summary>
        /// error threshold value for WaterLevel
        /// </summary>
        /// <param name="value"></param>
        public virtual void SetWaterLevel_ErrHighConsecCount(uint value)
        {
            //set water level high consecutive count  to the instrument (idProp = 241)
            string cmd = $"SET\t0\t241\t{value.ToString().ToLower()}";

            // Counts are formatted with uint.ToString(), which produces plain digits, so the
            // lowercasing above changes nothing. A value of 30 goes out as the four fields SET, 0,
            // 241 and 30.
            string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // Count echoes are compared exactly, with no rounding. uint.Parse here uses the
            // current culture. It throws FormatException for non-numeric text and
            // OverflowException for a negative or too-large reply such as "-1", and neither
            // exception is caught in this method.
            if (uint.Parse(response) != value)
            {
                _logger.Warn($"SET: value of  WaterLevel_ErrHighConsecCount={value} was rejected by the controller and stayed as result={response}");
            }
            else
            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET WaterLevel_ErrHighConsecCount: [241] cmd={cmd}, result={response}");
            }
        }

        /// <summary>
        /// error threshold value for WaterLevel
        /// </summary>
        /// <returns></returns>
        public virtual uint GetWaterLevel_ErrHighConsecCount()
        {
            // read water level high consecutive count from the instrument (idProp = 241)
            uint maxWaterLevelConsecCount = 30;
            // Unlike the float getters, this getter has no "inf" mapping. A count reply has to be
            // plain digits in the uint range, 0 to 4294967295.
            string cmd = "GET\t0\t241";

            try
            {
                //read current value from the instrument
                string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                //log the result
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET WaterLevel_ErrHighConsecCount: [241] cmd={cmd}, result={response}");
                }

                // Only FormatException is converted into SonoLabAcousticException below. An
                // OverflowException from a reply such as "-1" or "4294967296" leaves the method as
                // a plain OverflowException.
                maxWaterLevelConsecCount = uint.Parse(response);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string errMessage = "Error parsing reply from board";
                _logger.Error(errMessage, ex);
                throw new SonoLabAcousticException(errMessage, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return maxWaterLevelConsecCount;
        }



        /// <summary>
        /// error threshold value for WaterTemperature
        /// </summary>
        /// <param name="value"></param>
        public virtual void SetWaterTemperature_ErrLimitLow(float value)
        {
            // set water temperature error low limit to the instrument (idProp = 119)
            string cmd = $"SET\t0\t119\t{value.ToString(CultureInfo.InvariantCulture).ToLower()}";

            // Writes property 119. A negative limit such as -2.5f is formatted as "-2.5" with the
            // invariant minus sign. After rounding, an echo of "-2.50" counts as accepted.
            var response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            var respNumber = Math.Round(float.Parse(response, CultureInfo.InvariantCulture), 2);

            if (respNumber != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  WaterTemperature_ErrLimitLow={value} was rejected by the controller and stayed as result={response}");
            }
            else
            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET WaterTemperature_ErrLimitLow: [119] cmd={cmd}, result={response}");
            }
        }

        /// <summary>
        /// error threshold value for WaterTemperature
        /// </summary>
        /// <returns></returns>
        public virtual float GetWaterTemperature_ErrLimitLow()
        {
            // read water temperature error low limit from the instrument (idProp = 119)
            const float defaultMinWaterTemperature = 2f;
            float minWaterTemperature = defaultMinWaterTemperature;
            // Reads property 119, the low bound paired with property 120 read by
            // GetWaterTemperature_ErrLimitHigh. A reply of "2" is returned as 2f.
            string cmd = "GET\t0\t119";

            try
            {
                //read current value from the instrument
                string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                //log the result
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET WaterTemperature_ErrLimitLow: [119] cmd={cmd}, result={response}");
                }

                if (response.Contains("inf"))
                {
                    response = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                // Reached after the "inf" substitution, so any reply containing lowercase "inf"
                // parses here to positive infinity.
                minWaterTemperature = float.Parse(response, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string errMessage = "Error parsing reply from board";
                _logger.Error(errMessage, ex);
                throw new SonoLabAcousticException(errMessage, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return minWaterTemperature;
        }

        /// <summary>
        /// error threshold value for WaterTemperature
        /// </summary>
        /// <param name="value"></param>
        public virtual void SetWaterTemperature_ErrLimitHigh(float value)
        {
            // set water temperature error high limit to the instrument (idProp = 120)
            string cmd = $"SET\t0\t120\t{value.ToString(CultureInfo.InvariantCulture).ToLower()}";

            // Writes property 120, the high bound for water temperature.
            // GetWaterTemperature_ErrLimitHigh reads it back.
            string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            var respNumber = Math.Round(float.Parse(response, CultureInfo.InvariantCulture), 2);

            // At an exact midpoint, Math.Round rounds to the even digit. 0.125f is exactly
            // representable and rounds to 0.12, so an echo of "0.12" matches while "0.13" is
            // logged as a rejection.
            if (respNumber != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  WaterTemperature_ErrLimitHigh={value} was rejected by the controller and stayed as result={response}");
            }
            else
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET WaterTemperature_ErrLimitHigh: [120] cmd={cmd}, result={response}");
            }
        }

        /// <summary>
        /// error threshold value for WaterTemperature
        /// </summary>
        /// <returns></returns>
        public virtual float GetWaterTemperature_ErrLimitHigh()
        {
            // read water temperature error high limit from the instrument (idProp = 120)
            const float defaultMaxWaterTemperature = 50f;
            float maxWaterTemperature = defaultMaxWaterTemperature;
            // Reads property 120. Parsing, logging and error wrapping follow the same sequence as
            // the other float getters.
            string cmd = "GET\t0\t120";

            try
            {
                //read current value from the instrument
                string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                //log the result
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET WaterTemperature_ErrLimitHigh: [120] cmd={cmd}, result={response}");
                }
                if (response.Contains("inf"))
                {
                    response = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                maxWaterTemperature = float.Parse(response, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string errMessage = "Error parsing reply from board";
                _logger.Error(errMessage, ex);
                throw new SonoLabAcousticException(errMessage, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return maxWaterTemperature;
        }


        /// <summary>
        /// error threshold value for UvLampCurrent
        /// </summary>
        /// <param name="value"></param>
        public virtual void SetUvLampCurrent_ErrLimitLow(float value)
        {
            // set uv lamp current error low limit to the instrument (idProp = 207)
            string cmd = $"SET\t0\t207\t{value.ToString(CultureInfo.InvariantCulture).ToLower()}";

            // Writes property 207. The value is formatted with the invariant culture, so 125f goes
            // out as "125" with no decimal part.
            string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // Whole numbers also compare at two decimals. 125f is exact and rounds to 125, so it
            // matches an echo of "125" or "125.00", while "124.99" is reported as a rejection.
            var respNumber = Math.Round(float.Parse(response, CultureInfo.InvariantCulture), 2);

            if (respNumber != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  UvLampCurrent_ErrLimitLow={value} was rejected by the controller and stayed as result={response}");
            }
            else
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET UvLampCurrent_ErrLimitLow: [207] cmd={cmd}, result={response}");
            }
        }

        /// <summary>
        /// error threshold value for UvLampCurrent
        /// </summary>
        /// <returns></returns>
        public virtual float GetUvLampCurrent_ErrLimitLow()
        {
            // read uv lamp current error low limit from the instrument (idProp = 207)
            const float defaultMinUvLampCurrent = 125f;
            float minUvLampCurrent = defaultMinUvLampCurrent;
            // Reads property 207, the id that SetUvLampCurrent_ErrLimitLow writes.
            string cmd = "GET\t0\t207";

            try
            {
                //read current value from the instrument
                string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                //log the result
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET UvLampCurrent_ErrLimitLow: [207] cmd={cmd}, result={response}");
                }
                // An unbounded low limit reported with "inf" is returned as positive infinity, the
                // same mapping the other float getters use.
                if (response.Contains("inf"))
                {
                    response = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                minUvLampCurrent = float.Parse(response, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string errMessage = "Error parsing reply from board";
                _logger.Error(errMessage, ex);
                throw new SonoLabAcousticException(errMessage, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return minUvLampCurrent;
        }


        /// <summary>
        /// error threshold value for Vadj
        /// </summary>
        /// <param name="value"></param>
        public virtual void SetVadjMeasured_ErrDeviationPctMax(float value)
        {
            // set VadjMeasured_ErrDeviationPctMax error threshold value to the instrument (idProp = 278)
            string cmd = $"SET\t0\t278\t{value.ToString(CultureInfo.InvariantCulture).ToLower()}";

            // Writes property 278 with the same send, parse, round and compare steps as the other
            // float setters. A rejection is only logged.
            string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // Example: a request of 15f and an echo of "15.0" both round to 15 and match. An echo
            // of "14.5" rounds to 14.5 and is logged as a rejection.
            var respNumber = Math.Round(float.Parse(response, CultureInfo.InvariantCulture), 2);

            if (respNumber != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  VadjMeasured_ErrDeviationPctMax={value} was rejected by the controller and stayed as result={response}");
            }
            else
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET VadjMeasured_ErrDeviationPctMax: [278] cmd={cmd}, result={response}");
            }
        }

        /// <summary>
        /// error threshold value for Vadj
        /// </summary>
        /// <returns></returns>
        public virtual float GetVadjMeasured_ErrDeviationPctMax()
        {
            // read VadjMeasured_ErrDeviationPctMax error threshold value from the instrument (idProp = 278)
            const float defaultVadjErrorDeviationPctMax = 15f;
            float vadjErrorDeviationPctMax = defaultVadjErrorDeviationPctMax;
            // Reads property 278, the value set by SetVadjMeasured_ErrDeviationPctMax.
            string cmd = "GET\t0\t278";

            try
            {
                //read current value from the instrument
                string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                //log the result
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET VadjMeasured_ErrDeviationPctMax: [278] cmd={cmd}, result={response}");
                }
                if (response.Contains("inf"))
                {
                    response = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                vadjErrorDeviationPctMax = float.Parse(response, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string errMessage = "Error parsing reply from board";
                _logger.Error(errMessage, ex);
                throw new SonoLabAcousticException(errMessage, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return vadjErrorDeviationPctMax;
        }

        /// <summary>
        /// error threshold value for Vadj
        /// </summary>
        /// <param name="value"></param>
        public virtual void SetVadjMeasured_ErrDeviationAbsMin(float value)
        {
            // set VadjMeasured_ErrDeviationAbsMin error threshold value to the instrument (idProp = 279)
            string cmd = $"SET\t0\t279\t{value.ToString(CultureInfo.InvariantCulture).ToLower()}";

            // Writes property 279. 0.75f is exactly representable, so it is sent as "0.75" and
            // matches an echo of "0.75" after rounding.
            string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            var respNumber = Math.Round(float.Parse(response, CultureInfo.InvariantCulture), 2);

            if (respNumber != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  VadjMeasured_ErrDeviationAbsMin={value} was rejected by the controller and stayed as result={response}");
            }
            else
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET VadjMeasured_ErrDeviationAbsMin: [279] cmd={cmd}, result={response}");
            }
        }

        /// <summary>
        /// error threshold value for Vadj
        /// </summary>
        /// <returns></returns>
        public virtual float GetVadjMeasured_ErrDeviationAbsMin()
        {
            // read VadjMeasured_ErrDeviationAbsMin error threshold value from the instrument (idProp = 279)
            const float defaultVadjErrorDeviationAbsMin = .75f;
            float vadjErrorDeviationAbsMin = defaultVadjErrorDeviationAbsMin;
            // Reads property 279. A reply of "0.75" parses to 0.75f with the invariant decimal
            // point on any host locale.
            string cmd = "GET\t0\t279";

            try
            {
                //read current value from the instrument
                string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                //log the result
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET VadjMeasured_ErrDeviationAbsMin: [279] cmd={cmd}, result={response}");
                }
                if (response.Contains("inf"))
                {
                    response = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                vadjErrorDeviationAbsMin = float.Parse(response, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string errMessage = "Error parsing reply from board";
                _logger.Error(errMessage, ex);
                throw new SonoLabAcousticException(errMessage, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return vadjErrorDeviationAbsMin;
        }

        /// <summary>
        /// error threshold value for Vadj
        /// </summary>
        /// <param name="value"></param>
        public virtual void SetVadjMeasured_ErrConsecAllowPreErr(uint value)
        {
            // set VadjMeasured_ErrConsecAllowPreErr error threshold value to the instrument (idProp = 280)
            string cmd = $"SET\t0\t280\t{value.ToString().ToLower()}";

            // Writes the count property 280. uint.ToString() gives plain digits, so 2 is sent as
            // "2", and the reply must equal 2 exactly to count as accepted.
            string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // A reply of "02" parses to 2 and matches. A reply of "3" is logged as a rejection,
            // and a non-numeric reply throws FormatException out of this method.
            if (uint.Parse(response) != value)
            {
                _logger.Warn($"SET: value of  VadjMeasured_ErrConsecAllowPreErr={value} was rejected by the controller and stayed as result={response}");
            }
            else
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET VadjMeasured_ErrConsecAllowPreErr: [280] cmd={cmd}, result={response}");
            }
        }

        /// <summary>
        /// error threshold value for Vadj
        /// </summary>
        /// <returns></returns>
        public virtual uint GetVadjMeasured_ErrConsecAllowPreErr()
        {
            // read VadjMeasured_ErrConsecAllowPreErr error threshold value from the instrument (idProp = 280)
            uint vadjErrorConsecAllowPreErr = 2;
            // Reads count property 280. There is no "inf" mapping, and any reply that uint.Parse
            // rejects either becomes a SonoLabAcousticException for format errors or escapes as
            // OverflowException.
            string cmd = "GET\t0\t280";

            try
            {
                //read current value from the instrument
                string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                //log the result
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET VadjMeasured_ErrConsecAllowPreErr: [280] cmd={cmd}, result={response}");
                }

                // uint.Parse uses the current culture and the default integer style, which allows
                // leading and trailing whitespace and a leading sign. A reply of "+2" therefore
                // parses to 2.
                vadjErrorConsecAllowPreErr = uint.Parse(response);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string errMessage = "Error parsing reply from board";
                _logger.Error(errMessage, ex);
                throw new SonoLabAcousticException(errMessage, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return vadjErrorConsecAllowPreErr;
        }


        /// <summary>
        /// error threshold value for Pwr
        /// </summary>
        /// <param name="value"></param>
        public virtual void SetPwrMeasured_ErrDeviationPctMax(float value)
        {
            // set PwrMeasured_ErrDeviationPctMax error threshold value to the instrument (idProp = 281)
            string cmd = $"SET\t0\t281\t{value.ToString(CultureInfo.InvariantCulture).ToLower()}";

            // Writes property 281 with the same steps as the Vadj deviation setters. Those use ids
            // 278 to 280, and the Pwr properties use 281 to 283.
            string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // Example: a request of 12.5f and an echo of "12.5" both round to 12.5 and match. An
            // echo of "12.6" differs after rounding and is logged as a rejection.
            var respNumber = Math.Round(float.Parse(response, CultureInfo.InvariantCulture), 2);

            if (respNumber != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  PwrMeasured_ErrDeviationPctMax={value} was rejected by the controller and stayed as result={response}");
            }
            else
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET PwrMeasured_ErrDeviationPctMax: [281] cmd={cmd}, result={response}");
            }
        }

        /// <summary>
        /// error threshold value for Pwr
        /// </summary>
        /// <returns></returns>
        public virtual float GetPwrMeasured_ErrDeviationPctMax()
        {
            // read PwrMeasured_ErrDeviationPctMax error threshold value from the instrument (idProp = 281)
            const float defaultPwrErrorDeviationPctMax = 15f;
            float pwrErrorDeviationPctMax = defaultPwrErrorDeviationPctMax;
            // Reads property 281, the id that SetPwrMeasured_ErrDeviationPctMax writes.
            string cmd = "GET\t0\t281";

            try
            {
                //read current value from the instrument
                string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                //log the result
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET PwrMeasured_ErrDeviationPctMax: [281] cmd={cmd}, result={response}");
                }
                if (response.Contains("inf"))
                {
                    response = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                pwrErrorDeviationPctMax = float.Parse(response, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string errMessage = "Error parsing reply from board";
                _logger.Error(errMessage, ex);
                throw new SonoLabAcousticException(errMessage, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return pwrErrorDeviationPctMax;
        }

        /// <summary>
        /// error threshold value for Pwr
        /// </summary>
        /// <param name="value"></param>
        public virtual void SetPwrMeasured_ErrDeviationAbsMin(float value)
        {
            // set PwrMeasured_ErrDeviationAbsMin error threshold value to the instrument (idProp = 282)
            string cmd = $"SET\t0\t282\t{value.ToString(CultureInfo.InvariantCulture).ToLower()}";

            // Writes property 282. A request of 0.745f widens to about 0.74500000477 and rounds to
            // 0.75, so it matches an echo of "0.75".
            string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            var respNumber = Math.Round(float.Parse(response, CultureInfo.InvariantCulture), 2);

            if (respNumber != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  PwrMeasured_ErrDeviationAbsMin={value} was rejected by the controller and stayed as result={response}");
            }
            else
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET PwrMeasured_ErrDeviationAbsMin: [282] cmd={cmd}, result={response}");
            }
        }

        /// <summary>
        /// error threshold value for Pwr
        /// </summary>
        /// <returns></returns>
        public virtual float GetPwrMeasured_ErrDeviationAbsMin()
        {
            // read PwrMeasured_ErrDeviationAbsMin error threshold value from the instrument (idProp = 282)
            const float defaultPwrErrorDeviationAbsMin = .75f;
            float pwrErrorDeviationAbsMin = defaultPwrErrorDeviationAbsMin;
            // Reads property 282. Any reply containing lowercase "inf" is returned as positive
            // infinity.
            string cmd = "GET\t0\t282";

            try
            {
                //read current value from the instrument
                string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                //log the result
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET PwrMeasured_ErrDeviationAbsMin: [282] cmd={cmd}, result={response}");
                }
                if (response.Contains("inf"))
                {
                    response = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                pwrErrorDeviationAbsMin = float.Parse(response, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string errMessage = "Error parsing reply from board";
                _logger.Error(errMessage, ex);
                throw new SonoLabAcousticException(errMessage, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return pwrErrorDeviationAbsMin;
        }

        /// <summary>
        /// error threshold value for Pwr
        /// </summary>
        /// <param name="value"></param>
        public virtual void SetPwrMeasured_ErrConsecAllowPreErr(uint value)
        {
            // set PwrMeasured_ErrConsecAllowPreErr error threshold value to the instrument (idProp = 283)
            string cmd = $"SET\t0\t283\t{value.ToString().ToLower()}";

            // Writes count property 283 and compares the parsed reply exactly with value, with no
            // rounding.
            string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            if (uint.Parse(response) != value)
            {
                _logger.Warn($"SET: value of  PwrMeasured_ErrConsecAllowPreErr={value} was rejected by the controller and stayed as result={response}");
            }
            else
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET PwrMeasured_ErrConsecAllowPreErr: [283] cmd={cmd}, result={response}");
            }
        }

        /// <summary>
        /// error threshold value for Pwr
        /// </summary>
        /// <returns></returns>
        public virtual uint GetPwrMeasured_ErrConsecAllowPreErr()
        {
            // read PwrMeasured_ErrConsecAllowPreErr error threshold value from the instrument (idProp = 283)
            uint pwrErrorConsecAllowPreErr = 2;
            // Reads count property 283. A reply that is not an unsigned integer ends in an
            // exception, never in a returned number.
            string cmd = "GET\t0\t283";

            try
            {
                //read current value from the instrument
                string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                //log the result
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET PwrMeasured_ErrConsecAllowPreErr: [283] cmd={cmd}, result={response}");
                }

                pwrErrorConsecAllowPreErr = uint.Parse(response);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string errMessage = "Error parsing reply from board";
                _logger.Error(errMessage, ex);
                throw new SonoLabAcousticException(errMessage, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return pwrErrorConsecAllowPreErr;
        }



        /// <summary>
        /// error threshold value for SpeedPump1
        /// </summary>
        /// <param name="value"></param>
        public virtual void SetSpeedPump1_ErrDeviationMax(float value)
        {
            // set speed pump 1 error threshold value to the instrument (idProp = 122)
            string cmd = $"SET\t0\t122\t{value.ToString(CultureInfo.InvariantCulture).ToLower()}";

            // Writes property 122, the threshold for pump 1. Property 123 holds the threshold for
            // pump 2 and is set separately by SetSpeedPump2_ErrDeviationMax.
            string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // Example: a request of 5f and an echo of "5.00" both round to 5 and match. An echo of
            // "4.9" is logged as a rejection, and the method still returns normally.
            var respNumber = Math.Round(float.Parse(response, CultureInfo.InvariantCulture), 2);

            if (respNumber != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  SpeedPump1_ErrDeviationMax={value} was rejected by the controller and stayed as result={response}");
            }
            else
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET SpeedPump1_ErrDeviationMax: [122] cmd={cmd}, result={response}");
            }
        }

        /// <summary>
        /// error threshold value for SpeedPump1
        /// </summary>
        /// <returns></returns>
        public virtual float GetSpeedPump1_ErrDeviationMax()
        {
            // read speed pump 1 error threshold value from the instrument (idProp = 122)
            const float defaultPumpSpeedErrMax1 = 5f;
            float pumpSpeedErrMax1 = defaultPumpSpeedErrMax1;
            // Reads property 122. Only pump 1's threshold is fetched here, and pump 2's threshold
            // is read by GetSpeedPump2_ErrDeviationMax.
            string cmd = "GET\t0\t122";

            try
            {
                //read current value from the instrument
                string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                //log the result
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET SpeedPump1_ErrDeviationMax: [122] cmd={cmd}, result={response}");
                }
                if (response.Contains("inf"))
                {
                    response = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                pumpSpeedErrMax1 = float.Parse(response, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string errMessage = "Error parsing reply from board";
                _logger.Error(errMessage, ex);
                throw new SonoLabAcousticException(errMessage, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return pumpSpeedErrMax1;
        }


        /// <summary>
        /// error threshold value for SpeedPump2
        /// </summary>
        /// <param name="value"></param>
        public virtual void SetSpeedPump2_ErrDeviationMax(float value)
        {
            // set speed pump 2 error threshold value to the instrument (idProp = 123)
            string cmd = $"SET\t0\t123\t{value.ToString(CultureInfo.InvariantCulture).ToLower()}";

            // Writes property 123 with the same two-decimal comparison as the pump 1 setter.
            string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            var respNumber = Math.Round(float.Parse(response, CultureInfo.InvariantCulture), 2);

            if (respNumber != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  SpeedPump2_ErrDeviationMax={value} was rejected by the controller and stayed as result={response}");
            }
            else
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET SpeedPump2_ErrDeviationMax: [123] cmd={cmd}, result={response}");
            }
        }

        /// <summary>
        /// error threshold value for SpeedPump2
        /// </summary>
        /// <returns></returns>
        public virtual float GetSpeedPump2_ErrDeviationMax()
        {
            // read speed pump 2 error threshold value from the instrument (idProp = 123)
            const float defaultPumpSpeedErrMax2 = 5f;
            float pumpSpeedErrMax2 = defaultPumpSpeedErrMax2;
            // Reads property 123. The raw reply is logged before parsing when the GET debug flag
            // is on.
            string cmd = "GET\t0\t123";

            try
            {
                //read current value from the instrument
                string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                //log the result
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET SpeedPump2_ErrDeviationMax: [123] cmd={cmd}, result={response}");
                }
                if (response.Contains("inf"))
                {
                    response = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                pumpSpeedErrMax2 = float.Parse(response, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string errMessage = "Error parsing reply from board";
                _logger.Error(errMessage, ex);
                throw new SonoLabAcousticException(errMessage, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return pumpSpeedErrMax2;
        }


        /// <summary>
        /// error threshold value for MethodWaterTemp
        /// </summary>
        /// <param name="value"></param>
        public virtual void SetMethodWaterTemp_ErrLimitLow(float value)
        {
            // set method water temp limit to the instrument (idProp = 140)
            string cmd = $"SET\t0\t140\t{value.ToString(CultureInfo.InvariantCulture).ToLower()}";

            // Writes property 140. As in every float setter here, the value is formatted with the
            // invariant culture, so a comma never appears as the decimal separator.
            string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // Example: a request of 15.004f widens to about 15.00399971 and rounds to 15.0, so it
            // matches an echo of "15".
            var respNumber = Math.Round(float.Parse(response, CultureInfo.InvariantCulture), 2);

            if (respNumber != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  MethodWaterTemp_ErrLimitLow={value} was rejected by the controller and stayed as result={response}");
            }
            else
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET MethodWaterTemp_ErrLimitLow: [140] cmd={cmd}, result={response}");
            }
        }

        /// <summary>
        /// error threshold value for MethodWaterTemp
        /// </summary>
        /// <returns></returns>
        public virtual float GetMethodWaterTemp_ErrLimitLow()
        {
            // read method water temp limit from the instrument (idProp = 140)
            const float defaultMethodWaterTempErrLimitLow = 15f;
            float methodWaterTempErrLimitLow = defaultMethodWaterTempErrLimitLow;
            // Reads property 140, the id that SetMethodWaterTemp_ErrLimitLow writes.
            string cmd = "GET\t0\t140";

            try
            {
                //read current value from the instrument
                string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                //log the result
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET MethodWaterTemp_ErrLimitLow: [140] cmd={cmd}, result={response}");
                }
                if (response.Contains("inf"))
                {
                    response = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                methodWaterTempErrLimitLow = float.Parse(response, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string errMessage = "Error parsing reply from board";
                _logger.Error(errMessage, ex);
                throw new SonoLabAcousticException(errMessage, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return methodWaterTempErrLimitLow;
        }

        /// <summary>
        /// error threshold value for MethodWaterTemp
        /// </summary>
        /// <param name="value"></param>
        public virtual void SetMethodWaterTemp_ErrLimitHigh(float value)
        {
            // set method water temp limit to the instrument (idProp = 141)
            string cmd = $"SET\t0\t141\t{value.ToString(CultureInfo.InvariantCulture).ToLower()}";

            // Writes property 141. The echo is parsed as a float without the "inf" mapping, and a
            // non-numeric echo throws FormatException to the caller.
            string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // Example: a request of 40f and an echo of "40.0" match after rounding to two
            // decimals. An echo of "39" is logged as a rejection, and the method returns without
            // error.
            var respNumber = Math.Round(float.Parse(response, CultureInfo.InvariantCulture), 2);

            if (respNumber != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  MethodWaterTemp_ErrLimitHigh={value} was rejected by the controller and stayed as result={response}");
            }
            else
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET MethodWaterTemp_ErrLimitHigh: [141] cmd={cmd}, result={response}");
            }
        }

        #endregion
    }
}
