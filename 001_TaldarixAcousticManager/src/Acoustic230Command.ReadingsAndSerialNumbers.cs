/*
 * Reads sensor values and reads or writes identity strings on the acoustic board, each call making
 * one round trip of a tab-separated text command through
 * _acoustic230Comm.SendReceiveCommandWithRetry. Each getter sends a fixed GET command ending in a
 * parameter number and logs the raw reply when the GET debug flag is on. It then converts the
 * reply to a float, uint, ulong, bool or string. A FormatException is logged and rethrown as
 * SonoLabAcousticException, and one already of that type passes through unchanged. Setters clean
 * the value with EscapeSetCommandValue, send a SET command for the same parameter number, and
 * never parse the reply.
 */
using System;
using System.Globalization;
namespace Taldarix.AcousticManager
{
	/// <summary>
	/// Command sets commands and the responses to be send to the device.
	/// </summary>
	public partial class Acoustic230Command : Taldarix.Common.Interfaces.IAcoustic230Command
	{
		#region Read Only Properties
		
	
		                                   	  
		/// <summary>Gets the water level in the tank.</summary>
		public virtual float GetWaterLevel()
		{
			// The initial 0 is never returned: inside the try the method either assigns a parsed
			// value or throws.
			float rtn = 0;
			// Verbatim string with tab separators: the verb GET, a field that is 0 in every
			// command here, then parameter number 42, the same number the debug log prints in
			// brackets.
			string cmd = @"GET	0	42";
			try {
				// One blocking round trip; any retrying happens inside the comm object, and a
				// SonoLabAcousticException it raises reaches the first catch below.
				string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				// The log is written before parsing, so with the debug flag on, a reply that later
				// fails to parse is still recorded.
				if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				    _logger.Info(string.Format("GET WaterLevel: [{0}] cmd={1}, result={2}", 42, cmd, val));
		// The match is a case-sensitive substring test, so any reply containing inf is replaced by
		// the invariant text for positive infinity, which Single.Parse accepts; a reply of inf
		// therefore returns float.PositiveInfinity.
		if (val.Contains("inf")) val = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
				// The invariant culture fixes the decimal point, so 21.5 parses as 21.5 whatever
				// the machine's regional settings; an empty or non-numeric reply throws
				// FormatException.
				rtn = Single.Parse(val, CultureInfo.InvariantCulture);
			} catch (Taldarix.Common.Exceptions.SonoLabAcousticException) {
				// Listed first so errors already of the domain type are rethrown as they are and
				// not wrapped again as a format error.
				throw;
			} catch (FormatException fe) {
				var msg = $"Error parsing reply from board";
				_logger.Error(msg, fe);
				// Only FormatException is converted: the parse failure becomes the inner
				// exception, and the error is tagged ReplyError and InstrumentReplyFormatError so
				// callers can tell a bad reply from a failed transfer. Other exception types pass
				// up unwrapped.
				throw new Taldarix.Common.Exceptions.SonoLabAcousticException(msg, fe)
				{
					AcousticCommError = Taldarix.Common.CommError.ReplyError,
					AcousticControllerException = Taldarix.Common.AcousticExceptionType
					    .InstrumentReplyFormatError
				};
			}
			return rtn;
		}
		              
                                   	  
		/// <summary>Gets the temperature of the water tank thermistors.</summary>
		public virtual float GetWaterTemperatureReadings()
		{
			float rtn = 0;
			// Parameter 300. The reply must hold a single number: a reply listing several values,
			// such as 21.5 22.0, throws FormatException and reaches the caller as a reply-format
			// error.
			string cmd = @"GET	0	300";
			try {
				string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				    _logger.Info(string.Format("GET WaterTemperatureReadings: [{0}] cmd={1}, result={2}", 300, cmd, val));
		// The same infinity mapping as the water level, so this reading can also come back as a
		// non-finite value.
		if (val.Contains("inf")) val = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
				rtn = Single.Parse(val, CultureInfo.InvariantCulture);
			} catch (Taldarix.Common.Exceptions.SonoLabAcousticException) {
				// Comm-layer failures keep their own error type; only parse failures are re-tagged
				// below.
				throw;
			} catch (FormatException fe) {
				var msg = $"Error parsing reply from board";
				_logger.Error(msg, fe);
				throw new Taldarix.Common.Exceptions.SonoLabAcousticException(msg, fe)
				{
					AcousticCommError = Taldarix.Common.CommError.ReplyError,
					AcousticControllerException = Taldarix.Common.AcousticExceptionType
					    .InstrumentReplyFormatError
				};
			}
			return rtn;
		}
		              
                                   	  
		/// <summary>Gets the water temperature of the tank.</summary>
		public virtual float GetWaterTemperature()
		{
			float rtn = 0;
			// Parameter 43, next to the water level's 42; the reply goes through the same float
			// parsing path.
			string cmd = @"GET	0	43";
			try {
				string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				    _logger.Info(string.Format("GET WaterTemperature: [{0}] cmd={1}, result={2}", 43, cmd, val));
		if (val.Contains("inf")) val = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
				// Worked case: a reply of 37.0 returns 37f, while a reply such as ERR throws
				// FormatException and is rethrown as a SonoLabAcousticException.
				rtn = Single.Parse(val, CultureInfo.InvariantCulture);
			} catch (Taldarix.Common.Exceptions.SonoLabAcousticException) {
				throw;
			} catch (FormatException fe) {
				var msg = $"Error parsing reply from board";
				_logger.Error(msg, fe);
				throw new Taldarix.Common.Exceptions.SonoLabAcousticException(msg, fe)
				{
					AcousticCommError = Taldarix.Common.CommError.ReplyError,
					AcousticControllerException = Taldarix.Common.AcousticExceptionType
					    .InstrumentReplyFormatError
				};
			}
			return rtn;
		}
		              
                                   	  
		/// <summary>Gets the UV lamp current.</summary>
		public virtual float GetUvLampCurrent()
		{
			float rtn = 0;
			// Parameter 208; the reply is returned exactly as the board reports it, with no unit
			// conversion in this method.
			string cmd = @"GET	0	208";
			try {
				string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				    _logger.Info(string.Format("GET UvLampCurrent: [{0}] cmd={1}, result={2}", 208, cmd, val));
		if (val.Contains("inf")) val = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
				// Parsed with the invariant culture like every float reading in this class, so the
				// device's decimal point is always a period.
				rtn = Single.Parse(val, CultureInfo.InvariantCulture);
			} catch (Taldarix.Common.Exceptions.SonoLabAcousticException) {
				throw;
			} catch (FormatException fe) {
				var msg = $"Error parsing reply from board";
				_logger.Error(msg, fe);
				throw new Taldarix.Common.Exceptions.SonoLabAcousticException(msg, fe)
				{
					AcousticCommError = Taldarix.Common.CommError.ReplyError,
					AcousticControllerException = Taldarix.Common.AcousticExceptionType
					    .InstrumentReplyFormatError
				};
			}
			return rtn;
		}
		              
                                   	  
		/// <summary>Gets the ambient temperature.</summary>
		public virtual float GetAmbientTemperature()
		{
			float rtn = 0;
			// Parameter 255.
			string cmd = @"GET	0	255";
			try {
				string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				    _logger.Info(string.Format("GET AmbientTemperature: [{0}] cmd={1}, result={2}", 255, cmd, val));
		if (val.Contains("inf")) val = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
				// Single.Parse's default number style allows leading and trailing whitespace, so a
				// reply of 22.5 with a trailing space still parses.
				rtn = Single.Parse(val, CultureInfo.InvariantCulture);
			} catch (Taldarix.Common.Exceptions.SonoLabAcousticException) {
				throw;
			} catch (FormatException fe) {
				var msg = $"Error parsing reply from board";
				_logger.Error(msg, fe);
				throw new Taldarix.Common.Exceptions.SonoLabAcousticException(msg, fe)
				{
					AcousticCommError = Taldarix.Common.CommError.ReplyError,
					AcousticControllerException = Taldarix.Common.AcousticExceptionType
					    .InstrumentReplyFormatError
				};
			}
			return rtn;
		}
		              
                                   	  
		/// <summary>Gets the temperature measured by the thermistor.</summary>
		public virtual float GetThermistorTemperatureMeasured()
		{
			float rtn = 0;
			// Parameter 219.
			string cmd = @"GET	0	219";
			try {
				string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				    _logger.Info(string.Format("GET ThermistorTemperatureMeasured: [{0}] cmd={1}, result={2}", 219, cmd, val));
		if (val.Contains("inf")) val = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
				// Exponent notation is accepted as well, so a reply of 2.5E1 parses as 25.
				rtn = Single.Parse(val, CultureInfo.InvariantCulture);
			} catch (Taldarix.Common.Exceptions.SonoLabAcousticException) {
				throw;
			} catch (FormatException fe) {
				var msg = $"Error parsing reply from board";
				_logger.Error(msg, fe);
				throw new Taldarix.Common.Exceptions.SonoLabAcousticException(msg, fe)
				{
					AcousticCommError = Taldarix.Common.CommError.ReplyError,
					AcousticControllerException = Taldarix.Common.AcousticExceptionType
					    .InstrumentReplyFormatError
				};
			}
			return rtn;
		}
		              
                                   	  
		/// <summary>Gets the temperature measured by the platinum RTD.</summary>
		public virtual float GetRdtTemperatureMeasured()
		{
			float rtn = 0;
			// Parameter 296, the one float reading within the 291 to 296 run; the other parameters
			// in that run are read below as unsigned integers.
			string cmd = @"GET	0	296";
			try {
				string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				    _logger.Info(string.Format("GET RdtTemperatureMeasured: [{0}] cmd={1}, result={2}", 296, cmd, val));
		if (val.Contains("inf")) val = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
				// Returns the parsed value directly; no range check is made, so an out-of-range
				// temperature reaches the caller unchanged.
				rtn = Single.Parse(val, CultureInfo.InvariantCulture);
			} catch (Taldarix.Common.Exceptions.SonoLabAcousticException) {
				throw;
			} catch (FormatException fe) {
				var msg = $"Error parsing reply from board";
				_logger.Error(msg, fe);
				throw new Taldarix.Common.Exceptions.SonoLabAcousticException(msg, fe)
				{
					AcousticCommError = Taldarix.Common.CommError.ReplyError,
					AcousticControllerException = Taldarix.Common.AcousticExceptionType
					    .InstrumentReplyFormatError
				};
			}
			return rtn;
		}
		              
                                   	  
		/// <summary>Gets the chiller temperature.</summary>
		public virtual float GetChillerTemperatureMeasured()
		{
			float rtn = 0;
			// Parameter 72.
			string cmd = @"GET	0	72";
			try {
				string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				    _logger.Info(string.Format("GET ChillerTemperatureMeasured: [{0}] cmd={1}, result={2}", 72, cmd, val));
		if (val.Contains("inf")) val = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
				// The default style also allows thousands separators, so an invariant reply of
				// 1,000.5 parses as 1000.5.
				rtn = Single.Parse(val, CultureInfo.InvariantCulture);
			} catch (Taldarix.Common.Exceptions.SonoLabAcousticException) {
				throw;
			} catch (FormatException fe) {
				var msg = $"Error parsing reply from board";
				_logger.Error(msg, fe);
				throw new Taldarix.Common.Exceptions.SonoLabAcousticException(msg, fe)
				{
					AcousticCommError = Taldarix.Common.CommError.ReplyError,
					AcousticControllerException = Taldarix.Common.AcousticExceptionType
					    .InstrumentReplyFormatError
				};
			}
			return rtn;
		}
		              
                                   	  
		/// <summary>Gets the chiller status word.</summary>
		public virtual uint GetChillerStatusWord()
		{
			// The integer getters start at 0 as well, and here too every path either overwrites
			// the value or throws.
			uint rtn = 0;
			// Parameter 124, read without the infinity mapping used for the float readings.
			string cmd = @"GET	0	124";
			try {
				string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				    _logger.Info(string.Format("GET ChillerStatusWord: [{0}] cmd={1}, result={2}", 124, cmd, val));
		// UInt32.Parse without a provider uses the current culture and plain integer style:
		// 4294967295 is the largest accepted value, a hex reply like 0x1F throws FormatException,
		// and a larger or negative number throws OverflowException, which neither catch handles.
		rtn = UInt32.Parse(val);
			} catch (Taldarix.Common.Exceptions.SonoLabAcousticException) {
				throw;
			} catch (FormatException fe) {
				var msg = $"Error parsing reply from board";
				_logger.Error(msg, fe);
				throw new Taldarix.Common.Exceptions.SonoLabAcousticException(msg, fe)
				{
					AcousticCommError = Taldarix.Common.CommError.ReplyError,
					AcousticControllerException = Taldarix.Common.AcousticExceptionType
					    .InstrumentReplyFormatError
				};
			}
			return rtn;
		}
		              
                                   	  
		/// <summary>Gets the chiller faults word.</summary>
		public virtual uint GetChillerFaultsWord()
		{
			uint rtn = 0;
			// Parameter 127, three above the status word's 124.
			string cmd = @"GET	0	127";
			try {
				string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				    _logger.Info(string.Format("GET ChillerFaultsWord: [{0}] cmd={1}, result={2}", 127, cmd, val));
		// The raw word is returned as a number; no individual fault bits are decoded in this
		// method.
		rtn = UInt32.Parse(val);
			} catch (Taldarix.Common.Exceptions.SonoLabAcousticException) {
				throw;
			} catch (FormatException fe) {
				var msg = $"Error parsing reply from board";
				_logger.Error(msg, fe);
				throw new Taldarix.Common.Exceptions.SonoLabAcousticException(msg, fe)
				{
					AcousticCommError = Taldarix.Common.CommError.ReplyError,
					AcousticControllerException = Taldarix.Common.AcousticExceptionType
					    .InstrumentReplyFormatError
				};
			}
			return rtn;
		}
		              
                                   	  
		/// <summary>Gets whether chiller is connected or not.</summary>
		public virtual bool GetChillerConsistent()
		{
			// Defaults to false, but that value is replaced as soon as a reply arrives.
			bool rtn = false;
			string cmd = @"GET	0	178";
			try {
				string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				    _logger.Info(string.Format("GET ChillerConsistent: [{0}] cmd={1}, result={2}", 178, cmd, val));
		// Only the exact text 0 gives false: replies of 1, 2, an empty string, or 0 with a
		// surrounding space all give true.
		rtn = val != "0";
			} catch (Taldarix.Common.Exceptions.SonoLabAcousticException) {
				throw;
			} catch (FormatException fe) {
				var msg = $"Error parsing reply from board";
				_logger.Error(msg, fe);
				throw new Taldarix.Common.Exceptions.SonoLabAcousticException(msg, fe)
				{
					AcousticCommError = Taldarix.Common.CommError.ReplyError,
					AcousticControllerException = Taldarix.Common.AcousticExceptionType
					    .InstrumentReplyFormatError
				};
			}
			return rtn;
		}
		              
                                   	  
		/// <summary>Gets the H-Bridge Temperature.</summary>
		public virtual float GetTemperatureMeasuredHBridge()
		{
			float rtn = 0;
			// Parameter 92, a float reading.
			string cmd = @"GET	0	92";
			try {
				string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				    _logger.Info(string.Format("GET TemperatureMeasuredHBridge: [{0}] cmd={1}, result={2}", 92, cmd, val));
		if (val.Contains("inf")) val = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
				// The same invariant float parse, so an inf reply again yields positive infinity.
				rtn = Single.Parse(val, CultureInfo.InvariantCulture);
			} catch (Taldarix.Common.Exceptions.SonoLabAcousticException) {
				throw;
			} catch (FormatException fe) {
				var msg = $"Error parsing reply from board";
				_logger.Error(msg, fe);
				throw new Taldarix.Common.Exceptions.SonoLabAcousticException(msg, fe)
				{
					AcousticCommError = Taldarix.Common.CommError.ReplyError,
					AcousticControllerException = Taldarix.Common.AcousticExceptionType
					    .InstrumentReplyFormatError
				};
			}
			return rtn;
		}
		              
                                   	  
		/// <summary>Gets the temperature measured by Vadj regulator.</summary>
		public virtual float GetTemperatureMeasuredVadjReg()
		{
			float rtn = 0;
			// Parameter 93, directly after the H-Bridge reading's 92.
			string cmd = @"GET	0	93";
			try {
				string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				    _logger.Info(string.Format("GET TemperatureMeasuredVadjReg: [{0}] cmd={1}, result={2}", 93, cmd, val));
		if (val.Contains("inf")) val = Single.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
				// A reply with a unit suffix, such as 45.0C, would throw FormatException, so the
				// board must send a bare number.
				rtn = Single.Parse(val, CultureInfo.InvariantCulture);
			} catch (Taldarix.Common.Exceptions.SonoLabAcousticException) {
				throw;
			} catch (FormatException fe) {
				var msg = $"Error parsing reply from board";
				_logger.Error(msg, fe);
				throw new Taldarix.Common.Exceptions.SonoLabAcousticException(msg, fe)
				{
					AcousticCommError = Taldarix.Common.CommError.ReplyError,
					AcousticControllerException = Taldarix.Common.AcousticExceptionType
					    .InstrumentReplyFormatError
				};
			}
			return rtn;
		}
		              
                                   	  
		/// <summary>Gets the ADC value from the HSAI expansion for ADC 0.</summary>
		public virtual uint GetExpansionAdcValue0()
		{
			uint rtn = 0;
			// Parameter 291, first of the expansion and level axis ADC parameters 291 to 295.
			string cmd = @"GET	0	291";
			try {
				string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				    _logger.Info(string.Format("GET ExpansionAdcValue0: [{0}] cmd={1}, result={2}", 291, cmd, val));
		// Returned as raw ADC counts; this method applies no scaling or calibration.
		rtn = UInt32.Parse(val);
			} catch (Taldarix.Common.Exceptions.SonoLabAcousticException) {
				throw;
			} catch (FormatException fe) {
				var msg = $"Error parsing reply from board";
				_logger.Error(msg, fe);
				throw new Taldarix.Common.Exceptions.SonoLabAcousticException(msg, fe)
				{
					AcousticCommError = Taldarix.Common.CommError.ReplyError,
					AcousticControllerException = Taldarix.Common.AcousticExceptionType
					    .InstrumentReplyFormatError
				};
			}
			return rtn;
		}
		              
                                   	  
		/// <summary>Gets the ADC value from the HSAI expansion for ADC 1.</summary>
		public virtual uint GetExpansionAdcValue1()
		{
			uint rtn = 0;
			// Parameter 292.
			string cmd = @"GET	0	292";
			try {
				string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				    _logger.Info(string.Format("GET ExpansionAdcValue1: [{0}] cmd={1}, result={2}", 292, cmd, val));
		// The same unsigned parse as ADC 0: a reply of 1023 returns 1023u.
		rtn = UInt32.Parse(val);
			} catch (Taldarix.Common.Exceptions.SonoLabAcousticException) {
				throw;
			} catch (FormatException fe) {
				var msg = $"Error parsing reply from board";
				_logger.Error(msg, fe);
				throw new Taldarix.Common.Exceptions.SonoLabAcousticException(msg, fe)
				{
					AcousticCommError = Taldarix.Common.CommError.ReplyError,
					AcousticControllerException = Taldarix.Common.AcousticExceptionType
					    .InstrumentReplyFormatError
				};
			}
			return rtn;
		}
		              
                                   	  
		/// <summary>Gets the ADC value from the level axis module PCB, the uncorrected paddle position. The Paddle Calibration data is sent using SetLevelAxisPosKwithData message.</summary>
		public virtual uint GetLevelAxisAdcValue1()
		{
			uint rtn = 0;
			// Parameter 293.
			string cmd = @"GET	0	293";
			try {
				string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				    _logger.Info(string.Format("GET LevelAxisAdcValue1: [{0}] cmd={1}, result={2}", 293, cmd, val));
		// The value is passed through unchanged; this getter does no calibration of its own.
		rtn = UInt32.Parse(val);
			} catch (Taldarix.Common.Exceptions.SonoLabAcousticException) {
				throw;
			} catch (FormatException fe) {
				var msg = $"Error parsing reply from board";
				_logger.Error(msg, fe);
				throw new Taldarix.Common.Exceptions.SonoLabAcousticException(msg, fe)
				{
					AcousticCommError = Taldarix.Common.CommError.ReplyError,
					AcousticControllerException = Taldarix.Common.AcousticExceptionType
					    .InstrumentReplyFormatError
				};
			}
			return rtn;
		}
		              
                                   	  
		/// <summary>Gets the ADC value from the level axis module PCB, the corrected paddle position. The Paddle Calibration data is sent using SetLevelAxisPosKwithData message.</summary>
		public virtual uint GetLevelAxisAdcValue2()
		{
			uint rtn = 0;
			// Parameter 294, one above the uncorrected reading.
			string cmd = @"GET	0	294";
			try {
				string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				    _logger.Info(string.Format("GET LevelAxisAdcValue2: [{0}] cmd={1}, result={2}", 294, cmd, val));
		// Parsed like its neighbour, so both readings share the same unsigned range.
		rtn = UInt32.Parse(val);
			} catch (Taldarix.Common.Exceptions.SonoLabAcousticException) {
				throw;
			} catch (FormatException fe) {
				var msg = $"Error parsing reply from board";
				_logger.Error(msg, fe);
				throw new Taldarix.Common.Exceptions.SonoLabAcousticException(msg, fe)
				{
					AcousticCommError = Taldarix.Common.CommError.ReplyError,
					AcousticControllerException = Taldarix.Common.AcousticExceptionType
					    .InstrumentReplyFormatError
				};
			}
			return rtn;
		}
		              
                                   	  
		/// <summary>Gets the ADC value from the level axis module PCB, the dissolved O2 sensor.</summary>
		public virtual uint GetDissolvedO2AdcValue()
		{
			uint rtn = 0;
			// Parameter 295.
			string cmd = @"GET	0	295";
			try {
				string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				    _logger.Info(string.Format("GET DissolvedO2AdcValue: [{0}] cmd={1}, result={2}", 295, cmd, val));
		// Returns raw counts; no conversion to an oxygen concentration happens in this method.
		rtn = UInt32.Parse(val);
			} catch (Taldarix.Common.Exceptions.SonoLabAcousticException) {
				throw;
			} catch (FormatException fe) {
				var msg = $"Error parsing reply from board";
				_logger.Error(msg, fe);
				throw new Taldarix.Common.Exceptions.SonoLabAcousticException(msg, fe)
				{
					AcousticCommError = Taldarix.Common.CommError.ReplyError,
					AcousticControllerException = Taldarix.Common.AcousticExceptionType
					    .InstrumentReplyFormatError
				};
			}
			return rtn;
		}
		              
                                   	  
		/// <summary>Gets the cumulative status word since power on.</summary>
		public virtual ulong GetStatusWord()
		{
			// A 64-bit result, unlike the 32-bit chiller words.
			ulong rtn = 0;
			string cmd = @"GET	0	94";
			try {
				string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				    _logger.Info(string.Format("GET StatusWord: [{0}] cmd={1}, result={2}", 94, cmd, val));
		// UInt64.Parse accepts values up to 18446744073709551615, so all 64 bits of the word fit;
		// a larger value throws OverflowException, which is not caught here.
		rtn = UInt64.Parse(val);
			} catch (Taldarix.Common.Exceptions.SonoLabAcousticException) {
				throw;
			} catch (FormatException fe) {
				var msg = $"Error parsing reply from board";
				_logger.Error(msg, fe);
				throw new Taldarix.Common.Exceptions.SonoLabAcousticException(msg, fe)
				{
					AcousticCommError = Taldarix.Common.CommError.ReplyError,
					AcousticControllerException = Taldarix.Common.AcousticExceptionType
					    .InstrumentReplyFormatError
				};
			}
			return rtn;
		}
		              
                                   	  
		/// <summary>Gets the cumulative error word since power on.</summary>
		public virtual ulong GetErrorsWord()
		{
			ulong rtn = 0;
			// Parameter 95, right after the status word's 94.
			string cmd = @"GET	0	95";
			try {
				string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				    _logger.Info(string.Format("GET ErrorsWord: [{0}] cmd={1}, result={2}", 95, cmd, val));
		// Parsed the same way as the status word; the caller receives the whole word as one
		// number.
		rtn = UInt64.Parse(val);
			} catch (Taldarix.Common.Exceptions.SonoLabAcousticException) {
				throw;
			} catch (FormatException fe) {
				var msg = $"Error parsing reply from board";
				_logger.Error(msg, fe);
				throw new Taldarix.Common.Exceptions.SonoLabAcousticException(msg, fe)
				{
					AcousticCommError = Taldarix.Common.CommError.ReplyError,
					AcousticControllerException = Taldarix.Common.AcousticExceptionType
					    .InstrumentReplyFormatError
				};
			}
			return rtn;
		}
		#endregion 

