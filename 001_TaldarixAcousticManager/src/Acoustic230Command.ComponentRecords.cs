/*
 * Reads and writes the controller's component records: model and serial numbers, install dates,
 * on-time counters and valve counts for two pumps, the transducer, the UV lamp, the water filter
 * and the supply, waste and bypass valves. Each record has a setter and, except the bypass valve,
 * a getter, each of which builds a tab-separated SET or GET line with a fixed numeric id and sends
 * it through _acoustic230Comm.SendReceiveCommandWithRetry. String records pass the reply through
 * untouched, while uint records parse it with UInt32.Parse, and uint setters compare the echoed
 * value with what was sent. Getters turn a FormatException into a SonoLabAcousticException flagged
 * as a reply format error, and let a SonoLabAcousticException from the link pass unchanged. The
 * methods keep no state of their own between calls; they share only the comm link, the logger and
 * the two debug flags in InstrumentConfiguration.
 */
using System;
using System.Linq;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace Taldarix.AcousticManager
{
    public partial class Acoustic230Command : IAcoustic230Command
    {
        /// <summary>
        /// Writes the pump 1 model number as free text. The reply is not checked against the value
        /// sent; it is only written to the debug log, so a rejected value goes unnoticed here. A
        /// null value throws NullReferenceException at ToString before anything is sent.
        /// </summary>
        public virtual void SetModelNumberPump1(string value)
        {
            // The command is three tab-separated fields plus the value. For value "AB12" this
            // sends "SET\t0\t164\tAB12". A tab inside the value would add another field to the
            // line.
            string cmd = "SET\t0\t164\t" + value.ToString();
            // Any exception from the send, including a SonoLabAcousticException, goes straight to
            // the caller, since setters have no try block.
            string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // Logging depends only on this flag; with it off, a successful string set leaves no
            // trace in the log.
            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                // The id 164 in this message is a separate literal from the one in cmd, so a
                // change to the id has to be made in both places.
                _logger.Info(string.Format("SET ModelNumberPump1: [{0}] cmd={1}, result={2}", 164, cmd, strResult));
            }
        }
        /// <summary>
        /// Reads the pump 1 model number and returns the controller's reply text exactly as
        /// received, with no trimming or parsing.
        /// </summary>
        public virtual string GetModelNumberPump1()
        {
            // This default is returned only if the try block completes. Every exception is either
            // rethrown or wrapped, so an empty string here means the controller really sent an
            // empty reply.
            string result = "";
            string cmd = "GET\t0\t164";
            try
            {
                // The GET form carries no value field, for example "GET\t0\t164".
                string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);


                // Get logging has its own flag, separate from the one for set commands, so reads
                // and writes can be traced on their own.
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET ModelNumberPump1: [{0}] cmd={1}, result={2}", 164, cmd, strResult));
                }

                // Nothing here can raise FormatException, so the handler below can only catch one
                // thrown from inside the send call.
                result = strResult;
            }
            catch (SonoLabAcousticException)
            {
                // A bare throw rethrows the original exception with its stack trace, so errors
                // from the comm layer keep their own error type and are not wrapped again.
                throw;
            }
            catch (FormatException ex)
            {
                // Both the error log and the new exception carry this message, and the original
                // exception is kept as the inner exception.
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, ex);
                // The wrapper tags the failure as a reply error of type
                // InstrumentReplyFormatError, so callers can tell a malformed reply apart from a
                // link failure by these two properties.
                throw new SonoLabAcousticException(errorMessage, ex)
                        { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return result;
        }


        /// <summary>
        /// Writes the pump 1 serial number under id 165. As with the other string setters, the
        /// reply is only logged and is not compared with the value.
        /// </summary>
        public virtual void SetSerialNumberPump1(string value)
        {
            string cmd = "SET\t0\t165\t" + value.ToString();
            string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET SerialNumberPump1: [{0}] cmd={1}, result={2}", 165, cmd, strResult));
            }
        }
        /// <summary>
        /// Returns the pump 1 serial number text from id 165 without parsing, so callers get
        /// whatever characters the controller sends.
        /// </summary>
        public virtual string GetSerialNumberPump1()
        {
            string result = "";
            string cmd = "GET\t0\t165";
            try
            {
                string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);


                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET SerialNumberPump1: [{0}] cmd={1}, result={2}", 165, cmd, strResult));
                }

                result = strResult;
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, ex);
                throw new SonoLabAcousticException(errorMessage, ex)
                        { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return result;
        }


        /// <summary>
        /// Sends the pump 1 install date under id 166 as a plain string. No date parsing or format
        /// check happens here; the caller's text goes out exactly as given.
        /// </summary>
        public virtual void SetInstallDatePump1(string value)
        {
            string cmd = "SET\t0\t166\t" + value.ToString();
            string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET InstallDatePump1: [{0}] cmd={1}, result={2}", 166, cmd, strResult));
            }
        }
        /// <summary>
        /// Returns the pump 1 install date as raw reply text. It is not turned into a DateTime, so
        /// callers must parse it themselves in whatever format was stored.
        /// </summary>
        public virtual string GetInstallDatePump1()
        {
            string result = "";
            string cmd = "GET\t0\t166";
            try
            {
                string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);


                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET InstallDatePump1: [{0}] cmd={1}, result={2}", 166, cmd, strResult));
                }

                result = strResult;
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, ex);
                throw new SonoLabAcousticException(errorMessage, ex)
                        { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return result;
        }


        /// <summary>
        /// Writes the pump 1 on-time counter under id 151 and then reads the controller's echo to
        /// see whether it was accepted. A mismatch only logs a warning and the method returns
        /// normally, so callers cannot tell from the result that the write was refused.
        /// </summary>
        public virtual void SetOnTimePump1(uint value)
        {
            // ToLower has no effect on decimal digits, so value 3600 sends "SET\t0\t151\t3600".
            string cmd = "SET\t0\t151\t" + value.ToString().ToLower();
            string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // Check set value was set
            if (UInt32.Parse(strResult) != value)
            {
                // The echo differs from the sent value, for example sending 3600 and getting back
                // "3500". The warning records both values.
                _logger.Warn(string.Format("SET: value of  OnTimePump1={0} was rejected by the controller and stayed as result={1}", value, strResult));
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                // Because of the else-if, the debug line is written only when the value was
                // accepted. A rejected set produces the warning instead, even with the flag off.
                _logger.Info(string.Format("SET OnTimePump1: [{0}] cmd={1}, result={2}", 151, cmd, strResult));
            }
        }
        /// <summary>
        /// Reads the pump 1 on-time counter from id 151 as an unsigned 32-bit number.
        /// </summary>
        public virtual uint GetOnTimePump1()
        {
            // Returned only after a successful parse, so 0 here is a real counter value and not a
            // failure marker.
            uint result = 0;
            string cmd = "GET\t0\t151";
            try
            {
                string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);


                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET OnTimePump1: [{0}] cmd={1}, result={2}", 151, cmd, strResult));
                }

                // UInt32.Parse accepts only a plain number from 0 to 4294967295, and the reply
                // must fit that. Text such as "abc" raises FormatException, which is wrapped
                // below. A value such as "-1" or "4294967296" raises OverflowException, which no
                // handler here catches, so it reaches the caller as is.
                result = UInt32.Parse(strResult);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, ex);
                throw new SonoLabAcousticException(errorMessage, ex)
                        { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return result;
        }


        /// <summary>
        /// Writes the pump 2 model number under id 167, in the same way as the pump 1 setter under
        /// 164.
        /// </summary>
        public virtual void SetModelNumberPump2(string value)
        {
            string cmd = "SET\t0\t167\t" + value.ToString();
            string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET ModelNumberPump2: [{0}] cmd={1}, result={2}", 167, cmd, strResult));
            }
        }
        /// <summary>
        /// Returns the pump 2 model number text from id 167 unchanged.
        /// </summary>
        public virtual string GetModelNumberPump2()
        {
            string result = "";
            string cmd = "GET\t0\t167";
            try
            {
                string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);


                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET ModelNumberPump2: [{0}] cmd={1}, result={2}", 167, cmd, strResult));
                }

                result = strResult;
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, ex);
                throw new SonoLabAcousticException(errorMessage, ex)
                        { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return result;
        }


        /// <summary>
        /// Writes the pump 2 serial number under id 168. The reply is logged only when the
        /// set-debug flag is on.
        /// </summary>
        public virtual void SetSerialNumberPump2(string value)
        {
            string cmd = "SET\t0\t168\t" + value.ToString();
            string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET SerialNumberPump2: [{0}] cmd={1}, result={2}", 168, cmd, strResult));
            }
        }
        /// <summary>
        /// Returns the pump 2 serial number text from id 168 without interpreting it.
        /// </summary>
        public virtual string GetSerialNumberPump2()
        {
            string result = "";
            string cmd = "GET\t0\t168";
            try
            {
                string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);


                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET SerialNumberPump2: [{0}] cmd={1}, result={2}", 168, cmd, strResult));
                }

                result = strResult;
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, ex);
                throw new SonoLabAcousticException(errorMessage, ex)
                        { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return result;
        }


        /// <summary>
        /// Sends the pump 2 install date under id 169 as unvalidated text.
        /// </summary>
        public virtual void SetInstallDatePump2(string value)
        {
            string cmd = "SET\t0\t169\t" + value.ToString();
            string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET InstallDatePump2: [{0}] cmd={1}, result={2}", 169, cmd, strResult));
            }
        }
        /// <summary>
        /// Returns the pump 2 install date from id 169 as raw text, not as a date.
        /// </summary>
        public virtual string GetInstallDatePump2()
        {
            string result = "";
            string cmd = "GET\t0\t169";
            try
            {
                string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);


                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET InstallDatePump2: [{0}] cmd={1}, result={2}", 169, cmd, strResult));
                }

                result = strResult;
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, ex);
                throw new SonoLabAcousticException(errorMessage, ex)
                        { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return result;
        }


        /// <summary>
        /// Writes the pump 2 on-time counter under id 152 and compares the echoed value. A refusal
        /// is logged as a warning, not thrown.
        /// </summary>
        public virtual void SetOnTimePump2(uint value)
        {
            string cmd = "SET\t0\t152\t" + value.ToString().ToLower();
            string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // Check set value was set
            if (UInt32.Parse(strResult) != value)
            {
                _logger.Warn(string.Format("SET: value of  OnTimePump2={0} was rejected by the controller and stayed as result={1}", value, strResult));
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET OnTimePump2: [{0}] cmd={1}, result={2}", 152, cmd, strResult));
            }
        }
        /// <summary>
        /// Reads the pump 2 on-time counter from id 152. A malformed reply is wrapped into a
        /// reply-format SonoLabAcousticException.
        /// </summary>
        public virtual uint GetOnTimePump2()
        {
            uint result = 0;
            string cmd = "GET\t0\t152";
            try
            {
                string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);


                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET OnTimePump2: [{0}] cmd={1}, result={2}", 152, cmd, strResult));
                }

                // An out-of-range echo raises OverflowException, which is not caught here and
                // passes straight to the caller.
                result = UInt32.Parse(strResult);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, ex);
                throw new SonoLabAcousticException(errorMessage, ex)
                        { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return result;
        }


        /// <summary>
        /// Writes the transducer model text under id 142. No check is made against the reply.
        /// </summary>
        public virtual void SetTransducerModel(string value)
        {
            string cmd = "SET\t0\t142\t" + value.ToString();
            string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET TransducerModel: [{0}] cmd={1}, result={2}", 142, cmd, strResult));
            }
        }
        /// <summary>
        /// Returns the transducer model text from id 142 as received.
        /// </summary>
        public virtual string GetTransducerModel()
        {
            string result = "";
            string cmd = "GET\t0\t142";
            try
            {
                string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);


                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET TransducerModel: [{0}] cmd={1}, result={2}", 142, cmd, strResult));
                }

                result = strResult;
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, ex);
                throw new SonoLabAcousticException(errorMessage, ex)
                        { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return result;
        }


        /// <summary>
        /// Writes the transducer serial number under id 143, following the same
        /// send-then-optionally-log steps as the other string setters.
        /// </summary>
        public virtual void SetTransducerSerialNumber(string value)
        {
            string cmd = "SET\t0\t143\t" + value.ToString();
            string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET TransducerSerialNumber: [{0}] cmd={1}, result={2}", 143, cmd, strResult));
            }
        }
        /// <summary>
        /// Returns the transducer serial number text from id 143 unchanged.
        /// </summary>
        public virtual string GetTransducerSerialNumber()
        {
            string result = "";
            string cmd = "GET\t0\t143";
            try
            {
                string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);


                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET TransducerSerialNumber: [{0}] cmd={1}, result={2}", 143, cmd, strResult));
                }

                result = strResult;
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, ex);
                throw new SonoLabAcousticException(errorMessage, ex)
                        { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return result;
        }


        /// <summary>
        /// Sends the transducer install date under id 159 as unvalidated text.
        /// </summary>
        public virtual void SetInstallDateTransducer(string value)
        {
            string cmd = "SET\t0\t159\t" + value.ToString();
            string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET InstallDateTransducer: [{0}] cmd={1}, result={2}", 159, cmd, strResult));
            }
        }
        /// <summary>
        /// Returns the transducer install date from id 159 as raw text, which callers must parse
        /// themselves.
        /// </summary>
        public virtual string GetInstallDateTransducer()
        {
            string result = "";
            string cmd = "GET\t0\t159";
            try
            {
                string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);


                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET InstallDateTransducer: [{0}] cmd={1}, result={2}", 159, cmd, strResult));
                }

                result = strResult;
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, ex);
                throw new SonoLabAcousticException(errorMessage, ex)
                        { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return result;
        }


        /// <summary>
        /// Writes the transducer on-time counter under id 149 and checks the echo. A mismatch such
        /// as sent 100 and echoed "0" logs a warning and returns normally.
        /// </summary>
        public virtual void SetOnTimeTransducer(uint value)
        {
            string cmd = "SET\t0\t149\t" + value.ToString().ToLower();
            string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // Check set value was set
            if (UInt32.Parse(strResult) != value)
            {
                _logger.Warn(string.Format("SET: value of  OnTimeTransducer={0} was rejected by the controller and stayed as result={1}", value, strResult));
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET OnTimeTransducer: [{0}] cmd={1}, result={2}", 149, cmd, strResult));
            }
        }
        /// <summary>
        /// Reads the transducer on-time counter from id 149, parsing the reply as a uint.
        /// </summary>
        public virtual uint GetOnTimeTransducer()
        {
            uint result = 0;
            string cmd = "GET\t0\t149";
            try
            {
                string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);


                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET OnTimeTransducer: [{0}] cmd={1}, result={2}", 149, cmd, strResult));
                }

                result = UInt32.Parse(strResult);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, ex);
                throw new SonoLabAcousticException(errorMessage, ex)
                        { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return result;
        }


        /// <summary>
        /// Writes the UV lamp model type under id 25, a much lower id than the other records here.
        /// The reply is logged only, never compared.
        /// </summary>
        public virtual void SetModelTypeUvLamp(string value)
        {
            string cmd = "SET\t0\t25\t" + value.ToString();
            string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET ModelTypeUvLamp: [{0}] cmd={1}, result={2}", 25, cmd, strResult));
            }
        }
        /// <summary>
        /// Returns the UV lamp model type text from id 25 as received.
        /// </summary>
        public virtual string GetModelTypeUvLamp()
        {
            string result = "";
            string cmd = "GET\t0\t25";
            try
            {
                string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);


                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET ModelTypeUvLamp: [{0}] cmd={1}, result={2}", 25, cmd, strResult));
                }

                result = strResult;
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, ex);
                throw new SonoLabAcousticException(errorMessage, ex)
                        { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return result;
        }


        /// <summary>
        /// Writes the UV lamp serial number under id 170. The reply is used only for the debug log.
        /// </summary>
        public virtual void SetSerialNumberUvLamp(string value)
        {
            string cmd = "SET\t0\t170\t" + value.ToString();
            string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET SerialNumberUvLamp: [{0}] cmd={1}, result={2}", 170, cmd, strResult));
            }
        }
        /// <summary>
        /// Returns the UV lamp serial number text from id 170 without parsing.
        /// </summary>
        public virtual string GetSerialNumberUvLamp()
        {
            string result = "";
            string cmd = "GET\t0\t170";
            try
            {
                string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);


                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET SerialNumberUvLamp: [{0}] cmd={1}, result={2}", 170, cmd, strResult));
                }

                result = strResult;
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, ex);
                throw new SonoLabAcousticException(errorMessage, ex)
                        { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return result;
        }


        /// <summary>
        /// Sends the UV lamp install date under id 155 as plain text, with no date check.
        /// </summary>
        public virtual void SetInstallDateUvLamp(string value)
        {
            string cmd = "SET\t0\t155\t" + value.ToString();
            string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET InstallDateUvLamp: [{0}] cmd={1}, result={2}", 155, cmd, strResult));
            }
        }
        /// <summary>
        /// Returns the UV lamp install date from id 155 as raw reply text.
        /// </summary>
        public virtual string GetInstallDateUvLamp()
        {
            string result = "";
            string cmd = "GET\t0\t155";
            try
            {
                string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);


                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET InstallDateUvLamp: [{0}] cmd={1}, result={2}", 155, cmd, strResult));
                }

                result = strResult;
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, ex);
                throw new SonoLabAcousticException(errorMessage, ex)
                        { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return result;
        }


        /// <summary>
        /// Writes the UV lamp on-time counter under id 150. The accepted value is confirmed by
        /// parsing the echo, and a mismatch only produces a warning.
        /// </summary>
        public virtual void SetOnTimeUvLamp(uint value)
        {
            string cmd = "SET\t0\t150\t" + value.ToString().ToLower();
            string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // Check set value was set
            if (UInt32.Parse(strResult) != value)
            {
                _logger.Warn(string.Format("SET: value of  OnTimeUvLamp={0} was rejected by the controller and stayed as result={1}", value, strResult));
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET OnTimeUvLamp: [{0}] cmd={1}, result={2}", 150, cmd, strResult));
            }
        }
        /// <summary>
        /// Reads the UV lamp on-time counter from id 150. A FormatException is wrapped and an
        /// OverflowException escapes unwrapped.
        /// </summary>
        public virtual uint GetOnTimeUvLamp()
        {
            uint result = 0;
            string cmd = "GET\t0\t150";
            try
            {
                string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);


                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET OnTimeUvLamp: [{0}] cmd={1}, result={2}", 150, cmd, strResult));
                }

                result = UInt32.Parse(strResult);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, ex);
                throw new SonoLabAcousticException(errorMessage, ex)
                        { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return result;
        }


        /// <summary>
        /// Writes the water filter install date under id 154. It is the only water-filter record
        /// handled here, stored as text with no validation.
        /// </summary>
        public virtual void SetInstallDateWaterFilter(string value)
        {
            string cmd = "SET\t0\t154\t" + value.ToString();
            string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET InstallDateWaterFilter: [{0}] cmd={1}, result={2}", 154, cmd, strResult));
            }
        }
        /// <summary>
        /// Returns the water filter install date from id 154 as raw text.
        /// </summary>
        public virtual string GetInstallDateWaterFilter()
        {
            string result = "";
            string cmd = "GET\t0\t154";
            try
            {
                string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);


                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET InstallDateWaterFilter: [{0}] cmd={1}, result={2}", 154, cmd, strResult));
                }

                result = strResult;
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, ex);
                throw new SonoLabAcousticException(errorMessage, ex)
                        { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return result;
        }


        /// <summary>
        /// Writes the supply valve install date under id 171 as unvalidated text.
        /// </summary>
        public virtual void SetInstallDateValveSupply(string value)
        {
            string cmd = "SET\t0\t171\t" + value.ToString();
            string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET InstallDateValveSupply: [{0}] cmd={1}, result={2}", 171, cmd, strResult));
            }
        }
        /// <summary>
        /// Returns the supply valve install date from id 171 unchanged.
        /// </summary>
        public virtual string GetInstallDateValveSupply()
        {
            string result = "";
            string cmd = "GET\t0\t171";
            try
            {
                string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);


                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET InstallDateValveSupply: [{0}] cmd={1}, result={2}", 171, cmd, strResult));
                }

                result = strResult;
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, ex);
                throw new SonoLabAcousticException(errorMessage, ex)
                        { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return result;
        }


        /// <summary>
        /// Writes the supply valve count under id 146 and compares the controller's echo. A refusal
        /// leaves the old count in place and only logs a warning.
        /// </summary>
        public virtual void SetValveCountSupply(uint value)
        {
            string cmd = "SET\t0\t146\t" + value.ToString().ToLower();
            string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // Check set value was set
            if (UInt32.Parse(strResult) != value)
            {
                _logger.Warn(string.Format("SET: value of  ValveCountSupply={0} was rejected by the controller and stayed as result={1}", value, strResult));
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET ValveCountSupply: [{0}] cmd={1}, result={2}", 146, cmd, strResult));
            }
        }
        /// <summary>
        /// Reads the supply valve count from id 146 and parses it as a uint. Negative or too-large
        /// replies raise OverflowException to the caller.
        /// </summary>
        public virtual uint GetValveCountSupply()
        {
            uint result = 0;
            string cmd = "GET\t0\t146";
            try
            {
                string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);


                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET ValveCountSupply: [{0}] cmd={1}, result={2}", 146, cmd, strResult));
                }

                result = UInt32.Parse(strResult);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, ex);
                throw new SonoLabAcousticException(errorMessage, ex)
                        { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return result;
        }


        /// <summary>
        /// Writes the waste valve install date under id 172 as plain text.
        /// </summary>
        public virtual void SetInstallDateValveWaste(string value)
        {
            string cmd = "SET\t0\t172\t" + value.ToString();
            string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET InstallDateValveWaste: [{0}] cmd={1}, result={2}", 172, cmd, strResult));
            }
        }
        /// <summary>
        /// Returns the waste valve install date from id 172 as received.
        /// </summary>
        public virtual string GetInstallDateValveWaste()
        {
            string result = "";
            string cmd = "GET\t0\t172";
            try
            {
                string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);


                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET InstallDateValveWaste: [{0}] cmd={1}, result={2}", 172, cmd, strResult));
                }

                result = strResult;
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, ex);
                throw new SonoLabAcousticException(errorMessage, ex)
                        { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return result;
        }


        /// <summary>
        /// Writes the waste valve count under id 147 and checks the echo. Sending 12 and getting
        /// back "10", for example, logs a warning with both numbers and returns without error.
        /// </summary>
        public virtual void SetValveCountWaste(uint value)
        {
            string cmd = "SET\t0\t147\t" + value.ToString().ToLower();
            string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            // Check set value was set
            if (UInt32.Parse(strResult) != value)
            {
                _logger.Warn(string.Format("SET: value of  ValveCountWaste={0} was rejected by the controller and stayed as result={1}", value, strResult));
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET ValveCountWaste: [{0}] cmd={1}, result={2}", 147, cmd, strResult));
            }
        }
        /// <summary>
        /// Reads the waste valve count from id 147. Malformed text is wrapped as a reply-format
        /// SonoLabAcousticException.
        /// </summary>
        public virtual uint GetValveCountWaste()
        {
            uint result = 0;
            string cmd = "GET\t0\t147";
            try
            {
                string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);


                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET ValveCountWaste: [{0}] cmd={1}, result={2}", 147, cmd, strResult));
                }

                // Exceptions other than FormatException and SonoLabAcousticException raised here
                // or in the send call are not handled and reach the caller unchanged.
                result = UInt32.Parse(strResult);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, ex);
                throw new SonoLabAcousticException(errorMessage, ex)
                        { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
            }

            return result;
        }


        /// <summary>
        /// Writes the bypass valve install date under id 173 as text. As with the other string
        /// setters, the reply only goes to the debug log and is not checked.
        /// </summary>
        public virtual void SetInstallDateValveBypass(string value)
        {
            // For value "2020-01-01" this sends "SET\t0\t173\t2020-01-01", with no check that the
            // text is a valid date.
            string cmd = "SET\t0\t173\t" + value.ToString();
            string strResult = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET InstallDateValveBypass: [{0}] cmd={1}, result={2}", 173, cmd, strResult));
            }
        }
    }
}
