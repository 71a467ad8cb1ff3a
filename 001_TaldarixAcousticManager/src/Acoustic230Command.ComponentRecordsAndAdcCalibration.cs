/*
 * Reads and writes single controller variables over a tab-separated text protocol. Every method
 * builds a line of the form GET, filter 0, variable id, or the same with SET and a value appended,
 * passes it to _acoustic230Comm.SendReceiveCommandWithRetry and works on the reply string. Getters
 * return the reply as text, or parse it as an unsigned integer or an invariant-culture float, and
 * turn a FormatException into a SonoLabAcousticException marked as a reply format error. Numeric
 * setters read the reply as the value the controller now holds and log a warning, without
 * throwing, when it differs from what was sent; text setters only log the reply. The two
 * InstrumentConfiguration debug flags decide whether GET and SET exchanges are logged at info
 * level.
 */
namespace Taldarix.AcousticManager
{
    using System;
    using System.Globalization;
    using Common;
    using Common.Exceptions;
    using Common.Interfaces;

    public partial class Acoustic230Command : IAcoustic230Command
    {
        /// <summary>
        /// Returns the reply for variable 173 exactly as received, with no trimming or parsing, so
        /// whatever text comes back, including an empty reply, reaches the caller unchanged.
        /// </summary>
        public virtual string GetInstallDateValveBypass()
        {
            var returnStr = "";
            var acousticCommand = "GET\t0\t173"; // GET\tfilter\tvariable id
            try
            {
                var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
                // Logging runs before the reply is used, so with the GET debug flag on, a reply is
                // recorded even when a later parse step in a sibling getter fails on it.
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET InstallDateValveBypass: [{0}] cmd={1}, result={2}", 173, acousticCommand, resultStr));
                }
                returnStr = resultStr;
            }
            catch (SonoLabAcousticException)
            {
                // Acoustic exceptions raised inside the exchange are rethrown with their original
                // error fields and stack trace, not wrapped a second time.
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                // The FormatException becomes the inner exception, and AcousticCommError and
                // AcousticControllerException are set to ReplyError and
                // InstrumentReplyFormatError, so callers can branch on those fields rather than on
                // the exception type.
                throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return returnStr;
        }

        /// <summary>
        /// Writes variable 148 and treats the reply as the count the controller now holds. A
        /// mismatch is only logged as a warning and the method still returns normally, so a caller
        /// that must know the count took effect has to check it, for example through
        /// GetValveCountBypass.
        /// </summary>
        public virtual void SetValveCountBypass(uint value)
        {
            // The uint goes out as plain decimal digits: a value of 12 produces SET, 0, 148 and 12
            // joined by tabs.
            var acousticCommand = "SET" + "\t" + "0" + "\t" + "148" + "\t" + value.ToString().ToLower(); // SET\tfilter\tvariable id\tvalue
            var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
            
            // This method has no try block. A reply that UInt32.Parse cannot read reaches the
            // caller as a raw FormatException, and a negative or too large number as an
            // OverflowException, not as a SonoLabAcousticException. The default integer style
            // accepts leading and trailing white space, so a reply of 12 followed by a line break
            // still compares equal to 12.
            if (UInt32.Parse(resultStr) != value)
            {
                _logger.Warn(string.Format("SET: value of  ValveCountBypass={0} was rejected by the controller and stayed as result={1}", value, resultStr));
            }
            else
            {
                // The info log is written only when the echo matches; the warning above is written
                // whatever the debug flag says.
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info(string.Format("SET ValveCountBypass: [{0}] cmd={1}, result={2}", 148, acousticCommand, resultStr));
                }
            }
        }

        /// <summary>
        /// Reads variable 148 as an unsigned integer, parsed with the current culture and the
        /// default integer style.
        /// </summary>
        public virtual uint GetValveCountBypass()
        {
            uint returnVal = 0;
            const string acousticCommand = "GET\t0\t148"; // GET\tfilter\tvariable id
            try
            {
                var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET ValveCountBypass: [{0}] cmd={1}, result={2}", 148, acousticCommand, resultStr));
                }
                // Only FormatException is wrapped below. An OverflowException from a reply such as
                // -1 or 4294967296 leaves the method unwrapped.
                returnVal = UInt32.Parse(resultStr);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return returnVal;
        }