		#region Read-Write Properties
		
		/// <summary>Removes field and line separators so a value cannot add fields or commands.</summary>
		private static string EscapeSetCommandValue(string value)
		{
			// Calling ToString on a string returns that string, and a null value throws
			// NullReferenceException before any command is sent. Example: SN, tab, 12, CR, LF
			// becomes SN 12, because the tab turns into a space and CR and LF are dropped.
			return value.ToString().Replace("\t", " ").Replace("\r", "").Replace("\n", "");
		}
		                                      	  
		/// <summary>Sets the model of instrument.</summary>
		public virtual void SetInstrumentModel(string value)
		{
			// The cleaned value is appended as a fourth tab-separated field after parameter 45; an
			// empty value sends the command with an empty last field.
			string cmd = @"SET	0	45	" + EscapeSetCommandValue(value);
			// The reply is read but never parsed or checked, and this method catches nothing, so
			// any exception from the comm call reaches the caller unwrapped.
			string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			// A separate SET debug flag, so set traffic can be logged independently of get
			// traffic.
			if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
				_logger.Info(string.Format("SET InstrumentModel: [{0}] cmd={1}, result={2}", 45, cmd, val));
		}
		                                      	  
		/// <summary>Gets the model of instrument.</summary>
		public virtual string GetInstrumentModel()
		{
			// String getters start from an empty string, but the reply replaces it on every
			// successful call.
			string rtn = "";
			string cmd = @"GET	0	45";
			try {
				string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				    _logger.Info(string.Format("GET InstrumentModel: [{0}] cmd={1}, result={2}", 45, cmd, val));
		// The reply text is returned with no trimming or conversion, so reading back after
		// SetInstrumentModel gives the stored value, which after escaping may differ from the
		// argument: a tab sent in would come back as a space.
		rtn = val;
			} catch (Taldarix.Common.Exceptions.SonoLabAcousticException) {
				throw;
			} catch (FormatException fe) {
				var msg = $"Error parsing reply from board";
				_logger.Error(msg, fe);
				throw new Taldarix.Common.Exceptions.SonoLabAcousticException(msg, fe)
				{
					AcousticCommError = Taldarix.Common.CommError.ReplyError,
					AcousticControllerException = Taldarix.Common.AcousticExceptionType
					    .InstrumentReplyFormatError
				};
			}
			return rtn;
		}
		                                      	  
