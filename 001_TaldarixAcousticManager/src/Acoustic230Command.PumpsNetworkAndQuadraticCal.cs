/*
 * Reads and writes numbered controller parameters (pump and water-system settings, network
 * settings and quadratic calibration values) by sending tab-separated text commands through
 * _acoustic230Comm.SendReceiveCommandWithRetry and parsing the text reply. Each parameter has a
 * Set/Get pair keyed by one number, and every command here carries 0 as its second field. A setter
 * sends the new value and treats the reply as the value the controller now holds, comparing it
 * with the request: numeric setters only log a warning on a mismatch, while the two bool setters
 * also throw. A getter parses the reply into its return type and turns a FormatException into a
 * SonoLabAcousticException tagged as a reply format error. The methods share only
 * _acoustic230Comm, _logger and the InstrumentConfiguration debug flags, and no call order is
 * enforced here.
 */
using System;
using System.Globalization;
using System.Linq;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace Taldarix.AcousticManager
{
    public partial class Acoustic230Command : IAcoustic230Command
    {
        /// <summary>
        /// Sends parameter 200 as "SET\t0\t200\t&lt;value&gt;" (value 5 gives "SET\t0\t200\t5") and
        /// reads the reply as the number the controller holds afterwards; ToLower has no effect on
        /// the digits of a uint.
        /// </summary>
        public virtual void SetThrmCtrlController(uint value)
        {
            string commandStr = "SET\t0\t200\t" + value.ToString().ToLower();
            string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);
            // The echo is parsed with uint.Parse, and a mismatch only logs a warning and returns
            // normally, leaving the warning as the only record. A reply that is not a plain
            // unsigned number throws FormatException or OverflowException straight out of this
            // method, without the wrapping the getters apply.
            if (uint.Parse(replyStr) != value)
            {
                _logger.Warn($"SET: value of " + $" ThrmCtrlController={value} was rejected by the controller and stayed as result={replyStr}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                // Runs only when the echo matched and the set-debug flag is on, so with the flag
                // on each accepted SET leaves one Info line and each rejected one leaves a Warn
                // line.
                _logger.Info($"SET ThrmCtrlController: [{200}] cmd={commandStr}, result={replyStr}");
            }
        }

        /// <summary>
        /// Sends "GET\t0\t200" and parses the reply as a UInt32. Concatenation runs left to right
        /// from a string, so 0 and 200 are appended as text rather than added together.
        /// </summary>
        public virtual UInt32 GetThrmCtrlController()
        {

            UInt32 nodeData = 1; // *DEBUG*
            string commandStr = "GET" + "\t" + 0 + "\t" + 200;
            try
            {
                string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);

                // Logging happens before parsing, so the raw reply reaches the log even when the
                // parse on the next step fails.
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands == true)
                {
                    _logger.Info($"GET ThrmCtrlController: [{200}] cmd={commandStr}, result={replyStr}");
                }

                // UInt32.Parse uses the current culture and the default integer style. A reply
                // such as 4294967296 raises OverflowException, which neither catch below handles,
                // so it leaves the method unwrapped.
                nodeData = UInt32.Parse(replyStr);

            }
            catch (SonoLabAcousticException)
            {
                // Exceptions that are already of the acoustic type are rethrown with a bare throw,
                // which keeps their stack trace and error fields and stops them from being wrapped
                // a second time.
                throw;
            }
            catch (FormatException fe)
            {
                string errStr = "Error parsing reply from board";
                _logger.Error(errStr, fe);
                // Wraps the parse failure with the original as the inner exception and tags it
                // ReplyError and InstrumentReplyFormatError, so callers can tell a malformed reply
                // apart. The error is logged first because this message does not carry the reply
                // text.
                throw new SonoLabAcousticException(errStr, fe)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return nodeData;
        }

        /// <summary>
        /// Writes parameter 213 with the same echo check as the other integer setters. Value 1 is
        /// sent as "SET\t0\t213\t1"; a reply of "1" is accepted, while a reply of "0" logs a
        /// warning and returns normally.
        /// </summary>
        public virtual void SetWaterSystemPumpDegas(UInt32 value)
        {
            string commandStr = "SET\t0\t213\t" + value.ToString().ToLower();
            string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);
            if (uint.Parse(replyStr) != value)
            {
                _logger.Warn($"SET: value of " + $" WaterSystemPumpDegas={value} was rejected by the controller and stayed as result={replyStr}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET WaterSystemPumpDegas: [{213}] cmd={commandStr}, result={replyStr}");
            }
        }

        /// <summary>
        /// Reads parameter 213 as a UInt32. A reply of "1" returns 1, while "1.0" or an empty reply
        /// throws FormatException, which reaches the caller as a SonoLabAcousticException with
        /// InstrumentReplyFormatError.
        /// </summary>
        public virtual UInt32 GetWaterSystemPumpDegas()
        {

            UInt32 nodeData = 1; // *DEBUG*
            string commandStr = "GET" + "\t" + 0 + "\t" + 213;
            try
            {
                string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands == true)
                {
                    _logger.Info($"GET WaterSystemPumpDegas: [{213}] cmd={commandStr}, result={replyStr}");
                }

                // The default integer style allows leading and trailing white space, so a reply
                // such as " 1\r\n" still parses to 1, but a sign other than a leading minus on
                // zero, or a decimal point, does not.
                nodeData = UInt32.Parse(replyStr);

            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fe)
            {
                string errStr = "Error parsing reply from board";
                _logger.Error(errStr, fe);
                throw new SonoLabAcousticException(errStr, fe)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return nodeData;
        }

        /// <summary>
        /// Writes parameter 214 with the "SET\t0\t214\t&lt;value&gt;" form. A differing echo is
        /// logged as a warning and the method returns without throwing.
        /// </summary>
        public virtual void SetWaterSystemPumpCirc(UInt32 value)
        {
            string commandStr = "SET\t0\t214\t" + value.ToString().ToLower();
            string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);
            if (uint.Parse(replyStr) != value)
            {
                _logger.Warn($"SET: value of " + $" WaterSystemPumpCirc={value} was rejected by the controller and stayed as result={replyStr}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET WaterSystemPumpCirc: [{214}] cmd={commandStr}, result={replyStr}");
            }
        }

        /// <summary>
        /// Reads parameter 214 with the same send, log, parse and wrap sequence as the other UInt32
        /// getters.
        /// </summary>
        public virtual UInt32 GetWaterSystemPumpCirc()
        {

            UInt32 nodeData = 3; // *DEBUG*
            string commandStr = "GET" + "\t" + 0 + "\t" + 214;
            try
            {
                string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands == true)
                {
                    _logger.Info($"GET WaterSystemPumpCirc: [{214}] cmd={commandStr}, result={replyStr}");
                }

                nodeData = UInt32.Parse(replyStr);

            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fe)
            {
                string errStr = "Error parsing reply from board";
                _logger.Error(errStr, fe);
                throw new SonoLabAcousticException(errStr, fe)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return nodeData;
        }

        /// <summary>
        /// Writes parameter 215. The reply must parse as a uint even when it differs from the
        /// request, otherwise the parse exception propagates before any warning is logged.
        /// </summary>
        public virtual void SetWaterSystemCtrlMethod(UInt32 value)
        {
            string commandStr = "SET\t0\t215\t" + value.ToString().ToLower();
            string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);
            if (uint.Parse(replyStr) != value)
            {
                _logger.Warn($"SET: value of " + $" WaterSystemCtrlMethod={value} was rejected by the controller and stayed as result={replyStr}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET WaterSystemCtrlMethod: [{215}] cmd={commandStr}, result={replyStr}");
            }
        }

        /// <summary>
        /// Reads parameter 215 as a UInt32. Exceptions other than FormatException and
        /// SonoLabAcousticException, such as OverflowException, are not caught here.
        /// </summary>
        public virtual UInt32 GetWaterSystemCtrlMethod()
        {

            UInt32 nodeData = 2; // *DEBUG*
            string commandStr = "GET" + "\t" + 0 + "\t" + 215;
            try
            {
                string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands == true)
                {
                    _logger.Info($"GET WaterSystemCtrlMethod: [{215}] cmd={commandStr}, result={replyStr}");
                }

                nodeData = UInt32.Parse(replyStr);

            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fe)
            {
                string errStr = "Error parsing reply from board";
                _logger.Error(errStr, fe);
                throw new SonoLabAcousticException(errStr, fe)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return nodeData;
        }

        /// <summary>
        /// Writes float parameter 231. InvariantCulture makes the decimal separator '.', so 30.5f
        /// is sent as "30.5". ToLower only changes letters, such as the exponent mark (1E-05
        /// becomes 1e-05) or the text of infinity and NaN.
        /// </summary>
        public virtual void SetSpeedSetpointDefaultPump1(float value)
        {
            string commandStr = "SET\t0\t231\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);
            //Allow for near enough matching because the echo'd value is to 2 DP
            var roundedValue = Math.Round(float.Parse(replyStr, CultureInfo.InvariantCulture), 2);
            // Both sides are rounded to two places with Math.Round on the float widened to double,
            // using ties-to-even. For example, a request of 30.004 and an echo of "30.00" both
            // give 30 and are accepted, while a request of 30.02 with an echo of "30.00" gives
            // 30.02 against 30 and logs a warning. A reply that float.Parse rejects throws out of
            // the method unwrapped.
            if (roundedValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of " + $" SpeedSetpointDefaultPump1={value} was rejected by the controller and stayed as result={replyStr}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET SpeedSetpointDefaultPump1: [{231}] cmd={commandStr}, result={replyStr}");
            }
        }

        /// <summary>
        /// Reads float parameter 231. The reply is first checked for an infinity marker and then
        /// parsed with InvariantCulture, and FormatException is wrapped as in the integer getters.
        /// </summary>
        public virtual float GetSpeedSetpointDefaultPump1()
        {

            float nodeData = 30f; // *DEBUG*
            string commandStr = "GET" + "\t" + 0 + "\t" + 231;
            try
            {
                string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands == true)
                {
                    _logger.Info($"GET SpeedSetpointDefaultPump1: [{231}] cmd={commandStr}, result={replyStr}");
                }
                // The test is a case-sensitive substring match, so "inf", "+inf" and "-inf" are
                // all replaced by the positive-infinity text, which float.Parse reads back as
                // float.PositiveInfinity. "INF" or "nan" are passed to the parse unchanged.
                if (replyStr.Contains("inf"))
                {
                    // Hacky but gets round the issue of infinity not being output by device when floats are expected.
                    replyStr = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                // Under the default float style with InvariantCulture, '.' is the decimal point
                // and commas count as group separators. "30.25" gives 30.25f, while "30,25" would
                // read as 3025.
                nodeData = float.Parse(replyStr, CultureInfo.InvariantCulture);

            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fe)
            {
                string errStr = "Error parsing reply from board";
                _logger.Error(errStr, fe);
                throw new SonoLabAcousticException(errStr, fe)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return nodeData;
        }

        /// <summary>
        /// Writes float parameter 232 with the same two-decimal echo comparison. A request of
        /// 45.678 matches an echo of "45.68" because both round to 45.68.
        /// </summary>
        public virtual void SetSpeedSetpointDefaultPump2(float value)
        {
            string commandStr = "SET\t0\t232\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);
            //Allow for near enough matching because the echo'd value is to 2 DP
            var roundedValue = Math.Round(float.Parse(replyStr, CultureInfo.InvariantCulture), 2);
            if (roundedValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of " + $" SpeedSetpointDefaultPump2={value} was rejected by the controller and stayed as result={replyStr}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET SpeedSetpointDefaultPump2: [{232}] cmd={commandStr}, result={replyStr}");
            }
        }

        /// <summary>
        /// Reads float parameter 232 with the infinity substitution before the invariant-culture
        /// parse.
        /// </summary>
        public virtual float GetSpeedSetpointDefaultPump2()
        {

            float nodeData = 30f; // *DEBUG*
            string commandStr = "GET" + "\t" + 0 + "\t" + 232;
            try
            {
                string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands == true)
                {
                    _logger.Info($"GET SpeedSetpointDefaultPump2: [{232}] cmd={commandStr}, result={replyStr}");
                }
                // A reply such as "inf" is replaced before parsing, so this getter can return
                // float.PositiveInfinity rather than failing with a format error.
                if (replyStr.Contains("inf"))
                {
                    // Hacky but gets round the issue of infinity not being output by device when floats are expected.
                    replyStr = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                nodeData = float.Parse(replyStr, CultureInfo.InvariantCulture);

            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fe)
            {
                string errStr = "Error parsing reply from board";
                _logger.Error(errStr, fe);
                throw new SonoLabAcousticException(errStr, fe)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return nodeData;
        }

        /// <summary>
        /// Writes float parameter 239. Values that differ only after the second decimal place
        /// compare as equal, so 23.001 against an echo of "23.00" is accepted without a warning.
        /// </summary>
        public virtual void SetAuxSpeedSetpointPump1(float value)
        {
            string commandStr = "SET\t0\t239\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);
            //Allow for near enough matching because the echo'd value is to 2 DP
            var roundedValue = Math.Round(float.Parse(replyStr, CultureInfo.InvariantCulture), 2);
            if (roundedValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of " + $" AuxSpeedSetpointPump1={value} was rejected by the controller and stayed as result={replyStr}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET AuxSpeedSetpointPump1: [{239}] cmd={commandStr}, result={replyStr}");
            }
        }

        /// <summary>
        /// Reads float parameter 239. Exponent replies such as "2.3e1" parse to 23 under the
        /// invariant culture.
        /// </summary>
        public virtual float GetAuxSpeedSetpointPump1()
        {

            float nodeData = 23f; // *DEBUG*
            string commandStr = "GET" + "\t" + 0 + "\t" + 239;
            try
            {
                string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands == true)
                {
                    _logger.Info($"GET AuxSpeedSetpointPump1: [{239}] cmd={commandStr}, result={replyStr}");
                }
                if (replyStr.Contains("inf"))
                {
                    // Hacky but gets round the issue of infinity not being output by device when floats are expected.
                    replyStr = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                nodeData = float.Parse(replyStr, CultureInfo.InvariantCulture);

            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fe)
            {
                string errStr = "Error parsing reply from board";
                _logger.Error(errStr, fe);
                throw new SonoLabAcousticException(errStr, fe)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return nodeData;
        }

        /// <summary>
        /// Writes float parameter 240 with the same send, round-and-compare and warn-only handling
        /// as the other float setters.
        /// </summary>
        public virtual void SetAuxSpeedSetpointPump2(float value)
        {
            string commandStr = "SET\t0\t240\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);
            //Allow for near enough matching because the echo'd value is to 2 DP
            var roundedValue = Math.Round(float.Parse(replyStr, CultureInfo.InvariantCulture), 2);
            if (roundedValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of " + $" AuxSpeedSetpointPump2={value} was rejected by the controller and stayed as result={replyStr}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET AuxSpeedSetpointPump2: [{240}] cmd={commandStr}, result={replyStr}");
            }
        }

        /// <summary>
        /// Reads float parameter 240, mapping any reply containing "inf" to positive infinity
        /// before the parse.
        /// </summary>
        public virtual float GetAuxSpeedSetpointPump2()
        {

            float nodeData = 23f; // *DEBUG*
            string commandStr = "GET" + "\t" + 0 + "\t" + 240;
            try
            {
                string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands == true)
                {
                    _logger.Info($"GET AuxSpeedSetpointPump2: [{240}] cmd={commandStr}, result={replyStr}");
                }
                if (replyStr.Contains("inf"))
                {
                    // Hacky but gets round the issue of infinity not being output by device when floats are expected.
                    replyStr = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                nodeData = float.Parse(replyStr, CultureInfo.InvariantCulture);

            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fe)
            {
                string errStr = "Error parsing reply from board";
                _logger.Error(errStr, fe);
                throw new SonoLabAcousticException(errStr, fe)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return nodeData;
        }

        /// <summary>
        /// Writes parameter 50 as a single decimal UInt64, and the echo is compared through
        /// ulong.Parse. A mismatch only logs a warning, and a non-numeric reply throws the parse
        /// exception unwrapped.
        /// </summary>
        public virtual void SetEnetMacAddr(UInt64 value)
        {
            string commandStr = "SET\t0\t50\t" + value.ToString().ToLower();
            string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);
            if (ulong.Parse(replyStr) != value)
            {
                _logger.Warn($"SET: value of " + $" EnetMacAddr={value} was rejected by the controller and stayed as result={replyStr}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET EnetMacAddr: [{50}] cmd={commandStr}, result={replyStr}");
            }
        }

        /// <summary>
        /// Reads parameter 50 as a UInt64. Replies up to 18446744073709551615 parse, and a larger
        /// number raises OverflowException, which is not caught here.
        /// </summary>
        public virtual UInt64 GetEnetMacAddr()
        {

            UInt64 nodeData = 2242158267662; // *DEBUG*
            string commandStr = "GET" + "\t" + 0 + "\t" + 50;
            try
            {
                string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands == true)
                {
                    _logger.Info($"GET EnetMacAddr: [{50}] cmd={commandStr}, result={replyStr}");
                }

                nodeData = UInt64.Parse(replyStr);

            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fe)
            {
                string errStr = "Error parsing reply from board";
                _logger.Error(errStr, fe);
                throw new SonoLabAcousticException(errStr, fe)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return nodeData;
        }

        /// <summary>
        /// bool.ToString gives "True" or "False", and ToLower makes the command "SET\t0\t51\ttrue"
        /// or "SET\t0\t51\tfalse", while the reply is interpreted as 1 or 0.
        /// </summary>
        public virtual void SetIpUseDhcp(bool value)
        {
            string commandStr = "SET\t0\t51\t" + value.ToString().ToLower();
            string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);
            // Only the exact reply "1" counts as true, and any other reply, such as "true" or "1 "
            // with a space, counts as false. For a request of true with a reply of "0", the check
            // is 0 against 1, so a warning is logged and SonoLabAcousticSetValueFailedException is
            // thrown, unlike the warn-only numeric setters.
            if ((replyStr == "1" ? 1 : 0) != (value ? 1 : 0))
            {
                _logger.Warn($"SET: value of " + $" IpUseDhcp={value} was rejected by the controller and stayed as result={replyStr}");
                throw new SonoLabAcousticSetValueFailedException("Controller rejected SET command value");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET IpUseDhcp: [{51}] cmd={commandStr}, result={replyStr}");
            }
        }

        /// <summary>
        /// Reads parameter 51 by text comparison rather than by parsing, so no FormatException
        /// arises from the conversion.
        /// </summary>
        public virtual bool GetIpUseDhcp()
        {

            bool nodeData = false; // *DEBUG*
            string commandStr = "GET" + "\t" + 0 + "\t" + 51;
            try
            {
                string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands == true)
                {
                    _logger.Info($"GET IpUseDhcp: [{51}] cmd={commandStr}, result={replyStr}");
                }

                // Only the exact reply "0" yields false, and any other reply, including "",
                // "false" or "0 " with a trailing space, yields true. This is the reverse rule of
                // the setter, which treats only "1" as true.
                nodeData = replyStr != "0";

            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fe)
            {
                string errStr = "Error parsing reply from board";
                _logger.Error(errStr, fe);
                throw new SonoLabAcousticException(errStr, fe)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return nodeData;
        }

        /// <summary>
        /// Writes parameter 52 as one UInt32 in decimal, so value 1 is sent as "SET\t0\t52\t1". A
        /// differing echo is only logged as a warning.
        /// </summary>
        public virtual void SetIpAddress(UInt32 value)
        {
            string commandStr = "SET\t0\t52\t" + value.ToString().ToLower();
            string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);
            if (uint.Parse(replyStr) != value)
            {
                _logger.Warn($"SET: value of " + $" IpAddress={value} was rejected by the controller and stayed as result={replyStr}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET IpAddress: [{52}] cmd={commandStr}, result={replyStr}");
            }
        }

        /// <summary>
        /// Reads parameter 52 as a single UInt32, using the same parse and exception wrapping as
        /// the other integer getters.
        /// </summary>
        public virtual UInt32 GetIpAddress()
        {

            UInt32 nodeData = 3232235542; // *DEBUG*
            string commandStr = "GET" + "\t" + 0 + "\t" + 52;
            try
            {
                string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands == true)
                {
                    _logger.Info($"GET IpAddress: [{52}] cmd={commandStr}, result={replyStr}");
                }

                nodeData = UInt32.Parse(replyStr);

            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fe)
            {
                string errStr = "Error parsing reply from board";
                _logger.Error(errStr, fe);
                throw new SonoLabAcousticException(errStr, fe)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return nodeData;
        }

        /// <summary>
        /// Writes parameter 53 as a decimal uint with the warn-only echo check.
        /// </summary>
        public virtual void SetIpNetMask(UInt32 value)
        {
            string commandStr = "SET\t0\t53\t" + value.ToString().ToLower();
            string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);
            if (uint.Parse(replyStr) != value)
            {
                _logger.Warn($"SET: value of " + $" IpNetMask={value} was rejected by the controller and stayed as result={replyStr}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET IpNetMask: [{53}] cmd={commandStr}, result={replyStr}");
            }
        }

        /// <summary>
        /// Reads parameter 53 as a UInt32. A reply with a leading minus, such as "-1", throws
        /// OverflowException rather than wrapping around, and that exception is not caught here.
        /// </summary>
        public virtual UInt32 GetIpNetMask()
        {

            UInt32 nodeData = 4294967040; // *DEBUG*
            string commandStr = "GET" + "\t" + 0 + "\t" + 53;
            try
            {
                string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands == true)
                {
                    _logger.Info($"GET IpNetMask: [{53}] cmd={commandStr}, result={replyStr}");
                }

                nodeData = UInt32.Parse(replyStr);

            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fe)
            {
                string errStr = "Error parsing reply from board";
                _logger.Error(errStr, fe);
                throw new SonoLabAcousticException(errStr, fe)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return nodeData;
        }

        /// <summary>
        /// Writes parameter 54 as a decimal uint. No range check is made here, so any uint is sent
        /// as given.
        /// </summary>
        public virtual void SetIpGateway(UInt32 value)
        {
            string commandStr = "SET\t0\t54\t" + value.ToString().ToLower();
            string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);
            if (uint.Parse(replyStr) != value)
            {
                _logger.Warn($"SET: value of " + $" IpGateway={value} was rejected by the controller and stayed as result={replyStr}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET IpGateway: [{54}] cmd={commandStr}, result={replyStr}");
            }
        }

        /// <summary>
        /// Reads parameter 54 as a UInt32, wrapping a FormatException as a
        /// SonoLabAcousticException.
        /// </summary>
        public virtual UInt32 GetIpGateway()
        {

            UInt32 nodeData = 3232235521; // *DEBUG*
            string commandStr = "GET" + "\t" + 0 + "\t" + 54;
            try
            {
                string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands == true)
                {
                    _logger.Info($"GET IpGateway: [{54}] cmd={commandStr}, result={replyStr}");
                }

                nodeData = UInt32.Parse(replyStr);

            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fe)
            {
                string errStr = "Error parsing reply from board";
                _logger.Error(errStr, fe);
                throw new SonoLabAcousticException(errStr, fe)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return nodeData;
        }

        /// <summary>
        /// Writes parameter 55. The full uint range is sent as given, and the controller's echo
        /// decides whether a warning is logged.
        /// </summary>
        public virtual void SetIpPortRmtCtl(UInt32 value)
        {
            string commandStr = "SET\t0\t55\t" + value.ToString().ToLower();
            string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);
            if (uint.Parse(replyStr) != value)
            {
                _logger.Warn($"SET: value of " + $" IpPortRmtCtl={value} was rejected by the controller and stayed as result={replyStr}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET IpPortRmtCtl: [{55}] cmd={commandStr}, result={replyStr}");
            }
        }

        /// <summary>
        /// Reads parameter 55 as a UInt32. With the get-debug flag on, the command and the raw
        /// reply are logged before the parse.
        /// </summary>
        public virtual UInt32 GetIpPortRmtCtl()
        {

            UInt32 nodeData = 2222; // *DEBUG*
            string commandStr = "GET" + "\t" + 0 + "\t" + 55;
            try
            {
                string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands == true)
                {
                    _logger.Info($"GET IpPortRmtCtl: [{55}] cmd={commandStr}, result={replyStr}");
                }

                nodeData = UInt32.Parse(replyStr);

            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fe)
            {
                string errStr = "Error parsing reply from board";
                _logger.Error(errStr, fe);
                throw new SonoLabAcousticException(errStr, fe)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return nodeData;
        }

        /// <summary>
        /// Writes parameter 212 with the "SET\t0\t212\t&lt;value&gt;" form and the warn-only echo
        /// comparison.
        /// </summary>
        public virtual void SetIpPortNetloader(UInt32 value)
        {
            string commandStr = "SET\t0\t212\t" + value.ToString().ToLower();
            string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);
            if (uint.Parse(replyStr) != value)
            {
                _logger.Warn($"SET: value of " + $" IpPortNetloader={value} was rejected by the controller and stayed as result={replyStr}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET IpPortNetloader: [{212}] cmd={commandStr}, result={replyStr}");
            }
        }

        /// <summary>
        /// Reads parameter 212 as a UInt32, using the same exception handling as the other integer
        /// getters.
        /// </summary>
        public virtual UInt32 GetIpPortNetloader()
        {

            UInt32 nodeData = 3333; // *DEBUG*
            string commandStr = "GET" + "\t" + 0 + "\t" + 212;
            try
            {
                string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands == true)
                {
                    _logger.Info($"GET IpPortNetloader: [{212}] cmd={commandStr}, result={replyStr}");
                }

                nodeData = UInt32.Parse(replyStr);

            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fe)
            {
                string errStr = "Error parsing reply from board";
                _logger.Error(errStr, fe);
                throw new SonoLabAcousticException(errStr, fe)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return nodeData;
        }

        /// <summary>
        /// Writes bool parameter 259 as "true" or "false" text. A reply other than the one matching
        /// the request (exactly "1" for true, anything else for false) logs a warning and throws
        /// SonoLabAcousticSetValueFailedException.
        /// </summary>
        public virtual void SetQuadraticCalEnabled(bool value)
        {
            string commandStr = "SET\t0\t259\t" + value.ToString().ToLower();
            string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);
            if ((replyStr == "1" ? 1 : 0) != (value ? 1 : 0))
            {
                _logger.Warn($"SET: value of " + $" QuadraticCalEnabled={value} was rejected by the controller and stayed as result={replyStr}");
                throw new SonoLabAcousticSetValueFailedException("Controller rejected SET command value");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET QuadraticCalEnabled: [{259}] cmd={commandStr}, result={replyStr}");
            }
        }

        /// <summary>
        /// Reads parameter 259 by comparing the reply with "0". Only that exact text gives false,
        /// and every other reply gives true.
        /// </summary>
        public virtual bool GetQuadraticCalEnabled()
        {

            bool nodeData = false; // *DEBUG*
            string commandStr = "GET" + "\t" + 0 + "\t" + 259;
            try
            {
                string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands == true)
                {
                    _logger.Info($"GET QuadraticCalEnabled: [{259}] cmd={commandStr}, result={replyStr}");
                }

                nodeData = replyStr != "0";

            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fe)
            {
                string errStr = "Error parsing reply from board";
                _logger.Error(errStr, fe);
                throw new SonoLabAcousticException(errStr, fe)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return nodeData;
        }

        /// <summary>
        /// Writes float parameter 260. The two-decimal comparison is coarse for small coefficients:
        /// a request of 0.0123 against an echo of "0.01" gives 0.01 on both sides and is accepted,
        /// and 0.004 against "0" also matches.
        /// </summary>
        public virtual void SetQuadraticCalCoefficient0(float value)
        {
            string commandStr = "SET\t0\t260\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);
            //Allow for near enough matching because the echo'd value is to 2 DP
            var roundedValue = Math.Round(float.Parse(replyStr, CultureInfo.InvariantCulture), 2);
            if (roundedValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of " + $" QuadraticCalCoefficient0={value} was rejected by the controller and stayed as result={replyStr}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET QuadraticCalCoefficient0: [{260}] cmd={commandStr}, result={replyStr}");
            }
        }

        /// <summary>
        /// Reads float parameter 260 at the full float precision of the reply, while the matching
        /// setter checks only two decimal places.
        /// </summary>
        public virtual float GetQuadraticCalCoefficient0()
        {

            float nodeData = 0.4205367f; // *DEBUG*
            string commandStr = "GET" + "\t" + 0 + "\t" + 260;
            try
            {
                string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands == true)
                {
                    _logger.Info($"GET QuadraticCalCoefficient0: [{260}] cmd={commandStr}, result={replyStr}");
                }
                // Any reply containing "inf" is converted to the positive-infinity text, so a
                // coefficient read here can come back as float.PositiveInfinity.
                if (replyStr.Contains("inf"))
                {
                    // Hacky but gets round the issue of infinity not being output by device when floats are expected.
                    replyStr = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                nodeData = float.Parse(replyStr, CultureInfo.InvariantCulture);

            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fe)
            {
                string errStr = "Error parsing reply from board";
                _logger.Error(errStr, fe);
                throw new SonoLabAcousticException(errStr, fe)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return nodeData;
        }

        /// <summary>
        /// Writes float parameter 261 with the same round-to-two-places echo check, so values below
        /// 0.005 in magnitude all compare as 0.
        /// </summary>
        public virtual void SetQuadraticCalCoefficient1(float value)
        {
            string commandStr = "SET\t0\t261\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);
            //Allow for near enough matching because the echo'd value is to 2 DP
            var roundedValue = Math.Round(float.Parse(replyStr, CultureInfo.InvariantCulture), 2);
            if (roundedValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of " + $" QuadraticCalCoefficient1={value} was rejected by the controller and stayed as result={replyStr}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET QuadraticCalCoefficient1: [{261}] cmd={commandStr}, result={replyStr}");
            }
        }

        /// <summary>
        /// Reads float parameter 261, applying the infinity substitution and then the
        /// invariant-culture parse. FormatException is wrapped, and any other exception from the
        /// parse, such as ArgumentNullException for a null reply, passes through unchanged.
        /// </summary>
        public virtual float GetQuadraticCalCoefficient1()
        {

            float nodeData = 0.010437162f; // *DEBUG*
            string commandStr = "GET" + "\t" + 0 + "\t" + 261;
            try
            {
                string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(commandStr);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands == true)
                {
                    _logger.Info($"GET QuadraticCalCoefficient1: [{261}] cmd={commandStr}, result={replyStr}");
                }
                if (replyStr.Contains("inf"))
                {
                    // Hacky but gets round the issue of infinity not being output by device when floats are expected.
                    replyStr = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                nodeData = float.Parse(replyStr, CultureInfo.InvariantCulture);

            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fe)
            {
                string errStr = "Error parsing reply from board";
                _logger.Error(errStr, fe);
                throw new SonoLabAcousticException(errStr, fe)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return nodeData;
        }
    }
}