        /// <summary>
        /// Writes variable 174 as free text. Unlike the numeric setters, the reply is never
        /// compared with the value, so a rejected write produces no warning; the reply is only
        /// logged, and only when the SET debug flag is on.
        /// </summary>
        public virtual void SetModelNumberThermoelectric(string value)
        {
            // The value is appended verbatim after a tab, so a tab inside it adds an extra field
            // to the command line. A null value throws NullReferenceException at ToString before
            // anything is sent.
            var acousticCommand = "SET" + "\t" + "0" + "\t" + "174" + "\t" + value.ToString(); // SET\tfilter\tvariable id\tvalue
            var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
            
            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET ModelNumberThermoelectric: [{0}] cmd={1}, result={2}", 174, acousticCommand, resultStr));
            }
        }

        /// <summary>
        /// Reads variable 174 and returns the reply text unchanged, in the same way as
        /// GetInstallDateValveBypass.
        /// </summary>
        public virtual string GetModelNumberThermoelectric()
        {
            var returnStr = "";
            var acousticCommand = "GET\t0\t174"; // GET\tfilter\tvariable id
            try
            {
                var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET ModelNumberThermoelectric: [{0}] cmd={1}, result={2}", 174, acousticCommand, resultStr));
                }
                returnStr = resultStr;
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return returnStr;
        }

        /// <summary>
        /// Writes variable 175 as text, following the same send-and-log pattern as
        /// SetModelNumberThermoelectric, with no read-back check.
        /// </summary>
        public virtual void SetSerialNumberThermoelectric(string value)
        {
            var acousticCommand = "SET" + "\t" + "0" + "\t" + "175" + "\t" + value.ToString(); // SET\tfilter\tvariable id\tvalue
            var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
            
            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET SerialNumberThermoelectric: [{0}] cmd={1}, result={2}", 175, acousticCommand, resultStr));
            }
        }

        /// <summary>
        /// Returns the reply for variable 175 as text. Nothing in the try block parses the reply,
        /// so the FormatException branch can only be reached through the calls made inside that
        /// block.
        /// </summary>
        public virtual string GetSerialNumberThermoelectric()
        {
            var returnStr = "";
            var acousticCommand = "GET\t0\t175"; // GET\tfilter\tvariable id
            try
            {
                var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET SerialNumberThermoelectric: [{0}] cmd={1}, result={2}", 175, acousticCommand, resultStr));
                }
                returnStr = resultStr;
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return returnStr;
        }

        /// <summary>
        /// Writes variable 176 as text. The controller's answer is not checked, so the only record
        /// of it is the info log under the SET debug flag.
        /// </summary>
        public virtual void SetInstallDateThermoelectric(string value)
        {
            var acousticCommand = "SET" + "\t" + "0" + "\t" + "176" + "\t" + value.ToString(); // SET\tfilter\tvariable id\tvalue
            var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
            
            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET InstallDateThermoelectric: [{0}] cmd={1}, result={2}", 176, acousticCommand, resultStr));
            }
        }

        /// <summary>
        /// Reads variable 176 and hands back the reply string as received.
        /// </summary>
        public virtual string GetInstallDateThermoelectric()
        {
            var returnStr = "";
            var acousticCommand = "GET\t0\t176"; // GET\tfilter\tvariable id
            try
            {
                var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET InstallDateThermoelectric: [{0}] cmd={1}, result={2}", 176, acousticCommand, resultStr));
                }
                returnStr = resultStr;
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return returnStr;
        }

        /// <summary>
        /// Writes variable 144 as text. As with the other text setters, a null value fails at
        /// ToString and the reply is not checked.
        /// </summary>
        public virtual void SetChillerPumpSerialNumber(string value)
        {
            var acousticCommand = "SET" + "\t" + "0" + "\t" + "144" + "\t" + value.ToString(); // SET\tfilter\tvariable id\tvalue
            var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
            
            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET ChillerPumpSerialNumber: [{0}] cmd={1}, result={2}", 144, acousticCommand, resultStr));
            }
        }

        /// <summary>
        /// Reads variable 144 and returns the raw reply, with the usual wrapping of
        /// FormatException.
        /// </summary>
        public virtual string GetChillerPumpSerialNumber()
        {
            var returnStr = "";
            var acousticCommand = "GET\t0\t144"; // GET\tfilter\tvariable id
            try
            {
                var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET ChillerPumpSerialNumber: [{0}] cmd={1}, result={2}", 144, acousticCommand, resultStr));
                }
                returnStr = resultStr;
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return returnStr;
        }

        /// <summary>
        /// Reads variable 286 as an unsigned integer. Parsing and error handling match
        /// GetValveCountBypass, including an unwrapped OverflowException for replies outside the
        /// uint range.
        /// </summary>
        public virtual uint GetVadjDacValueSetReTryCount()
        {
            uint returnVal = 0;
            const string acousticCommand = "GET\t0\t286"; // GET\tfilter\tvariable id
            try
            {
                var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET VadjDacValueSetReTryCount: [{0}] cmd={1}, result={2}", 286, acousticCommand, resultStr));
                }
                // A reply with a decimal point, such as 3.0, is rejected by the integer parser and
                // surfaces as a SonoLabAcousticException marked as a reply format error.
                returnVal = UInt32.Parse(resultStr);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return returnVal;
        }

        /// <summary>
        /// Reads variable 290 as an unsigned integer with the same parse rules and exception
        /// mapping as GetVadjDacValueSetReTryCount.
        /// </summary>
        public virtual uint GetZeroAdjCalReTryCount()
        {
            uint returnVal = 0;
            const string acousticCommand = "GET\t0\t290"; // GET\tfilter\tvariable id
            try
            {
                var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET ZeroAdjCalReTryCount: [{0}] cmd={1}, result={2}", 290, acousticCommand, resultStr));
                }
                returnVal = UInt32.Parse(resultStr);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return returnVal;
        }

        /// <summary>
        /// Returns the reply for variable 287 as raw text; any structure inside that text is left
        /// to the caller to interpret.
        /// </summary>
        public virtual string GetDetailsLatestCalibration()
        {
            var returnStr = "";
            var acousticCommand = "GET\t0\t287"; // GET\tfilter\tvariable id
            try
            {
                var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET DetailsLatestCalibration: [{0}] cmd={1}, result={2}", 287, acousticCommand, resultStr));
                }
                returnStr = resultStr;
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return returnStr;
        }

        /// <summary>
        /// Returns the reply for variable 288 as raw text, with the same exception mapping as the
        /// other text getters.
        /// </summary>
        public virtual string GetDetailsLatestNetload1()
        {
            var returnStr = "";
            var acousticCommand = "GET\t0\t288"; // GET\tfilter\tvariable id
            try
            {
                var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET DetailsLatestNetload1: [{0}] cmd={1}, result={2}", 288, acousticCommand, resultStr));
                }
                returnStr = resultStr;
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return returnStr;
        }

        /// <summary>
        /// Returns the reply for variable 289 as raw text; it follows the same pattern as
        /// GetDetailsLatestNetload1, using the next variable id.
        /// </summary>
        public virtual string GetDetailsLatestNetload2()
        {
            var returnStr = "";
            var acousticCommand = "GET\t0\t289"; // GET\tfilter\tvariable id
            try
            {
                var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET DetailsLatestNetload2: [{0}] cmd={1}, result={2}", 289, acousticCommand, resultStr));
                }
                returnStr = resultStr;
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return returnStr;
        }

        /// <summary>
        /// Writes variable 49 as an invariant-culture float, then parses the reply and compares
        /// both values to two decimal places to decide between a warning and the optional info log.
        /// </summary>
        public virtual void SetTransducerCenterFrequency(float value)
        {
            // The invariant culture keeps the decimal separator a dot whatever the machine's
            // locale. ToLower changes only letters, so an exponent form such as 1E-05 goes out as
            // 1e-05, and the special values go out as infinity or nan.
            var acousticCommand = "SET" + "\t" + "0" + "\t" + "49" + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower(); // SET\tfilter\tvariable id\tvalue
            var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
            
            // There is no try block and no inf handling here, so a reply the float parser rejects
            // reaches the caller as a raw FormatException. Both sides are widened to double and
            // rounded to two decimals with the default round-half-to-even rule.
            var resultVal = Math.Round(float.Parse(resultStr, CultureInfo.InvariantCulture), 2);
            // Differences past the second decimal are ignored: sending 1.234 with a read-back of
            // 1.2349 gives 1.23 on both sides and no warning. A NaN on either side always compares
            // unequal, so sending NaN logs a warning even when the echo also parses as NaN.
            if (resultVal != Math.Round(value, 2)) // 2 digits after decimal point
            {
                _logger.Warn(string.Format("SET: value of  TransducerCenterFrequency={0} was rejected by the controller and stayed as result={1}", value, resultStr));
            }
            else
            {
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info(string.Format("SET TransducerCenterFrequency: [{0}] cmd={1}, result={2}", 49, acousticCommand, resultStr));
                }
            }
        }

        /// <summary>
        /// Reads variable 49 as a float. A reply containing inf is mapped to positive infinity
        /// before parsing; anything else goes straight to float.Parse with the invariant culture.
        /// </summary>
        public virtual float GetTransducerCenterFrequency()
        {
            float returnVal = 500000f;
            const string acousticCommand = "GET\t0\t49"; // GET\tfilter\tvariable id
            try
            {
                var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET TransducerCenterFrequency: [{0}] cmd={1}, result={2}", 49, acousticCommand, resultStr));
                }
                // The match is case-sensitive and can fall anywhere in the text, so inf, +inf and
                // -inf all become the invariant positive-infinity string and parse to
                // float.PositiveInfinity.
                if (resultStr.Contains("inf"))
                {
                    resultStr = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                // The invariant culture with the default float style also accepts a comma as a
                // group separator, so a reply of 1,5 parses as 15 instead of throwing.
                returnVal = float.Parse(resultStr, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return returnVal;
        }

        /// <summary>
        /// Writes variable 276 and verifies it like SetTransducerCenterFrequency. For a gain this
        /// small the two-decimal check is coarse: sending 0.010151 and reading back 0.014 both
        /// round to 0.01, so no warning is logged.
        /// </summary>
        public virtual void SetVadjDacCountsToAdcVoltsGain(float value)
        {
            var acousticCommand = "SET" + "\t" + "0" + "\t" + "276" + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower(); // SET\tfilter\tvariable id\tvalue
            var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
            
            var resultVal = Math.Round(float.Parse(resultStr, CultureInfo.InvariantCulture), 2);
            if (resultVal != Math.Round(value, 2)) // 2 digits after decimal point
            {
                _logger.Warn(string.Format("SET: value of  VadjDacCountsToAdcVoltsGain={0} was rejected by the controller and stayed as result={1}", value, resultStr));
            }
            else
            {
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info(string.Format("SET VadjDacCountsToAdcVoltsGain: [{0}] cmd={1}, result={2}", 276, acousticCommand, resultStr));
                }
            }
        }

        /// <summary>
        /// Reads variable 276 as a float, mapping a reply that contains inf to positive infinity
        /// and wrapping parse failures as reply format errors.
        /// </summary>
        public virtual float GetVadjDacCountsToAdcVoltsGain()
        {
            float returnVal = 0.010151f;
            const string acousticCommand = "GET\t0\t276"; // GET\tfilter\tvariable id
            try
            {
                var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET VadjDacCountsToAdcVoltsGain: [{0}] cmd={1}, result={2}", 276, acousticCommand, resultStr));
                }
                if (resultStr.Contains("inf"))
                {
                    resultStr = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                returnVal = float.Parse(resultStr, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return returnVal;
        }

        /// <summary>
        /// Writes variable 277 with the same two-decimal read-back check. With 1.46276 sent, a
        /// reply of 1.455 also rounds to 1.46 and counts as accepted.
        /// </summary>
        public virtual void SetVadjDacCountsToAdcVoltsOffset(float value)
        {
            var acousticCommand = "SET" + "\t" + "0" + "\t" + "277" + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower(); // SET\tfilter\tvariable id\tvalue
            var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
            
            var resultVal = Math.Round(float.Parse(resultStr, CultureInfo.InvariantCulture), 2);
            if (resultVal != Math.Round(value, 2)) // 2 digits after decimal point
            {
                _logger.Warn(string.Format("SET: value of  VadjDacCountsToAdcVoltsOffset={0} was rejected by the controller and stayed as result={1}", value, resultStr));
            }
            else
            {
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info(string.Format("SET VadjDacCountsToAdcVoltsOffset: [{0}] cmd={1}, result={2}", 277, acousticCommand, resultStr));
                }
            }
        }

        /// <summary>
        /// Reads variable 277 as a float, using the same inf mapping and FormatException wrapping
        /// as the other float getters.
        /// </summary>
        public virtual float GetVadjDacCountsToAdcVoltsOffset()
        {
            float returnVal = 1.46276f;
            const string acousticCommand = "GET\t0\t277"; // GET\tfilter\tvariable id
            try
            {
                var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET VadjDacCountsToAdcVoltsOffset: [{0}] cmd={1}, result={2}", 277, acousticCommand, resultStr));
                }
                if (resultStr.Contains("inf"))
                {
                    resultStr = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                returnVal = float.Parse(resultStr, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return returnVal;
        }

        /// <summary>
        /// Writes variable 230. For a whole number such as 700, the check only flags replies that
        /// differ by at least 0.005, since 700.004 still rounds to 700.
        /// </summary>
        public virtual void SetPowerSupplyMaximumAvailablePower(float value)
        {
            var acousticCommand = "SET" + "\t" + "0" + "\t" + "230" + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower(); // SET\tfilter\tvariable id\tvalue
            var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
            
            var resultVal = Math.Round(float.Parse(resultStr, CultureInfo.InvariantCulture), 2);
            if (resultVal != Math.Round(value, 2)) // 2 digits after decimal point
            {
                _logger.Warn(string.Format("SET: value of  PowerSupplyMaximumAvailablePower={0} was rejected by the controller and stayed as result={1}", value, resultStr));
            }
            else
            {
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info(string.Format("SET PowerSupplyMaximumAvailablePower: [{0}] cmd={1}, result={2}", 230, acousticCommand, resultStr));
                }
            }
        }

        /// <summary>
        /// Reads variable 230 as a float. A reply such as inf comes back as positive infinity
        /// rather than an exception.
        /// </summary>
        public virtual float GetPowerSupplyMaximumAvailablePower()
        {
            float returnVal = 700f;
            const string acousticCommand = "GET\t0\t230"; // GET\tfilter\tvariable id
            try
            {
                var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET PowerSupplyMaximumAvailablePower: [{0}] cmd={1}, result={2}", 230, acousticCommand, resultStr));
                }
                if (resultStr.Contains("inf"))
                {
                    resultStr = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                returnVal = float.Parse(resultStr, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return returnVal;
        }

        /// <summary>
        /// Writes variable 264 and compares the echo to two decimals: sending 0.5 and reading back
        /// 0.504 both give 0.5, so no warning.
        /// </summary>
        public virtual void SetMinimumUsableAveragePower(float value)
        {
            var acousticCommand = "SET" + "\t" + "0" + "\t" + "264" + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower(); // SET\tfilter\tvariable id\tvalue
            var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
            
            var resultVal = Math.Round(float.Parse(resultStr, CultureInfo.InvariantCulture), 2);
            if (resultVal != Math.Round(value, 2)) // 2 digits after decimal point
            {
                _logger.Warn(string.Format("SET: value of  MinimumUsableAveragePower={0} was rejected by the controller and stayed as result={1}", value, resultStr));
            }
            else
            {
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info(string.Format("SET MinimumUsableAveragePower: [{0}] cmd={1}, result={2}", 264, acousticCommand, resultStr));
                }
            }
        }

        /// <summary>
        /// Reads variable 264 as a float, following the same parse path as
        /// GetPowerSupplyMaximumAvailablePower.
        /// </summary>
        public virtual float GetMinimumUsableAveragePower()
        {
            float returnVal = 0.5f;
            const string acousticCommand = "GET\t0\t264"; // GET\tfilter\tvariable id
            try
            {
                var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET MinimumUsableAveragePower: [{0}] cmd={1}, result={2}", 264, acousticCommand, resultStr));
                }
                if (resultStr.Contains("inf"))
                {
                    resultStr = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                returnVal = float.Parse(resultStr, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return returnVal;
        }

        /// <summary>
        /// Writes variable 186. With 0 sent, a reply of -0.004 rounds to negative zero, which
        /// compares equal to zero, so the write is reported as accepted.
        /// </summary>
        public virtual void SetVadjAdcVoltageOffset(float value)
        {
            var acousticCommand = "SET" + "\t" + "0" + "\t" + "186" + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower(); // SET\tfilter\tvariable id\tvalue
            var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
            
            var resultVal = Math.Round(float.Parse(resultStr, CultureInfo.InvariantCulture), 2);
            if (resultVal != Math.Round(value, 2)) // 2 digits after decimal point
            {
                _logger.Warn(string.Format("SET: value of  VadjAdcVoltageOffset={0} was rejected by the controller and stayed as result={1}", value, resultStr));
            }
            else
            {
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info(string.Format("SET VadjAdcVoltageOffset: [{0}] cmd={1}, result={2}", 186, acousticCommand, resultStr));
                }
            }
        }

        /// <summary>
        /// Reads variable 186 as a float with the usual inf mapping and wrapping of parse errors.
        /// </summary>
        public virtual float GetVadjAdcVoltageOffset()
        {
            float returnVal = 0f;
            const string acousticCommand = "GET\t0\t186"; // GET\tfilter\tvariable id
            try
            {
                var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET VadjAdcVoltageOffset: [{0}] cmd={1}, result={2}", 186, acousticCommand, resultStr));
                }
                if (resultStr.Contains("inf"))
                {
                    resultStr = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                returnVal = float.Parse(resultStr, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return returnVal;
        }

        /// <summary>
        /// Writes variable 187 with the two-decimal check: sending 1 and reading back 0.996 both
        /// round to 1, so no warning is logged.
        /// </summary>
        public virtual void SetVadjAdcVoltageGain(float value)
        {
            var acousticCommand = "SET" + "\t" + "0" + "\t" + "187" + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower(); // SET\tfilter\tvariable id\tvalue
            var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
            
            var resultVal = Math.Round(float.Parse(resultStr, CultureInfo.InvariantCulture), 2);
            if (resultVal != Math.Round(value, 2)) // 2 digits after decimal point
            {
                _logger.Warn(string.Format("SET: value of  VadjAdcVoltageGain={0} was rejected by the controller and stayed as result={1}", value, resultStr));
            }
            else
            {
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info(string.Format("SET VadjAdcVoltageGain: [{0}] cmd={1}, result={2}", 187, acousticCommand, resultStr));
                }
            }
        }

        /// <summary>
        /// Reads variable 187 as a float. A reply containing inf anywhere in its text yields
        /// positive infinity.
        /// </summary>
        public virtual float GetVadjAdcVoltageGain()
        {
            float returnVal = 1f;
            const string acousticCommand = "GET\t0\t187"; // GET\tfilter\tvariable id
            try
            {
                var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET VadjAdcVoltageGain: [{0}] cmd={1}, result={2}", 187, acousticCommand, resultStr));
                }
                if (resultStr.Contains("inf"))
                {
                    resultStr = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                returnVal = float.Parse(resultStr, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return returnVal;
        }

        /// <summary>
        /// Writes variable 188, using the same format, read-back and logging as
        /// SetVadjAdcVoltageOffset.
        /// </summary>
        public virtual void SetRfPowerAdcVoltageOffset(float value)
        {
            var acousticCommand = "SET" + "\t" + "0" + "\t" + "188" + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower(); // SET\tfilter\tvariable id\tvalue
            var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
            
            var resultVal = Math.Round(float.Parse(resultStr, CultureInfo.InvariantCulture), 2);
            if (resultVal != Math.Round(value, 2)) // 2 digits after decimal point
            {
                _logger.Warn(string.Format("SET: value of  RfPowerAdcVoltageOffset={0} was rejected by the controller and stayed as result={1}", value, resultStr));
            }
            else
            {
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info(string.Format("SET RfPowerAdcVoltageOffset: [{0}] cmd={1}, result={2}", 188, acousticCommand, resultStr));
                }
            }
        }

        /// <summary>
        /// Reads variable 188 as a float; parse failures become SonoLabAcousticException marked as
        /// reply format errors.
        /// </summary>
        public virtual float GetRfPowerAdcVoltageOffset()
        {
            float returnVal = 0f;
            const string acousticCommand = "GET\t0\t188"; // GET\tfilter\tvariable id
            try
            {
                var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET RfPowerAdcVoltageOffset: [{0}] cmd={1}, result={2}", 188, acousticCommand, resultStr));
                }
                if (resultStr.Contains("inf"))
                {
                    resultStr = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                returnVal = float.Parse(resultStr, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return returnVal;
        }

        /// <summary>
        /// Writes variable 189. A reply that is not a float throws a raw FormatException here,
        /// since setters have no try block.
        /// </summary>
        public virtual void SetRfPowerAdcVoltageGain(float value)
        {
            var acousticCommand = "SET" + "\t" + "0" + "\t" + "189" + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower(); // SET\tfilter\tvariable id\tvalue
            var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
            
            var resultVal = Math.Round(float.Parse(resultStr, CultureInfo.InvariantCulture), 2);
            if (resultVal != Math.Round(value, 2)) // 2 digits after decimal point
            {
                _logger.Warn(string.Format("SET: value of  RfPowerAdcVoltageGain={0} was rejected by the controller and stayed as result={1}", value, resultStr));
            }
            else
            {
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info(string.Format("SET RfPowerAdcVoltageGain: [{0}] cmd={1}, result={2}", 189, acousticCommand, resultStr));
                }
            }
        }

        /// <summary>
        /// Reads variable 189 as a float, mapping a reply containing inf to positive infinity
        /// before the invariant parse.
        /// </summary>
        public virtual float GetRfPowerAdcVoltageGain()
        {
            float returnVal = 1f;
            const string acousticCommand = "GET\t0\t189"; // GET\tfilter\tvariable id
            try
            {
                var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET RfPowerAdcVoltageGain: [{0}] cmd={1}, result={2}", 189, acousticCommand, resultStr));
                }
                if (resultStr.Contains("inf"))
                {
                    resultStr = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                returnVal = float.Parse(resultStr, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return returnVal;
        }

        /// <summary>
        /// Writes variable 190 and checks the echo to two decimal places. A mismatch is logged as a
        /// warning and never thrown.
        /// </summary>
        public virtual void SetISquaredAdcVoltageOffset(float value)
        {
            var acousticCommand = "SET" + "\t" + "0" + "\t" + "190" + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower(); // SET\tfilter\tvariable id\tvalue
            var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
            
            var resultVal = Math.Round(float.Parse(resultStr, CultureInfo.InvariantCulture), 2);
            if (resultVal != Math.Round(value, 2)) // 2 digits after decimal point
            {
                _logger.Warn(string.Format("SET: value of  ISquaredAdcVoltageOffset={0} was rejected by the controller and stayed as result={1}", value, resultStr));
            }
            else
            {
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info(string.Format("SET ISquaredAdcVoltageOffset: [{0}] cmd={1}, result={2}", 190, acousticCommand, resultStr));
                }
            }
        }

        /// <summary>
        /// Reads variable 190 as a float. Acoustic exceptions pass through unchanged, and parse
        /// failures are wrapped with the reply format error codes.
        /// </summary>
        public virtual float GetISquaredAdcVoltageOffset()
        {
            float returnVal = 0f;
            const string acousticCommand = "GET\t0\t190"; // GET\tfilter\tvariable id
            try
            {
                var resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(acousticCommand);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET ISquaredAdcVoltageOffset: [{0}] cmd={1}, result={2}", 190, acousticCommand, resultStr));
                }
                if (resultStr.Contains("inf"))
                {
                    resultStr = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                returnVal = float.Parse(resultStr, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return returnVal;
        }
    }
}