		/// <summary>Sets the serial number.</summary>
		public virtual void SetInstrumentSerialNumber(string value)
		{
			// Parameter 47; the GET below uses the same number, so a set followed by a get reads
			// back this value.
			string cmd = @"SET	0	47	" + EscapeSetCommandValue(value);
			string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
				_logger.Info(string.Format("SET InstrumentSerialNumber: [{0}] cmd={1}, result={2}", 47, cmd, val));
		}
		                                      	  
		/// <summary>Gets the serial number.</summary>
		public virtual string GetInstrumentSerialNumber()
		{
			string rtn = "";
			string cmd = @"GET	0	47";
			try {
				string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				    _logger.Info(string.Format("GET InstrumentSerialNumber: [{0}] cmd={1}, result={2}", 47, cmd, val));
		// No conversion is made, so leading zeros in a serial number are kept.
		rtn = val;
			} catch (Taldarix.Common.Exceptions.SonoLabAcousticException) {
				throw;
			} catch (FormatException fe) {
				var msg = $"Error parsing reply from board";
				_logger.Error(msg, fe);
				throw new Taldarix.Common.Exceptions.SonoLabAcousticException(msg, fe)
				{
					AcousticCommError = Taldarix.Common.CommError.ReplyError,
					AcousticControllerException = Taldarix.Common.AcousticExceptionType
					    .InstrumentReplyFormatError
				};
			}
			return rtn;
		}
		                                      	  
