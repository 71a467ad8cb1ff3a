/*
 * Reads and writes run-treatment, RF watchdog and chiller water-level parameters on the acoustic
 * controller, each as one text exchange through _acoustic230Comm.SendReceiveCommandWithRetry.
 * Requests are tab-separated: "GET\t0\t<id>" for reads and "SET\t<n>\t<id>\t<value>" for writes,
 * where n is 0 except in the run treatment command, which carries the _cidRunTreatment counter.
 * Getters return the reply raw or parse it as UInt32, float or bool, and turn a FormatException
 * into a SonoLabAcousticException marked as a reply format error. Most setters parse the
 * controller's echo and compare it with the requested value, logging a warning on mismatch; only
 * SetWaterLevelMonitorOn throws when they differ. Info logging of every exchange happens only when
 * the InstrumentConfiguration debug flags for GET or SET commands are on.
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
    #region Instance Methods
        /// <summary>
        /// Sets the run treatment.
        /// </summary>
        public virtual void SetRunTreatment(string value)
        {
            // The second field is the current _cidRunTreatment, read before the increment below,
            // so the first call sends whatever value the field starts with. String.ToString
            // returns the same text, so a null value throws NullReferenceException here, before
            // the counter moves or anything is sent. ToLower uses the current culture, so "Start"
            // goes out as "start".
            var cmd = "SET\t" + _cidRunTreatment + "\t22\t" + value.ToString().ToLower();


            // The counter moves before the send, so it advances even when
            // SendReceiveCommandWithRetry throws. Any retries inside that call reuse the string
            // already built and therefore the same number. With the counter at 5, this call sends
            // "SET\t5\t22\t..." and leaves 6 for the next call.
            _cidRunTreatment++;

            // The reply is neither parsed nor compared with value here; it only appears in the
            // debug log below.
            var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // Set-command logging depends on this configuration flag alone; nothing else is logged
            // on the success path.
            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET RunTreatment: [22] cmd={cmd}, result={result}");
            }
        }

        /// <summary>
        /// Gets the run treatment.
        /// </summary>
        public virtual string GetRunTreatment()
        {
            var result = String.Empty;

            // Reads parameter 22, the id the setter above writes; a GET always carries 0 in the
            // second field rather than the counter.
            var cmd = "GET\t0\t22";

            try
            {
                // The reply is returned verbatim with no parsing, so the FormatException handler
                // below can only run if the comm call itself throws one.
                var stringResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET RunTreatment: [22] cmd={cmd}, result={stringResult}");
                }

                result = stringResult;
            }
            catch (SonoLabAcousticException)
            {
                // The bare throw passes an acoustic exception out with its original stack trace
                // and error codes, ahead of the wrapping done for format errors.
                throw;
            }
            catch (FormatException fi)
            {
                // The format error is logged, then wrapped with the original as inner exception
                // and tagged ReplyError and InstrumentReplyFormatError, so callers can handle it
                // like any other controller fault.
                var strErr = "Error parsing reply from board";
                _logger.Error(strErr, fi);

                throw new SonoLabAcousticException(strErr, fi)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }

            return result;
        }

        /// <summary>
        /// Reads parameter 227 and returns it as a float, with special handling for infinite
        /// replies.
        /// </summary>
        public virtual float GetActualAcousticFrequency()
        {
            var result = (float) 0;

            // The id is fixed in the string; no counter is used for reads.
            var cmd = "GET\t0\t227";

            try
            {
                var stringResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(
                        $"GET ActualAcousticFrequency: [227] cmd={cmd}, result={stringResult}");
                }

                // Handle "+inf" coming back from controller.
                if (stringResult.Contains("inf"))
                {
                    // Contains is an ordinal, case-sensitive substring test, so "+inf", "inf" and
                    // also "-inf" all become positive infinity, while "INF" does not match. The
                    // replacement is the invariant infinity symbol, which Single.Parse with the
                    // same culture reads back.
                    stringResult = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                // InvariantCulture fixes '.' as the decimal separator whatever the machine's
                // locale, so a reply of "52.5" yields 52.5f.
                result = Single.Parse(stringResult, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fi)
            {
                var strErr = "Error parsing reply from board";
                _logger.Error(strErr, fi);

                throw new SonoLabAcousticException(strErr, fi)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }

            return result;
        }

        /// <summary>
        /// Reads parameter 273 as a float, with the same infinity substitution and invariant
        /// parsing as the frequency read.
        /// </summary>
        public virtual float GetActualDutyFactor()
        {
            var result = (float) 0;

            var cmd = "GET\t0\t273";

            try
            {
                var stringResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(
                        $"GET ActualDutyFactor: [273] cmd={cmd}, result={stringResult}");
                }

                // Handle "+inf" coming back from controller.
                if (stringResult.Contains("inf"))
                {
                    stringResult = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                // A reply of "0.35" yields 0.35f; an empty reply makes Single.Parse throw
                // FormatException, which the handler below wraps as a reply format error.
                result = Single.Parse(stringResult, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fi)
            {
                var strErr = "Error parsing reply from board";
                _logger.Error(strErr, fi);

                throw new SonoLabAcousticException(strErr, fi)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }

            return result;
        }

        /// <summary>
        /// Reads parameter 263 as an unsigned integer; integer replies get no "inf" substitution.
        /// </summary>
        public virtual UInt32 GetActualRawVadjLastSentToDac()
        {
            var result = (UInt32) 0;

            var cmd = "GET\t0\t263";

            try
            {
                var stringResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(
                        $"GET ActualRawVadjLastSentToDac: [263] cmd={cmd}, result={stringResult}");
                }

                // A reply of "1024" gives 1024, and "12.5" or "abc" gives a FormatException that
                // is wrapped below. "-1" or anything above 4294967295 raises OverflowException
                // instead, which this method does not catch, so it reaches the caller unwrapped.
                result = UInt32.Parse(stringResult);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fi)
            {
                var strErr = "Error parsing reply from board";
                _logger.Error(strErr, fi);

                throw new SonoLabAcousticException(strErr, fi)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }

            return result;
        }

        /// <summary>
        /// Reads parameter 210 as UInt32; the read leaves the _cidRunTreatment field untouched.
        /// </summary>
        public virtual UInt32 GetRunTreatmentCid()
        {
            var result = (UInt32) 0;

            var cmd = "GET\t0\t210";

            try
            {
                var stringResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(
                        $"GET RunTreatmentCid: [210] cmd={cmd}, result={stringResult}");
                }

                // Parsing follows the same integer rules as the other UInt32 reads: digits only,
                // no sign, no decimal point.
                result = UInt32.Parse(stringResult);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fi)
            {
                var strErr = "Error parsing reply from board";
                _logger.Error(strErr, fi);

                throw new SonoLabAcousticException(strErr, fi)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }

            return result;
        }

        /// <summary>
        /// Reads parameter 183 and returns the whole UInt32; no individual bits are decoded here.
        /// </summary>
        public virtual UInt32 GetRunTreatmentFlags()
        {
            var result = (UInt32) 0;

            var cmd = "GET\t0\t183";

            try
            {
                var stringResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(
                        $"GET RunTreatmentFlags: [183] cmd={cmd}, result={stringResult}");
                }

                result = UInt32.Parse(stringResult);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fi)
            {
                var strErr = "Error parsing reply from board";
                _logger.Error(strErr, fi);

                throw new SonoLabAcousticException(strErr, fi)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }

            return result;
        }

        /// <summary>
        /// Reads parameter 23 as UInt32. Nothing clamps the result, so it is returned exactly as
        /// the controller reports it.
        /// </summary>
        public virtual UInt32 GetTreatmentProgressPct()
        {
            var result = (UInt32) 0;

            var cmd = "GET\t0\t23";

            try
            {
                var stringResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(
                        $"GET TreatmentProgressPct: [23] cmd={cmd}, result={stringResult}");
                }

                result = UInt32.Parse(stringResult);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fi)
            {
                var strErr = "Error parsing reply from board";
                _logger.Error(strErr, fi);

                throw new SonoLabAcousticException(strErr, fi)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }

            return result;
        }

        /// <summary>
        /// Reads parameter 312 as a float with invariant parsing and the infinity substitution.
        /// </summary>
        public virtual float GetTmtVadjInitExpectedVadj()
        {
            var result = (float) 0;

            var cmd = "GET\t0\t312";

            try
            {
                var stringResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(
                        $"GET TmtVadjInitExpectedVadj: [312] cmd={cmd}, result={stringResult}");
                }

                // Handle "+inf" coming back from controller.
                if (stringResult.Contains("inf"))
                {
                    stringResult = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                // The parsed float is returned as is; no scaling or range check is applied.
                result = Single.Parse(stringResult, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fi)
            {
                var strErr = "Error parsing reply from board";
                _logger.Error(strErr, fi);

                throw new SonoLabAcousticException(strErr, fi)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }

            return result;
        }

        /// <summary>
        /// Reads parameter 313 with exactly the same parsing as the expected-value read on
        /// parameter 312, so the two results are directly comparable.
        /// </summary>
        public virtual float GetTmtVadjInitMeasuredVadj()
        {
            var result = (float) 0;

            var cmd = "GET\t0\t313";

            try
            {
                var stringResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(
                        $"GET TmtVadjInitMeasuredVadj: [313] cmd={cmd}, result={stringResult}");
                }

                // Handle "+inf" coming back from controller.
                if (stringResult.Contains("inf"))
                {
                    stringResult = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                result = Single.Parse(stringResult, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fi)
            {
                var strErr = "Error parsing reply from board";
                _logger.Error(strErr, fi);

                throw new SonoLabAcousticException(strErr, fi)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }

            return result;
        }

        /// <summary>
        /// Reads parameter 314 as a UInt32 mask and returns it whole, leaving bit interpretation to
        /// the caller.
        /// </summary>
        public virtual UInt32 GetTmtVadjInitVoltMonLmtErrsMsk()
        {
            var result = (UInt32) 0;

            var cmd = "GET\t0\t314";

            try
            {
                var stringResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(
                        $"GET TmtVadjInitVoltMonLmtErrsMsk: [314] cmd={cmd}, result={stringResult}");
                }

                result = UInt32.Parse(stringResult);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fi)
            {
                var strErr = "Error parsing reply from board";
                _logger.Error(strErr, fi);

                throw new SonoLabAcousticException(strErr, fi)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }

            return result;
        }

        /// <summary>
        /// Gets slow rf watchdog trips during the last run treatment.
        /// </summary>
        public virtual UInt32 GetRfWatchdogTripsDuringTreatmentSlow()
        {
            var result = (UInt32)0;

            // Parameter 252. The slow, fast and none trip counts are three separate round trips,
            // so reading them one after another gives values taken at slightly different moments.
            var cmd = "GET\t0\t252";

            try
            {
                var stringResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET RfWatchdogTripsDuringTreatmentSlow: [252] cmd={cmd}, result={stringResult}");
                }

                // A count is a plain unsigned integer; a reply such as "3" returns 3.
                result = UInt32.Parse(stringResult);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fi)
            {
                var strErr = "Error parsing reply from board";
                _logger.Error(strErr, fi);

                throw new SonoLabAcousticException(strErr, fi)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }

            return result;
        }

        /// <summary>
        /// Gets fast rf watchdog trips during the last run treatment.
        /// </summary>
        public virtual UInt32 GetRfWatchdogTripsDuringTreatmentFast()
        {
            var result = (UInt32)0;

            // Parameter 253, parsed under the same integer rules as the slow trip count.
            var cmd = "GET\t0\t253";

            try
            {
                var stringResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET RfWatchdogTripsDuringTreatmentFast: [253] cmd={cmd}, result={stringResult}");
                }

                result = UInt32.Parse(stringResult);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fi)
            {
                var strErr = "Error parsing reply from board";
                _logger.Error(strErr, fi);

                throw new SonoLabAcousticException(strErr, fi)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }

            return result;
        }

        /// <summary>
        /// Gets rf watchdog trips during the last run treatment while no adaptive feedback was occurring ("none" trips).
        /// </summary>
        public virtual UInt32 GetRfWatchdogTripsDuringTreatmentNone()
        {
            var result = (UInt32)0;

            // Parameter 267, the third of the trip counters, read separately from the other two.
            var cmd = "GET\t0\t267";

            try
            {
                var stringResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET RfWatchdogTripsDuringTreatmentNone: [267] cmd={cmd}, result={stringResult}");
                }

                result = UInt32.Parse(stringResult);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fi)
            {
                var strErr = "Error parsing reply from board";
                _logger.Error(strErr, fi);

                throw new SonoLabAcousticException(strErr, fi)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }

            return result;
        }

        /// <summary>
        /// Gets rf watchdog report during the last run treatment.
        /// </summary>
        /// <remarks>
        /// This rf watchdog report is sent as a 516 byte long binary
        /// stream back to the controller, which formats it for as a human
        /// readable hex string.
        /// See also the protocol spec.
        /// </remarks>
        public virtual string GetRfWatchdogTripsDuringTreatmentList()
        {
            var result = "";

            // Parameter 254. The controller already renders the report as hex text, so the string
            // is returned without parsing and without any length check.
            var cmd = "GET\t0\t254";

            try
            {
                var stringResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET RfWatchdogTripsDuringTreatmentList: [254] cmd={cmd}, result={stringResult}");
                }

                // Because the reply is never parsed, the FormatException handler below applies
                // only to exceptions thrown by the comm call.
                result = stringResult;
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fi)
            {
                var strErr = "Error parsing reply from board";
                _logger.Error(strErr, fi);

                throw new SonoLabAcousticException(strErr, fi)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }

            return result;
        }

        /// <summary>
        /// Sets the RF watchdog timeout value.
        /// </summary>
        public virtual void SetRfWatchdogTime(UInt32 value)
        {
            // A UInt32 formats as digits only, so ToLower changes nothing; 500 is sent as
            // "SET\t0\t24\t500".
            var cmd = "SET\t0\t24\t" + value.ToString().ToLower();

            // The controller answers a SET with the value it now holds, which is checked below.
            var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // This parse is outside any try block, so a non-numeric echo throws FormatException to
            // the caller directly instead of the wrapped SonoLabAcousticException the getters
            // produce.
            var returnedValue = UInt32.Parse(result);
            // Requesting 500 and getting "250" back logs a warning and the method still returns
            // normally; the caller is not told through an exception.
            if (returnedValue != value)
            {
                _logger.Warn($"SET: value of  RfWatchdogTime={value} was rejected by the controller and stayed as result={result}");
            }
            else
            {
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info($"SET RfWatchdogTime: [24] cmd={cmd}, result={result}");
                }
            }
        }

        /// <summary>
        /// Gets the RF watchdog timeout value.
        /// </summary>
        public virtual UInt32 GetRfWatchdogTime()
        {
            var result = (UInt32)0;

            // Parameter 24 is the id the setter writes, so this read shows the value the
            // controller actually kept after a setter warning.
            var cmd = "GET\t0\t24";

            try
            {
                var stringResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET RfWatchdogTime: [24] cmd={cmd}, result={stringResult}");
                }

                result = UInt32.Parse(stringResult);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fi)
            {
                var strErr = "Error parsing reply from board";
                _logger.Error(strErr, fi);

                throw new SonoLabAcousticException(strErr, fi)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }

            return result;
        }

        /// <summary>
        /// Sets whether to clear the RF watchdog after the controller determines an RF trip has occurred.
        /// (Clearing is done internally without client intervention.)
        /// </summary>
        public virtual void SetRfWatchdogClear(bool value)
        {
            // Boolean.ToString gives "True" or "False"; lowercased, true is sent as
            // "SET\t0\t133\ttrue", even though the getter receives "0" or "1".
            var cmd = "SET\t0\t133\t" + value.ToString().ToLower();

            // This command doesn't return a value, thus it doesn't make sense to check it (i.e. we don't check it)
            var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                // The unchecked reply is still logged so its content can be inspected when
                // debugging.
                _logger.Info($"SET RfWatchdogClear: [133] cmd={cmd}, result={result}");
            }
        }

        /// <summary>
        /// Gets whether to clear the RF watchdog after the controller determines an RF trip has occurred.
        /// (Clearing is done internally without client intervention.)
        /// </summary>
        public virtual bool GetRfWatchdogClear()
        {
            var result = false;

            var cmd = "GET\t0\t133";

            try
            {
                var stringResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET RfWatchdogClear: [133] cmd={cmd}, result={stringResult}");
                }

                // Any reply other than exactly "0" counts as true, including an empty string or
                // "0" with trailing whitespace; the comparison itself never throws.
                result = (stringResult != "0"); // value is "0"=false or "1"=true
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fi)
            {
                var strErr = "Error parsing reply from board";
                _logger.Error(strErr, fi);

                throw new SonoLabAcousticException(strErr, fi)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }

            return result;
        }

        /// <summary>
        /// Sets whether to or not to enable pump control loop (closed loop) or whether 
        /// to just run the pump open-loop. In other words, this is the ON/OFF switch of the 
        /// pump water level control loop. When turned OFF, the pump frequency and speed is just 
        /// kept the same as specified. When ON, the loop controls pump frequency and speed to 
        /// achieve the specified set point level in the water chiller. 
        /// </summary>
        public virtual void SetWaterLevelMonitorOn(bool value)
        {
            // The flag goes out as "true" or "false", but the echo below is compared as "1" or
            // "0".
            var cmd = "SET\t0\t137\t" + value.ToString().ToLower();

            var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // Only the exact string "1" maps to true, so an echo of "true" or " 1" reads as false.
            // Requesting true and receiving "1" passes, and requesting false and receiving "0"
            // passes too.
            var returnedValue = result == "1";
            if (returnedValue != value) // the controller returns an integer 1 (=true) or 0 (=false)
            {
                _logger.Warn($"SET: value of  WaterLevelMonitorOn={value} was rejected by the controller and stayed as result={result}");
                // Unlike the other setters here, a mismatch is fatal: the warning is logged and
                // then SonoLabAcousticSetValueFailedException is thrown, so callers must be ready
                // to handle it.
                throw new SonoLabAcousticSetValueFailedException("Controller rejected SET command value");
            }
            else
            {
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info($"SET WaterLevelMonitorOn: [137] cmd={cmd}, result={result}");
                }
            }
        }

        /// <summary>
        /// Gets whether to or not to enable pump water level control loop (closed loop) or whether 
        /// to just run the pump open-loop.
        /// </summary>
        public virtual bool GetWaterLevelMonitorOn()
        {
            var result = false;

            // Parameter 137, the id SetWaterLevelMonitorOn writes; the reply is turned into a bool
            // below.
            var cmd = "GET\t0\t137";

            try
            {
                var stringResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET WaterLevelMonitorOn: [137] cmd={cmd}, result={stringResult}");
                }

                // Same rule as the other boolean read: anything but "0" is true.
                result = (stringResult != "0"); // value is "0"=false or "1"=true
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fi)
            {
                var strErr = "Error parsing reply from board";
                _logger.Error(strErr, fi);

                throw new SonoLabAcousticException(strErr, fi)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }

            return result;
        }

        /// <summary>
        /// Sets the pump water level control mode (frequency control or speed control).
        /// </summary>
        public virtual void SetWaterLevelControlMode(UInt32 value)
        {
            // Parameter 97. Nothing here checks that value is a supported mode; the controller's
            // echo decides, and a differing echo only produces a warning.
            var cmd = "SET\t0\t97\t" + value.ToString().ToLower();

            var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            var returnedValue = UInt32.Parse(result);
            // Exact integer comparison; requesting 1 and getting "0" back logs the warning and
            // returns normally.
            if (returnedValue != value)
            {
                _logger.Warn($"SET: value of  WaterLevelControlMode={value} was rejected by the controller and stayed as result={result}");
            }
            else
            {
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info($"SET WaterLevelControlMode: [97] cmd={cmd}, result={result}");
                }
            }
        }

        /// <summary>
        /// Gets the pump water level control mode (frequency control or speed control).
        /// </summary>
        public virtual UInt32 GetWaterLevelControlMode()
        {
            var result = (UInt32)0;

            // Parameter 97, read as a plain integer mode number.
            var cmd = "GET\t0\t97";

            try
            {
                var stringResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET WaterLevelControlMode: [97] cmd={cmd}, result={stringResult}");
                }

                result = UInt32.Parse(stringResult);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fi)
            {
                var strErr = "Error parsing reply from board";
                _logger.Error(strErr, fi);

                throw new SonoLabAcousticException(strErr, fi)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }

            return result;
        }

        /// <summary>
        /// Sets the desired water level for the chiller (and the Cx130).
        /// </summary>
        public virtual void SetWaterLevelSetpoint(float value)
        {
            // InvariantCulture guarantees '.' as the decimal separator. ToLower only matters for
            // exponent or special forms: 1E-05 goes out as "1e-05" and NaN as "nan".
            var cmd = "SET\t0\t96\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();

            // The echo is parsed below outside any try block, so a non-numeric reply throws
            // FormatException to the caller.
            var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // .Net internal round/Parse precision issue require us to round before we compare!
            var returnedValue = Math.Round(Single.Parse(result, CultureInfo.InvariantCulture),2);
            // Both sides are rounded to two decimals as doubles (midpoint to even) before
            // comparing, so float-to-text-to-float drift is ignored. Requesting 3.456f with an
            // echo of "3.46" gives 3.46 on both sides and passes, while an echo of "3.4" gives 3.4
            // and triggers the warning.
            if (returnedValue != Math.Round(value,2))
            {
                _logger.Warn($"SET: value of  WaterLevelSetpoint={value} was rejected by the controller and stayed as result={result}");
            }
            else
            {
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info($"SET WaterLevelSetpoint: [96] cmd={cmd}, result={result}");
                }
            }
        }

        /// <summary>
        /// Gets the desired water level for the chiller (and the Cx130).
        /// </summary>
        public virtual float GetWaterLevelSetpoint()
        {
            var result = (float)0;

            // Parameter 96, the id the setpoint setter writes, parsed as an invariant float.
            var cmd = "GET\t0\t96";

            try
            {
                var stringResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET WaterLevelSetpoint: [96] cmd={cmd}, result={stringResult}");
                }

                // Handle "+inf" coming back from controller.
                if (stringResult.Contains("inf"))
                {
                    stringResult = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                result = Single.Parse(stringResult, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fi)
            {
                var strErr = "Error parsing reply from board";
                _logger.Error(strErr, fi);

                throw new SonoLabAcousticException(strErr, fi)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }

            return result;
        }

        /// <summary>
        /// Sets the maximum allowed deviation during the water level control loop.
        /// </summary>
        public virtual void SetWaterLevelDeviationMax(float value)
        {
            // Parameter 121, formatted with the same invariant, lowercased text as the setpoint.
            var cmd = "SET\t0\t121\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();

            var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // .Net internal round/Parse precision issue require us to round before we compare!
            var returnedValue = Math.Round(Single.Parse(result, CultureInfo.InvariantCulture),2);
            // The two-decimal tolerance hides differences under about half a hundredth: requesting
            // 0.251f with an echo of "0.249" rounds both sides to 0.25 and counts as accepted.
            if (returnedValue != Math.Round(value,2))
            {
                _logger.Warn($"SET: value of  WaterLevelDeviationMax={value} was rejected by the controller and stayed as result={result}");
            }
            else
            {
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info($"SET WaterLevelDeviationMax: [121] cmd={cmd}, result={result}");
                }
            }
        }

        /// <summary>
        /// Gets the maximum allowed deviation during the water level control loop.
        /// </summary>
        public virtual float GetWaterLevelDeviationMax()
        {
            // Set default to 0.5 in the event of a parsing error. This should make the upper chiller level
            // always report a limit warning.
            var result = 0.5f;

            // Parameter 121, the id SetWaterLevelDeviationMax writes.
            var cmd = "GET\t0\t121";

            try
            {
                var stringResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET WaterLevelDeviationMax: [121] cmd={cmd}, result={stringResult}");
                }

                // Handle "+inf" coming back from controller.
                if (stringResult.Contains("inf"))
                {
                    stringResult = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                // Reached only after a reply has arrived and any "inf" text has been replaced; a
                // parse failure leaves through the handler below.
                result = Single.Parse(stringResult, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fi)
            {
                var strErr = "Error parsing reply from board";
                _logger.Error(strErr, fi);

                throw new SonoLabAcousticException(strErr, fi)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }

            return result;
        }

        /// <summary>
        /// Sets the offset between chiller water level set point and actual level to use, as that level is 
        /// being reached during filling phase.
        /// </summary>
        public virtual void SetWaterLevelTargetOffsetFilling(float value)
        {
            // Parameter 156. Negative offsets keep their leading '-' in invariant formatting, so
            // -0.2f is sent as "-0.2".
            var cmd = "SET\t0\t156\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();

            var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // .Net internal round/Parse precision issue require us to round before we compare!
            var returnedValue = Math.Round(Single.Parse(result, CultureInfo.InvariantCulture),2);
            // Same two-decimal comparison as the other float setters; a negative echo such as
            // "-0.20" matches a request of -0.2f.
            if (returnedValue != Math.Round(value,2))
            {
                _logger.Warn($"SET: value of  WaterLevelTargetOffsetFilling={value} was rejected by the controller and stayed as result={result}");
            }
            else
            {
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info($"SET WaterLevelTargetOffsetFilling: [156] cmd={cmd}, result={result}");
                }
            }
        }

        /// <summary>
        /// Gets the offset between chiller water level set point and actual level to use, as that level is 
        /// being reached during filling phase.
        /// </summary>
        public virtual float GetWaterLevelTargetOffsetFilling()
        {
            // set default water level lower limit to make sure it will be the one that reports error in case of
            // parsing error.
            var result = -0.2f;

            // Parameter 156, the filling offset the setter above writes.
            var cmd = "GET\t0\t156";

            try
            {
                var stringResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET WaterLevelTargetOffsetFilling: [156] cmd={cmd}, result={stringResult}");
                }

                // Handle "+inf" coming back from controller.
                if (stringResult.Contains("inf"))
                {
                    // Since the substring test also catches "-inf", a negative infinite offset
                    // comes back here as positive infinity.
                    stringResult = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                result = Single.Parse(stringResult, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fi)
            {
                var strErr = "Error parsing reply from board";
                _logger.Error(strErr, fi);

                throw new SonoLabAcousticException(strErr, fi)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }

            return result;
        }

        /// <summary>
        /// Sets the offset between chiller water level set point and actual level to use, as that level is 
        /// being reached during emptying phase.
        /// </summary>
        public virtual void SetWaterLevelTargetOffsetEmptying(float value)
        {
            // Parameter 157, formatted like the filling offset.
            var cmd = "SET\t0\t157\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();

            var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // .Net internal round/Parse precision issue require us to round before we compare!
            var returnedValue = Math.Round(Single.Parse(result, CultureInfo.InvariantCulture),2);
            // Requesting 0.2f with an echo of "0.2" passes, while an echo of "0.25" differs after
            // rounding and is logged as rejected.
            if (returnedValue != Math.Round(value,2))
            {
                _logger.Warn($"SET: value of  WaterLevelTargetOffsetEmptying={value} was rejected by the controller and stayed as result={result}");
            }
            else
            {
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info($"SET WaterLevelTargetOffsetEmptying: [157] cmd={cmd}, result={result}");
                }
            }
        }

        /// <summary>
        /// Gets the offset between chiller water level set point and actual level to use, as that level is 
        /// being reached during emptying phase.
        /// </summary>
        public virtual float GetWaterLevelTargetOffsetEmptying()
        {
            // set default water level upper limit to make sure it will be the one that reports error in case of
            // parsing error.
            var result = 0.2f;

            // Parameter 157, the emptying offset the setter above writes.
            var cmd = "GET\t0\t157";

            try
            {
                var stringResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET WaterLevelTargetOffsetEmptying: [157] cmd={cmd}, result={stringResult}");
                }

                // Handle "+inf" coming back from controller.
                if (stringResult.Contains("inf"))
                {
                    stringResult = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                result = Single.Parse(stringResult, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fi)
            {
                var strErr = "Error parsing reply from board";
                _logger.Error(strErr, fi);

                throw new SonoLabAcousticException(strErr, fi)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }

            return result;
        }

        /// <summary>
        /// Sets the water evacuation level threshold.
        /// </summary>
        public virtual void SetWaterLevelDrainEvacLevelThreshold(float value)
        {
            // Parameter 224, the threshold read back by GetWaterLevelDrainEvacLevelThreshold.
            var cmd = "SET\t0\t224\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();

            var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // .Net internal round/Parse precision issue require us to round before we compare!
            var returnedValue = Math.Round(Single.Parse(result, CultureInfo.InvariantCulture),2);
            // Compared at two decimals, so requesting 2.0f with an echo of "2.000" passes.
            if (returnedValue != Math.Round(value,2))
            {
                _logger.Warn($"SET: value of  WaterLevelDrainEvacLevelThreshold={value} was rejected by the controller and stayed as result={result}");
            }
            else
            {
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info($"SET WaterLevelDrainEvacLevelThreshold: [224] cmd={cmd}, result={result}");
                }
            }
        }

        /// <summary>
        /// Gets the water evacuation level threshold.
        /// </summary>
        public virtual float GetWaterLevelDrainEvacLevelThreshold()
        {
            var result = (float)2.0; // the default as specified in protocol spec.

            // Parameter 224. A successful reply always replaces the initial value, and a parse
            // failure throws rather than returning it.
            var cmd = "GET\t0\t224";

            try
            {
                var stringResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET WaterLevelDrainEvacLevelThreshold: [224] cmd={cmd}, result={stringResult}");
                }

                // Handle "+inf" coming back from controller.
                if (stringResult.Contains("inf"))
                {
                    stringResult = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                result = Single.Parse(stringResult, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException fi)
            {
                var strErr = "Error parsing reply from board";
                _logger.Error(strErr, fi);

                throw new SonoLabAcousticException(strErr, fi)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }

            return result;
        }

        /// <summary>
        /// Sets the water evacuation evacuation time.
        /// </summary>
        public virtual void SetWaterLevelDrainEvacEvacuationTime(UInt32 value)
        {
            // Parameter 225, sent as plain digits such as "SET\t0\t225\t30" for 30.
            var cmd = "SET\t0\t225\t" + value.ToString().ToLower();

            var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            var returnedValue = UInt32.Parse(result);
            // An exact integer comparison with no tolerance, unlike the float setters; an echo
            // that does not parse as UInt32 throws before this check.
            if (returnedValue != value)
            {
                _logger.Warn($"SET: value of  WaterLevelDrainEvacEvacuationTime={value} was rejected by the controller and stayed as result={result}");
            }
            else
            {
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info($"SET WaterLevelDrainEvacEvacuationTime: [225] cmd={cmd}, result={result}");
                }
            }
        }
        #endregion
    }
}
