/*
 * Reads and writes single controller parameters, including calibration coefficients, voltage and
 * intensity scaling, impedances, efficiency, retry counts and RF watchdog trip counters, by
 * sending tab-separated text commands through _acoustic230Comm and parsing the text reply. Each
 * Set method sends "SET\t0\t<id>\t<value>", parses the echoed reply and logs a warning if it
 * differs from what was requested. Each Get method sends "GET\t0\t<id>" and converts the reply to
 * float or uint. Parse failures become SonoLabAcousticException. The methods share no state beyond
 * the comm channel, the logger and the two InstrumentConfiguration debug flags, so they can be
 * called in any order.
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
		/// <summary>
		/// Writes parameter 262 and checks the controller's echo. A mismatch is only logged as a
		/// warning, not thrown, so callers that need confirmation must read the value back
		/// themselves. A reply that is not a number throws FormatException from float.Parse,
		/// unwrapped, because this method has no try block.
		/// </summary>
		public virtual void SetQuadraticCalCoefficient2(float value)
		{
			// Invariant culture keeps the decimal point a dot whatever the machine locale. ToLower
			// turns the exponent marker into lowercase: 4.477411E-05f becomes "4.477411e-05",
			// giving the command "SET\t0\t262\t4.477411e-05".
			var cmd = "SET\t0\t262\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
			// The reply string is taken to be the value the controller now holds. The same call,
			// with its retry behaviour, is used by every method here.
			var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			// Both sides are rounded to two decimals before comparing, so the
			// float-to-text-to-float round trip does not cause false warnings. Math.Round on
			// doubles uses round-half-to-even by default, for example 0.125 rounds to 0.12.
			var roundResult = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
			// At two decimals a small coefficient like 4.477411E-05 rounds to 0.00. Any reply
			// whose magnitude is below 0.005, such as 9e-05, therefore passes this check.
			if (roundResult != Math.Round(value, 2))
			{
				// The warning carries both the requested value and the raw reply text, so the
				// controller's actual value can be seen in the log.
				_logger.Warn(String.Format("SET: value of  QuadraticCalCoefficient2={0} was rejected by the controller and stayed as result={1}", value, result));
			}
			else
			{
				// Successful sets are logged only when the set-debug flag is on. A mismatch is
				// always logged through the warning branch.
				if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
				{
					_logger.Info(String.Format("SET QuadraticCalCoefficient2: [{0}] cmd={1}, result={2}", 262, cmd, result));
				}
			}
		}

		/// <summary>
		/// Reads parameter 262. The reply text becomes the returned float; a non-numeric reply is
		/// turned into SonoLabAcousticException with ReplyError / InstrumentReplyFormatError.
		/// </summary>
		public virtual float GetQuadraticCalCoefficient2()
		{
			// Initial value of the local. It is replaced by the parsed reply when parsing
			// succeeds; otherwise an exception leaves the method.
			var retValue = 4.477411E-05f;
			// A GET carries only the group field 0 and the parameter id 262, with no value field.
			var cmd = "GET\t0\t262";
			try
			{
				// The debug log comes before any parsing, so even an unparseable reply is recorded
				// when the get-debug flag is on.
				var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					_logger.Info(String.Format("GET QuadraticCalCoefficient2: [{0}] cmd={1}, result={2}", 262, cmd, result));
				}
				// Any reply containing "inf", including "-inf", is replaced by the
				// invariant-culture text for positive infinity, which float.Parse then reads back
				// as float.PositiveInfinity.
				if (result.Contains("inf"))
				{
					result = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
				}
				// Parsing with invariant culture matches the dot decimal the controller is sent.
				// For example, the reply "4.477411e-05" gives 4.477411E-05f.
				retValue = float.Parse(result, CultureInfo.InvariantCulture);
			}
			catch (SonoLabAcousticException)
			{
				// Errors already raised as SonoLabAcousticException by the comm layer pass through
				// unchanged and are not rewrapped by the FormatException handler below.
				throw;
			}
			catch (FormatException ex)
			{
				// Only FormatException is translated here. Other exceptions, such as
				// OverflowException for a number outside float's range on older runtimes, or a
				// null reply, propagate as they are.
				const string msg = "Error parsing reply from board";
				_logger.Error(msg, ex);
				// The original FormatException is kept as the inner exception, and the two enum
				// fields let callers tell a malformed reply apart from a transport failure.
				throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
			}
			return retValue;
		}

		/// <summary>
		/// Same write-and-verify pattern for parameter 10. The two-decimal check is coarse relative
		/// to the initial value used in the getter: requesting 0.010078 and receiving 0.0149 both
		/// round to 0.01 and count as accepted.
		/// </summary>
		public virtual void SetVoltageDacScalingGain(float value)
		{
			var cmd = "SET\t0\t10\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
			var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			var roundResult = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
			if (roundResult != Math.Round(value, 2))
			{
				_logger.Warn(String.Format("SET: value of  VoltageDacScalingGain={0} was rejected by the controller and stayed as result={1}", value, result));
			}
			else
			{
				if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
				{
					_logger.Info(String.Format("SET VoltageDacScalingGain: [{0}] cmd={1}, result={2}", 10, cmd, result));
				}
			}
		}

		/// <summary>
		/// Reads parameter 10 as a float, applying the same "inf" substitution and the same
		/// wrapping of parse errors as the other float getters.
		/// </summary>
		public virtual float GetVoltageDacScalingGain()
		{
			var retValue = 0.01007800f;
			var cmd = "GET\t0\t10";
			try
			{
				var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					_logger.Info(String.Format("GET VoltageDacScalingGain: [{0}] cmd={1}, result={2}", 10, cmd, result));
				}
				if (result.Contains("inf"))
				{
					result = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
				}
				retValue = float.Parse(result, CultureInfo.InvariantCulture);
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
			return retValue;
		}

		/// <summary>
		/// Writes parameter 11. With values near 1.84, a request of 1.839664 and a reply of "1.84"
		/// both round to 1.84, so no warning is logged.
		/// </summary>
		public virtual void SetVoltageDacScalingOffset(float value)
		{
			var cmd = "SET\t0\t11\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
			var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			var roundResult = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
			if (roundResult != Math.Round(value, 2))
			{
				_logger.Warn(String.Format("SET: value of  VoltageDacScalingOffset={0} was rejected by the controller and stayed as result={1}", value, result));
			}
			else
			{
				if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
				{
					_logger.Info(String.Format("SET VoltageDacScalingOffset: [{0}] cmd={1}, result={2}", 11, cmd, result));
				}
			}
		}

		/// <summary>
		/// Reads parameter 11. The reply text is the whole result; no range check is applied, so
		/// any parseable float, including infinity, is returned.
		/// </summary>
		public virtual float GetVoltageDacScalingOffset()
		{
			var retValue = 1.839664f;
			var cmd = "GET\t0\t11";
			try
			{
				var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					_logger.Info(String.Format("GET VoltageDacScalingOffset: [{0}] cmd={1}, result={2}", 11, cmd, result));
				}
				if (result.Contains("inf"))
				{
					result = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
				}
				retValue = float.Parse(result, CultureInfo.InvariantCulture);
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
			return retValue;
		}

		/// <summary>
		/// Writes parameter 12. A request of 10.743173 passes the check if the reply is anything
		/// from 10.735 to 10.745, because both sides compare at 10.74.
		/// </summary>
		public virtual void SetIntensityScalingGain(float value)
		{
			var cmd = "SET\t0\t12\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
			var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			var roundResult = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
			if (roundResult != Math.Round(value, 2))
			{
				_logger.Warn(String.Format("SET: value of  IntensityScalingGain={0} was rejected by the controller and stayed as result={1}", value, result));
			}
			else
			{
				if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
				{
					_logger.Info(String.Format("SET IntensityScalingGain: [{0}] cmd={1}, result={2}", 12, cmd, result));
				}
			}
		}

		/// <summary>
		/// Reads parameter 12 as a float, with the same error handling as the other float getters.
		/// </summary>
		public virtual float GetIntensityScalingGain()
		{
			var retValue = 10.743173f;
			var cmd = "GET\t0\t12";
			try
			{
				var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					_logger.Info(String.Format("GET IntensityScalingGain: [{0}] cmd={1}, result={2}", 12, cmd, result));
				}
				if (result.Contains("inf"))
				{
					result = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
				}
				retValue = float.Parse(result, CultureInfo.InvariantCulture);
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
			return retValue;
		}

		/// <summary>
		/// Writes parameter 13; the reply check and logging follow the same rules as the other
		/// float setters.
		/// </summary>
		public virtual void SetIntensityScalingOffset(float value)
		{
			var cmd = "SET\t0\t13\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
			var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			var roundResult = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
			if (roundResult != Math.Round(value, 2))
			{
				_logger.Warn(String.Format("SET: value of  IntensityScalingOffset={0} was rejected by the controller and stayed as result={1}", value, result));
			}
			else
			{
				if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
				{
					_logger.Info(String.Format("SET IntensityScalingOffset: [{0}] cmd={1}, result={2}", 13, cmd, result));
				}
			}
		}

		/// <summary>
		/// Reads parameter 13. The value is formatted and parsed in invariant culture, so a reply
		/// such as "0.028698" parses the same on any locale.
		/// </summary>
		public virtual float GetIntensityScalingOffset()
		{
			var retValue = 0.02869800f;
			var cmd = "GET\t0\t13";
			try
			{
				var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					_logger.Info(String.Format("GET IntensityScalingOffset: [{0}] cmd={1}, result={2}", 13, cmd, result));
				}
				if (result.Contains("inf"))
				{
					result = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
				}
				retValue = float.Parse(result, CultureInfo.InvariantCulture);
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
			return retValue;
		}

		/// <summary>
		/// Writes parameter 14. Requested and echoed values are both rounded before the comparison,
		/// for example 39.6f and a reply "39.599998" both give 39.6.
		/// </summary>
		public virtual void SetTransducerImpedance(float value)
		{
			var cmd = "SET\t0\t14\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
			var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			var roundResult = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
			if (roundResult != Math.Round(value, 2))
			{
				_logger.Warn(String.Format("SET: value of  TransducerImpedance={0} was rejected by the controller and stayed as result={1}", value, result));
			}
			else
			{
				if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
				{
					_logger.Info(String.Format("SET TransducerImpedance: [{0}] cmd={1}, result={2}", 14, cmd, result));
				}
			}
		}

		/// <summary>
		/// Reads parameter 14 as a float.
		/// </summary>
		public virtual float GetTransducerImpedance()
		{
			var retValue = 39.6f;
			var cmd = "GET\t0\t14";
			try
			{
				var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					_logger.Info(String.Format("GET TransducerImpedance: [{0}] cmd={1}, result={2}", 14, cmd, result));
				}
				if (result.Contains("inf"))
				{
					result = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
				}
				retValue = float.Parse(result, CultureInfo.InvariantCulture);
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
			return retValue;
		}

		/// <summary>
		/// Writes parameter 15, using the same id-in-command, echo check and debug logging as
		/// parameter 14's setter.
		/// </summary>
		public virtual void SetCalibrationImpedance(float value)
		{
			var cmd = "SET\t0\t15\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
			var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			var roundResult = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
			if (roundResult != Math.Round(value, 2))
			{
				_logger.Warn(String.Format("SET: value of  CalibrationImpedance={0} was rejected by the controller and stayed as result={1}", value, result));
			}
			else
			{
				if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
				{
					_logger.Info(String.Format("SET CalibrationImpedance: [{0}] cmd={1}, result={2}", 15, cmd, result));
				}
			}
		}

		/// <summary>
		/// Reads parameter 15 as a float, with the same parse-error wrapping.
		/// </summary>
		public virtual float GetCalibrationImpedance()
		{
			var retValue = 39.6f;
			var cmd = "GET\t0\t15";
			try
			{
				var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					_logger.Info(String.Format("GET CalibrationImpedance: [{0}] cmd={1}, result={2}", 15, cmd, result));
				}
				if (result.Contains("inf"))
				{
					result = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
				}
				retValue = float.Parse(result, CultureInfo.InvariantCulture);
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
			return retValue;
		}

		/// <summary>
		/// Writes parameter 299; the id field in the command text is the only difference from the
		/// other float setters.
		/// </summary>
		public virtual void SetCalibrationFrequency(float value)
		{
			var cmd = "SET\t0\t299\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
			var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			var roundResult = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
			if (roundResult != Math.Round(value, 2))
			{
				_logger.Warn(String.Format("SET: value of  CalibrationFrequency={0} was rejected by the controller and stayed as result={1}", value, result));
			}
			else
			{
				if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
				{
					_logger.Info(String.Format("SET CalibrationFrequency: [{0}] cmd={1}, result={2}", 299, cmd, result));
				}
			}
		}

		/// <summary>
		/// Reads parameter 299. A reply containing "inf" becomes positive infinity rather than a
		/// parse error.
		/// </summary>
		public virtual float GetCalibrationFrequency()
		{
			var retValue = 0.00f;
			var cmd = "GET\t0\t299";
			try
			{
				var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					_logger.Info(String.Format("GET CalibrationFrequency: [{0}] cmd={1}, result={2}", 299, cmd, result));
				}
				if (result.Contains("inf"))
				{
					result = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
				}
				retValue = float.Parse(result, CultureInfo.InvariantCulture);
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
			return retValue;
		}

		/// <summary>
		/// Writes parameter 16 with the same two-decimal acceptance check.
		/// </summary>
		public virtual void SetAcousticEfficiency(float value)
		{
			var cmd = "SET\t0\t16\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
			var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			var roundResult = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
			if (roundResult != Math.Round(value, 2))
			{
				_logger.Warn(String.Format("SET: value of  AcousticEfficiency={0} was rejected by the controller and stayed as result={1}", value, result));
			}
			else
			{
				if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
				{
					_logger.Info(String.Format("SET AcousticEfficiency: [{0}] cmd={1}, result={2}", 16, cmd, result));
				}
			}
		}

		/// <summary>
		/// Reads parameter 16 as a float.
		/// </summary>
		public virtual float GetAcousticEfficiency()
		{
			var retValue = 1.00f;
			var cmd = "GET\t0\t16";
			try
			{
				var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					_logger.Info(String.Format("GET AcousticEfficiency: [{0}] cmd={1}, result={2}", 16, cmd, result));
				}
				if (result.Contains("inf"))
				{
					result = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
				}
				retValue = float.Parse(result, CultureInfo.InvariantCulture);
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
			return retValue;
		}

		/// <summary>
		/// Writes parameter 284 as an unsigned integer. Unlike the float setters, the echo must
		/// match exactly, with no rounding. A reply that is not a valid uint throws FormatException
		/// or OverflowException out of this method unwrapped.
		/// </summary>
		public virtual void SetPreTreatmentVadjSetTries(uint value)
		{
			// uint formatting produces only digits, so the ToLower call leaves the text unchanged.
			// For example, 3 gives "SET\t0\t284\t3".
			var cmd = "SET\t0\t284\t" + value.ToString().ToLower();
			var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			// UInt32.Parse rejects decimals and signs outside the uint range, so an echo of "3.0"
			// throws here instead of being compared.
			if (UInt32.Parse(result) != value)
			{
				_logger.Warn(String.Format("SET: value of  PreTreatmentVadjSetTries={0} was rejected by the controller and stayed as result={1}", value, result));
			}
			else
			{
				if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
				{
					_logger.Info(String.Format("SET PreTreatmentVadjSetTries: [{0}] cmd={1}, result={2}", 284, cmd, result));
				}
			}
		}

		/// <summary>
		/// Reads parameter 284 as a uint. There is no "inf" handling for integer parameters, since
		/// UInt32.Parse cannot represent it.
		/// </summary>
		public virtual uint GetPreTreatmentVadjSetTries()
		{
			uint retValue = 3;
			var cmd = "GET\t0\t284";
			try
			{
				var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					_logger.Info(String.Format("GET PreTreatmentVadjSetTries: [{0}] cmd={1}, result={2}", 284, cmd, result));
				}
				// A reply of "3" gives 3. A reply of "3.0" or "abc" raises FormatException, which
				// is wrapped below. A reply of "-1" raises OverflowException, which is not caught
				// here and reaches the caller unwrapped.
				retValue = UInt32.Parse(result);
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
			return retValue;
		}

		/// <summary>
		/// Writes parameter 248 with an exact uint echo check; a mismatch is logged, not thrown.
		/// </summary>
		public virtual void SetRfWatchdogTripsIgnoreCountSlow(uint value)
		{
			var cmd = "SET\t0\t248\t" + value.ToString().ToLower();
			var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			if (UInt32.Parse(result) != value)
			{
				_logger.Warn(String.Format("SET: value of  RfWatchdogTripsIgnoreCountSlow={0} was rejected by the controller and stayed as result={1}", value, result));
			}
			else
			{
				if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
				{
					_logger.Info(String.Format("SET RfWatchdogTripsIgnoreCountSlow: [{0}] cmd={1}, result={2}", 248, cmd, result));
				}
			}
		}

		/// <summary>
		/// Reads parameter 248 as a uint, with the same parse and overflow behaviour as the other
		/// integer getters.
		/// </summary>
		public virtual uint GetRfWatchdogTripsIgnoreCountSlow()
		{
			uint retValue = 2;
			var cmd = "GET\t0\t248";
			try
			{
				var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					_logger.Info(String.Format("GET RfWatchdogTripsIgnoreCountSlow: [{0}] cmd={1}, result={2}", 248, cmd, result));
				}
				retValue = UInt32.Parse(result);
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
			return retValue;
		}

		/// <summary>
		/// Writes parameter 249; same exact-match rule and logging as the other uint setters.
		/// </summary>
		public virtual void SetRfWatchdogTripsClearBurstCountSlow(uint value)
		{
			var cmd = "SET\t0\t249\t" + value.ToString().ToLower();
			var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			if (UInt32.Parse(result) != value)
			{
				_logger.Warn(String.Format("SET: value of  RfWatchdogTripsClearBurstCountSlow={0} was rejected by the controller and stayed as result={1}", value, result));
			}
			else
			{
				if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
				{
					_logger.Info(String.Format("SET RfWatchdogTripsClearBurstCountSlow: [{0}] cmd={1}, result={2}", 249, cmd, result));
				}
			}
		}

		/// <summary>
		/// Reads parameter 249 as a uint.
		/// </summary>
		public virtual uint GetRfWatchdogTripsClearBurstCountSlow()
		{
			uint retValue = 10;
			var cmd = "GET\t0\t249";
			try
			{
				var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					_logger.Info(String.Format("GET RfWatchdogTripsClearBurstCountSlow: [{0}] cmd={1}, result={2}", 249, cmd, result));
				}
				retValue = UInt32.Parse(result);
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
			return retValue;
		}

		/// <summary>
		/// Writes parameter 250. The ignore and clear-burst counters for each mode are separate
		/// parameters (248/249, 250/251, 265/266) and are written independently; no method here
		/// keeps them consistent with each other.
		/// </summary>
		public virtual void SetRfWatchdogTripsIgnoreCountFast(uint value)
		{
			var cmd = "SET\t0\t250\t" + value.ToString().ToLower();
			var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			if (UInt32.Parse(result) != value)
			{
				_logger.Warn(String.Format("SET: value of  RfWatchdogTripsIgnoreCountFast={0} was rejected by the controller and stayed as result={1}", value, result));
			}
			else
			{
				if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
				{
					_logger.Info(String.Format("SET RfWatchdogTripsIgnoreCountFast: [{0}] cmd={1}, result={2}", 250, cmd, result));
				}
			}
		}

		/// <summary>
		/// Reads parameter 250 as a uint.
		/// </summary>
		public virtual uint GetRfWatchdogTripsIgnoreCountFast()
		{
			uint retValue = 2;
			var cmd = "GET\t0\t250";
			try
			{
				var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					_logger.Info(String.Format("GET RfWatchdogTripsIgnoreCountFast: [{0}] cmd={1}, result={2}", 250, cmd, result));
				}
				retValue = UInt32.Parse(result);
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
			return retValue;
		}

		/// <summary>
		/// Writes parameter 251 with an exact uint echo check.
		/// </summary>
		public virtual void SetRfWatchdogTripsClearBurstCountFast(uint value)
		{
			var cmd = "SET\t0\t251\t" + value.ToString().ToLower();
			var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			if (UInt32.Parse(result) != value)
			{
				_logger.Warn(String.Format("SET: value of  RfWatchdogTripsClearBurstCountFast={0} was rejected by the controller and stayed as result={1}", value, result));
			}
			else
			{
				if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
				{
					_logger.Info(String.Format("SET RfWatchdogTripsClearBurstCountFast: [{0}] cmd={1}, result={2}", 251, cmd, result));
				}
			}
		}

		/// <summary>
		/// Reads parameter 251 as a uint.
		/// </summary>
		public virtual uint GetRfWatchdogTripsClearBurstCountFast()
		{
			uint retValue = 10;
			var cmd = "GET\t0\t251";
			try
			{
				var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					_logger.Info(String.Format("GET RfWatchdogTripsClearBurstCountFast: [{0}] cmd={1}, result={2}", 251, cmd, result));
				}
				retValue = UInt32.Parse(result);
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
			return retValue;
		}

		/// <summary>
		/// Writes parameter 265 with an exact uint echo check.
		/// </summary>
		public virtual void SetRfWatchdogTripsIgnoreCountNone(uint value)
		{
			var cmd = "SET\t0\t265\t" + value.ToString().ToLower();
			var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			if (UInt32.Parse(result) != value)
			{
				_logger.Warn(String.Format("SET: value of  RfWatchdogTripsIgnoreCountNone={0} was rejected by the controller and stayed as result={1}", value, result));
			}
			else
			{
				if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
				{
					_logger.Info(String.Format("SET RfWatchdogTripsIgnoreCountNone: [{0}] cmd={1}, result={2}", 265, cmd, result));
				}
			}
		}

		/// <summary>
		/// Reads parameter 265 as a uint.
		/// </summary>
		public virtual uint GetRfWatchdogTripsIgnoreCountNone()
		{
			uint retValue = 2;
			var cmd = "GET\t0\t265";
			try
			{
				var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					_logger.Info(String.Format("GET RfWatchdogTripsIgnoreCountNone: [{0}] cmd={1}, result={2}", 265, cmd, result));
				}
				retValue = UInt32.Parse(result);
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
			return retValue;
		}

		/// <summary>
		/// Writes parameter 266 with an exact uint echo check.
		/// </summary>
		public virtual void SetRfWatchdogTripsClearBurstCountNone(uint value)
		{
			var cmd = "SET\t0\t266\t" + value.ToString().ToLower();
			var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			if (UInt32.Parse(result) != value)
			{
				_logger.Warn(String.Format("SET: value of  RfWatchdogTripsClearBurstCountNone={0} was rejected by the controller and stayed as result={1}", value, result));
			}
			else
			{
				if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
				{
					_logger.Info(String.Format("SET RfWatchdogTripsClearBurstCountNone: [{0}] cmd={1}, result={2}", 266, cmd, result));
				}
			}
		}

		/// <summary>
		/// Reads parameter 266 as a uint.
		/// </summary>
		public virtual uint GetRfWatchdogTripsClearBurstCountNone()
		{
			uint retValue = 10;
			var cmd = "GET\t0\t266";
			try
			{
				var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					_logger.Info(String.Format("GET RfWatchdogTripsClearBurstCountNone: [{0}] cmd={1}, result={2}", 266, cmd, result));
				}
				retValue = UInt32.Parse(result);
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
			return retValue;
		}

		/// <summary>
		/// Writes parameter 309 as a uint. For example, 100 sends "SET\t0\t309\t100", and any echo
		/// other than "100" produces a warning.
		/// </summary>
		public virtual void SetRfWatchdogTripsAllLimitBase(uint value)
		{
			var cmd = "SET\t0\t309\t" + value.ToString().ToLower();
			var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			if (UInt32.Parse(result) != value)
			{
				_logger.Warn(String.Format("SET: value of  RfWatchdogTripsAllLimitBase={0} was rejected by the controller and stayed as result={1}", value, result));
			}
			else
			{
				if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
				{
					_logger.Info(String.Format("SET RfWatchdogTripsAllLimitBase: [{0}] cmd={1}, result={2}", 309, cmd, result));
				}
			}
		}

		/// <summary>
		/// Reads parameter 309 as a uint, with the same wrapping of FormatException as the other
		/// getters.
		/// </summary>
		public virtual uint GetRfWatchdogTripsAllLimitBase()
		{
			uint retValue = 100;
			var cmd = "GET\t0\t309";
			try
			{
				var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					_logger.Info(String.Format("GET RfWatchdogTripsAllLimitBase: [{0}] cmd={1}, result={2}", 309, cmd, result));
				}
				retValue = UInt32.Parse(result);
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
			return retValue;
		}

		/// <summary>
		/// Writes parameter 310. It is the only float-valued watchdog parameter in this group, so
		/// it uses the rounded comparison rather than the exact uint match used for 309.
		/// </summary>
		public virtual void SetRfWatchdogTripsAllLimitAddPerSecDur(float value)
		{
			// Invariant formatting plus ToLower: 0.5f gives "0.5", and a very small value such as
			// 1E-05f gives "1e-05".
			var cmd = "SET\t0\t310\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
			var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			// At two decimals, requesting 0.125 rounds half-to-even to 0.12, so a reply of "0.12"
			// is accepted without a warning.
			var roundResult = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
			if (roundResult != Math.Round(value, 2))
			{
				_logger.Warn(String.Format("SET: value of  RfWatchdogTripsAllLimitAddPerSecDur={0} was rejected by the controller and stayed as result={1}", value, result));
			}
			else
			{
				if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
				{
					_logger.Info(String.Format("SET RfWatchdogTripsAllLimitAddPerSecDur: [{0}] cmd={1}, result={2}", 310, cmd, result));
				}
			}
		}
	}
}