		/// <summary>Sets the controller board version.</summary>
		public virtual void SetControllerBoardVersion(string value)
		{
			// Parameter 139.
			string cmd = @"SET	0	139	" + EscapeSetCommandValue(value);
			string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
				_logger.Info(string.Format("SET ControllerBoardVersion: [{0}] cmd={1}, result={2}", 139, cmd, val));
		}
		                                      	  
		/// <summary>Gets the controller board version.</summary>
		public virtual string GetControllerBoardVersion()
		{
			string rtn = "";
			string cmd = @"GET	0	139";
			try {
				string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				    _logger.Info(string.Format("GET ControllerBoardVersion: [{0}] cmd={1}, result={2}", 139, cmd, val));
		// Returned as free text; no version format is checked here.
		rtn = val;
			} catch (Taldarix.Common.Exceptions.SonoLabAcousticException) {
				throw;
			} catch (FormatException fe) {
				var msg = $"Error parsing reply from board";
				_logger.Error(msg, fe);
				throw new Taldarix.Common.Exceptions.SonoLabAcousticException(msg, fe)
				{
					AcousticCommError = Taldarix.Common.CommError.ReplyError,
					AcousticControllerException = Taldarix.Common.AcousticExceptionType
					    .InstrumentReplyFormatError
				};
			}
			return rtn;
		}
		                                      	  
