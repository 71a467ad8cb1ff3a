 using System;
 using System.Globalization;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace Taldarix.AcousticManager
{
    public partial class Acoustic230Command: IAcoustic230Command
    {
        #region ThrmAmbientTempSteinhartHartB
        /// <summary>
        /// Sets the value of temperature calculation parameter B for the Steinhart-Hart equation.temperture = 1/(A+B*ln(Rt)+C*ln(Rt)*ln(Rt)*ln(Rt)).
        /// </summary>
        public virtual void SetThrmAmbientTempSteinhartHartB(float value)
        {
            const int etype = 257; //Thermal. Temperature calculation parameter B for the Steinhart-Hart equation.hart_b.
            var cmd = "SET" + "\t0\t" + etype + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            var test = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (test != Math.Round(value, 2))
            {
                _logger.Warn(string.Format("SET: value of  ThrmAmbientTempSteinhartHartB={0} was rejected by the controller and stayed as result={1}", value, result));
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET ThrmAmbientTempSteinhartHartB: [{0}] cmd={1}, result={2}", etype, cmd, result));
            }
        }
        /// <summary>
        /// Gets the value of temperature calculation parameter B for the Steinhart-Hart equation.temperture = 1/(A+B*ln(Rt)+C*ln(Rt)*ln(Rt)*ln(Rt)).
        /// </summary>
        public virtual float GetThrmAmbientTempSteinhartHartB()
        {
            const int etype = 257; //Thermal. Temperature calculation parameter B for the Steinhart-Hart equation.hart_b.
            const float noreply = 0.0002341077f; //Default value of Steinhart-Hart equation parameter B
            var cmd = "GET" + "\t0\t" + etype;
            float reply = noreply;
            try
            {
                var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET ThrmAmbientTempSteinhartHartB: [{0}] cmd={1}, result={2}", etype, cmd, result));
                }
                if (result.Contains("inf"))
                    result = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                reply = float.Parse(result, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError,
                };
            }
            return reply;
        }
        #endregion
        #region ThrmAmbientTempSteinhartHartC
        /// <summary>
        /// Sets the value of temperature calculation parameter C for the Steinhart-Hart equation.temperture = 1/(A+B*ln(Rt)+C*ln(Rt)*ln(Rt)*ln(Rt)).
        /// </summary>
        public virtual void SetThrmAmbientTempSteinhartHartC(float value)
        {
            const int etype = 258; //Thermal. Temperature calculation parameter C for the Steinhart-Hart equation.hart_c.
            var cmd = "SET" + "\t0\t" + etype + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            var test = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (test != Math.Round(value, 2))
            {
                _logger.Warn(string.Format("SET: value of  ThrmAmbientTempSteinhartHartC={0} was rejected by the controller and stayed as result={1}", value, result));
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET ThrmAmbientTempSteinhartHartC: [{0}] cmd={1}, result={2}", etype, cmd, result));
            }
        }
        /// <summary>
        /// Gets the value of temperature calculation parameter C for the Steinhart-Hart equation.temperture = 1/(A+B*ln(Rt)+C*ln(Rt)*ln(Rt)*ln(Rt)).
        /// </summary>
        public virtual float GetThrmAmbientTempSteinhartHartC()
        {
            const int etype = 258; //Thermal. Temperature calculation parameter C for the Steinhart-Hart equation.hart_c.
            const float noreply = 8.775468E-08f; //Default value of Steinhart-Hart equation parameter C
            var cmd = "GET" + "\t0\t" + etype;
            float reply = noreply;
            try
            {
                var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET ThrmAmbientTempSteinhartHartC: [{0}] cmd={1}, result={2}", etype, cmd, result));
                }
                if (result.Contains("inf"))
                    result = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                reply = float.Parse(result, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError,
                };
            }
            return reply;
        }
        #endregion
        #region RtdMeasurementEnabled
        /// <summary>
        /// Sets the RTD measurement enabled.
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        /// <exception cref="SonoLabAcousticSetValueFailedException">Controller rejected SET command value</exception>
        public virtual void SetRtdMeasurementEnabled(bool value)
        {
            const int etype = 297; //Thermal. Whether RTD measurement instead of thermocouple is used for temperature measurement.rtd_measurement_enabled.
            var cmd = "SET" + "\t0\t" + etype + "\t" + value.ToString().ToLower();
            var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            if ((result == "1" ? true : false) != value)
            {
                _logger.Warn(string.Format("SET: value of  RtdMeasurementEnabled={0} was rejected by the controller and stayed as result={1}", value, result));
                throw new SonoLabAcousticSetValueFailedException("Controller rejected SET command value");
            }
            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET RtdMeasurementEnabled: [{0}] cmd={1}, result={2}", etype, cmd, result));
            }
        }
        /// <summary>
        /// Gets the RTD measurement enabled.
        /// </summary>
        /// <returns>Returns bool - 1 RTD measurement, 0 thermocouple measurement</returns>
        public virtual bool GetRtdMeasurementEnabled()
        {
            const int etype = 297; //Thermal. Whether RTD measurement instead of thermocouple is used for temperature measurement.rtd_measurement_enabled.
            var noreply = false;
            var cmd = "GET" + "\t0\t" + etype; 
            bool reply = noreply;
            try
            {
                var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET RtdMeasurementEnabled: [{0}] cmd={1}, result={2}",etype, cmd, result));
                }
                reply = result != "0"; 
            }
            catch (SonoLabAcousticException )
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError,
                };
            }
            return reply;
        }
        #endregion
        #region RtdCallendarVanDusenR0
        /// <summary>
        /// Sets the value of R0 value and Callendar Van Dusen equation parameter R0.
        /// </summary>
        public virtual void SetRtdCallendarVanDusenR0(float value)
        {
            const int etype = 134; //Thermal. R0 value and Callendar Van Dusen equation parameter R0.cRTD_vandusen_r0.
            var cmd = "SET" + "\t0\t" + etype + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            var test = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (test != Math.Round(value, 2))
            {
                _logger.Warn(string.Format("SET: value of  RtdCallendarVanDusenR0={0} was rejected by the controller and stayed as result={1}", value, result));
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET RtdCallendarVanDusenR0: [{0}] cmd={1}, result={2}", etype, cmd, result));
            }
        }
        /// <summary>
        /// Gets the value of R0 value and Callendar Van Dusen equation parameter R0.
        /// </summary>
        public virtual float GetRtdCallendarVanDusenR0()
        {
            const int etype = 134; //Thermal. R0 value and Callendar Van Dusen equation parameter R0.cRTD_vandusen_r0.
            const float noreply = 100f; //Default value of Callendar Van Dusen equation parameter R0
            var cmd = "GET" + "\t0\t" + etype;
            float reply = noreply;
            try
            {
                var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET RtdCallendarVanDusenR0: [{0}] cmd={1}, result={2}", etype, cmd, result));
                }
                if (result.Contains("inf"))
                    result = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                reply = float.Parse(result, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError,
                };
            }
            return reply;
        }
        #endregion
        #region RtdCallendarVanDusenA
        /// <summary>
        /// Sets the value of Callendar Van Dusen equation parameter A.
        /// </summary>
        public virtual void SetRtdCallendarVanDusenA(float value)
        {
            const int etype = 135; //Thermal. Callendar Van Dusen equation parameter A.cRTD_vandusen_a.
            var cmd = "SET" + "\t0\t" + etype + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            var test = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (test != Math.Round(value, 2))
            {
                _logger.Warn(string.Format("SET: value of  RtdCallendarVanDusenA={0} was rejected by the controller and stayed as result={1}", value, result));
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET RtdCallendarVanDusenA: [{0}] cmd={1}, result={2}", etype, cmd, result));
            }
        }
        /// <summary>
        /// Gets the value of Callendar Van Dusen equation parameter A.
        /// </summary>
        public virtual float GetRtdCallendarVanDusenA()
        {
            const int etype = 135; //Thermal. Callendar Van Dusen equation parameter A.cRTD_vandusen_a.
            const float noreply = 0.0039083f; //Default value of Callendar Van Dusen equation parameter A
            var cmd = "GET" + "\t0\t" + etype;
            float reply = noreply;
            try
            {
                var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET RtdCallendarVanDusenA: [{0}] cmd={1}, result={2}", etype, cmd, result));
                }
                if (result.Contains("inf"))
                    result = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                reply = float.Parse(result, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError,
                };
            }
            return reply;
        }
        #endregion
        #region RtdCallendarVanDusenB
        /// <summary>
        /// Sets the value of Callendar Van Dusen equation parameter B.
        /// </summary>
        public virtual void SetRtdCallendarVanDusenB(float value)
        {
            const int etype = 136; //Thermal. Callendar Van Dusen equation parameter B.cRTD_vandusen_b.
            var cmd = "SET" + "\t0\t" + etype + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            var test = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (test != Math.Round(value, 2))
            {
                _logger.Warn(string.Format("SET: value of  RtdCallendarVanDusenB={0} was rejected by the controller and stayed as result={1}", value, result));
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET RtdCallendarVanDusenB: [{0}] cmd={1}, result={2}", etype, cmd, result));
            }
        }
        /// <summary>
        /// Gets the value of Callendar Van Dusen equation parameter B.
        /// </summary>
        public virtual float GetRtdCallendarVanDusenB()
        {
            const int etype = 136; //Thermal. Callendar Van Dusen equation parameter B.cRTD_vandusen_b.
            const float noreply = -5.775E-07f; //Default value of Callendar Van Dusen equation parameter B
            var cmd = "GET" + "\t0\t" + etype;
            float reply = noreply;
            try
            {
                var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET RtdCallendarVanDusenB: [{0}] cmd={1}, result={2}", etype, cmd, result));
                }
                if (result.Contains("inf"))
                    result = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                reply = float.Parse(result, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError,
                };
            }
            return reply;
        }
        #endregion
        #region ThrmCtrlPidEnabled
        /// <summary>
        /// Sets the state of acoustic water temperature PID control.
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        /// <exception cref="SonoLabAcousticSetValueFailedException">Controller rejected SET command value</exception>
        public virtual void SetThrmCtrlPidEnabled(bool value)
        {
            const int etype = 218; //Thermal. Enable the thermal PID temperature control feature.tctrl_pid.enable= 0:disable the thermal PID temperature control feature; 1:enable the thermal PID temperature control feature.
            var cmd = "SET" + "\t0\t" + etype + "\t" + value.ToString().ToLower();
            var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            if ((result == "1" ? true : false) != value)
            {
                _logger.Warn(string.Format("SET: value of  ThrmCtrlPidEnabled={0} was rejected by the controller and stayed as result={1}", value, result));
                throw new SonoLabAcousticSetValueFailedException("Controller rejected SET command value");
            }
            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET ThrmCtrlPidEnabled: [{0}] cmd={1}, result={2}", etype, cmd, result));
            }
        }
        /// <summary>
        /// Gets the state of acoustic water temperature PID control.
        /// </summary>
        /// <returns>Returns bool - state of acoustic water temperature PID control</returns>
        public virtual bool GetThrmCtrlPidEnabled()
        {
            const int etype = 218; //Thermal. Enable the thermal PID temperature control feature.tctrl_pid.enable
            var noreply = true; 
            var cmd = "GET" + "\t0\t" + etype; 
            bool reply = noreply;
            try
            {
                var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET ThrmCtrlPidEnabled: [{0}] cmd={1}, result={2}",etype, cmd, result));
                }
                reply = result != "0"; 
            }
            catch (SonoLabAcousticException )
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError,
                };
            }
            return reply;
        }
        #endregion
        #region ThrmCtrlPidGainProportionalCool
        /// <summary>
        /// Sets the value of Proportional Cool gain for PID temperature control of acoustic water.
        /// </summary>
        public virtual void SetThrmCtrlPidGainProportionalCool(float value)
        {
            const int etype = 201; //Thermal. Thermal controller Proportional Cool gain.tctrl_pid.prop_gain_cool.
            var cmd = "SET" + "\t0\t" + etype + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            var test = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (test != Math.Round(value, 2))
            {
                _logger.Warn(string.Format("SET: value of  ThrmCtrlPidGainProportionalCool={0} was rejected by the controller and stayed as result={1}", value, result));
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET ThrmCtrlPidGainProportionalCool: [{0}] cmd={1}, result={2}", etype, cmd, result));
            }
        }
        /// <summary>
        /// Gets the value of Proportional Cool gain for PID temperature control of acoustic water.
        /// </summary>
        public virtual float GetThrmCtrlPidGainProportionalCool()
        {
            const int etype = 201; //Thermal. Thermal controller Proportional Cool gain.tctrl_pid.prop_gain_cool.
            const float noreply = 2750f; //Proportional Cool gain for PID temperature control of acoustic water.Default value
            var cmd = "GET" + "\t0\t" + etype;
            float reply = noreply;
            try
            {
                var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET ThrmCtrlPidGainProportionalCool: [{0}] cmd={1}, result={2}", etype, cmd, result));
                }
                if (result.Contains("inf"))
                    result = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                reply = float.Parse(result, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError,
                };
            }
            return reply;
        }
        #endregion
        #region ThrmCtrlPidGainIntegralCool
        /// <summary>
        /// Sets the value of Integral Cool gain for PID temperature control of acoustic water.
        /// </summary>
        public virtual void SetThrmCtrlPidGainIntegralCool(float value)
        {
            const int etype = 202; //Thermal. Thermal controller Integral Cool gain.tctrl_pid.int_gain_cool.
            var cmd = "SET" + "\t0\t" + etype + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            var test = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (test != Math.Round(value, 2))
            {
                _logger.Warn(string.Format("SET: value of  ThrmCtrlPidGainIntegralCool={0} was rejected by the controller and stayed as result={1}", value, result));
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET ThrmCtrlPidGainIntegralCool: [{0}] cmd={1}, result={2}", etype, cmd, result));
            }
        }
        /// <summary>
        /// Gets the value of Integral Cool gain for PID temperature control of acoustic water.
        /// </summary>
        public virtual float GetThrmCtrlPidGainIntegralCool()
        {
            const int etype = 202; //Thermal. Thermal controller Integral Cool gain.tctrl_pid.int_gain_cool.
            const float noreply = 1f; //Integral Cool gain for PID temperature control of acoustic water.Default value
            var cmd = "GET" + "\t0\t" + etype;
            float reply = noreply;
            try
            {
                var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET ThrmCtrlPidGainIntegralCool: [{0}] cmd={1}, result={2}", etype, cmd, result));
                }
                if (result.Contains("inf"))
                    result = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                reply = float.Parse(result, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError,
                };
            }
            return reply;
        }
        #endregion
        #region ThrmCtrlPidGainDerivativeCool
        /// <summary>
        /// Sets the value of Derivative Cool gain for PID temperature control of acoustic water.
        /// </summary>
        public virtual void SetThrmCtrlPidGainDerivativeCool(float value)
        {
            const int etype = 203; //Thermal. Thermal controller Derivative Cool gain.tctrl_pid.deriv_gain_cool.
            var cmd = "SET" + "\t0\t" + etype + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            var test = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (test != Math.Round(value, 2))
            {
                _logger.Warn(string.Format("SET: value of  ThrmCtrlPidGainDerivativeCool={0} was rejected by the controller and stayed as result={1}", value, result));
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET ThrmCtrlPidGainDerivativeCool: [{0}] cmd={1}, result={2}", etype, cmd, result));
            }
        }
        /// <summary>
        /// Gets the value of Derivative Cool gain for PID temperature control of acoustic water.
        /// </summary>
        public virtual float GetThrmCtrlPidGainDerivativeCool()
        {
            const int etype = 203; //Thermal. Thermal controller Derivative Cool gain.tctrl_pid.deriv_gain_cool.
            const float noreply = 7500f; //Derivative Cool gain for PID temperature control of acoustic water.Default value
            var cmd = "GET" + "\t0\t" + etype;
            float reply = noreply;
            try
            {
                var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET ThrmCtrlPidGainDerivativeCool: [{0}] cmd={1}, result={2}", etype, cmd, result));
                }
                if (result.Contains("inf"))
                    result = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                reply = float.Parse(result, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError,
                };
            }
            return reply;
        }
        #endregion
        #region ThrmCtrlPidIntegralRangeCnstrFactor
        /// <summary>
        /// Sets the value of integral anti-wind-up scale factor for PID temperature control of acoustic water.
        /// </summary>
        public virtual void SetThrmCtrlPidIntegralRangeCnstrFactor(float value)
        {
            const int etype = 238; //Thermal. Thermal controller integral error anti-wind-up factor.tctrl_pid.integral_range_cnstr_factor.
            var cmd = "SET" + "\t0\t" + etype + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            var test = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (test != Math.Round(value, 2))
            {
                _logger.Warn(string.Format("SET: value of  ThrmCtrlPidIntegralRangeCnstrFactor={0} was rejected by the controller and stayed as result={1}", value, result));
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET ThrmCtrlPidIntegralRangeCnstrFactor: [{0}] cmd={1}, result={2}", etype, cmd, result));
            }
        }
        /// <summary>
        /// Gets the value of integral anti-wind-up scale factor for PID temperature control of acoustic water.
        /// </summary>
        public virtual float GetThrmCtrlPidIntegralRangeCnstrFactor()
        {
            const int etype = 238; //Thermal. Thermal controller integral error anti-wind-up factor.tctrl_pid.integral_range_cnstr_factor.
            const float noreply = 1f; //integral anti-wind-up scale factor for PID temperature control of acoustic water.Default value
            var cmd = "GET" + "\t0\t" + etype;
            float reply = noreply;
            try
            {
                var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET ThrmCtrlPidIntegralRangeCnstrFactor: [{0}] cmd={1}, result={2}", etype, cmd, result));
                }
                if (result.Contains("inf"))
                    result = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                reply = float.Parse(result, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError,
                };
            }
            return reply;
        }
        #endregion
        #region ThrmCtrlPidDerivativeLoPassDecay
        /// <summary>
        /// Sets the value of lo pass decay factor for derivative error term for PID temperature control of acoustic water.
        /// </summary>
        public virtual void SetThrmCtrlPidDerivativeLoPassDecay(float value)
        {
            const int etype = 204; //Thermal. Thermal controller lo pass decay factor for derivative error term.tctrl_pid.deriv_lo_pass_decay.
            var cmd = "SET" + "\t0\t" + etype + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            var test = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (test != Math.Round(value, 2))
            {
                _logger.Warn(string.Format("SET: value of  ThrmCtrlPidDerivativeLoPassDecay={0} was rejected by the controller and stayed as result={1}", value, result));
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET ThrmCtrlPidDerivativeLoPassDecay: [{0}] cmd={1}, result={2}", etype, cmd, result));
            }
        }
        /// <summary>
        /// Gets the value of lo pass decay factor for derivative error term for PID temperature control of acoustic water.
        /// </summary>
        public virtual float GetThrmCtrlPidDerivativeLoPassDecay()
        {
            const int etype = 204; //Thermal. Thermal controller lo pass decay factor for derivative error term.tctrl_pid.deriv_lo_pass_decay.
            const float noreply = 0f; //lo pass decay factor for derivative error term for PID temperature control of acoustic water.Default value
            var cmd = "GET" + "\t0\t" + etype;
            float reply = noreply;
            try
            {
                var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET ThrmCtrlPidDerivativeLoPassDecay: [{0}] cmd={1}, result={2}", etype, cmd, result));
                }
                if (result.Contains("inf"))
                    result = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                reply = float.Parse(result, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError,
                };
            }
            return reply;
        }
        #endregion
        #region ThrmCtrlPidGainProportionalHeat
        /// <summary>
        /// Sets the value of Proportional Heat gain for PID temperature control of acoustic water.
        /// </summary>
        public virtual void SetThrmCtrlPidGainProportionalHeat(float value)
        {
            const int etype = 244; //Thermal. Thermal controller Proportional Heat gain.tctrl_pid.prop_gain_heat.
            var cmd = "SET" + "\t0\t" + etype + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            var test = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (test != Math.Round(value, 2))
            {
                _logger.Warn(string.Format("SET: value of  ThrmCtrlPidGainProportionalHeat={0} was rejected by the controller and stayed as result={1}", value, result));
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET ThrmCtrlPidGainProportionalHeat: [{0}] cmd={1}, result={2}", etype, cmd, result));
            }
        }
        /// <summary>
        /// Gets the value of Proportional Heat gain for PID temperature control of acoustic water.
        /// </summary>
        public virtual float GetThrmCtrlPidGainProportionalHeat()
        {
            const int etype = 244; //Thermal. Thermal controller Proportional Heat gain.tctrl_pid.prop_gain_heat.
            const float noreply = 1500f; //Proportional Heat gain for PID temperature control of acoustic water.Default value
            var cmd = "GET" + "\t0\t" + etype;
            float reply = noreply;
            try
            {
                var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET ThrmCtrlPidGainProportionalHeat: [{0}] cmd={1}, result={2}", etype, cmd, result));
                }
                if (result.Contains("inf"))
                    result = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                reply = float.Parse(result, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError,
                };
            }
            return reply;
        }
        #endregion
        #region ThrmCtrlPidGainIntegralHeat
        /// <summary>
        /// Sets the value of Integral Heat gain for PID temperature control of acoustic water.
        /// </summary>
        public virtual void SetThrmCtrlPidGainIntegralHeat(float value)
        {
            const int etype = 245; //Thermal. Thermal controller Integral Heat gain.tctrl_pid.int_gain_heat.
            var cmd = "SET" + "\t0\t" + etype + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            var test = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (test != Math.Round(value, 2))
            {
                _logger.Warn(string.Format("SET: value of  ThrmCtrlPidGainIntegralHeat={0} was rejected by the controller and stayed as result={1}", value, result));
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET ThrmCtrlPidGainIntegralHeat: [{0}] cmd={1}, result={2}", etype, cmd, result));
            }
        }
        /// <summary>
        /// Gets the value of Integral Heat gain for PID temperature control of acoustic water.
        /// </summary>
        public virtual float GetThrmCtrlPidGainIntegralHeat()
        {
            const int etype = 245; //Thermal. Thermal controller Integral Heat gain.tctrl_pid.int_gain_heat.
            const float noreply = 3f; //Integral Heat gain for PID temperature control of acoustic water.Default value
            var cmd = "GET" + "\t0\t" + etype;
            float reply = noreply;
            try
            {
                var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET ThrmCtrlPidGainIntegralHeat: [{0}] cmd={1}, result={2}", etype, cmd, result));
                }
                if (result.Contains("inf"))
                    result = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                reply = float.Parse(result, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError,
                };
            }
            return reply;
        }
        #endregion
        #region ThrmCtrlPidGainDerivativeHeat
        /// <summary>
        /// Sets the value of Derivative Heat gain for PID temperature control of acoustic water.
        /// </summary>
        public virtual void SetThrmCtrlPidGainDerivativeHeat(float value)
        {
            const int etype = 246; //Thermal. Thermal controller Derivative Heat gain.tctrl_pid.deriv_gain_heat.
            var cmd = "SET" + "\t0\t" + etype + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            var test = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (test != Math.Round(value, 2))
            {
                _logger.Warn(string.Format("SET: value of  ThrmCtrlPidGainDerivativeHeat={0} was rejected by the controller and stayed as result={1}", value, result));
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET ThrmCtrlPidGainDerivativeHeat: [{0}] cmd={1}, result={2}", etype, cmd, result));
            }
        }
        /// <summary>
        /// Gets the value of Derivative Heat gain for PID temperature control of acoustic water.
        /// </summary>
        public virtual float GetThrmCtrlPidGainDerivativeHeat()
        {
            const int etype = 246; //Thermal. Thermal controller Derivative Heat gain.tctrl_pid.deriv_gain_heat.
            const float noreply = 7500f; //Derivative Heat gain for PID temperature control of acoustic water.Default value
            var cmd = "GET" + "\t0\t" + etype;
            float reply = noreply;
            try
            {
                var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET ThrmCtrlPidGainDerivativeHeat: [{0}] cmd={1}, result={2}", etype, cmd, result));
                }
                if (result.Contains("inf"))
                    result = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                reply = float.Parse(result, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError,
                };
            }
            return reply;
        }
        #endregion


        #region Humidity_ErrLimitHigh
        /// <summary>
        /// Sets the value of humidity sensor upper alarm limit.
        /// </summary>
        public virtual void SetHumidity_ErrLimitHigh(float value)
        {
            const int etype = 114; //humidity_sensor.err_limit_high.
            var cmd = "SET" + "\t0\t" + etype + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            var test = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (test != Math.Round(value, 2))
            {
                _logger.Warn(string.Format("SET: value of  Humidity_ErrLimitHigh={0} was rejected by the controller and stayed as result={1}", value, result));
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET Humidity_ErrLimitHigh: [{0}] cmd={1}, result={2}", etype, cmd, result));
            }
        }
        /// <summary>
        /// Gets the value of humidity sensor upper alarm limit.
        /// </summary>
        public virtual float GetHumidity_ErrLimitHigh()
        {
            const int etype = 114; //Humidity threshold limit 
            const float noreply = 50f;
            var cmd = "GET" + "\t0\t" + etype;
            float reply = noreply;
            try
            {
                var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET Humidity_ErrLimitHigh: [{0}] cmd={1}, result={2}", etype, cmd, result));
                }
                if (result.Contains("inf"))
                    result = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                reply = float.Parse(result, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException ex)
            {
                const string msg = "Error parsing reply from board";
                _logger.Error(msg, ex);
                throw new SonoLabAcousticException(msg, ex)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError,
                };
            }
            return reply;
        }
        #endregion
        #region WaterPressure_ErrLimitLow
        /// <summary>
        /// Sets the value of water pressure sensor lower alarm limit.
        /// </summary>
        public virtual void SetWaterPressure_ErrLimitLow(float value)
        {
            const int etype = 115; //water_pressure_sensor.err_limit_low.
            var cmd = "SET" + "\t0\t" + etype + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            var result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            var test = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (test != Math.Round(value, 2))
            {
                _logger.Warn(string.Format("SET: value of  WaterPressure_ErrLimitLow={0} was rejected by the controller and stayed as result={1}", value, result));
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info(string.Format("SET WaterPressure_ErrLimitLow: [{0}] cmd={1}, result={2}", etype, cmd, result));
            }
        }
        #endregion
    }
}
