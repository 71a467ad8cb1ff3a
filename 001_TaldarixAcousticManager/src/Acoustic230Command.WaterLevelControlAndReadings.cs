/*
 * Reads and writes numbered parameters on the acoustic controller board: water-level control
 * settings, pump speeds, supply-voltage monitors and other readings. Each method does one
 * request/reply exchange through _acoustic230Comm.SendReceiveCommandWithRetry. Requests are
 * tab-separated text: "GET" or "SET", a command id field, the parameter number and, for writes,
 * the new value. Getters parse the reply into a float, UInt32, bool or string, and turn a
 * FormatException into a SonoLabAcousticException tagged as a reply format error. Setters compare
 * the board's reply with the requested value and only log a warning on a mismatch. The methods can
 * be called in any order; the only state changed here is _cidControlWaterLevel, advanced by
 * SetControlWaterLevel.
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
    /// Reads parameter 225 as an unsigned integer. A reply of "90" yields 90. A negative reply or
    /// one above UInt32.MaxValue makes UInt32.Parse throw OverflowException, which neither catch
    /// clause handles, so it reaches the caller unwrapped.
    /// </summary>
    public virtual UInt32 GetWaterLevelDrainEvacEvacuationTime()
	{
		UInt32 result = 120;
		string reqStr = "GET	0	225";
		try
        {
           // The exchange sends the request text and returns the board's reply as a string; errors
           // it raises as SonoLabAcousticException go to the first catch below.
           string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(reqStr);
			// The log is written before parsing, so with the debug flag on, the raw reply is
			// recorded even when the parse that follows fails.
			if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
			{
                 _logger.Info(string.Format("GET WaterLevelDrainEvacEvacuationTime: [{0}] cmd={1}, result={2}", 225, reqStr, replyStr));
            }
            // No format provider is given, so the current culture and the default integer style
            // apply: surrounding whitespace and a leading sign are accepted, but "1,000" or "12.5"
            // throw FormatException.
            result = UInt32.Parse(replyStr);
		}
		catch (SonoLabAcousticException)
		{
			// throw; keeps the original stack trace and classification, so a failed exchange is
			// not re-reported as a reply format error.
			throw;
		}
		catch (FormatException ex)
		{
			string msg = "Error parsing reply from board";
			_logger.Error(msg, ex);
			// The FormatException becomes the inner exception, and the tags CommError.ReplyError
			// and InstrumentReplyFormatError let callers tell a reply that arrived but could not
			// be parsed from an exchange that failed.
			throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
        }
        return result;
	}
	/// <summary>
	/// Writes parameter 229 and treats the reply as the value the board now holds. The requested
	/// and returned values are both rounded to two decimals before comparing, so 20.004 echoed as
	/// "20" counts as accepted, while an echo of "15" logs a warning. A mismatch never throws; the
	/// log is the only sign of it.
	/// </summary>
	public virtual void SetWaterLevelSpeedLevelingPumpBoard(float value)
	{
		// Invariant formatting plus ToLower keeps the request locale-independent: 2.5f is sent as
		// "2.5" even where the decimal separator is a comma, and 1E+20f goes out as "1e+20".
		string reqStr = "SET	0	229	" + value.ToString(CultureInfo.InvariantCulture).ToLower();
		// This exchange and the parse below have no try/catch, so a SonoLabAcousticException, or a
		// FormatException from an unparsable reply, reaches the caller directly rather than being
		// wrapped as in the getters.
		string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(reqStr);
		// The parsed float and the requested float are both widened to double before Math.Round,
		// so a reply with the same digits as the request compares equal after rounding.
		var newVal = Math.Round(float.Parse(replyStr, CultureInfo.InvariantCulture), 2);
		// The comparison is exact equality of the rounded doubles; NaN never equals itself, so
		// setting NaN always takes the warning branch.
		if (newVal != Math.Round(value, 2))
		{
			 _logger.Warn(string.Format("SET: value of  WaterLevelSpeedLevelingPumpBoard={0} was rejected by the controller and stayed as result={1}", value, replyStr));
		}
		else
		{
		  // Debug logging happens only for accepted values; the rejection warning above is written
		  // whatever this flag says.
		  if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
			{
                _logger.Info(string.Format("SET WaterLevelSpeedLevelingPumpBoard: [{0}] cmd={1}, result={2}", 229, reqStr, replyStr));
			}
		}
		return;
	}
	/// <summary>
	/// Reads parameter 229 back with the invariant culture, so a reply "12.5" gives 12.5f
	/// regardless of the local decimal separator.
	/// </summary>
	public virtual float GetWaterLevelSpeedLevelingPumpBoard()
	{
		float result = 20F;
		string reqStr = "GET	0	229";
		try
		{
			string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(reqStr);
			if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
			{
                _logger.Info(string.Format("GET WaterLevelSpeedLevelingPumpBoard: [{0}] cmd={1}, result={2}", 229, reqStr, replyStr));
            }
            // A reply containing "inf" anywhere is replaced by the invariant text of
            // float.PositiveInfinity, which float.Parse reads back as positive infinity. The test
            // is a case-sensitive substring match, so "-inf" also becomes positive infinity, while
            // "INF" is left for float.Parse.
            if (replyStr.Contains("inf"))
            {
                replyStr = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
            }
            // An empty or non-numeric reply throws FormatException here, which is logged at error
            // level and wrapped below.
            result = float.Parse(replyStr, CultureInfo.InvariantCulture);
		}
		catch (SonoLabAcousticException)
		{
			throw;
		}
		catch (FormatException ex)
		{
			string msg = "Error parsing reply from board";
			_logger.Error(msg, ex);
			throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
		}
        return result;
	}
	/// <summary>
	/// Same write-and-check sequence as the pump-board setter, on parameter 242. For example,
	/// 7.126f rounds to 7.13, and an echo of "7.13" also rounds to 7.13 and is accepted. An echo of
	/// "7.12" logs the requested value and the returned text.
	/// </summary>
	public virtual void SetWaterLevelSpeedLevelingSlowBoard(float value)
	{
		// ToLower only changes exponent letters and special values; float.PositiveInfinity, for
		// instance, is sent as "infinity".
		string reqStr = "SET	0	242	" + value.ToString(CultureInfo.InvariantCulture).ToLower();
		string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(reqStr);
		var newVal = Math.Round(float.Parse(replyStr, CultureInfo.InvariantCulture), 2);
		if (newVal != Math.Round(value, 2))
		{
			 _logger.Warn(string.Format("SET: value of  WaterLevelSpeedLevelingSlowBoard={0} was rejected by the controller and stayed as result={1}", value, replyStr));
		}
		else
		{
		  if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
			{
                _logger.Info(string.Format("SET WaterLevelSpeedLevelingSlowBoard: [{0}] cmd={1}, result={2}", 242, reqStr, replyStr));
			}
		}
		return;
	}
	/// <summary>
	/// Reads parameter 242 with the same infinity substitution and invariant parsing as the other
	/// float getters.
	/// </summary>
	public virtual float GetWaterLevelSpeedLevelingSlowBoard()
	{
		float result = 10F;
		string reqStr = "GET	0	242";
		try
		{
			string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(reqStr);
			if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
			{
                _logger.Info(string.Format("GET WaterLevelSpeedLevelingSlowBoard: [{0}] cmd={1}, result={2}", 242, reqStr, replyStr));
            }
            if (replyStr.Contains("inf"))
            {
                replyStr = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
            }
            result = float.Parse(replyStr, CultureInfo.InvariantCulture);
		}
		catch (SonoLabAcousticException)
		{
			throw;
		}
		catch (FormatException ex)
		{
			string msg = "Error parsing reply from board";
			_logger.Error(msg, ex);
			throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
		}
        return result;
	}
	/// <summary>
	/// Writes parameter 243 with the same reply check. Because both sides are rounded to two
	/// decimals, differences smaller than about 0.005 between request and reply are not reported.
	/// </summary>
	public virtual void SetWaterLevelCloseLevelingSlowBoard(float value)
	{
		string reqStr = "SET	0	243	" + value.ToString(CultureInfo.InvariantCulture).ToLower();
		string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(reqStr);
		var newVal = Math.Round(float.Parse(replyStr, CultureInfo.InvariantCulture), 2);
		if (newVal != Math.Round(value, 2))
		{
			 _logger.Warn(string.Format("SET: value of  WaterLevelCloseLevelingSlowBoard={0} was rejected by the controller and stayed as result={1}", value, replyStr));
		}
		else
		{
		  if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
			{
                _logger.Info(string.Format("SET WaterLevelCloseLevelingSlowBoard: [{0}] cmd={1}, result={2}", 243, reqStr, replyStr));
			}
		}
		return;
	}
	/// <summary>
	/// Reads parameter 243 as a float; the reply is parsed the same way as parameter 229 above.
	/// </summary>
	public virtual float GetWaterLevelCloseLevelingSlowBoard()
	{
		float result = 0F;
		string reqStr = "GET	0	243";
		try
		{
			string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(reqStr);
			if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
			{
                _logger.Info(string.Format("GET WaterLevelCloseLevelingSlowBoard: [{0}] cmd={1}, result={2}", 243, reqStr, replyStr));
            }
            if (replyStr.Contains("inf"))
            {
                replyStr = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
            }
            result = float.Parse(replyStr, CultureInfo.InvariantCulture);
		}
		catch (SonoLabAcousticException)
		{
			throw;
		}
		catch (FormatException ex)
		{
			string msg = "Error parsing reply from board";
			_logger.Error(msg, ex);
			throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
		}
        return result;
	}
	/// <summary>
	/// Sends free-form text to parameter 138. Unlike the other setters, the second request field is
	/// _cidControlWaterLevel rather than 0. The reply is only logged and never compared with the
	/// value, so a rejection goes unnoticed here. The text is lower-cased, so "Fill" is sent as
	/// "fill"; a null value throws before anything is sent.
	/// </summary>
	public virtual void SetControlWaterLevel(string value)
	{
		string reqStr = string.Format("SET	{0}	138	", _cidControlWaterLevel) + value.ToString().ToLower();
		// The counter is advanced after it is formatted into the request, so this call sends its
		// current value and the next call sends the following one. It advances even if the
		// exchange below throws.
		++_cidControlWaterLevel;
		string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(reqStr);
		// The reply is not parsed, so no reply format error can arise here; only the exchange
		// itself can throw.
		if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
		{
            _logger.Info(string.Format("SET ControlWaterLevel: [{0}] cmd={1}, result={2}", 138, reqStr, replyStr));
        }
        return;
	}
	/// <summary>
	/// Returns the reply to parameter 138 verbatim, with no trimming, case change or parsing.
	/// </summary>
	public virtual string GetControlWaterLevel()
	{
		string result = string.Empty;
		string reqStr = "GET	0	138";
		try
        {
           string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(reqStr);
			if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
			{
                _logger.Info(string.Format("GET ControlWaterLevel: [{0}] cmd={1}, result={2}", 138, reqStr, replyStr));
            }
            result = replyStr;
		}
		catch (SonoLabAcousticException)
		{
			throw;
		}
		catch (FormatException ex)
		{
			string msg = "Error parsing reply from board";
			_logger.Error(msg, ex);
			throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
        }
        return result;
	}
	/// <summary>
	/// Reads parameter 211 with the same integer parsing rules as the other UInt32 getters,
	/// including OverflowException passing through unwrapped.
	/// </summary>
	public virtual UInt32 GetControlWaterLevelCid()
	{
		UInt32 result = 0;
		string reqStr = "GET	0	211";
		try
        {
           string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(reqStr);
			if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
			{
                _logger.Info(string.Format("GET ControlWaterLevelCid: [{0}] cmd={1}, result={2}", 211, reqStr, replyStr));
            }
            result = UInt32.Parse(replyStr);
		}
		catch (SonoLabAcousticException)
		{
			throw;
		}
		catch (FormatException ex)
		{
			string msg = "Error parsing reply from board";
			_logger.Error(msg, ex);
			throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
        }
        return result;
	}
	/// <summary>
	/// Reads parameter 184 as a raw UInt32 bit set. No bits are interpreted here; callers test them
	/// themselves.
	/// </summary>
	public virtual UInt32 GetControlWaterLevelFlags()
	{
		UInt32 result = 0;
		string reqStr = "GET	0	184";
		try
        {
           string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(reqStr);
			if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
			{
                _logger.Info(string.Format("GET ControlWaterLevelFlags: [{0}] cmd={1}, result={2}", 184, reqStr, replyStr));
            }
            result = UInt32.Parse(replyStr);
		}
		catch (SonoLabAcousticException)
		{
			throw;
		}
		catch (FormatException ex)
		{
			string msg = "Error parsing reply from board";
			_logger.Error(msg, ex);
			throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
        }
        return result;
	}
	/// <summary>
	/// Returns the text reply to parameter 46 unchanged; nothing in the try parses it, so the
	/// result is exactly what the exchange returned.
	/// </summary>
	public virtual string GetChillerIDN()
	{
		string result = "";
		string reqStr = "GET	0	46";
		try
        {
           string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(reqStr);
			if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
			{
                _logger.Info(string.Format("GET ChillerIDN: [{0}] cmd={1}, result={2}", 46, reqStr, replyStr));
            }
            result = replyStr;
		}
		catch (SonoLabAcousticException)
		{
			throw;
		}
		catch (FormatException ex)
		{
			string msg = "Error parsing reply from board";
			_logger.Error(msg, ex);
			throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
        }
        return result;
	}
	/// <summary>
	/// Maps parameter 26 to a bool by exact string comparison: only a reply of exactly "0" gives
	/// false. Any other text, such as "1", "00", " 0" or an empty reply, gives true.
	/// </summary>
	public virtual bool GetIsHomed()
	{
		bool result = false;
		string reqStr = "GET	0	26";
		try
        {
           string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(reqStr);
			if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
			{
                _logger.Info(string.Format("GET IsHomed: [{0}] cmd={1}, result={2}", 26, reqStr, replyStr));
            }
            result = (replyStr != "0");
		}
		catch (SonoLabAcousticException)
		{
			throw;
		}
		catch (FormatException ex)
		{
			string msg = "Error parsing reply from board";
			_logger.Error(msg, ex);
			throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
        }
        return result;
	}
	/// <summary>
	/// Reads parameter 27 as a float. Most getters from here on repeat this exact pattern and
	/// differ only in parameter number and log label.
	/// </summary>
	public virtual float GetSpeedPump1()
	{
		float result = 0F;
		string reqStr = "GET	0	27";
		try
		{
			string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(reqStr);
			if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
			{
                _logger.Info(string.Format("GET SpeedPump1: [{0}] cmd={1}, result={2}", 27, reqStr, replyStr));
            }
            if (replyStr.Contains("inf"))
            {
                replyStr = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
            }
            result = float.Parse(replyStr, CultureInfo.InvariantCulture);
		}
		catch (SonoLabAcousticException)
		{
			throw;
		}
		catch (FormatException ex)
		{
			string msg = "Error parsing reply from board";
			_logger.Error(msg, ex);
			throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
		}
        return result;
	}
	/// <summary>
	/// Reads parameter 28 as a float with the same infinity handling as pump 1.
	/// </summary>
	public virtual float GetSpeedPump2()
	{
		float result = 0F;
		string reqStr = "GET	0	28";
		try
		{
			string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(reqStr);
			if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
			{
                _logger.Info(string.Format("GET SpeedPump2: [{0}] cmd={1}, result={2}", 28, reqStr, replyStr));
            }
            if (replyStr.Contains("inf"))
            {
                replyStr = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
            }
            result = float.Parse(replyStr, CultureInfo.InvariantCulture);
		}
		catch (SonoLabAcousticException)
		{
			throw;
		}
		catch (FormatException ex)
		{
			string msg = "Error parsing reply from board";
			_logger.Error(msg, ex);
			throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
		}
        return result;
	}
	/// <summary>
	/// Reads parameter 29. Value, units and sign are whatever the board reports; no scaling or
	/// conversion is applied here.
	/// </summary>
	public virtual float GetVoltageMonitor_p48V()
	{
		float result = 0F;
		string reqStr = "GET	0	29";
		try
		{
			string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(reqStr);
			if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
			{
                _logger.Info(string.Format("GET VoltageMonitor_p48V: [{0}] cmd={1}, result={2}", 29, reqStr, replyStr));
            }
            if (replyStr.Contains("inf"))
            {
                replyStr = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
            }
            result = float.Parse(replyStr, CultureInfo.InvariantCulture);
		}
		catch (SonoLabAcousticException)
		{
			throw;
		}
		catch (FormatException ex)
		{
			string msg = "Error parsing reply from board";
			_logger.Error(msg, ex);
			throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
		}
        return result;
	}
	/// <summary>
	/// Reads parameter 30 as a float, unconverted.
	/// </summary>
	public virtual float GetVoltageMonitor_p24V()
	{
		float result = 0F;
		string reqStr = "GET	0	30";
		try
		{
			string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(reqStr);
			if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
			{
                _logger.Info(string.Format("GET VoltageMonitor_p24V: [{0}] cmd={1}, result={2}", 30, reqStr, replyStr));
            }
            if (replyStr.Contains("inf"))
            {
                replyStr = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
            }
            result = float.Parse(replyStr, CultureInfo.InvariantCulture);
		}
		catch (SonoLabAcousticException)
		{
			throw;
		}
		catch (FormatException ex)
		{
			string msg = "Error parsing reply from board";
			_logger.Error(msg, ex);
			throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
		}
        return result;
	}
	/// <summary>
	/// Reads parameter 31 as a float, unconverted.
	/// </summary>
	public virtual float GetVoltageMonitor_p12V()
	{
		float result = 0F;
		string reqStr = "GET	0	31";
		try
		{
			string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(reqStr);
			if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
			{
                _logger.Info(string.Format("GET VoltageMonitor_p12V: [{0}] cmd={1}, result={2}", 31, reqStr, replyStr));
            }
            if (replyStr.Contains("inf"))
            {
                replyStr = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
            }
            result = float.Parse(replyStr, CultureInfo.InvariantCulture);
		}
		catch (SonoLabAcousticException)
		{
			throw;
		}
		catch (FormatException ex)
		{
			string msg = "Error parsing reply from board";
			_logger.Error(msg, ex);
			throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
		}
        return result;
	}
	/// <summary>
	/// Reads parameter 32 as a float, unconverted.
	/// </summary>
	public virtual float GetVoltageMonitor_p5V()
	{
		float result = 0F;
		string reqStr = "GET	0	32";
		try
		{
			string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(reqStr);
			if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
			{
                _logger.Info(string.Format("GET VoltageMonitor_p5V: [{0}] cmd={1}, result={2}", 32, reqStr, replyStr));
            }
            if (replyStr.Contains("inf"))
            {
                replyStr = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
            }
            result = float.Parse(replyStr, CultureInfo.InvariantCulture);
		}
		catch (SonoLabAcousticException)
		{
			throw;
		}
		catch (FormatException ex)
		{
			string msg = "Error parsing reply from board";
			_logger.Error(msg, ex);
			throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
		}
        return result;
	}
	/// <summary>
	/// Reads parameter 33. The parsed value is returned as is, so the sign of the result is the
	/// sign the board sends.
	/// </summary>
	public virtual float GetVoltageMonitor_n5V()
	{
		float result = 0F;
		string reqStr = "GET	0	33";
		try
		{
			string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(reqStr);
			if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
			{
                _logger.Info(string.Format("GET VoltageMonitor_n5V: [{0}] cmd={1}, result={2}", 33, reqStr, replyStr));
            }
            if (replyStr.Contains("inf"))
            {
                replyStr = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
            }
            result = float.Parse(replyStr, CultureInfo.InvariantCulture);
		}
		catch (SonoLabAcousticException)
		{
			throw;
		}
		catch (FormatException ex)
		{
			string msg = "Error parsing reply from board";
			_logger.Error(msg, ex);
			throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
		}
        return result;
	}
	/// <summary>
	/// Reads parameter 34 as a float, keeping the sign the board sends.
	/// </summary>
	public virtual float GetVoltageMonitor_n12V()
	{
		float result = 0F;
		string reqStr = "GET	0	34";
		try
		{
			string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(reqStr);
			if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
			{
                _logger.Info(string.Format("GET VoltageMonitor_n12V: [{0}] cmd={1}, result={2}", 34, reqStr, replyStr));
            }
            if (replyStr.Contains("inf"))
            {
                replyStr = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
            }
            result = float.Parse(replyStr, CultureInfo.InvariantCulture);
		}
		catch (SonoLabAcousticException)
		{
			throw;
		}
		catch (FormatException ex)
		{
			string msg = "Error parsing reply from board";
			_logger.Error(msg, ex);
			throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
		}
        return result;
	}
	/// <summary>
	/// Reads parameter 311 as a UInt32 mask. Individual bits are not decoded here, and the integer
	/// parsing rules of the other UInt32 getters apply.
	/// </summary>
	public virtual UInt32 GetVoltageMonitorLimitErrorsMask()
	{
		UInt32 result = 0;
		string reqStr = "GET	0	311";
		try
        {
           string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(reqStr);
			if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
			{
                _logger.Info(string.Format("GET VoltageMonitorLimitErrorsMask: [{0}] cmd={1}, result={2}", 311, reqStr, replyStr));
            }
            result = UInt32.Parse(replyStr);
		}
		catch (SonoLabAcousticException)
		{
			throw;
		}
		catch (FormatException ex)
		{
			string msg = "Error parsing reply from board";
			_logger.Error(msg, ex);
			throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
        }
        return result;
	}
	/// <summary>
	/// Reads parameter 35 as a float with invariant parsing.
	/// </summary>
	public virtual float GetBatteryVoltage()
	{
		float result = 0F;
		string reqStr = "GET	0	35";
		try
		{
			string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(reqStr);
			if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
			{
                _logger.Info(string.Format("GET BatteryVoltage: [{0}] cmd={1}, result={2}", 35, reqStr, replyStr));
            }
            if (replyStr.Contains("inf"))
            {
                replyStr = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
            }
            result = float.Parse(replyStr, CultureInfo.InvariantCulture);
		}
		catch (SonoLabAcousticException)
		{
			throw;
		}
		catch (FormatException ex)
		{
			string msg = "Error parsing reply from board";
			_logger.Error(msg, ex);
			throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
		}
        return result;
	}
	/// <summary>
	/// Reads parameter 36 as a float with invariant parsing.
	/// </summary>
	public virtual float GetMcuTemperature()
	{
		float result = 0F;
		string reqStr = "GET	0	36";
		try
		{
			string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(reqStr);
			if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
			{
                _logger.Info(string.Format("GET McuTemperature: [{0}] cmd={1}, result={2}", 36, reqStr, replyStr));
            }
            if (replyStr.Contains("inf"))
            {
                replyStr = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
            }
            result = float.Parse(replyStr, CultureInfo.InvariantCulture);
		}
		catch (SonoLabAcousticException)
		{
			throw;
		}
		catch (FormatException ex)
		{
			string msg = "Error parsing reply from board";
			_logger.Error(msg, ex);
			throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
		}
        return result;
	}
	/// <summary>
	/// Reads parameter 182, which lies outside the 27–41 run of readings but is handled the same
	/// way.
	/// </summary>
	public virtual float GetVRefPinVoltage()
	{
		float result = 0F;
		string reqStr = "GET	0	182";
		try
		{
			string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(reqStr);
			if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
			{
                _logger.Info(string.Format("GET VRefPinVoltage: [{0}] cmd={1}, result={2}", 182, reqStr, replyStr));
            }
            if (replyStr.Contains("inf"))
            {
                replyStr = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
            }
            result = float.Parse(replyStr, CultureInfo.InvariantCulture);
		}
		catch (SonoLabAcousticException)
		{
			throw;
		}
		catch (FormatException ex)
		{
			string msg = "Error parsing reply from board";
			_logger.Error(msg, ex);
			throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
		}
        return result;
	}
	/// <summary>
	/// Reads parameter 37 as a float.
	/// </summary>
	public virtual float GetMeasuredVadj()
	{
		float result = 0F;
		string reqStr = "GET	0	37";
		try
		{
			string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(reqStr);
			if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
			{
                _logger.Info(string.Format("GET MeasuredVadj: [{0}] cmd={1}, result={2}", 37, reqStr, replyStr));
            }
            if (replyStr.Contains("inf"))
            {
                replyStr = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
            }
            result = float.Parse(replyStr, CultureInfo.InvariantCulture);
		}
		catch (SonoLabAcousticException)
		{
			throw;
		}
		catch (FormatException ex)
		{
			string msg = "Error parsing reply from board";
			_logger.Error(msg, ex);
			throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
		}
        return result;
	}
	/// <summary>
	/// Reads parameter 228. It is a separate parameter from the one read by GetPowerLevel (38), and
	/// the two are queried independently.
	/// </summary>
	public virtual float GetPowerLevelInstantaneous()
	{
		float result = 0F;
		string reqStr = "GET	0	228";
		try
		{
			string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(reqStr);
			if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
			{
                _logger.Info(string.Format("GET PowerLevelInstantaneous: [{0}] cmd={1}, result={2}", 228, reqStr, replyStr));
            }
            if (replyStr.Contains("inf"))
            {
                replyStr = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
            }
            result = float.Parse(replyStr, CultureInfo.InvariantCulture);
		}
		catch (SonoLabAcousticException)
		{
			throw;
		}
		catch (FormatException ex)
		{
			string msg = "Error parsing reply from board";
			_logger.Error(msg, ex);
			throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
		}
        return result;
	}
	/// <summary>
	/// Reads parameter 38 as a float.
	/// </summary>
	public virtual float GetPowerLevel()
	{
		float result = 0F;
		string reqStr = "GET	0	38";
		try
		{
			string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(reqStr);
			if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
			{
                _logger.Info(string.Format("GET PowerLevel: [{0}] cmd={1}, result={2}", 38, reqStr, replyStr));
            }
            if (replyStr.Contains("inf"))
            {
                replyStr = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
            }
            result = float.Parse(replyStr, CultureInfo.InvariantCulture);
		}
		catch (SonoLabAcousticException)
		{
			throw;
		}
		catch (FormatException ex)
		{
			string msg = "Error parsing reply from board";
			_logger.Error(msg, ex);
			throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
		}
        return result;
	}
	/// <summary>
	/// Reads parameter 39 as a float.
	/// </summary>
	public virtual float GetISquared()
	{
		float result = 0F;
		string reqStr = "GET	0	39";
		try
		{
			string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(reqStr);
			if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
			{
                _logger.Info(string.Format("GET ISquared: [{0}] cmd={1}, result={2}", 39, reqStr, replyStr));
            }
            if (replyStr.Contains("inf"))
            {
                replyStr = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
            }
            result = float.Parse(replyStr, CultureInfo.InvariantCulture);
		}
		catch (SonoLabAcousticException)
		{
			throw;
		}
		catch (FormatException ex)
		{
			string msg = "Error parsing reply from board";
			_logger.Error(msg, ex);
			throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
		}
        return result;
	}
	/// <summary>
	/// Reads parameter 40 as a float.
	/// </summary>
	public virtual float GetHumidity()
	{
		float result = 0F;
		string reqStr = "GET	0	40";
		try
		{
			string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(reqStr);
			if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
			{
                _logger.Info(string.Format("GET Humidity: [{0}] cmd={1}, result={2}", 40, reqStr, replyStr));
            }
            if (replyStr.Contains("inf"))
            {
                replyStr = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
            }
            result = float.Parse(replyStr, CultureInfo.InvariantCulture);
		}
		catch (SonoLabAcousticException)
		{
			throw;
		}
		catch (FormatException ex)
		{
			string msg = "Error parsing reply from board";
			_logger.Error(msg, ex);
			throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
		}
        return result;
	}
	/// <summary>
	/// Reads parameter 41 as a float. As in every float getter, a reply containing "inf" becomes
	/// positive infinity rather than an error.
	/// </summary>
	public virtual float GetWaterPressure()
	{
		float result = 0F;
		string reqStr = "GET	0	41";
		try
		{
			string replyStr = _acoustic230Comm.SendReceiveCommandWithRetry(reqStr);
			if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
			{
                _logger.Info(string.Format("GET WaterPressure: [{0}] cmd={1}, result={2}", 41, reqStr, replyStr));
            }
            if (replyStr.Contains("inf"))
            {
                replyStr = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
            }
            result = float.Parse(replyStr, CultureInfo.InvariantCulture);
		}
		catch (SonoLabAcousticException)
		{
			throw;
		}
		catch (FormatException ex)
		{
			string msg = "Error parsing reply from board";
			_logger.Error(msg, ex);
			throw new SonoLabAcousticException(msg, ex) { AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError };
		}
        return result;
	}
  }
}