		/// <summary>Sets the board serial number.</summary>
		public virtual void SetBoardSerialNumber(string value)
		{
			// Parameter 48, next to the instrument serial number's 47.
			string cmd = @"SET	0	48	" + EscapeSetCommandValue(value);
			string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
				_logger.Info(string.Format("SET BoardSerialNumber: [{0}] cmd={1}, result={2}", 48, cmd, val));
		}
		                                      	  
		/// <summary>Gets the board serial number.</summary>
		public virtual string GetBoardSerialNumber()
		{
			string rtn = "";
			string cmd = @"GET	0	48";
			try {
				string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				    _logger.Info(string.Format("GET BoardSerialNumber: [{0}] cmd={1}, result={2}", 48, cmd, val));
		// Returned verbatim, like the other serial number getters.
		rtn = val;
			} catch (Taldarix.Common.Exceptions.SonoLabAcousticException) {
				throw;
			} catch (FormatException fe) {
				var msg = $"Error parsing reply from board";
				_logger.Error(msg, fe);
				throw new Taldarix.Common.Exceptions.SonoLabAcousticException(msg, fe)
				{
					AcousticCommError = Taldarix.Common.CommError.ReplyError,
					AcousticControllerException = Taldarix.Common.AcousticExceptionType
					    .InstrumentReplyFormatError
				};
			}
			return rtn;
		}
		                                      	  
