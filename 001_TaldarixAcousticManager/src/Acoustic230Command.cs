/*
 * Reads and writes numbered controller parameters over a text protocol. Each getter builds a
 * tab-separated "GET\t0\t<id>" line and each setter a "SET\t0\t<id>\t<value>" line, and both pass
 * it to the shared _acoustic230Comm channel's SendReceiveCommandWithRetry and work from the reply
 * string it returns. Getters either return the reply text as it is or turn it into a uint, ulong,
 * int, float or bool. Getters also turn a FormatException into a SonoLabAcousticException tagged
 * as a reply format error, while a SonoLabAcousticException from the channel passes through. Most
 * setters compare the reply with the value sent and then warn or throw on a mismatch. Whether each
 * exchange is logged depends on two InstrumentConfiguration debug flags, one for GET and one for
 * SET.
 */
using System;
using System.Globalization;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace Taldarix.AcousticManager
{
    public partial class Acoustic230Command : IAcoustic230Command
    {
        #region Command Supporting Methods

        /*
         * GENERAL
         */

        public virtual string GetParamsDigest()
        {
            // Returns the controller's reply for parameter 0 exactly as received, with no parsing,
            // so the caller gets whatever text the channel hands back.
            string result = "";
            // The second tab-separated field is 0 in every command here and the third is the
            // parameter id, so the line sent is "GET\t0\t0".
            string cmd = string.Format("GET\t0\t{0}", 0);
            try
            {
                // Any exception that is neither a SonoLabAcousticException nor a FormatException
                // is caught by neither clause below and reaches the caller as thrown.
                result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                // Logging happens only after a reply has arrived, so a failed exchange never
                // produces this Info line.
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET ParamsDigest: [{0}] cmd={1}, result={2}", 0, cmd, result));
                }
            }
            catch (SonoLabAcousticException)
            {
                // A bare throw rethrows the channel's own exception with its stack trace and its
                // existing error tags intact, instead of wrapping it a second time.
                throw;
            }
            catch (FormatException e)
            {
                // A reply that does not fit the expected form is reported as CommError.ReplyError
                // with InstrumentReplyFormatError. It is logged as an error first, and the
                // FormatException is handed to the new exception's constructor along with the
                // message.
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        /// <summary>
        /// Reads parameter 1 as raw text, so an empty or unexpected string from the controller is
        /// passed on to the caller instead of raising an error.
        /// </summary>
        public virtual string GetSccsRevision()
        {
            string result = "";
            string cmd = string.Format("GET\t0\t{0}", 1);
            try
            {
                result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET SccsRevision: [{0}] cmd={1}, result={2}", 1, cmd, result));
                }
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        /// <summary>
        /// Parameters 270, 271 and 272 are read by three sibling methods that differ only in id and
        /// log label, and each returns the raw reply text.
        /// </summary>
        public virtual string GetMiscHardwareFirmwareInfo0()
        {
            string result = "";
            // For this method the line sent is "GET\t0\t270".
            string cmd = string.Format("GET\t0\t{0}", 270);
            try
            {
                result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET MiscHardwareFirmwareInfo0: [{0}] cmd={1}, result={2}", 270, cmd, result));
                }
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        /// <summary>
        /// Reads parameter 271 as raw text. The error handling is written out in full in every
        /// getter, so any change to it has to be repeated method by method.
        /// </summary>
        public virtual string GetMiscHardwareFirmwareInfo1()
        {
            string result = "";
            string cmd = string.Format("GET\t0\t{0}", 271);
            try
            {
                result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET MiscHardwareFirmwareInfo1: [{0}] cmd={1}, result={2}", 271, cmd, result));
                }
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        /// <summary>
        /// Reads parameter 272 as raw text, sending "GET\t0\t272".
        /// </summary>
        public virtual string GetMiscHardwareFirmwareInfo2()
        {
            string result = "";
            string cmd = string.Format("GET\t0\t{0}", 272);
            try
            {
                result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET MiscHardwareFirmwareInfo2: [{0}] cmd={1}, result={2}", 272, cmd, result));
                }
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        /// <summary>
        /// Writes parameter 2 with the caller's text appended unchanged after the last tab. The
        /// reply is neither parsed nor compared, so a refused value neither raises nor warns here
        /// and shows up only when read back with GetRealTimeClock.
        /// </summary>
        public virtual void SetRealTimeClock(string value)
        {
            // Calling ToString on a string returns the same text, so a null value throws
            // NullReferenceException before anything is sent. A value that contains a tab adds
            // extra fields to the command line.
            string cmd = "SET\t0\t2\t" + value.ToString();
            // No try block surrounds this call, so any channel exception goes straight to the
            // caller.
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET RealTimeClock: [{0}] cmd={1}, result={2}", 2, cmd, result));
            }
        }

        /// <summary>
        /// Reads parameter 2, the same id that SetRealTimeClock writes, and returns the reply text
        /// without interpreting its format.
        /// </summary>
        public virtual string GetRealTimeClock()
        {
            string result = "";
            string cmd = string.Format("GET\t0\t{0}", 2);
            try
            {
                result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET RealTimeClock: [{0}] cmd={1}, result={2}", 2, cmd, result));
                }
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        /*
         * PERSISTENCE
         */
        public virtual void SetInvalidatePersistence(uint value)
        {
            // For value 5 the line is "SET\t0\t3\t5"; ToLower leaves the digits of a number
            // unchanged.
            string cmd = "SET\t0\t3\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            // The reply is read as the value the controller now holds. A non-numeric reply throws
            // FormatException and one above uint.MaxValue throws OverflowException, and neither is
            // caught here.
            uint recvValue = uint.Parse(result);
            // Unlike most setters in this class, a mismatch here both warns and throws
            // SonoLabAcousticSetValueFailedException, so a caller can tell a rejected write from
            // an accepted one. Example: sending 1 and receiving "0" gives recvValue 0, which
            // differs, so the warning names value=1 and result=0 and the exception follows.
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  InvalidatePersistence={value} was rejected by the controller and stayed as result={result}");
                throw new SonoLabAcousticSetValueFailedException("Controller rejected SET command value");
            }
            // The debug Info line is written only after the value has been confirmed, because the
            // throw above skips it.
            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET InvalidatePersistence: [{3}] cmd={cmd}, result={result}");
            }
        }

        /// <summary>
        /// Reads parameter 3 and parses it as a uint. Example: reply "1" returns 1. An empty or
        /// "abc" reply throws FormatException, which is rewrapped below. Replies "-1" or
        /// "4294967296" throw OverflowException, which is not caught and reaches the caller
        /// unwrapped.
        /// </summary>
        public virtual uint GetInvalidatePersistence()
        {
            uint result = 0;
            string cmd = string.Format("GET\t0\t{0}", 3);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                // The reply is logged before it is parsed, so with the flag on even a malformed
                // reply appears in the log ahead of the error.
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET InvalidatePersistence: [{0}] cmd={1}, result={2}", 3, cmd, str));
                }
                // uint.Parse uses the current culture and allows leading and trailing whitespace,
                // so " 1 " still parses as 1.
                result = uint.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        /// <summary>
        /// Writes parameter 4 as a 64-bit unsigned value. A mismatched reply is only logged as a
        /// warning, so the method returns normally whether or not the controller took the value.
        /// </summary>
        public virtual void SetDebugModulesLevels(ulong value)
        {
            string cmd = "SET\t0\t4\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            // There is no try block here, so a FormatException or OverflowException from this
            // parse reaches the caller without the ReplyError wrapping that the getters apply.
            ulong recvValue = ulong.Parse(result);
            // The warning and the debug Info line never both appear: a mismatch writes only the
            // warning, and a match writes only the Info line, and only when SET debugging is on.
            // Example: sending 3 and receiving "3" logs the Info line if enabled, while receiving
            // "2" logs only the warning.
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  DebugModulesLevels={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET DebugModulesLevels: [{4}] cmd={cmd}, result={result}");
            }
        }

        /// <summary>
        /// Reads parameter 4 back as a ulong, the counterpart of SetDebugModulesLevels. After a set
        /// that only warned, this call shows what the controller actually holds.
        /// </summary>
        public virtual ulong GetDebugModulesLevels()
        {
            ulong result = 2;
            string cmd = string.Format("GET\t0\t{0}", 4);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET DebugModulesLevels: [{0}] cmd={1}, result={2}", 4, cmd, str));
                }
                // A ulong holds values up to 18446744073709551615. A reply with a fraction or in
                // hexadecimal form, such as "0x10", raises FormatException here and is rewrapped
                // below.
                result = ulong.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }


        /*
         * DEBUG_GENERAL
         */
        public virtual void SetDebugMarkersOutput(uint value)
        {
            // Writes parameter 177, for example "SET\t0\t177\t1" for value 1. The echo is checked
            // as in SetDebugModulesLevels but as a uint, so a reply above uint.MaxValue throws
            // OverflowException.
            string cmd = "SET\t0\t177\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            uint recvValue = uint.Parse(result);
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  DebugMarkersOutput={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET DebugMarkersOutput: [{177}] cmd={cmd}, result={result}");
            }
        }

        /// <summary>
        /// Reads parameter 177 as a uint, the same type SetDebugMarkersOutput sends, so a value
        /// written by it can be compared directly with what this returns.
        /// </summary>
        public virtual uint GetDebugMarkersOutput()
        {
            uint result = 0;
            string cmd = string.Format("GET\t0\t{0}", 177);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET DebugMarkersOutput: [{0}] cmd={1}, result={2}", 177, cmd, str));
                }
                result = uint.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }


        /*
         * LAST_RESET_REASON
         */

        public virtual string GetLastResetDateTime()
        {
            // Reads parameter 5 and returns the text unparsed. Any date or time format in it is
            // left for the caller to interpret, so no culture setting affects this result.
            string result = "";
            string cmd = string.Format("GET\t0\t{0}", 5);
            try
            {
                result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET LastResetDateTime: [{0}] cmd={1}, result={2}", 5, cmd, result));
                }
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        /// <summary>
        /// Reads parameter 6 as an unsigned code and returns the number as it is, without mapping
        /// it to any named cause.
        /// </summary>
        public virtual uint GetLastResetCauseCode()
        {
            uint result = 0;
            string cmd = string.Format("GET\t0\t{0}", 6);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET LastResetCauseCode: [{0}] cmd={1}, result={2}", 6, cmd, str));
                }
                result = uint.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        /// <summary>
        /// Reads parameter 195 as raw text. It and parameter 196 in the next method are fetched by
        /// separate exchanges, so the two replies come from two different requests and are not read
        /// together atomically.
        /// </summary>
        public virtual string GetLastResetFatalErrorInfo()
        {
            string result = "";
            string cmd = string.Format("GET\t0\t{0}", 195);
            try
            {
                result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET LastResetFatalErrorInfo: [{0}] cmd={1}, result={2}", 195, cmd, result));
                }
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        /// <summary>
        /// Reads parameter 196 as raw text with the same handling as parameter 195.
        /// </summary>
        public virtual string GetLastResetFaultRegsInfo()
        {
            string result = "";
            string cmd = string.Format("GET\t0\t{0}", 196);
            try
            {
                result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET LastResetFaultRegsInfo: [{0}] cmd={1}, result={2}", 196, cmd, result));
                }
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        /// <summary>
        /// Reads parameter 304 as a uint. Parameters 305, 306 and 307 are read by the following
        /// methods, each in its own exchange.
        /// </summary>
        public virtual uint GetInterruptionCode()
        {
            uint result = 0;
            string cmd = string.Format("GET\t0\t{0}", 304);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET InterruptionCode: [{0}] cmd={1}, result={2}", 304, cmd, str));
                }
                result = uint.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        /// <summary>
        /// Reads parameter 305 as a signed int, so unlike the uint getters a negative reply such as
        /// "-1" parses to -1 instead of failing.
        /// </summary>
        public virtual int GetInterruptionTreatmentCid()
        {
            int result = -1;
            string cmd = string.Format("GET\t0\t{0}", 305);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET InterruptionTreatmentCid: [{0}] cmd={1}, result={2}", 305, cmd, str));
                }
                // A reply outside the Int32 range throws OverflowException, which no clause here
                // catches.
                result = int.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        /// <summary>
        /// Reads parameter 306 as a float. It is the only getter here that parses a fractional
        /// number, and the only one that maps a textual infinity before parsing.
        /// </summary>
        public virtual float GetInterruptionTreatmentRemainingTime()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 306);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET InterruptionTreatmentRemainingTime: [{0}] cmd={1}, result={2}", 306, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    // Contains is an ordinal, case-sensitive substring test, so "inf", "-inf" and
                    // "+inf" all become positive infinity here, while "INF" or "Inf" skip this
                    // branch. The replacement is the invariant culture's own infinity text, which
                    // the parse below reads back as float.PositiveInfinity.
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                // InvariantCulture fixes '.' as the decimal separator whatever the machine's
                // locale, so "12.5" parses as 12.5 on every system instead of depending on
                // regional settings.
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        /// <summary>
        /// Writes parameter 307 with a bool and, like SetInvalidatePersistence, throws
        /// SonoLabAcousticSetValueFailedException when the reply does not match.
        /// </summary>
        public virtual void SetInterruptionClear(bool value)
        {
            // bool.ToString gives "True" or "False", lowered here to "true" or "false", so the
            // line sent is "SET\t0\t307\ttrue" or "SET\t0\t307\tfalse".
            string cmd = "SET\t0\t307\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            // The reply counts as true only when it is exactly "1"; every other text, such as "2"
            // or "1 " with a trailing space, counts as false. Example: sending true and receiving
            // "1" passes, and sending false and receiving "0" also passes, since "0" is not "1".
            bool recvValue = result == "1";
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  InterruptionClear={value} was rejected by the controller and stayed as result={result}");
                throw new SonoLabAcousticSetValueFailedException("Controller rejected SET command value");
            }
            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET InterruptionClear: [{307}] cmd={cmd}, result={result}");
            }
        }

        /// <summary>
        /// Reads parameter 307 and maps the reply to a bool without parsing it, so the reply text
        /// itself never causes a FormatException.
        /// </summary>
        public virtual bool GetInterruptionClear()
        {
            bool result = false;
            string cmd = string.Format("GET\t0\t{0}", 307);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET InterruptionClear: [{0}] cmd={1}, result={2}", 307, cmd, str));
                }
                // Only the exact text "0" gives false; "1", "2", an empty string or "0 " with a
                // space all give true. SetInterruptionClear applies the opposite test, where only
                // "1" means true.
                result = str != "0";
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        /// <summary>
        /// Reads parameter 303 as a uint count. A uint holds up to 4294967295, so a larger reply
        /// throws OverflowException instead of wrapping around.
        /// </summary>
        public virtual uint GetUpTimeSeconds()
        {
            uint result = 0;
            string cmd = string.Format("GET\t0\t{0}", 303);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET UpTimeSeconds: [{0}] cmd={1}, result={2}", 303, cmd, str));
                }
                result = uint.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        /*
         * RESET_REQUEST
         */
        public virtual void SetSystemReset(bool value)
        {
            // Writes parameter 7 as "true" or "false" and neither checks nor parses the reply, so
            // the reply's content cannot make this call fail; only a channel exception stops it.
            string cmd = "SET\t0\t7\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET SystemReset: [{0}] cmd={1}, result={2}", 7, cmd, result));
            }
        }

        /// <summary>
        /// Reads parameter 7 by the same rule as GetInterruptionClear: any reply except exactly "0"
        /// reads as true.
        /// </summary>
        public virtual bool GetSystemReset()
        {
            bool result = false;
            string cmd = string.Format("GET\t0\t{0}", 7);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET SystemReset: [{0}] cmd={1}, result={2}", 7, cmd, str));
                }
                result = str != "0";
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        /// <summary>
        /// Reads parameter 132 as a uint. This is a different id from parameter 7, which
        /// SetSystemReset and GetSystemReset use.
        /// </summary>
        public virtual uint GetResetRequest()
        {
            uint result = 0;
            string cmd = string.Format("GET\t0\t{0}", 132);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET ResetRequest: [{0}] cmd={1}, result={2}", 132, cmd, str));
                }
                result = uint.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        /// <summary>
        /// Writes parameter 8 as a signed int, so a negative value such as -1 is sent as
        /// "SET\t0\t8\t-1". A mismatched echo only warns.
        /// </summary>
        public virtual void SetConnectionClose(int value)
        {
            string cmd = "SET\t0\t8\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            // int.Parse accepts a sign, so a reply of "-1" matches a sent -1, while a non-numeric
            // reply throws before the comparison is made.
            int recvValue = int.Parse(result);
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  ConnectionClose={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET ConnectionClose: [{8}] cmd={cmd}, result={result}");
            }
        }

        /// <summary>
        /// Reads parameter 8 as a signed int, the type SetConnectionClose writes.
        /// </summary>
        public virtual int GetConnectionClose()
        {
            int result = -2;
            string cmd = string.Format("GET\t0\t{0}", 8);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET ConnectionClose: [{0}] cmd={1}, result={2}", 8, cmd, str));
                }
                result = int.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        /// <summary>
        /// Reads parameter 9 as unparsed text, and splitting it into separate entries is left to
        /// the caller.
        /// </summary>
        public virtual string GetConnectionOpenList()
        {
            string result = "";
            string cmd = string.Format("GET\t0\t{0}", 9);
            try
            {
                result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET ConnectionOpenList: [{0}] cmd={1}, result={2}", 9, cmd, result));
                }
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        /// <summary>
        /// Writes parameter 247 and compares the uint echo. A rejection is logged as a warning and
        /// the method still returns normally, so a caller that needs certainty must read back with
        /// GetClientExclusive.
        /// </summary>
        public virtual void SetClientExclusive(uint value)
        {
            string cmd = "SET\t0\t247\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            uint recvValue = uint.Parse(result);
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  ClientExclusive={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET ClientExclusive: [{247}] cmd={cmd}, result={result}");
            }
        }

        /// <summary>
        /// Reads parameter 247 as a uint, so a reply the controller gives after a warned rejection
        /// shows the value it kept.
        /// </summary>
        public virtual uint GetClientExclusive()
        {
            uint result = 0;
            string cmd = string.Format("GET\t0\t{0}", 247);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET ClientExclusive: [{0}] cmd={1}, result={2}", 247, cmd, str));
                }
                result = uint.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        /*
         * SELF_TEST_MODE
         */

        public virtual bool GetInTestMode()
        {
            // Reads parameter 315 and treats every reply other than exactly "0" as true, so any
            // non-zero or unexpected text is reported as test mode.
            bool result = false;
            string cmd = string.Format("GET\t0\t{0}", 315);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET InTestMode: [{0}] cmd={1}, result={2}", 315, cmd, str));
                }
                result = str != "0";
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        /// <summary>
        /// Reads parameter 316 as a 64-bit unsigned value and returns the number without decoding
        /// it.
        /// </summary>
        public virtual ulong GetUartsTestsResults()
        {
            ulong result = ulong.MaxValue;
            string cmd = string.Format("GET\t0\t{0}", 316);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET UartsTestsResults: [{0}] cmd={1}, result={2}", 316, cmd, str));
                }
                result = ulong.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        /// <summary>
        /// Reads parameter 194 as a signed int; sending "GET\t0\t194" and receiving "3" returns 3.
        /// </summary>
        public virtual int GetHardwareStep()
        {
            int result = 1;
            string cmd = string.Format("GET\t0\t{0}", 194);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET HardwareStep: [{0}] cmd={1}, result={2}", 194, cmd, str));
                }
                result = int.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        /*
         * BATH_TEMPERATURE
         */
        public virtual void SetBathTemperatureSensor(uint value)
        {
            // Writes parameter 220; for value 1 the line is "SET\t0\t220\t1". A reply of "0" gives
            // recvValue 0, so only the warning is logged and the method returns without error.
            string cmd = "SET\t0\t220\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            uint recvValue = uint.Parse(result);
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  BathTemperatureSensor={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET BathTemperatureSensor: [{220}] cmd={cmd}, result={result}");
            }
        }

        /// <summary>
        /// Reads parameter 220 as a uint, the counterpart of SetBathTemperatureSensor and the place
        /// to confirm a write that was only warned about.
        /// </summary>
        public virtual uint GetBathTemperatureSensor()
        {
            uint result = 2;
            string cmd = string.Format("GET\t0\t{0}", 220);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET BathTemperatureSensor: [{0}] cmd={1}, result={2}", 220, cmd, str));
                }
                result = uint.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        #endregion
    }
}
