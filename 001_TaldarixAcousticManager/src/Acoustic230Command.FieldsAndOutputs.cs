/*
 * Reads and writes single controller variables over a text command channel, one SET and one GET
 * method per variable. Each method builds a tab-separated line of verb, CID 0, variable number
 * and, for SET, the value. For example, SetWasteValve(true) sends "SET\t0\t82\ttrue". The line
 * goes through the shared _acoustic230Comm handler's SendReceiveCommandWithRetry, and the reply
 * string is then checked or parsed. Failed GET parsing is wrapped into SonoLabAcousticException;
 * SET mismatches either throw or only log a warning, depending on the variable. Debug logging of
 * each exchange is switched by InstrumentConfiguration flags.
 */
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

using System;
using System.Globalization;

namespace Taldarix.AcousticManager
{
    /// <summary>
    /// Taldarix Acoustic230 commands. There is 2 type of command SET (write) and GET(read).
    /// The data is exchanged between the PC the the controller board trough ethernet.
    /// </summary>
    public partial class Acoustic230Command : IAcoustic230Command
    {

        #region Members
        /// <summary>
        /// Sonolab logges
        /// </summary>
        private readonly ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// Communication endpoint handler.
        /// </summary>
        protected IAcoustic230Comm _acoustic230Comm = new Acoustic230Comm();

        /// <summary>
        /// Both CID fields start at 0, the same CID value that every SET and GET command below
        /// writes as a literal "0".
        /// </summary>
        protected ushort _cidRunTreatment = 0;  ///< Currently running treatment cid

        protected ushort _cidControlWaterLevel = 0; ///< Currently running water level control process cid
        #endregion
        /// <summary>
        /// Boolean setter pattern, shared with the bypass, light, door button and UV setters: send
        /// the value, then demand that the reply agrees with it, or throw. The value goes on the
        /// wire as "true" or "false", since bool.ToString gives "True"/"False" and ToLower lowers
        /// them.
        /// </summary>
        public virtual void SetWasteValve(bool value)
        {
            // SET CID=0, VID=82, Value=1|0
            var setCmd = "SET" + "\t" + "0" + "\t" + "82" + "\t" + value.ToString().ToLower();
            // No try block here, so any exception raised by the transport call reaches the caller
            // unchanged and the reply check below never runs.
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(setCmd);
            // Only the exact reply "1" counts as true; any other reply, such as "0", "" or "true",
            // counts as false. With value=true, a reply of "1" passes and a reply of "0" fails;
            // with value=false, a reply of "0" or "" passes and a reply of "1" fails.
            if (((result == "1") ? true : false) != value)
            {
                _logger.Warn(String.Format("SET: value of  WasteValve={0} was rejected by the controller and stayed as result={1}", value, result));
                // The warning is written first so the log holds both the requested value and the
                // controller's reply. The caller then gets SonoLabAcousticSetValueFailedException
                // and the debug line is skipped.
                throw new SonoLabAcousticSetValueFailedException("Controller rejected SET command value");
            }
            else
            {
                // Successful SETs are logged only when this flag is on, so a mismatch always logs
                // at warning level and a match is silent by default.
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                    _logger.Info(String.Format("SET WasteValve: [{0}] cmd={1}, result={2}", 82, setCmd, result));
            }
        }