		/// <summary>Sets the board install date. Format: yyyyMMdd.</summary>
		public virtual void SetBoardInstallDate(string value)
		{
			// The value is sent as given; the yyyyMMdd format is not checked before sending, so a
			// malformed date reaches the board unchanged.
			string cmd = @"SET	0	153	" + EscapeSetCommandValue(value);
			string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
				_logger.Info(string.Format("SET BoardInstallDate: [{0}] cmd={1}, result={2}", 153, cmd, val));
		}
		                                      	  
		/// <summary>Gets the board install date. Format: yyyyMMdd.</summary>
		public virtual string GetBoardInstallDate()
		{
			string rtn = "";
			string cmd = @"GET	0	153";
			try {
				string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				    _logger.Info(string.Format("GET BoardInstallDate: [{0}] cmd={1}, result={2}", 153, cmd, val));
		// Returned as text; a caller that needs a date must parse the yyyyMMdd string itself.
		rtn = val;
			} catch (Taldarix.Common.Exceptions.SonoLabAcousticException) {
				throw;
			} catch (FormatException fe) {
				var msg = $"Error parsing reply from board";
				_logger.Error(msg, fe);
				throw new Taldarix.Common.Exceptions.SonoLabAcousticException(msg, fe)
				{
					AcousticCommError = Taldarix.Common.CommError.ReplyError,
					AcousticControllerException = Taldarix.Common.AcousticExceptionType
					    .InstrumentReplyFormatError
				};
			}
			return rtn;
		}
		                                      	  
