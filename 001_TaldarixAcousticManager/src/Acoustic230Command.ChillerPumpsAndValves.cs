/*
 * Reads and writes individual controller parameters for water-level error limits, battery
 * charging, the chiller, two pumps and a supply valve, each addressed by a numeric parameter id.
 * Every method builds a tab-separated text frame, GET\t0\t<id> or SET\t0\t<id>\t<value>, sends it
 * through _acoustic230Comm.SendReceiveCommandWithRetry and interprets the reply string. Getters
 * turn the reply into a float, uint, int or bool; they wrap a FormatException as a
 * SonoLabAcousticException tagged as a reply format error, and let a SonoLabAcousticException that
 * is already in flight pass through unchanged. Setters treat the reply as the value now in effect
 * and compare it with the request. A numeric mismatch is only logged as a warning, most on/off
 * mismatches throw, and the reset and clear-alarm setters make no check at all. The methods share
 * no state beyond _acoustic230Comm, _logger and the InstrumentConfiguration debug flags, which
 * only add Info logging.
 */
using System;
using System.Globalization;
using System.Linq;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace Taldarix.AcousticManager
{
    /// <summary>
    /// Represents a set of valid acoustic commands.
    /// </summary>
    public partial class Acoustic230Command : IAcoustic230Command
    {
        /// <summary> Getter for property MethodWaterTemp_ErrLimitHigh</summary>
        public virtual float GetMethodWaterTemp_ErrLimitHigh()
        {
            float returnValue = (float)25.0;

            // The GET frame has three tab-separated fields: the verb, a 0 and the parameter id
            // (141 here). No value field is sent, and the reply is parsed as the bare value text.
            const string cmd = "GET\t0\t141";

            try
            {

                // Any exception thrown by the exchange leaves the method before parsing starts. A
                // SonoLabAcousticException is rethrown by the first catch below, and other
                // exception types are not caught at all.
                var responseString = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                // The reply is logged before it is parsed, so with the debug flag on, a reply that
                // later fails to parse is still recorded next to the command that produced it.
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands) _logger.Info($"GET MethodWaterTemp_ErrLimitHigh: [141] cmd={cmd}, result={responseString}");

                //Patch for inf responses from the controller
                if (responseString.Contains("inf"))
                {
                    // Any reply that contains the lowercase substring inf, such as "inf" or
                    // "-inf", is replaced by the invariant text for positive infinity, which
                    // float.Parse reads back as float.PositiveInfinity. A negative-infinity reply
                    // therefore also comes back positive, and "INF" is not matched.
                    responseString = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                // InvariantCulture makes a dot the decimal separator whatever the machine's locale
                // is, so "25.5" gives 25.5f. Text that is not a number, such as "abc", throws
                // FormatException, which is handled below.
                returnValue = float.Parse(responseString, CultureInfo.InvariantCulture);

            }
            catch (SonoLabAcousticException)
            {
                //Don't knock this...  it will get caught further down the food chain...
                throw;

            }
            catch (FormatException ex)
            {
                // The parse failure is logged with the original exception and then rethrown as
                // SonoLabAcousticException with the FormatException as inner exception. Callers
                // catch a single exception type and tell the causes apart by the two properties
                // set here.
                string sErr = "Error parsing reply from board";
                _logger.Error(sErr, ex);

                throw new SonoLabAcousticException(sErr, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };             
            }
            
            return returnValue;
        }

        public virtual void SetControlWaterLevel_ErrWaitTimeFill(uint value)
        {
            // uint formats as plain digits, so ToLower changes nothing and 300 is sent as "300".
            string sValueSet = value.ToString().ToLower();

            // A SET frame adds the value as a fourth tab-separated field after the id, for example
            // SET\t0\t235\t300.
            string cmd = "SET\t0\t235" + "\t" + sValueSet;

            // Unlike the getters, this exchange and the parse below have no try block. Any
            // exception, including a FormatException from a non-numeric reply, reaches the caller
            // unwrapped.
            string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // The echoed reply must parse to exactly the requested number. If 300 is requested and
            // "180" comes back, the method logs a warning and returns normally, so the caller can
            // only find out about the rejection from the log or by reading the value back.
            if (uint.Parse(response) != value)
            {
                _logger.Warn($"SET: value of  ControlWaterLevel_ErrWaitTimeFill={value} was rejected by the controller and stayed as result={response}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands) _logger.Info($"SET ControlWaterLevel_ErrWaitTimeFill: [235] cmd={cmd}, result={response}");
        }

        public virtual uint GetControlWaterLevel_ErrWaitTimeFill()
        {
            uint returnValue = 180;

            const string cmd = "GET\t0\t235";

            try
            {

                string responseString = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands) _logger.Info($"GET ControlWaterLevel_ErrWaitTimeFill: [235] cmd={cmd}, result={responseString}");

                // uint.Parse accepts surrounding whitespace. "5.0" throws FormatException and is
                // wrapped below, while "-5" or anything above 4294967295 throws OverflowException,
                // which neither catch handles and which reaches the caller as is.
                returnValue = uint.Parse(responseString);

            }
            catch (SonoLabAcousticException ex)
            {
                //Don't knock this...  it will get caught further down the food chain...
                throw;

            }
            catch (FormatException ex)
            {
                string sErr = "Error parsing reply from board";
                _logger.Error(sErr, ex);

                throw new SonoLabAcousticException(sErr, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };             
            }
            
            return returnValue;
        }

        public virtual void SetControlWaterLevel_ErrWaitTimeEmpty(uint value)
        {
            // Same encoding as the fill wait time: plain digits, with ToLower having no effect on
            // them.
            string sValueSet = value.ToString().ToLower();

            string cmd = "SET\t0\t236" + "\t" + sValueSet;

            string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // This uses the same echo rule as id 235. Only an exact numeric match avoids the
            // warning, and a rejected value never raises an exception. A reply that is not a
            // number makes uint.Parse throw straight to the caller.
            if (uint.Parse(response) != value)
            {
                _logger.Warn($"SET: value of  ControlWaterLevel_ErrWaitTimeEmpty={value} was rejected by the controller and stayed as result={response}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands) _logger.Info($"SET ControlWaterLevel_ErrWaitTimeEmpty: [236] cmd={cmd}, result={response}");
        }

        public virtual uint GetControlWaterLevel_ErrWaitTimeEmpty()
        {
            uint returnValue = 180;

            const string cmd = "GET\t0\t236";

            try
            {

                string responseString = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands) _logger.Info($"GET ControlWaterLevel_ErrWaitTimeEmpty: [236] cmd={cmd}, result={responseString}");

                // Same parse rules as id 235: a decimal or non-numeric reply is wrapped as a
                // format error, while a negative or oversized number escapes as OverflowException.
                returnValue = uint.Parse(responseString);

            }
            catch (SonoLabAcousticException ex)
            {
                //Don't knock this...  it will get caught further down the food chain...
                throw;

            }
            catch (FormatException ex)
            {
                string sErr = "Error parsing reply from board";
                _logger.Error(sErr, ex);

                throw new SonoLabAcousticException(sErr, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };             
            }
            
            return returnValue;
        }

        public virtual void SetControlWaterLevel_ErrRateOfChngMin(float value)
        {
            // Invariant formatting keeps a dot as the decimal separator. ToLower only affects
            // letters, so an exponent form such as 1E-05 is sent as 1e-05 and Infinity as
            // infinity.
            string sValueSet = value.ToString(CultureInfo.InvariantCulture).ToLower();

            string cmd = "SET\t0\t237" + "\t" + sValueSet;

            string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // The reply and the request are both rounded to two decimals before they are compared,
            // so float representation noise does not cause a warning. Sending 2.504f (about
            // 2.50399995 as a double) against a reply of "2.5" compares 2.5 with 2.5 and is
            // accepted, while a reply of "2.49" is reported as rejected.
            double existing = Math.Round(float.Parse(response, CultureInfo.InvariantCulture), 2);
            // Math.Round rounds a midpoint to the even digit, so a request of 0.125 is compared as
            // 0.12. A reply of "0.13" would then be logged as rejected.
            if (existing != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  ControlWaterLevel_ErrRateOfChngMin={value} was rejected by the controller and stayed as result={response}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands) _logger.Info($"SET ControlWaterLevel_ErrRateOfChngMin: [237] cmd={cmd}, result={response}");
        }

        public virtual float GetControlWaterLevel_ErrRateOfChngMin()
        {
            float returnValue = (float)5.0;

            const string cmd = "GET\t0\t237";

            try
            {

                string responseString = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands) _logger.Info($"GET ControlWaterLevel_ErrRateOfChngMin: [237] cmd={cmd}, result={responseString}");

                //Patch for inf responses from the controller
                if (responseString.Contains("inf"))
                {
                    // Same inf substitution as for id 141: any reply containing inf, signed or
                    // not, becomes positive infinity before it is parsed.
                    responseString = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                // A successful parse is the only way out of the try block without throwing. Every
                // failure either rethrows or is wrapped below.
                returnValue = float.Parse(responseString, CultureInfo.InvariantCulture);

            }
            catch (SonoLabAcousticException ex)
            {
                //Don't knock this...  it will get caught further down the food chain...
                throw;

            }
            catch (FormatException ex)
            {
                string sErr = "Error parsing reply from board";
                _logger.Error(sErr, ex);

                throw new SonoLabAcousticException(sErr, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };             
            }
            
            return returnValue;
        }

        public virtual bool GetBatteryChargingEnabled()
        {
            bool returnValue = true;

            const string cmd = "GET\t0\t75";

            try
            {

                string responseString = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands) _logger.Info($"GET BatteryChargingEnabled: [75] cmd={cmd}, result={responseString}");

                // No parsing takes place. Any reply other than the exact text "0" reads as
                // enabled, including "1", "2", an empty string and "0 " with trailing whitespace.
                returnValue = (responseString != "0");

            }
            catch (SonoLabAcousticException ex)
            {
                //Don't knock this...  it will get caught further down the food chain...
                throw;

            }
            catch (FormatException ex)
            {
                string sErr = "Error parsing reply from board";
                _logger.Error(sErr, ex);

                throw new SonoLabAcousticException(sErr, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };             
            }
            
            return returnValue;
        }

        public virtual void SetMethodTemperatureSetpoint(float value)
        {
            // The setpoint is sent in invariant form, so 37.25 goes out as "37.25" even on a
            // machine whose locale uses a comma.
            string sValueSet = value.ToString(CultureInfo.InvariantCulture).ToLower();

            string cmd = "SET\t0\t76" + "\t" + sValueSet;

            // This setter has no catch. A reply float.Parse cannot read throws FormatException
            // directly to the caller, without the wrapping the getters apply.
            string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // For example, requesting 37.25 with an echo of "37.25" rounds both sides to 37.25 and
            // is accepted. An echo of "20" logs a warning naming 37.25 and 20, yet the method
            // still returns normally.
            double existing = Math.Round(float.Parse(response, CultureInfo.InvariantCulture), 2);
            if (existing != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  MethodTemperatureSetpoint={value} was rejected by the controller and stayed as result={response}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands) _logger.Info($"SET MethodTemperatureSetpoint: [76] cmd={cmd}, result={response}");
        }

        public virtual float GetMethodTemperatureSetpoint()
        {
            float returnValue = 20;

            const string cmd = "GET\t0\t76";

            try
            {

                string responseString = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands) _logger.Info($"GET MethodTemperatureSetpoint: [76] cmd={cmd}, result={responseString}");

                //Patch for inf responses from the controller
                if (responseString.Contains("inf"))
                {
                    // Any reply containing inf is read as positive infinity, so callers may
                    // receive float.PositiveInfinity rather than an exception.
                    responseString = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                // Invariant parsing matches the invariant formatting used by the setter, so values
                // written and read back keep the same decimal separator.
                returnValue = float.Parse(responseString, CultureInfo.InvariantCulture);

            }
            catch (SonoLabAcousticException ex)
            {
                //Don't knock this...  it will get caught further down the food chain...
                throw;

            }
            catch (FormatException ex)
            {
                string sErr = "Error parsing reply from board";
                _logger.Error(sErr, ex);

                throw new SonoLabAcousticException(sErr, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };             
            }
            
            return returnValue;
        }

        public virtual void SetChillerSetpointOffset(float value)
        {
            // Negative offsets are sent with the invariant minus sign, so -1.5 becomes "-1.5".
            string sValueSet = value.ToString(CultureInfo.InvariantCulture).ToLower();

            string cmd = "SET\t0\t128" + "\t" + sValueSet;

            string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // The two-decimal comparison treats a requested -1.504 and an echoed "-1.5" as equal,
            // because both round to -1.5.
            double existing = Math.Round(float.Parse(response, CultureInfo.InvariantCulture), 2);
            if (existing != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  ChillerSetpointOffset={value} was rejected by the controller and stayed as result={response}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands) _logger.Info($"SET ChillerSetpointOffset: [128] cmd={cmd}, result={response}");
        }

        public virtual float GetChillerSetpointOffset()
        {
            float returnValue = (float)0.0;

            const string cmd = "GET\t0\t128";

            try
            {

                string responseString = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands) _logger.Info($"GET ChillerSetpointOffset: [128] cmd={cmd}, result={responseString}");

                //Patch for inf responses from the controller
                if (responseString.Contains("inf"))
                {
                    // The inf substitution applies to a signed offset as well. A reply of "-inf"
                    // becomes positive infinity.
                    responseString = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                returnValue = float.Parse(responseString, CultureInfo.InvariantCulture);

            }
            catch (SonoLabAcousticException ex)
            {
                //Don't knock this...  it will get caught further down the food chain...
                throw;

            }
            catch (FormatException ex)
            {
                string sErr = "Error parsing reply from board";
                _logger.Error(sErr, ex);

                throw new SonoLabAcousticException(sErr, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };             
            }
            
            return returnValue;
        }

        public virtual void SetChillerTemperatureControlOn(bool value)
        {
            // bool.ToString gives "True" or "False", so the controller receives "true" or "false".
            // The reply, however, is checked against "1", so request and echo use different
            // encodings.
            string sValueSet = value.ToString().ToLower();

            string cmd = "SET\t0\t71" + "\t" + sValueSet;

            string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // The echo counts as correct when "reply is exactly 1" equals the requested value.
            // True with "1" passes, and false with any reply other than "1" (such as "0") passes.
            // True with "0" fails, and so does false with "1".
            bool resultOk = ((response == "1") == value);  // A little fugly, but

            if (!resultOk)
            {
                _logger.Warn($"SET: value of  ChillerTemperatureControlOn={value} was rejected by the controller and stayed as result={response}");

                // Unlike the numeric setters, a rejected on/off state throws
                // SonoLabAcousticSetValueFailedException after the warning is logged. The debug
                // Info line is written only on success.
                throw new SonoLabAcousticSetValueFailedException("Controller rejected SET command value");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands) _logger.Info($"SET ChillerTemperatureControlOn: [71] cmd={cmd}, result={response}");
        }

        public virtual bool GetChillerTemperatureControlOn()
        {
            bool returnValue = false;

            const string cmd = "GET\t0\t71";

            try
            {

                string responseString = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands) _logger.Info($"GET ChillerTemperatureControlOn: [71] cmd={cmd}, result={responseString}");

                // Only "0" reads as off here, while the setter treats only "1" as on. A reply of
                // "2" therefore reads as on in this getter but would count as off in the SET
                // check.
                returnValue = (responseString != "0");

            }
            catch (SonoLabAcousticException ex)
            {
                //Don't knock this...  it will get caught further down the food chain...
                throw;

            }
            catch (FormatException ex)
            {
                string sErr = "Error parsing reply from board";
                _logger.Error(sErr, ex);

                throw new SonoLabAcousticException(sErr, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };             
            }
            
            return returnValue;
        }

        public virtual void SetChillerPumpPwmSetpoint(uint value)
        {
            // The PWM setpoint is unsigned, so negative values cannot be expressed at this call.
            string sValueSet = value.ToString().ToLower();

            string cmd = "SET\t0\t129" + "\t" + sValueSet;

            string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // Requesting 100 and getting an echo of "80" logs a warning and returns. The caller
            // sees the value actually in effect only by calling the getter.
            if (uint.Parse(response) != value)
            {
                _logger.Warn($"SET: value of  ChillerPumpPwmSetpoint={value} was rejected by the controller and stayed as result={response}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands) _logger.Info($"SET ChillerPumpPwmSetpoint: [129] cmd={cmd}, result={response}");
        }

        public virtual uint GetChillerPumpPwmSetpoint()
        {
            uint returnValue = 100;

            const string cmd = "GET\t0\t129";

            try
            {

                string responseString = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands) _logger.Info($"GET ChillerPumpPwmSetpoint: [129] cmd={cmd}, result={responseString}");

                // A reply such as "100" parses to 100. A fractional reply like "99.5" throws
                // FormatException and is wrapped as a reply format error.
                returnValue = uint.Parse(responseString);

            }
            catch (SonoLabAcousticException ex)
            {
                //Don't knock this...  it will get caught further down the food chain...
                throw;

            }
            catch (FormatException ex)
            {
                string sErr = "Error parsing reply from board";
                _logger.Error(sErr, ex);

                throw new SonoLabAcousticException(sErr, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };             
            }
            
            return returnValue;
        }

        public virtual void SetChillerPumpOn(bool value)
        {
            string sValueSet = value.ToString().ToLower();

            string cmd = "SET\t0\t130" + "\t" + sValueSet;

            string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // This uses the same "1"-equals-requested check as the other on/off setters: any reply
            // other than "1" counts as off.
            bool resultOk = ((response == "1") == value);  // A little fugly, but

            if (!resultOk)
            {
                _logger.Warn($"SET: value of  ChillerPumpOn={value} was rejected by the controller and stayed as result={response}");

                // A mismatch is raised as SonoLabAcousticSetValueFailedException, so a pump that
                // stays off after SET true surfaces as an exception rather than a log line only.
                throw new SonoLabAcousticSetValueFailedException("Controller rejected SET command value");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands) _logger.Info($"SET ChillerPumpOn: [130] cmd={cmd}, result={response}");
        }

        public virtual bool GetChillerPumpOn()
        {
            bool returnValue = false;

            const string cmd = "GET\t0\t130";

            try
            {

                string responseString = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands) _logger.Info($"GET ChillerPumpOn: [130] cmd={cmd}, result={responseString}");

                // Any text other than exactly "0" is reported as the pump being on.
                returnValue = (responseString != "0");

            }
            catch (SonoLabAcousticException ex)
            {
                //Don't knock this...  it will get caught further down the food chain...
                throw;

            }
            catch (FormatException ex)
            {
                string sErr = "Error parsing reply from board";
                _logger.Error(sErr, ex);

                throw new SonoLabAcousticException(sErr, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };             
            }
            
            return returnValue;
        }

        public virtual void SetChillerClearAlarms(bool value)
        {
            // The flag is sent as "true" or "false", following the same encoding as the other bool
            // setters.
            string sValueSet = value.ToString().ToLower();

            string cmd = "SET\t0\t209" + "\t" + sValueSet;

            // The reply is kept only for the debug log. No echo check is made and nothing is
            // thrown, so the call completes whenever the exchange itself returns.
            string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands) _logger.Info($"SET ChillerClearAlarms: [209] cmd={cmd}, result={response}");
        }

        public virtual bool GetChillerClearAlarms()
        {
            bool returnValue = false;

            const string cmd = "GET\t0\t209";

            try
            {

                string responseString = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands) _logger.Info($"GET ChillerClearAlarms: [209] cmd={cmd}, result={responseString}");

                // The stored flag is read back with the same rule as the other bool getters: only
                // "0" means false.
                returnValue = (responseString != "0");

            }
            catch (SonoLabAcousticException ex)
            {
                //Don't knock this...  it will get caught further down the food chain...
                throw;

            }
            catch (FormatException ex)
            {
                string sErr = "Error parsing reply from board";
                _logger.Error(sErr, ex);

                throw new SonoLabAcousticException(sErr, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };             
            }
            
            return returnValue;
        }

        public virtual void SetChillerReset(bool value)
        {
            string sValueSet = value.ToString().ToLower();

            string cmd = "SET\t0\t131" + "\t" + sValueSet;

            // As with clearing alarms, the reply is not compared with the requested value. A
            // refused reset is visible only in the debug log when
            // Taldarix_DebugInstrumentSetCommands is on.
            string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands) _logger.Info($"SET ChillerReset: [131] cmd={cmd}, result={response}");
        }

        public virtual bool GetChillerReset()
        {
            bool returnValue = false;

            const string cmd = "GET\t0\t131";

            try
            {

                string responseString = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands) _logger.Info($"GET ChillerReset: [131] cmd={cmd}, result={responseString}");

                // Any reply other than "0" reads as true, so this reports whatever the controller
                // currently holds for id 131.
                returnValue = (responseString != "0");

            }
            catch (SonoLabAcousticException ex)
            {
                //Don't knock this...  it will get caught further down the food chain...
                throw;

            }
            catch (FormatException ex)
            {
                string sErr = "Error parsing reply from board";
                _logger.Error(sErr, ex);

                throw new SonoLabAcousticException(sErr, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };             
            }
            
            return returnValue;
        }

        public virtual void SetSpeedSetpointPump1(float value)
        {
            // The pump speed is sent in invariant form with lowercase letters, for example 1500.5
            // as "1500.5".
            string sValueSet = value.ToString(CultureInfo.InvariantCulture).ToLower();

            string cmd = "SET\t0\t77" + "\t" + sValueSet;

            string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // Speeds are compared after rounding to two decimals. 1500.504 and an echo of "1500.5"
            // match, while an echo of "1500" would be logged as a rejection without throwing.
            double existing = Math.Round(float.Parse(response, CultureInfo.InvariantCulture), 2);
            if (existing != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  SpeedSetpointPump1={value} was rejected by the controller and stayed as result={response}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands) _logger.Info($"SET SpeedSetpointPump1: [77] cmd={cmd}, result={response}");
        }

        public virtual float GetSpeedSetpointPump1()
        {
            float returnValue = (float)0.0;

            const string cmd = "GET\t0\t77";

            try
            {

                string responseString = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands) _logger.Info($"GET SpeedSetpointPump1: [77] cmd={cmd}, result={responseString}");

                //Patch for inf responses from the controller
                if (responseString.Contains("inf"))
                {
                    // A reply containing inf is read as positive infinity, not as a parse error.
                    responseString = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                // Any reply text that is not a number ends in the FormatException handler below.
                returnValue = float.Parse(responseString, CultureInfo.InvariantCulture);

            }
            catch (SonoLabAcousticException ex)
            {
                //Don't knock this...  it will get caught further down the food chain...
                throw;

            }
            catch (FormatException ex)
            {
                string sErr = "Error parsing reply from board";
                _logger.Error(sErr, ex);

                throw new SonoLabAcousticException(sErr, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };             
            }
            
            return returnValue;
        }

        public virtual void SetTurnOnPump1(bool value)
        {
            string sValueSet = value.ToString().ToLower();

            string cmd = "SET\t0\t78" + "\t" + sValueSet;

            string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // True passes only with a reply of exactly "1". False passes with any reply other than
            // "1".
            bool resultOk = ((response == "1") == value);  // A little fugly, but

            if (!resultOk)
            {
                _logger.Warn($"SET: value of  TurnOnPump1={value} was rejected by the controller and stayed as result={response}");

                // A rejected pump state throws after the warning, so callers that switch pumps
                // must be ready for SonoLabAcousticSetValueFailedException.
                throw new SonoLabAcousticSetValueFailedException("Controller rejected SET command value");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands) _logger.Info($"SET TurnOnPump1: [78] cmd={cmd}, result={response}");
        }

        public virtual bool GetTurnOnPump1()
        {
            bool returnValue = false;

            const string cmd = "GET\t0\t78";

            try
            {

                string responseString = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands) _logger.Info($"GET TurnOnPump1: [78] cmd={cmd}, result={responseString}");

                // "0" is the only reply reported as off. Anything else, including an empty reply,
                // is reported as on.
                returnValue = (responseString != "0");

            }
            catch (SonoLabAcousticException ex)
            {
                //Don't knock this...  it will get caught further down the food chain...
                throw;

            }
            catch (FormatException ex)
            {
                string sErr = "Error parsing reply from board";
                _logger.Error(sErr, ex);

                throw new SonoLabAcousticException(sErr, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };             
            }
            
            return returnValue;
        }

        public virtual void SetOverrideRawDacPump1(int value)
        {
            // This value is signed, unlike the uint setters, so negative numbers are sent with a
            // leading minus sign.
            string sValueSet = value.ToString().ToLower();

            string cmd = "SET\t0\t205" + "\t" + sValueSet;

            string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // int.Parse accepts a signed echo, so a request of -1 and a reply of "-1" match. A
            // non-numeric reply throws FormatException to the caller, and one outside the int
            // range throws OverflowException.
            if (int.Parse(response) != value)
            {
                _logger.Warn($"SET: value of  OverrideRawDacPump1={value} was rejected by the controller and stayed as result={response}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands) _logger.Info($"SET OverrideRawDacPump1: [205] cmd={cmd}, result={response}");
        }

        public virtual int GetOverrideRawDacPump1()
        {
            int returnValue = -1;

            const string cmd = "GET\t0\t205";

            try
            {

                string responseString = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands) _logger.Info($"GET OverrideRawDacPump1: [205] cmd={cmd}, result={responseString}");

                // A reply like "-1" parses to -1. A reply beyond the int range raises
                // OverflowException, which neither catch wraps.
                returnValue = int.Parse(responseString);

            }
            catch (SonoLabAcousticException ex)
            {
                //Don't knock this...  it will get caught further down the food chain...
                throw;

            }
            catch (FormatException ex)
            {
                string sErr = "Error parsing reply from board";
                _logger.Error(sErr, ex);

                throw new SonoLabAcousticException(sErr, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };             
            }
            
            return returnValue;
        }

        public virtual void SetSpeedSetpointPump2(float value)
        {
            string sValueSet = value.ToString(CultureInfo.InvariantCulture).ToLower();

            string cmd = "SET\t0\t79" + "\t" + sValueSet;

            string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // The two-decimal comparison is the same as for pump 1: rounding hides float noise,
            // and only a difference at or above the second decimal logs a warning.
            double existing = Math.Round(float.Parse(response, CultureInfo.InvariantCulture), 2);
            if (existing != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  SpeedSetpointPump2={value} was rejected by the controller and stayed as result={response}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands) _logger.Info($"SET SpeedSetpointPump2: [79] cmd={cmd}, result={response}");
        }

        public virtual float GetSpeedSetpointPump2()
        {
            float returnValue = (float)0.0;

            const string cmd = "GET\t0\t79";

            try
            {

                string responseString = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands) _logger.Info($"GET SpeedSetpointPump2: [79] cmd={cmd}, result={responseString}");

                //Patch for inf responses from the controller
                if (responseString.Contains("inf"))
                {
                    // Any reply containing inf becomes positive infinity before it is parsed.
                    responseString = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                returnValue = float.Parse(responseString, CultureInfo.InvariantCulture);

            }
            catch (SonoLabAcousticException ex)
            {
                //Don't knock this...  it will get caught further down the food chain...
                throw;

            }
            catch (FormatException ex)
            {
                string sErr = "Error parsing reply from board";
                _logger.Error(sErr, ex);

                throw new SonoLabAcousticException(sErr, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };             
            }
            
            return returnValue;
        }

        public virtual void SetTurnOnPump2(bool value)
        {
            string sValueSet = value.ToString().ToLower();

            string cmd = "SET\t0\t80" + "\t" + sValueSet;

            string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // The same echo rule applies as for pump 1: the result is correct only when "reply is
            // 1" equals the requested state.
            bool resultOk = ((response == "1") == value);  // A little fugly, but

            if (!resultOk)
            {
                _logger.Warn($"SET: value of  TurnOnPump2={value} was rejected by the controller and stayed as result={response}");

                // A rejected state throws SonoLabAcousticSetValueFailedException, so the debug
                // Info line is not written.
                throw new SonoLabAcousticSetValueFailedException("Controller rejected SET command value");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands) _logger.Info($"SET TurnOnPump2: [80] cmd={cmd}, result={response}");
        }

        public virtual bool GetTurnOnPump2()
        {
            bool returnValue = false;

            const string cmd = "GET\t0\t80";

            try
            {

                string responseString = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands) _logger.Info($"GET TurnOnPump2: [80] cmd={cmd}, result={responseString}");

                // Any text other than "0" reports pump 2 as on.
                returnValue = (responseString != "0");

            }
            catch (SonoLabAcousticException ex)
            {
                //Don't knock this...  it will get caught further down the food chain...
                throw;

            }
            catch (FormatException ex)
            {
                string sErr = "Error parsing reply from board";
                _logger.Error(sErr, ex);

                throw new SonoLabAcousticException(sErr, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };             
            }
            
            return returnValue;
        }

        public virtual void SetOverrideRawDacPump2(int value)
        {
            string sValueSet = value.ToString().ToLower();

            string cmd = "SET\t0\t206" + "\t" + sValueSet;

            string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // The signed echo check works as for pump 1's override. A mismatch such as requesting
            // 2048 and getting "0" back only logs a warning.
            if (int.Parse(response) != value)
            {
                _logger.Warn($"SET: value of  OverrideRawDacPump2={value} was rejected by the controller and stayed as result={response}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands) _logger.Info($"SET OverrideRawDacPump2: [206] cmd={cmd}, result={response}");
        }

        public virtual int GetOverrideRawDacPump2()
        {
            int returnValue = -1;

            const string cmd = "GET\t0\t206";

            try
            {

                string responseString = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands) _logger.Info($"GET OverrideRawDacPump2: [206] cmd={cmd}, result={responseString}");

                // A signed parse follows, with the same outcomes as pump 1: a format error is
                // wrapped, and an overflow reaches the caller unwrapped.
                returnValue = int.Parse(responseString);

            }
            catch (SonoLabAcousticException ex)
            {
                //Don't knock this...  it will get caught further down the food chain...
                throw;

            }
            catch (FormatException ex)
            {
                string sErr = "Error parsing reply from board";
                _logger.Error(sErr, ex);

                throw new SonoLabAcousticException(sErr, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };             
            }
            
            return returnValue;
        }

        public virtual void SetSupplyValve(bool value)
        {
            string sValueSet = value.ToString().ToLower();

            string cmd = "SET\t0\t81" + "\t" + sValueSet;

            string response = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // The valve counts as confirmed only when the truth of "reply is 1" equals the
            // requested state. Requesting closed (false) accepts any reply other than "1".
            bool resultOk = ((response == "1") == value);  // A little fugly, but

            if (!resultOk)
            {
                _logger.Warn($"SET: value of  SupplyValve={value} was rejected by the controller and stayed as result={response}");

                // A valve that does not take the requested state throws
                // SonoLabAcousticSetValueFailedException after the warning is logged.
                throw new SonoLabAcousticSetValueFailedException("Controller rejected SET command value");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands) _logger.Info($"SET SupplyValve: [81] cmd={cmd}, result={response}");
        }

        public virtual bool GetSupplyValve()
        {
            bool returnValue = false;

            const string cmd = "GET\t0\t81";

            try
            {

                string responseString = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands) _logger.Info($"GET SupplyValve: [81] cmd={cmd}, result={responseString}");

                // The valve reads as open for any reply other than exactly "0".
                returnValue = (responseString != "0");

            }
            catch (SonoLabAcousticException ex)
            {
                //Don't knock this...  it will get caught further down the food chain...
                throw;

            }
            catch (FormatException ex)
            {
                // The wrapping matches every other getter here: the error is logged, then rethrown
                // with ReplyError and InstrumentReplyFormatError and the original exception kept
                // as inner exception.
                string sErr = "Error parsing reply from board";
                _logger.Error(sErr, ex);

                throw new SonoLabAcousticException(sErr, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };             
            }
            
            return returnValue;
        }
    }
}