        /// <summary>
        /// Boolean getter pattern, used for every on/off variable in this class: send the GET line,
        /// log the raw reply when debugging, and map the reply to a bool.
        /// </summary>
        public virtual bool GetWasteValve()
        {
            bool result = false;
            // SET CID=0, VID=82, Value=1|0
            var getCmd = "GET" + "\t" + "0" + "\t" + "82";

            try
            {
                // A SonoLabAcousticException from the transport goes through the first catch
                // unchanged. Any exception type other than the two caught here also propagates as
                // is.
                string resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(getCmd);
                // The raw reply is logged before it is interpreted, so a reply that later fails to
                // parse still appears in the debug log.
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                    _logger.Info(String.Format("GET WasteValve: [{0}] cmd={1}, result={2}", 82, getCmd, resultStr));
                // Only the exact reply "0" reads as false, and anything else is true, including
                // "", "false" or "00". This is looser than the SET check, which accepts only "1"
                // as true.
                result = (resultStr != "0");
            }
            catch (SonoLabAcousticException)
            {
                // A bare throw keeps the original stack trace, so communication errors reach the
                // caller exactly as the transport raised them.
                throw;
            }
            catch (FormatException ex)
            {
                // Reply format problems are turned into the domain exception, tagged as a reply
                // error of type InstrumentReplyFormatError, so callers can handle them together
                // with other controller failures. The original FormatException is kept as the
                // inner exception.
                string message = "Error parsing reply from board";
                _logger.Error(message, ex);
                throw new SonoLabAcousticException(message, ex) 
                { 
                    AcousticCommError = CommError.ReplyError, 
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError 
                };
            }
            // Reached only after the try block has assigned the parsed value; both catch paths
            // leave by throwing.
            return result;
        }


        /// <summary>
        /// Same verify-or-throw behaviour as SetWasteValve, on variable 83.
        /// </summary>
        public virtual void SetBypassValve(bool value)
        {
            // SET CID=0, VID=83, Value=1|0
            var setCmd = "SET" + "\t" + "0" + "\t" + "83" + "\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(setCmd);
            // Example: SetBypassValve(true) sends "SET\t0\t83\ttrue". A reply of "1" passes, and a
            // reply of "0" logs a warning and throws SonoLabAcousticSetValueFailedException.
            if (((result == "1") ? true : false) != value)
            {
                _logger.Warn(String.Format("SET: value of  BypassValve={0} was rejected by the controller and stayed as result={1}", value, result));
                throw new SonoLabAcousticSetValueFailedException("Controller rejected SET command value");
            }
            else
            {
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                    _logger.Info(String.Format("SET BypassValve: [{0}] cmd={1}, result={2}", 83, setCmd, result));
            }
        }