		/// <summary>Sets the serial number of the deck.</summary>
		public virtual void SetSerialNumberOnDeck(string value)
		{
			// Parameter 197, first of the run 197, 198 and 199 used by the deck, electronic box
			// and WCS30 serial numbers.
			string cmd = @"SET	0	197	" + EscapeSetCommandValue(value);
			string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
				_logger.Info(string.Format("SET SerialNumberOnDeck: [{0}] cmd={1}, result={2}", 197, cmd, val));
		}
		                                      	  
		/// <summary>Gets the serial number of the deck.</summary>
		public virtual string GetSerialNumberOnDeck()
		{
			string rtn = "";
			string cmd = @"GET	0	197";
			try {
				string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				    _logger.Info(string.Format("GET SerialNumberOnDeck: [{0}] cmd={1}, result={2}", 197, cmd, val));
		// Returned verbatim.
		rtn = val;
			} catch (Taldarix.Common.Exceptions.SonoLabAcousticException) {
				throw;
			} catch (FormatException fe) {
				var msg = $"Error parsing reply from board";
				_logger.Error(msg, fe);
				throw new Taldarix.Common.Exceptions.SonoLabAcousticException(msg, fe)
				{
					AcousticCommError = Taldarix.Common.CommError.ReplyError,
					AcousticControllerException = Taldarix.Common.AcousticExceptionType
					    .InstrumentReplyFormatError
				};
			}
			return rtn;
		}
		                                      	  
