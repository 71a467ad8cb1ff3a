/*
 * Reads and writes numbered parameters on an acoustic controller board through a tab-separated
 * text protocol. A getter sends GET, a fixed 0 field and the parameter id, and a setter adds the
 * value as a fourth field. Each request is one call to
 * _acoustic230Comm.SendReceiveCommandWithRetry, and the reply text is parsed as a float, int or
 * bool. Setters compare the controller's echoed reply with the requested value: numeric mismatches
 * only log a warning, while bool mismatches also throw SonoLabAcousticSetValueFailedException.
 * Getters wrap reply format errors in SonoLabAcousticException and let exceptions that are already
 * SonoLabAcousticException pass through unchanged.
 */
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using System;
using System.Globalization;

namespace Taldarix.AcousticManager
{
    public partial class Acoustic230Command : IAcoustic230Command
    {
		/// <summary>
		/// Float getter for parameter 310. Each float getter below has the same steps and differs
		/// only in the id, the starting value of rc and the log label. On success, rc is replaced
		/// by the parsed reply.
		/// </summary>
		public virtual float GetRfWatchdogTripsAllLimitAddPerSecDur()
        {
            float rc = 0.1f;
            // The id in the third tab-separated field is the only thing that selects the
            // parameter. The method name and the log label play no part in the request.
            string cmd = "GET\t0\t310";
			try
			{
				// Any retrying happens inside SendReceiveCommandWithRetry. This method makes a
				// single call and works only with the text that call returns.
				string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				// Logging happens before parsing. With the GET debug flag on, a malformed reply
				// still shows up in the Info log next to the Error that the FormatException
				// handler writes.
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					// {310} interpolates a literal constant. The bracketed id in the log must be
					// kept in step with cmd by hand.
					_logger.Info($"GET RfWatchdogTripsAllLimitAddPerSecDur: [{310}] cmd={cmd}, result={result}");
				}
				// Any reply that contains the substring "inf" is replaced by the invariant text of
				// positive infinity, so Single.Parse receives a spelling it accepts and the result
				// is float.PositiveInfinity. The match is case-sensitive, so "INF" is not
				// rewritten.
				if (result.Contains("inf")) { result = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture); }
				// InvariantCulture fixes "." as the decimal separator, so the reply reads the same
				// whatever the machine's regional settings are.
				rc = Single.Parse(result, CultureInfo.InvariantCulture);
			}
			catch (SonoLabAcousticException)
			{
				// Placed before the FormatException handler. A bare throw keeps the stack and the
				// properties of an error that already has this type, so it is not wrapped a second
				// time.
				throw;
			}
			catch (FormatException ex)
			{
				string msg = "Error parsing reply from board";
				// Logged once here, then attached as the inner exception, so a caller that catches
				// SonoLabAcousticException can still reach the original parse failure.
				_logger.Error(msg, ex);
				// ReplyError and InstrumentReplyFormatError let callers tell a garbled reply apart
				// from other failures by property rather than by message text.
				throw new SonoLabAcousticException(msg, ex)
				{
					AcousticCommError = CommError.ReplyError,
					AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
				};
			}
			return rc;
        }


		/// <summary>
		/// Float setter for parameter 17, and the other float setters follow the same steps. A
		/// rejected value is only logged and the method returns normally. A caller that must know
		/// whether the value took effect has to read it back with the matching getter.
		/// </summary>
		public virtual void SetAcousticFrequency(float value)
        {
            // The value is formatted with the invariant culture, so the decimal point is ".".
            // ToLower turns .NET's uppercase tokens, such as "NaN" or an exponent's E, into
            // lowercase. For example, 2.5f is sent as "SET\t0\t17\t2.5".
            string cmd = "SET\t0\t17\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
			// The reply is taken as the value the controller now holds, and the next lines compare
			// it with the request.
			string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			// Both sides are rounded to two decimals with Math.Round's default round-half-to-even,
			// so differences below the second decimal are ignored. This float.Parse is outside any
			// try block and has no "inf" rewrite, so an unparsable reply escapes as a raw
			// FormatException and is not wrapped.
			double resultDouble = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
			if (resultDouble != Math.Round(value, 2))
			{
				// Reports the controller's reply as the value it kept. Nothing is thrown, unlike
				// in the bool setters.
				_logger.Warn($"SET: value of  AcousticFrequency={value} was rejected by the controller and stayed as result={result}");
			}
			else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
			{
				// Only accepted values reach this branch. With the SET debug flag on, a rejection
				// is logged once as a warning and never as Info.
				_logger.Info($"SET AcousticFrequency: [{17}] cmd={cmd}, result={result}");
			}

        }


		/// <summary>
		/// Reads back parameter 17, the same id that SetAcousticFrequency writes. Calling this
		/// after a set is how a caller confirms the stored value.
		/// </summary>
		public virtual float GetAcousticFrequency()
        {
            float rc = 0f;
            string cmd = "GET\t0\t17";
			try
			{
				string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					_logger.Info($"GET AcousticFrequency: [{17}] cmd={cmd}, result={result}");
				}
				if (result.Contains("inf")) { result = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture); }
				rc = Single.Parse(result, CultureInfo.InvariantCulture);
			}
			catch (SonoLabAcousticException)
			{
				throw;
			}
			catch (FormatException ex)
			{
				string msg = "Error parsing reply from board";
				_logger.Error(msg, ex);
				throw new SonoLabAcousticException(msg, ex)
				{
					AcousticCommError = CommError.ReplyError,
					AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
				};
			}
			return rc;
        }


		/// <summary>
		/// Worked check: 1.005f widens to a double just under 1.005 and rounds to 1.00. A reply of
		/// "1.005" goes through the same float-to-double path and passes, while a reply of "1.01"
		/// triggers the warning.
		/// </summary>
		public virtual void SetPeakIncidentPower(float value)
        {
            string cmd = "SET\t0\t18\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
			string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			double resultDouble = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
			if (resultDouble != Math.Round(value, 2))
			{
				_logger.Warn($"SET: value of  PeakIncidentPower={value} was rejected by the controller and stayed as result={result}");
			}
			else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
			{
				_logger.Info($"SET PeakIncidentPower: [{18}] cmd={cmd}, result={result}");
			}

        }


		/// <summary>
		/// Returns float.PositiveInfinity when the reply contains "inf", so callers doing
		/// arithmetic on the power should allow for an infinite value.
		/// </summary>
		public virtual float GetPeakIncidentPower()
        {
            float rc = 1f;
            string cmd = "GET\t0\t18";
			try
			{
				string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					_logger.Info($"GET PeakIncidentPower: [{18}] cmd={cmd}, result={result}");
				}
				if (result.Contains("inf")) { result = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture); }
				rc = Single.Parse(result, CultureInfo.InvariantCulture);
			}
			catch (SonoLabAcousticException)
			{
				throw;
			}
			catch (FormatException ex)
			{
				string msg = "Error parsing reply from board";
				_logger.Error(msg, ex);
				throw new SonoLabAcousticException(msg, ex)
				{
					AcousticCommError = CommError.ReplyError,
					AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
				};
			}
			return rc;
        }


		/// <summary>
		/// Worked check: 0.125 is exact in float, and round-half-to-even gives 0.12. A reply of
		/// "0.12" also rounds to 0.12, so it counts as accepted.
		/// </summary>
		public virtual void SetDutyFactor(float value)
        {
            string cmd = "SET\t0\t19\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
			string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			double resultDouble = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
			if (resultDouble != Math.Round(value, 2))
			{
				_logger.Warn($"SET: value of  DutyFactor={value} was rejected by the controller and stayed as result={result}");
			}
			else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
			{
				_logger.Info($"SET DutyFactor: [{19}] cmd={cmd}, result={result}");
			}

        }


		/// <summary>
		/// Same float read path as GetAcousticFrequency, applied to parameter 19.
		/// </summary>
		public virtual float GetDutyFactor()
        {
            float rc = 0.1f;
            string cmd = "GET\t0\t19";
			try
			{
				string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					_logger.Info($"GET DutyFactor: [{19}] cmd={cmd}, result={result}");
				}
				if (result.Contains("inf")) { result = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture); }
				rc = Single.Parse(result, CultureInfo.InvariantCulture);
			}
			catch (SonoLabAcousticException)
			{
				throw;
			}
			catch (FormatException ex)
			{
				string msg = "Error parsing reply from board";
				_logger.Error(msg, ex);
				throw new SonoLabAcousticException(msg, ex)
				{
					AcousticCommError = CommError.ReplyError,
					AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
				};
			}
			return rc;
        }


		/// <summary>
		/// Integer setters differ from the float ones. The value is formatted with the current
		/// culture, the reply must match exactly with no rounding, and int.Parse is unguarded. A
		/// non-integer reply throws FormatException, and an out-of-range one throws
		/// OverflowException, straight to the caller.
		/// </summary>
		public virtual void SetCyclesPerBurst(int value)
        {
            // ToLower has no effect on digits. For example, 50 is sent as "SET\t0\t20\t50".
            string cmd = "SET\t0\t20\t" + value.ToString().ToLower();
			string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			// A reply of "49" for a request of 50 is logged as a rejection, but the method still
			// returns normally.
			if (int.Parse(result) != value)
			{
				_logger.Warn($"SET: value of  CyclesPerBurst={value} was rejected by the controller and stayed as result={result}");
			}
			else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
			{
				_logger.Info($"SET CyclesPerBurst: [{20}] cmd={cmd}, result={result}");
			}

        }


		/// <summary>
		/// Integer getter for parameter 20. It has no infinity rewrite, since an integer reply has
		/// no such token to convert.
		/// </summary>
		public virtual int GetCyclesPerBurst()
        {
            int rc = 50;
            string cmd = "GET\t0\t20";
			try
			{
				string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					_logger.Info($"GET CyclesPerBurst: [{20}] cmd={cmd}, result={result}");
				}
				// Int32.Parse uses the current culture. A reply such as "5.0" raises
				// FormatException and is wrapped below. An out-of-range number raises
				// OverflowException, which no handler in this method catches.
				rc = Int32.Parse(result);
			}
			catch (SonoLabAcousticException)
			{
				throw;
			}
			catch (FormatException ex)
			{
				string msg = "Error parsing reply from board";
				_logger.Error(msg, ex);
				throw new SonoLabAcousticException(msg, ex)
				{
					AcousticCommError = CommError.ReplyError,
					AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
				};
			}
			return rc;
        }


		/// <summary>
		/// Worked check: sending 5.004 and receiving "5" both round to 5.00. The set counts as
		/// accepted even though the controller kept 5.
		/// </summary>
		public virtual void SetAcousticTreatmentDuration(float value)
        {
            string cmd = "SET\t0\t21\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
			string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			double resultDouble = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
			if (resultDouble != Math.Round(value, 2))
			{
				_logger.Warn($"SET: value of  AcousticTreatmentDuration={value} was rejected by the controller and stayed as result={result}");
			}
			else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
			{
				_logger.Info($"SET AcousticTreatmentDuration: [{21}] cmd={cmd}, result={result}");
			}

        }


		/// <summary>
		/// Any reply containing "inf" comes back as float.PositiveInfinity, so callers comparing
		/// durations should allow for an infinite value.
		/// </summary>
		public virtual float GetAcousticTreatmentDuration()
        {
            float rc = 5f;
            string cmd = "GET\t0\t21";
			try
			{
				string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					_logger.Info($"GET AcousticTreatmentDuration: [{21}] cmd={cmd}, result={result}");
				}
				if (result.Contains("inf")) { result = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture); }
				rc = Single.Parse(result, CultureInfo.InvariantCulture);
			}
			catch (SonoLabAcousticException)
			{
				throw;
			}
			catch (FormatException ex)
			{
				string msg = "Error parsing reply from board";
				_logger.Error(msg, ex);
				throw new SonoLabAcousticException(msg, ex)
				{
					AcousticCommError = CommError.ReplyError,
					AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
				};
			}
			return rc;
        }


		/// <summary>
		/// Bool setters send the words "true" or "false", because bool.ToString gives "True" or
		/// "False" and ToLower lowers them. They then expect a numeric reply.
		/// </summary>
		public virtual void SetUseDynamicBraking(bool value)
        {
            string cmd = "SET\t0\t44\t" + value.ToString().ToLower();
			string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			// The reply counts as true only when it equals "1" exactly. Any other text, including
			// "true", counts as false. For example, true with reply "0" is a mismatch, and false
			// with reply "0" is a match.
			if ((result == "1" ? 1 : 0) != (value ? 1 : 0))
			{
				_logger.Warn($"SET: value of  UseDynamicBraking={value} was rejected by the controller and stayed as result={result}");
				// Unlike the numeric setters, a rejected bool also throws after the warning, so
				// the caller sees the failure without reading the value back.
				throw new SonoLabAcousticSetValueFailedException("Controller rejected SET command value");
			}
			else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
			{
				_logger.Info($"SET UseDynamicBraking: [{44}] cmd={cmd}, result={result}");
			}

        }


		/// <summary>
		/// Bool getter for parameter 44. It reads the reply as a flag by text comparison rather
		/// than by parsing.
		/// </summary>
		public virtual bool GetUseDynamicBraking()
        {
            bool rc = true;
            string cmd = "GET\t0\t44";
			try
			{
				string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					_logger.Info($"GET UseDynamicBraking: [{44}] cmd={cmd}, result={result}");
				}
				// Any reply other than exactly "0" reads as true, so "1" and unexpected text both
				// give true. This is looser than the setter's test, which needs exactly "1".
				rc = result != "0";
			}
			catch (SonoLabAcousticException)
			{
				throw;
			}
			catch (FormatException ex)
			{
				string msg = "Error parsing reply from board";
				_logger.Error(msg, ex);
				throw new SonoLabAcousticException(msg, ex)
				{
					AcousticCommError = CommError.ReplyError,
					AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
				};
			}
			return rc;
        }


		public virtual void SetBurstSyncMeasurementDelay(int value)
        {
            // Same integer path as SetCyclesPerBurst: current-culture text, exact match, and a
            // warning without a throw on mismatch.
            string cmd = "SET\t0\t179\t" + value.ToString().ToLower();
			string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			if (int.Parse(result) != value)
			{
				_logger.Warn($"SET: value of  BurstSyncMeasurementDelay={value} was rejected by the controller and stayed as result={result}");
			}
			else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
			{
				_logger.Info($"SET BurstSyncMeasurementDelay: [{179}] cmd={cmd}, result={result}");
			}

        }


		/// <summary>
		/// Integer read of parameter 179. The parsed reply is returned with no range check.
		/// </summary>
		public virtual int GetBurstSyncMeasurementDelay()
        {
            int rc = 6;
            string cmd = "GET\t0\t179";
			try
			{
				string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					_logger.Info($"GET BurstSyncMeasurementDelay: [{179}] cmd={cmd}, result={result}");
				}
				rc = Int32.Parse(result);
			}
			catch (SonoLabAcousticException)
			{
				throw;
			}
			catch (FormatException ex)
			{
				string msg = "Error parsing reply from board";
				_logger.Error(msg, ex);
				throw new SonoLabAcousticException(msg, ex)
				{
					AcousticCommError = CommError.ReplyError,
					AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
				};
			}
			return rc;
        }


		public virtual void SetUseExternalGate(bool value)
        {
            string cmd = "SET\t0\t126\t" + value.ToString().ToLower();
			string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			// The comparison uses string equality, so a reply of "1 " with trailing whitespace
			// counts as false and leads to the throw below.
			if ((result == "1" ? 1 : 0) != (value ? 1 : 0))
			{
				_logger.Warn($"SET: value of  UseExternalGate={value} was rejected by the controller and stayed as result={result}");
				throw new SonoLabAcousticSetValueFailedException("Controller rejected SET command value");
			}
			else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
			{
				_logger.Info($"SET UseExternalGate: [{126}] cmd={cmd}, result={result}");
			}

        }


		public virtual bool GetUseExternalGate()
        {
            bool rc = false;
            string cmd = "GET\t0\t126";
			try
			{
				string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					_logger.Info($"GET UseExternalGate: [{126}] cmd={cmd}, result={result}");
				}
				// A reply of "0" gives false, and a reply of "1" or "2" gives true.
				rc = result != "0";
			}
			catch (SonoLabAcousticException)
			{
				throw;
			}
			catch (FormatException ex)
			{
				string msg = "Error parsing reply from board";
				_logger.Error(msg, ex);
				throw new SonoLabAcousticException(msg, ex)
				{
					AcousticCommError = CommError.ReplyError,
					AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
				};
			}
			return rc;
        }


		public virtual void SetDoNotDropVadjAtTreatmentEnd(bool value)
        {
            string cmd = "SET\t0\t145\t" + value.ToString().ToLower();
			string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			if ((result == "1" ? 1 : 0) != (value ? 1 : 0))
			{
				_logger.Warn($"SET: value of  DoNotDropVadjAtTreatmentEnd={value} was rejected by the controller and stayed as result={result}");
				// The exception carries only a fixed message. The requested value and the reply
				// appear only in the warning logged just before it.
				throw new SonoLabAcousticSetValueFailedException("Controller rejected SET command value");
			}
			else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
			{
				_logger.Info($"SET DoNotDropVadjAtTreatmentEnd: [{145}] cmd={cmd}, result={result}");
			}

        }


		/// <summary>
		/// Bool read of parameter 145 under the same rule: only "0" means false.
		/// </summary>
		public virtual bool GetDoNotDropVadjAtTreatmentEnd()
        {
            bool rc = false;
            string cmd = "GET\t0\t145";
			try
			{
				string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					_logger.Info($"GET DoNotDropVadjAtTreatmentEnd: [{145}] cmd={cmd}, result={result}");
				}
				rc = result != "0";
			}
			catch (SonoLabAcousticException)
			{
				throw;
			}
			catch (FormatException ex)
			{
				string msg = "Error parsing reply from board";
				_logger.Error(msg, ex);
				throw new SonoLabAcousticException(msg, ex)
				{
					AcousticCommError = CommError.ReplyError,
					AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
				};
			}
			return rc;
        }


		public virtual void SetDoNotSendToVadjDacIfSame(bool value)
        {
            // Parameter 285 follows the same convention as the other bool parameters: true or
            // false goes out, and "1" is expected back for true.
            string cmd = "SET\t0\t285\t" + value.ToString().ToLower();
			string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			if ((result == "1" ? 1 : 0) != (value ? 1 : 0))
			{
				_logger.Warn($"SET: value of  DoNotSendToVadjDacIfSame={value} was rejected by the controller and stayed as result={result}");
				throw new SonoLabAcousticSetValueFailedException("Controller rejected SET command value");
			}
			else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
			{
				_logger.Info($"SET DoNotSendToVadjDacIfSame: [{285}] cmd={cmd}, result={result}");
			}

        }


		/// <summary>
		/// Bool read of parameter 285, paired with SetDoNotSendToVadjDacIfSame above.
		/// </summary>
		public virtual bool GetDoNotSendToVadjDacIfSame()
        {
            bool rc = false;
            string cmd = "GET\t0\t285";
			try
			{
				string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					_logger.Info($"GET DoNotSendToVadjDacIfSame: [{285}] cmd={cmd}, result={result}");
				}
				rc = result != "0";
			}
			catch (SonoLabAcousticException)
			{
				throw;
			}
			catch (FormatException ex)
			{
				string msg = "Error parsing reply from board";
				_logger.Error(msg, ex);
				throw new SonoLabAcousticException(msg, ex)
				{
					AcousticCommError = CommError.ReplyError,
					AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
				};
			}
			return rc;
        }


		public virtual void SetVadjRawValueOverride(int value)
        {
            // The int type allows negative values. value.ToString() uses the current culture's
            // negative sign, so -1 is sent as "-1" under cultures whose sign is the ASCII hyphen.
            string cmd = "SET\t0\t158\t" + value.ToString().ToLower();
			string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			if (int.Parse(result) != value)
			{
				_logger.Warn($"SET: value of  VadjRawValueOverride={value} was rejected by the controller and stayed as result={result}");
			}
			else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
			{
				_logger.Info($"SET VadjRawValueOverride: [{158}] cmd={cmd}, result={result}");
			}

        }


		public virtual int GetVadjRawValueOverride()
        {
            int rc = -1;
            string cmd = "GET\t0\t158";
			try
			{
				string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					_logger.Info($"GET VadjRawValueOverride: [{158}] cmd={cmd}, result={result}");
				}
				// A reply of "-1" parses to -1. No range check is applied to the result.
				rc = Int32.Parse(result);
			}
			catch (SonoLabAcousticException)
			{
				throw;
			}
			catch (FormatException ex)
			{
				string msg = "Error parsing reply from board";
				_logger.Error(msg, ex);
				throw new SonoLabAcousticException(msg, ex)
				{
					AcousticCommError = CommError.ReplyError,
					AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
				};
			}
			return rc;
        }


		public virtual void SetFreqHoppingExcursion(float value)
        {
            // If the invariant text of a large value uses an exponent, ToLower changes its E to e,
            // so "1E+20" is sent as "1e+20".
            string cmd = "SET\t0\t216\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
			string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			double resultDouble = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
			if (resultDouble != Math.Round(value, 2))
			{
				_logger.Warn($"SET: value of  FreqHoppingExcursion={value} was rejected by the controller and stayed as result={result}");
			}
			else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
			{
				_logger.Info($"SET FreqHoppingExcursion: [{216}] cmd={cmd}, result={result}");
			}

        }


		/// <summary>
		/// Float read of parameter 216. Large replies are returned at float precision, with no
		/// rounding.
		/// </summary>
		public virtual float GetFreqHoppingExcursion()
        {
            float rc = 10000f;
            string cmd = "GET\t0\t216";
			try
			{
				string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					_logger.Info($"GET FreqHoppingExcursion: [{216}] cmd={cmd}, result={result}");
				}
				if (result.Contains("inf")) { result = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture); }
				rc = Single.Parse(result, CultureInfo.InvariantCulture);
			}
			catch (SonoLabAcousticException)
			{
				throw;
			}
			catch (FormatException ex)
			{
				string msg = "Error parsing reply from board";
				_logger.Error(msg, ex);
				throw new SonoLabAcousticException(msg, ex)
				{
					AcousticCommError = CommError.ReplyError,
					AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
				};
			}
			return rc;
        }


		public virtual void SetFreqHoppingPeriod(float value)
        {
            string cmd = "SET\t0\t217\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
			string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			double resultDouble = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
			// Same two-decimal acceptance test as the other float setters, applied to parameter
			// 217.
			if (resultDouble != Math.Round(value, 2))
			{
				_logger.Warn($"SET: value of  FreqHoppingPeriod={value} was rejected by the controller and stayed as result={result}");
			}
			else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
			{
				_logger.Info($"SET FreqHoppingPeriod: [{217}] cmd={cmd}, result={result}");
			}

        }


		/// <summary>
		/// Reads parameter 217 back, so a caller can compare it with the value passed to
		/// SetFreqHoppingPeriod.
		/// </summary>
		public virtual float GetFreqHoppingPeriod()
        {
            float rc = 1f;
            string cmd = "GET\t0\t217";
			try
			{
				string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					_logger.Info($"GET FreqHoppingPeriod: [{217}] cmd={cmd}, result={result}");
				}
				if (result.Contains("inf")) { result = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture); }
				rc = Single.Parse(result, CultureInfo.InvariantCulture);
			}
			catch (SonoLabAcousticException)
			{
				throw;
			}
			catch (FormatException ex)
			{
				string msg = "Error parsing reply from board";
				_logger.Error(msg, ex);
				throw new SonoLabAcousticException(msg, ex)
				{
					AcousticCommError = CommError.ReplyError,
					AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
				};
			}
			return rc;
        }


		public virtual void SetFreqHoppingMultiStepped(bool value)
        {
            string cmd = "SET\t0\t223\t" + value.ToString().ToLower();
			string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			// A mismatch here throws. The caller must catch SonoLabAcousticSetValueFailedException
			// to carry on after a rejected hopping mode.
			if ((result == "1" ? 1 : 0) != (value ? 1 : 0))
			{
				_logger.Warn($"SET: value of  FreqHoppingMultiStepped={value} was rejected by the controller and stayed as result={result}");
				throw new SonoLabAcousticSetValueFailedException("Controller rejected SET command value");
			}
			else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
			{
				_logger.Info($"SET FreqHoppingMultiStepped: [{223}] cmd={cmd}, result={result}");
			}

        }


		public virtual bool GetFreqHoppingMultiStepped()
        {
            bool rc = true;
            string cmd = "GET\t0\t223";
			try
			{
				string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					_logger.Info($"GET FreqHoppingMultiStepped: [{223}] cmd={cmd}, result={result}");
				}
				// Only "0" gives false, so the result can be true even when the controller's reply
				// would have failed the setter's exact "1" test.
				rc = result != "0";
			}
			catch (SonoLabAcousticException)
			{
				throw;
			}
			catch (FormatException ex)
			{
				string msg = "Error parsing reply from board";
				_logger.Error(msg, ex);
				throw new SonoLabAcousticException(msg, ex)
				{
					AcousticCommError = CommError.ReplyError,
					AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
				};
			}
			return rc;
        }


		public virtual void SetFreqHoppingUniformTimes(bool value)
        {
            string cmd = "SET\t0\t275\t" + value.ToString().ToLower();
			string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			// Same strict "1" test as the other bool setters, with a warning followed by a throw
			// on mismatch.
			if ((result == "1" ? 1 : 0) != (value ? 1 : 0))
			{
				_logger.Warn($"SET: value of  FreqHoppingUniformTimes={value} was rejected by the controller and stayed as result={result}");
				throw new SonoLabAcousticSetValueFailedException("Controller rejected SET command value");
			}
			else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
			{
				_logger.Info($"SET FreqHoppingUniformTimes: [{275}] cmd={cmd}, result={result}");
			}

        }


		public virtual bool GetFreqHoppingUniformTimes()
        {
            bool rc = false;
            string cmd = "GET\t0\t275";
			try
			{
				string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					_logger.Info($"GET FreqHoppingUniformTimes: [{275}] cmd={cmd}, result={result}");
				}
				// Bool read of parameter 275 under the same "anything but 0 is true" rule.
				rc = result != "0";
			}
			catch (SonoLabAcousticException)
			{
				throw;
			}
			catch (FormatException ex)
			{
				string msg = "Error parsing reply from board";
				_logger.Error(msg, ex);
				throw new SonoLabAcousticException(msg, ex)
				{
					AcousticCommError = CommError.ReplyError,
					AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
				};
			}
			return rc;
        }


		public virtual void SetStartRampupTimeDF(float value)
        {
            string cmd = "SET\t0\t268\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
			string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			// Worked check: a request of 0 passes when the reply is "0", "0.00" or "0.004",
			// because each of them rounds to 0.00.
			double resultDouble = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
			if (resultDouble != Math.Round(value, 2))
			{
				_logger.Warn($"SET: value of  StartRampupTimeDF={value} was rejected by the controller and stayed as result={result}");
			}
			else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
			{
				_logger.Info($"SET StartRampupTimeDF: [{268}] cmd={cmd}, result={result}");
			}

        }


		/// <summary>
		/// Float read of parameter 268. The parsed reply replaces rc, and a malformed reply throws
		/// the wrapped SonoLabAcousticException.
		/// </summary>
		public virtual float GetStartRampupTimeDF()
        {
            float rc = 0f;
            string cmd = "GET\t0\t268";
			try
			{
				string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					_logger.Info($"GET StartRampupTimeDF: [{268}] cmd={cmd}, result={result}");
				}
				if (result.Contains("inf")) { result = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture); }
				rc = Single.Parse(result, CultureInfo.InvariantCulture);
			}
			catch (SonoLabAcousticException)
			{
				throw;
			}
			catch (FormatException ex)
			{
				string msg = "Error parsing reply from board";
				_logger.Error(msg, ex);
				throw new SonoLabAcousticException(msg, ex)
				{
					AcousticCommError = CommError.ReplyError,
					AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
				};
			}
			return rc;
        }


		public virtual void SetStartRampupTimePIP(float value)
        {
            string cmd = "SET\t0\t269\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
			string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			// Same rounding rule as SetStartRampupTimeDF. A reply that differs only in the third
			// decimal place is still treated as accepted.
			double resultDouble = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
			if (resultDouble != Math.Round(value, 2))
			{
				_logger.Warn($"SET: value of  StartRampupTimePIP={value} was rejected by the controller and stayed as result={result}");
			}
			else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
			{
				_logger.Info($"SET StartRampupTimePIP: [{269}] cmd={cmd}, result={result}");
			}

        }


		/// <summary>
		/// Float read of parameter 269. It is the counterpart of SetStartRampupTimePIP, with the
		/// same "inf" rewrite and error wrapping as the other float getters.
		/// </summary>
		public virtual float GetStartRampupTimePIP()
        {
            float rc = 0f;
            string cmd = "GET\t0\t269";
			try
			{
				string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				{
					_logger.Info($"GET StartRampupTimePIP: [{269}] cmd={cmd}, result={result}");
				}
				if (result.Contains("inf")) { result = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture); }
				rc = Single.Parse(result, CultureInfo.InvariantCulture);
			}
			catch (SonoLabAcousticException)
			{
				throw;
			}
			catch (FormatException ex)
			{
				string msg = "Error parsing reply from board";
				_logger.Error(msg, ex);
				throw new SonoLabAcousticException(msg, ex)
				{
					AcousticCommError = CommError.ReplyError,
					AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
				};
			}
			return rc;
        }


    }
}