        /// <summary>
        /// Reads variable 83 with the same "anything but 0 is true" rule as GetWasteValve.
        /// </summary>
        public virtual bool GetBypassValve()
        {
            bool result = false;
            // SET CID=0, VID=83, Value=1|0
            var getCmd = "GET" + "\t" + "0" + "\t" + "83";

            try
            {
                string resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(getCmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                    _logger.Info(String.Format("GET BypassValve: [{0}] cmd={1}, result={2}", 83, getCmd, resultStr));
                // Example: a reply of "1" gives true and "0" gives false; an empty reply gives
                // true.
                result = (resultStr != "0");
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string message = "Error parsing reply from board";
                _logger.Error(message, ex);
                throw new SonoLabAcousticException(message, ex) 
                { 
                    AcousticCommError = CommError.ReplyError, 
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError 
                };
            }
            return result;
        }


        /// <summary>
        /// Light control setter on variable 84; a reply other than the expected "1"/non-"1" for the
        /// requested state throws after a warning.
        /// </summary>
        public virtual void SetLightControl(bool value)
        {
            // SET CID=0, VID=84, Value=1|0
            var setCmd = "SET" + "\t" + "0" + "\t" + "84" + "\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(setCmd);
            if (((result == "1") ? true : false) != value)
            {
                _logger.Warn(String.Format("SET: value of  LightControl={0} was rejected by the controller and stayed as result={1}", value, result));
                throw new SonoLabAcousticSetValueFailedException("Controller rejected SET command value");
            }
            else
            {
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                    _logger.Info(String.Format("SET LightControl: [{0}] cmd={1}, result={2}", 84, setCmd, result));
            }
        }

        /// <summary>
        /// Reads variable 84. The reply mapping and the wrapping of format errors match the other
        /// boolean getters.
        /// </summary>
        public virtual bool GetLightControl()
        {
            bool result = true;
            // SET CID=0, VID=84, Value=1|0
            var getCmd = "GET" + "\t" + "0" + "\t" + "84";

            try
            {
                string resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(getCmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                    _logger.Info(String.Format("GET LightControl: [{0}] cmd={1}, result={2}", 84, getCmd, resultStr));
                // The local starts as true here rather than false, but this assignment or one of
                // the catch blocks always decides the outcome.
                result = (resultStr != "0");
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string message = "Error parsing reply from board";
                _logger.Error(message, ex);
                throw new SonoLabAcousticException(message, ex) 
                { 
                    AcousticCommError = CommError.ReplyError, 
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError 
                };
            }
            return result;
        }


        /// <summary>
        /// Unlike the verified boolean setters, this one ignores the reply. It never throws
        /// SonoLabAcousticSetValueFailedException, and the reply shows up only in the debug log.
        /// </summary>
        public virtual void SetWaterLevelTeachPulse(bool value)
        {
            // SET CID=0, VID=233, Value=1|0
            var setCmd = "SET" + "\t" + "0" + "\t" + "233" + "\t" + value.ToString().ToLower();
            // Transport exceptions still propagate; only the reply-versus-value check is left out
            // for this variable.
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(setCmd);
            // Teach pulse cannot be read back.
            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                _logger.Info(String.Format("SET WaterLevelTeachPulse: [{0}] cmd={1}, result={2}", 233, setCmd, result));
        }

        /// <summary>
        /// Reads variable 233 with the usual non-"0" rule, even though its setter does not check
        /// the reply against the written value.
        /// </summary>
        public virtual bool GetWaterLevelTeachPulse()
        {
            bool result = false;
            // SET CID=0, VID=233, Value=1|0
            var getCmd = "GET" + "\t" + "0" + "\t" + "233";

            try
            {
                string resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(getCmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                    _logger.Info(String.Format("GET WaterLevelTeachPulse: [{0}] cmd={1}, result={2}", 233, getCmd, resultStr));
                result = (resultStr != "0");
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string message = "Error parsing reply from board";
                _logger.Error(message, ex);
                throw new SonoLabAcousticException(message, ex) 
                { 
                    AcousticCommError = CommError.ReplyError, 
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError 
                };
            }
            return result;
        }


        /// <summary>
        /// Writes variable 234 without checking the reply, the same way SetWaterLevelTeachPulse
        /// handles variable 233.
        /// </summary>
        public virtual void SetMotionSystemReset(bool value)
        {
            // SET CID=0, VID=234, Value=1|0
            var setCmd = "SET" + "\t" + "0" + "\t" + "234" + "\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(setCmd);
            // Motion system reset cannot be read back.
            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                _logger.Info(String.Format("SET MotionSystemReset: [{0}] cmd={1}, result={2}", 234, setCmd, result));
        }

        /// <summary>
        /// Reads variable 234. A reply of "0" is false, and anything else is true.
        /// </summary>
        public virtual bool GetMotionSystemReset()
        {
            bool result = false;
            // SET CID=0, VID=234, Value=1|0
            var getCmd = "GET" + "\t" + "0" + "\t" + "234";

            try
            {
                string resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(getCmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                    _logger.Info(String.Format("GET MotionSystemReset: [{0}] cmd={1}, result={2}", 234, getCmd, resultStr));
                result = (resultStr != "0");
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string message = "Error parsing reply from board";
                _logger.Error(message, ex);
                throw new SonoLabAcousticException(message, ex) 
                { 
                    AcousticCommError = CommError.ReplyError, 
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError 
                };
            }
            return result;
        }


        /// <summary>
        /// Door button power setter on variable 85, verified against the reply like SetWasteValve.
        /// </summary>
        public virtual void SetDoorButtonPower(bool value)
        {
            // SET CID=0, VID=85, Value=1|0
            var setCmd = "SET" + "\t" + "0" + "\t" + "85" + "\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(setCmd);
            // Example: SetDoorButtonPower(false) with reply "0" succeeds; with reply "1" it logs
            // the rejection and throws.
            if (((result == "1") ? true : false) != value)
            {
                _logger.Warn(String.Format("SET: value of  DoorButtonPower={0} was rejected by the controller and stayed as result={1}", value, result));
                throw new SonoLabAcousticSetValueFailedException("Controller rejected SET command value");
            }
            else
            {
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                    _logger.Info(String.Format("SET DoorButtonPower: [{0}] cmd={1}, result={2}", 85, setCmd, result));
            }
        }

        /// <summary>
        /// Reads variable 85 under the same mapping and exception rules as the other boolean
        /// getters.
        /// </summary>
        public virtual bool GetDoorButtonPower()
        {
            bool result = false;
            // SET CID=0, VID=85, Value=1|0
            var getCmd = "GET" + "\t" + "0" + "\t" + "85";

            try
            {
                string resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(getCmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                    _logger.Info(String.Format("GET DoorButtonPower: [{0}] cmd={1}, result={2}", 85, getCmd, resultStr));
                result = (resultStr != "0");
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string message = "Error parsing reply from board";
                _logger.Error(message, ex);
                throw new SonoLabAcousticException(message, ex) 
                { 
                    AcousticCommError = CommError.ReplyError, 
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError 
                };
            }
            return result;
        }


        /// <summary>
        /// Numeric setter pattern, shared by the fan mode, UV period, zero-adjust and expansion DAC
        /// setters. The value is sent in decimal, and a differing reply only logs a warning; it
        /// does not throw. ToLower has no effect on the digits.
        /// </summary>
        public virtual void SetBoardFanMode(uint value)
        {
            // SET CID=0, VID=86, Value=0|1|2
            var setCmd = "SET" + "\t" + "0" + "\t" + "86" + "\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(setCmd);
            // Example: SetBoardFanMode(2) with reply "1" logs a warning and returns normally. A
            // non-numeric reply throws FormatException, and a negative or too-large reply throws
            // OverflowException, both straight to the caller, since this method has no try block.
            if (UInt32.Parse(result) != value)
            {
                _logger.Warn(String.Format("SET: value of  BoardFanMode={0} was rejected by the controller and stayed as result={1}", value, result));
            }
            else
            {
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                    _logger.Info(String.Format("SET BoardFanMode: [{0}] cmd={1}, result={2}", 86, setCmd, result));
            }
        }

        /// <summary>
        /// Numeric getter pattern: the reply must be a plain unsigned decimal that fits in 32 bits.
        /// FormatException is wrapped into SonoLabAcousticException.
        /// </summary>
        public virtual uint GetBoardFanMode()
        {
            uint result = 0U;
            // SET CID=0, VID=86, Value=0|1|2
            var getCmd = "GET" + "\t" + "0" + "\t" + "86";

            try
            {
                string resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(getCmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                    _logger.Info(String.Format("GET BoardFanMode: [{0}] cmd={1}, result={2}", 86, getCmd, resultStr));
                // A reply such as "-1" or "4294967296" raises OverflowException, which neither
                // catch block handles, so it reaches the caller unwrapped.
                result = UInt32.Parse(resultStr);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string message = "Error parsing reply from board";
                _logger.Error(message, ex);
                throw new SonoLabAcousticException(message, ex) 
                { 
                    AcousticCommError = CommError.ReplyError, 
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError 
                };
            }
            return result;
        }


        /// <summary>
        /// UV control setter on variable 87, with the same strict "1"-means-true check and
        /// exception on mismatch as the other verified boolean setters.
        /// </summary>
        public virtual void SetUvControlOn(bool value)
        {
            // SET CID=0, VID=87, Value=1|0
            var setCmd = "SET" + "\t" + "0" + "\t" + "87" + "\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(setCmd);
            if (((result == "1") ? true : false) != value)
            {
                _logger.Warn(String.Format("SET: value of  UvControlOn={0} was rejected by the controller and stayed as result={1}", value, result));
                throw new SonoLabAcousticSetValueFailedException("Controller rejected SET command value");
            }
            else
            {
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                    _logger.Info(String.Format("SET UvControlOn: [{0}] cmd={1}, result={2}", 87, setCmd, result));
            }
        }

        /// <summary>
        /// Reads variable 87. Replies other than "0" read as on.
        /// </summary>
        public virtual bool GetUvControlOn()
        {
            bool result = true;
            // SET CID=0, VID=87, Value=1|0
            var getCmd = "GET" + "\t" + "0" + "\t" + "87";

            try
            {
                string resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(getCmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                    _logger.Info(String.Format("GET UvControlOn: [{0}] cmd={1}, result={2}", 87, getCmd, resultStr));
                result = (resultStr != "0");
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string message = "Error parsing reply from board";
                _logger.Error(message, ex);
                throw new SonoLabAcousticException(message, ex) 
                { 
                    AcousticCommError = CommError.ReplyError, 
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError 
                };
            }
            return result;
        }


        /// <summary>
        /// Writes variable 98 as an unsigned decimal. A differing numeric reply is logged as a
        /// warning and the call returns normally.
        /// </summary>
        public virtual void SetUvMod_TotalPeriod(uint value)
        {
            // SET CID=0, VID=98
            var setCmd = "SET" + "\t" + "0" + "\t" + "98" + "\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(setCmd);
            if (UInt32.Parse(result) != value)
            {
                _logger.Warn(String.Format("SET: value of  UvMod_TotalPeriod={0} was rejected by the controller and stayed as result={1}", value, result));
            }
            else
            {
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                    _logger.Info(String.Format("SET UvMod_TotalPeriod: [{0}] cmd={1}, result={2}", 98, setCmd, result));
            }
        }

        /// <summary>
        /// Reads variable 98. The reply must parse as a 32-bit unsigned integer, or the call ends
        /// in an exception.
        /// </summary>
        public virtual uint GetUvMod_TotalPeriod()
        {
            uint result = 900U;
            // SET CID=0, VID=98
            var getCmd = "GET" + "\t" + "0" + "\t" + "98";

            try
            {
                string resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(getCmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                    _logger.Info(String.Format("GET UvMod_TotalPeriod: [{0}] cmd={1}, result={2}", 98, getCmd, resultStr));
                result = UInt32.Parse(resultStr);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string message = "Error parsing reply from board";
                _logger.Error(message, ex);
                throw new SonoLabAcousticException(message, ex) 
                { 
                    AcousticCommError = CommError.ReplyError, 
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError 
                };
            }
            return result;
        }


        /// <summary>
        /// Float setter: the value is sent with invariant formatting and counts as accepted when
        /// the reply agrees with it to two decimal places. A mismatch only warns.
        /// </summary>
        public virtual void SetUvMod_DutyCycleOn(float value)
        {
            // SET CID=0, VID=99
            var setCmd = "SET" + "\t" + "0" + "\t" + "99" + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(setCmd);
            // Both sides are widened to double and rounded to two places with the default to-even
            // rounding. Example: 0.333f against reply "0.33" gives 0.33 == 0.33, accepted; 0.125f
            // rounds to 0.12, so a reply of "0.13" is logged as rejected.
            if (Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2) != Math.Round(value, 2))
            {
                // The value in this warning is formatted with the current culture, so it may print
                // with a comma even though the command sent a dot.
                _logger.Warn(String.Format("SET: value of  UvMod_DutyCycleOn={0} was rejected by the controller and stayed as result={1}", value, result));
            }
            else
            {
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                    _logger.Info(String.Format("SET UvMod_DutyCycleOn: [{0}] cmd={1}, result={2}", 99, setCmd, result));
            }
        }

        /// <summary>
        /// Reads variable 99 as a float parsed with invariant culture, with a special case for
        /// infinity replies.
        /// </summary>
        public virtual float GetUvMod_DutyCycleOn()
        {
            float result = 1.0f;
            // SET CID=0, VID=99
            var getCmd = "GET" + "\t" + "0" + "\t" + "99";

            try
            {
                string resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(getCmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                    _logger.Info(String.Format("GET UvMod_DutyCycleOn: [{0}] cmd={1}, result={2}", 99, getCmd, resultStr));
                // Any reply containing the lowercase text "inf", with or without a sign, is
                // replaced by the invariant culture's positive infinity symbol. float.Parse with
                // the same culture then reads that symbol back as Single.PositiveInfinity.
                if (resultStr.Contains("inf"))
                {
                    resultStr = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                // A reply such as "0,5" or "abc" ends here as FormatException and is wrapped
                // below. An out-of-range number becomes infinity rather than failing on current
                // .NET runtimes.
                result = float.Parse(resultStr, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string message = "Error parsing reply from board";
                _logger.Error(message, ex);
                throw new SonoLabAcousticException(message, ex) 
                { 
                    AcousticCommError = CommError.ReplyError, 
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError 
                };
            }
            return result;
        }


        /// <summary>
        /// Writes variable 88 as an unsigned decimal, with a warning-only check of the reply.
        /// </summary>
        public virtual void SetRfPowerZeroAdj(uint value)
        {
            // SET CID=0, VID=88
            var setCmd = "SET" + "\t" + "0" + "\t" + "88" + "\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(setCmd);
            if (UInt32.Parse(result) != value)
            {
                _logger.Warn(String.Format("SET: value of  RfPowerZeroAdj={0} was rejected by the controller and stayed as result={1}", value, result));
            }
            else
            {
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                    _logger.Info(String.Format("SET RfPowerZeroAdj: [{0}] cmd={1}, result={2}", 88, setCmd, result));
            }
        }

        /// <summary>
        /// Reads variable 88. The reply must be a 32-bit unsigned decimal, or an exception follows.
        /// </summary>
        public virtual uint GetRfPowerZeroAdj()
        {
            uint result = 2047U;
            // SET CID=0, VID=88
            var getCmd = "GET" + "\t" + "0" + "\t" + "88";

            try
            {
                string resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(getCmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                    _logger.Info(String.Format("GET RfPowerZeroAdj: [{0}] cmd={1}, result={2}", 88, getCmd, resultStr));
                result = UInt32.Parse(resultStr);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string message = "Error parsing reply from board";
                _logger.Error(message, ex);
                throw new SonoLabAcousticException(message, ex) 
                { 
                    AcousticCommError = CommError.ReplyError, 
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError 
                };
            }
            return result;
        }


        /// <summary>
        /// Writes variable 89 under the same warning-only numeric check as SetRfPowerZeroAdj.
        /// </summary>
        public virtual void SetRfISqrdZeroAdj(uint value)
        {
            // SET CID=0, VID=89
            var setCmd = "SET" + "\t" + "0" + "\t" + "89" + "\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(setCmd);
            if (UInt32.Parse(result) != value)
            {
                _logger.Warn(String.Format("SET: value of  RfISqrdZeroAdj={0} was rejected by the controller and stayed as result={1}", value, result));
            }
            else
            {
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                    _logger.Info(String.Format("SET RfISqrdZeroAdj: [{0}] cmd={1}, result={2}", 89, setCmd, result));
            }
        }

        /// <summary>
        /// Reads variable 89. FormatException is wrapped, while OverflowException passes through as
        /// is.
        /// </summary>
        public virtual uint GetRfISqrdZeroAdj()
        {
            uint result = 2047U;
            // SET CID=0, VID=89
            var getCmd = "GET" + "\t" + "0" + "\t" + "89";

            try
            {
                string resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(getCmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                    _logger.Info(String.Format("GET RfISqrdZeroAdj: [{0}] cmd={1}, result={2}", 89, getCmd, resultStr));
                result = UInt32.Parse(resultStr);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string message = "Error parsing reply from board";
                _logger.Error(message, ex);
                throw new SonoLabAcousticException(message, ex) 
                { 
                    AcousticCommError = CommError.ReplyError, 
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError 
                };
            }
            return result;
        }

        /// <summary>
        /// Writes variable 160. A reply that parses to a different number is logged as a warning
        /// but not thrown.
        /// </summary>
        public virtual void SetExpansionDacGainA(uint value)
        {
            // SET CID=0, VID=160
            var setCmd = "SET" + "\t" + "0" + "\t" + "160" + "\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(setCmd);
            if (UInt32.Parse(result) != value)
            {
                _logger.Warn(String.Format("SET: value of  ExpansionDacGainA={0} was rejected by the controller and stayed as result={1}", value, result));
            }
            else
            {
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                    _logger.Info(String.Format("SET ExpansionDacGainA: [{0}] cmd={1}, result={2}", 160, setCmd, result));
            }        }

        /// <summary>
        /// Reads variable 160 as a 32-bit unsigned integer.
        /// </summary>
        public virtual uint GetExpansionDacGainA()        {
            uint result = 0U;
            // SET CID=0, VID=160
            var getCmd = "GET" + "\t" + "0" + "\t" + "160";

            try
            {
                string resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(getCmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                    _logger.Info(String.Format("GET ExpansionDacGainA: [{0}] cmd={1}, result={2}", 160, getCmd, resultStr));
                result = UInt32.Parse(resultStr);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string message = "Error parsing reply from board";
                _logger.Error(message, ex);
                throw new SonoLabAcousticException(message, ex) 
                { 
                    AcousticCommError = CommError.ReplyError, 
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError 
                };
            }
            return result;
        }

        /// <summary>
        /// Writes variable 161, the value channel paired with gain variable 160, with the same
        /// warning-only reply check.
        /// </summary>
        public virtual void SetExpansionDacValueA(uint value)
        {
            // SET CID=0, VID=161
            var setCmd = "SET" + "\t" + "0" + "\t" + "161" + "\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(setCmd);
            if (UInt32.Parse(result) != value)
            {
                _logger.Warn(String.Format("SET: value of  ExpansionDacValueA={0} was rejected by the controller and stayed as result={1}", value, result));
            }
            else
            {
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                    _logger.Info(String.Format("SET ExpansionDacValueA: [{0}] cmd={1}, result={2}", 161, setCmd, result));
            }
        }

        /// <summary>
        /// Reads variable 161. A reply outside the uint range throws OverflowException unwrapped.
        /// </summary>
        public virtual uint GetExpansionDacValueA()
        {
            uint result = 0U;
            // SET CID=0, VID=161
            var getCmd = "GET" + "\t" + "0" + "\t" + "161";

            try
            {
                string resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(getCmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                    _logger.Info(String.Format("GET ExpansionDacValueA: [{0}] cmd={1}, result={2}", 161, getCmd, resultStr));
                result = UInt32.Parse(resultStr);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string message = "Error parsing reply from board";
                _logger.Error(message, ex);
                throw new SonoLabAcousticException(message, ex) 
                { 
                    AcousticCommError = CommError.ReplyError, 
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError 
                };
            }
            return result;
        }

        /// <summary>
        /// Writes variable 162 as an unsigned decimal, with a warning if the parsed reply differs.
        /// </summary>
        public virtual void SetExpansionDacGainB(uint value)
        {
            // SET CID=0, VID=162
            var setCmd = "SET" + "\t" + "0" + "\t" + "162" + "\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(setCmd);
            if (UInt32.Parse(result) != value)
            {
                _logger.Warn(String.Format("SET: value of  ExpansionDacGainB={0} was rejected by the controller and stayed as result={1}", value, result));
            }
            else
            {
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                    _logger.Info(String.Format("SET ExpansionDacGainB: [{0}] cmd={1}, result={2}", 162, setCmd, result));
            }
        }

        /// <summary>
        /// Reads variable 162 under the numeric getter rules described at GetBoardFanMode.
        /// </summary>
        public virtual uint GetExpansionDacGainB()
        {
            uint result = 0U;
            // SET CID=0, VID=162
            var getCmd = "GET" + "\t" + "0" + "\t" + "162";

            try
            {
                string resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(getCmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                    _logger.Info(String.Format("GET ExpansionDacGainB: [{0}] cmd={1}, result={2}", 162, getCmd, resultStr));
                result = UInt32.Parse(resultStr);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string message = "Error parsing reply from board";
                _logger.Error(message, ex);
                throw new SonoLabAcousticException(message, ex) 
                { 
                    AcousticCommError = CommError.ReplyError, 
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError 
                };
            }
            return result;
        }

        /// <summary>
        /// Writes variable 163. Example: SetExpansionDacValueB(1000) with reply "1000" is silent
        /// unless set-debugging is on.
        /// </summary>
        public virtual void SetExpansionDacValueB(uint value)
        {
            // SET CID=0, VID=163
            var setCmd = "SET" + "\t" + "0" + "\t" + "163" + "\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(setCmd);
            if (UInt32.Parse(result) != value)
            {
                _logger.Warn(String.Format("SET: value of  ExpansionDacValueB={0} was rejected by the controller and stayed as result={1}", value, result));
            }
            else
            {
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                    _logger.Info(String.Format("SET ExpansionDacValueB: [{0}] cmd={1}, result={2}", 163, setCmd, result));
            }
        }

        /// <summary>
        /// Reads variable 163. A non-numeric reply is reported as an InstrumentReplyFormatError.
        /// </summary>
        public virtual uint GetExpansionDacValueB()
        {
            uint result = 2047U;
            // SET CID=0, VID=163
            var getCmd = "GET" + "\t" + "0" + "\t" + "163";

            try
            {
                string resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(getCmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                    _logger.Info(String.Format("GET ExpansionDacValueB: [{0}] cmd={1}, result={2}", 163, getCmd, resultStr));
                result = UInt32.Parse(resultStr);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string message = "Error parsing reply from board";
                _logger.Error(message, ex);
                throw new SonoLabAcousticException(message, ex) 
                { 
                    AcousticCommError = CommError.ReplyError, 
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError 
                };
            }
            return result;
        }

        /// <summary>
        /// Sends a 64-bit mask to variable 180 and does not compare the reply, so values above
        /// uint.MaxValue go out in full decimal and no rejection is ever reported.
        /// </summary>
        public virtual void SetErrorsWordMaskClear(ulong value)
        {
            // SET CID=0, VID=180
            var setCmd = "SET" + "\t" + "0" + "\t" + "180" + "\t" + value.ToString().ToLower();
            // The reply is kept only for the optional debug log; it is not parsed, so a
            // non-numeric reply cannot make this call fail.
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(setCmd);
            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                _logger.Info(String.Format("SET ErrorsWordMaskClear: [{0}] cmd={1}, result={2}", 180, setCmd, result));
        }

        /// <summary>
        /// Reads variable 180 as a 64-bit unsigned integer, the widest of the numeric getters in
        /// this class.
        /// </summary>
        public virtual ulong GetErrorsWordMaskClear()
        {
            ulong result = 0;
            // SET CID=0, VID=180
            var getCmd = "GET" + "\t" + "0" + "\t" + "180";

            try
            {
                string resultStr = _acoustic230Comm.SendReceiveCommandWithRetry(getCmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                    _logger.Info(String.Format("GET ErrorsWordMaskClear: [{0}] cmd={1}, result={2}", 180, getCmd, resultStr));
                // Negative replies or replies beyond ulong.MaxValue throw OverflowException to the
                // caller; non-numeric text is wrapped as a reply format error.
                result = UInt64.Parse(resultStr);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string message = "Error parsing reply from board";
                _logger.Error(message, ex);
                throw new SonoLabAcousticException(message, ex) 
                { 
                    AcousticCommError = CommError.ReplyError, 
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError 
                };
            }
            // Returned only after a successful UInt64.Parse, since every failure path above leaves
            // by exception.
            return result;
        }
    }
}