		/// <summary>Sets the serial number of the electronic box.</summary>
		public virtual void SetSerialNumberEBox(string value)
		{
			// Parameter 198; written through the same escape step as every setter.
			string cmd = @"SET	0	198	" + EscapeSetCommandValue(value);
			string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
				_logger.Info(string.Format("SET SerialNumberEBox: [{0}] cmd={1}, result={2}", 198, cmd, val));
		}
		                                      	  
		/// <summary>Gets the serial number of the electronic box.</summary>
		public virtual string GetSerialNumberEBox()
		{
			string rtn = "";
			string cmd = @"GET	0	198";
			try {
				string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				    _logger.Info(string.Format("GET SerialNumberEBox: [{0}] cmd={1}, result={2}", 198, cmd, val));
		// Returned verbatim; an empty reply gives an empty string, not an exception.
		rtn = val;
			} catch (Taldarix.Common.Exceptions.SonoLabAcousticException) {
				throw;
			} catch (FormatException fe) {
				var msg = $"Error parsing reply from board";
				_logger.Error(msg, fe);
				throw new Taldarix.Common.Exceptions.SonoLabAcousticException(msg, fe)
				{
					AcousticCommError = Taldarix.Common.CommError.ReplyError,
					AcousticControllerException = Taldarix.Common.AcousticExceptionType
					    .InstrumentReplyFormatError
				};
			}
			return rtn;
		}
		                                      	  
		/// <summary>Sets the serial number of the WCS30.</summary>
		public virtual void SetSerialNumberWcs30(string value)
		{
			// Parameter 199, the last of the serial number run.
			string cmd = @"SET	0	199	" + EscapeSetCommandValue(value);
			string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
			if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
				_logger.Info(string.Format("SET SerialNumberWcs30: [{0}] cmd={1}, result={2}", 199, cmd, val));
		}
		                                      	  
		/// <summary>Gets the serial number of the WCS30.</summary>
		public virtual string GetSerialNumberWcs30()
		{
			string rtn = "";
			string cmd = @"GET	0	199";
			try {
				string val = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
				if (Taldarix.Common.InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
				    _logger.Info(string.Format("GET SerialNumberWcs30: [{0}] cmd={1}, result={2}", 199, cmd, val));
		// Returned verbatim, with any whitespace the board includes.
		rtn = val;
			} catch (Taldarix.Common.Exceptions.SonoLabAcousticException) {
				throw;
			} catch (FormatException fe) {
				var msg = $"Error parsing reply from board";
				_logger.Error(msg, fe);
				throw new Taldarix.Common.Exceptions.SonoLabAcousticException(msg, fe)
				{
					AcousticCommError = Taldarix.Common.CommError.ReplyError,
					AcousticControllerException = Taldarix.Common.AcousticExceptionType
					    .InstrumentReplyFormatError
				};
			}
			return rtn;
		}
		#endregion 
	}
}
