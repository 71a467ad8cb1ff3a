using System;
using System.Globalization;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace Taldarix.AcousticManager
{
    /// <summary>
    /// Acoustic230 Command - Interface for the Acoustic230
    /// </summary>
    public partial class Acoustic230Command : IAcoustic230Command
    {
        #region ISquaredAdcVoltageGain Interface Methods to SET and GET the ISquaredAdcVoltageGain value int the Board.

        /// <summary>
        /// ISquaredAdcVoltageGain SET --Send SET Command for ISquaredAdcVoltageGain to the Acoustic230   
        /// </summary>
        /// <param name="value">system value to be SET at the Acoustic230</param>
        public virtual void SetISquaredAdcVoltageGain(float value)
        {
            string cmd = "SET" + "\t" + "0" + "\t" + "191" + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            //make sure the command we SET is what was returned
            if (Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2) != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  ISquaredAdcVoltageGain={value} was rejected by the controller and stayed as result={result}");
            }
            else
            {
                //only log what we set when debugging, even quiet on what we set back
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info($"SET ISquaredAdcVoltageGain: [{191}] cmd={cmd}, result={result}");
                }
            }
        }

        /// <summary>
        /// ISquaredAdcVoltageGain GET -- Send GET Command for ISquaredAdcVoltageGain to the Acoustic230
        /// </summary>
        /// <returns>value read from the Acoustic230</returns>
        public virtual float GetISquaredAdcVoltageGain()
        {
            // safe non-true value in case of exception
            float iSquaredAdcVoltageGain = 1f;
            string cmd = "GET" + "\t" + "0" + "\t" + "191";
            try
            {
                // Send GET ISquaredAdcVoltageGain through the generic layer to the driver
                string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET ISquaredAdcVoltageGain: [{191}] cmd={cmd}, result={result}");
                }

                // handle fringe case due to serial comms failure and GetAcousticPower returning +infinity
                if (result.Contains("inf"))
                {
                    result = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                iSquaredAdcVoltageGain = float.Parse(result, CultureInfo.InvariantCulture);
            }

            //// Rethrow sonolab comm exceptions in order to handle them if parse from getting here ....
            catch (SonoLabAcousticException)
            {
                throw;
            }

            //// Handle a reply that could not be parsed
            catch (FormatException ex)
            {
                var message = "Error parsing reply from board";
                _logger.Error(message, ex);

                throw new SonoLabAcousticException(message, ex)
                {
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError,
                    AcousticCommError = CommError.ReplyError,
                };
            }
            return iSquaredAdcVoltageGain;
        }
        #endregion

        #region SensorHumidityPolyCoeff3 Interface Methods to SET and GET the SensorHumidityPolyCoeff3 value int the Board.

        /// <summary>
        /// SensorHumidityPolyCoeff3 SET --Send SET Command for SensorHumidityPolyCoeff3 to the Acoustic230   
        /// </summary>
        /// <param name="value">system value to be SET at the Acoustic230</param>
        public virtual void SetSensorHumidityPolyCoeff3(float value)
        {
            string cmd = "SET" + "\t" + "0" + "\t" + "56" + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            //make sure the command we SET is what was returned
            if (Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2) != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  SensorHumidityPolyCoeff3={value} was rejected by the controller and stayed as result={result}");
            }
            else
            {
                //only log what we set when debugging, even quiet on what we set back
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info($"SET SensorHumidityPolyCoeff3: [{56}] cmd={cmd}, result={result}");
                }
            }
        }

        /// <summary>
        /// SensorHumidityPolyCoeff3 GET -- Send GET Command for SensorHumidityPolyCoeff3 to the Acoustic230
        /// </summary>
        /// <returns>value read from the Acoustic230</returns>
        public virtual float GetSensorHumidityPolyCoeff3()
        {
            // safe non-true value in case of exception
            float sensorHumidityPolyCoeff3 = -1.92E-09f;
            string cmd = "GET" + "\t" + "0" + "\t" + "56";
            try
            {
                // Send GET SensorHumidityPolyCoeff3 through the generic layer to the driver
                string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET SensorHumidityPolyCoeff3: [{56}] cmd={cmd}, result={result}");
                }

                // handle fringe case due to serial comms failure and GetAcousticPower returning +infinity
                if (result.Contains("inf"))
                {
                    result = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                sensorHumidityPolyCoeff3 = float.Parse(result, CultureInfo.InvariantCulture);
            }

            //// Rethrow sonolab comm exceptions in order to handle them if parse from getting here ....
            catch (SonoLabAcousticException)
            {
                throw;
            }

            //// Handle a reply that could not be parsed
            catch (FormatException ex)
            {
                var message = "Error parsing reply from board";
                _logger.Error(message, ex);

                throw new SonoLabAcousticException(message, ex)
                {
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError,
                    AcousticCommError = CommError.ReplyError,
                };
            }
            return sensorHumidityPolyCoeff3;
        }
        #endregion

        #region SensorHumidityPolyCoeff2 Interface Methods to SET and GET the SensorHumidityPolyCoeff2 value int the Board.

        /// <summary>
        /// SensorHumidityPolyCoeff2 SET --Send SET Command for SensorHumidityPolyCoeff2 to the Acoustic230   
        /// </summary>
        /// <param name="value">system value to be SET at the Acoustic230</param>
        public virtual void SetSensorHumidityPolyCoeff2(float value)
        {
            string cmd = "SET" + "\t" + "0" + "\t" + "57" + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            //make sure the command we SET is what was returned
            if (Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2) != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  SensorHumidityPolyCoeff2={value} was rejected by the controller and stayed as result={result}");
            }
            else
            {
                //only log what we set when debugging, even quiet on what we set back
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info($"SET SensorHumidityPolyCoeff2: [{57}] cmd={cmd}, result={result}");
                }
            }
        }

        /// <summary>
        /// SensorHumidityPolyCoeff2 GET -- Send GET Command for SensorHumidityPolyCoeff2 to the Acoustic230
        /// </summary>
        /// <returns>value read from the Acoustic230</returns>
        public virtual float GetSensorHumidityPolyCoeff2()
        {
            // safe non-true value in case of exception
            float sensorHumidityPolyCoeff2 = 1.44E-05f;
            string cmd = "GET" + "\t" + "0" + "\t" + "57";
            try
            {
                // Send GET SensorHumidityPolyCoeff2 through the generic layer to the driver
                string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET SensorHumidityPolyCoeff2: [{57}] cmd={cmd}, result={result}");
                }

                // handle fringe case due to serial comms failure and GetAcousticPower returning +infinity
                if (result.Contains("inf"))
                {
                    result = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                sensorHumidityPolyCoeff2 = float.Parse(result, CultureInfo.InvariantCulture);
            }

            //// Rethrow sonolab comm exceptions in order to handle them if parse from getting here ....
            catch (SonoLabAcousticException)
            {
                throw;
            }

            //// Handle a reply that could not be parsed
            catch (FormatException ex)
            {
                var message = "Error parsing reply from board";
                _logger.Error(message, ex);

                throw new SonoLabAcousticException(message, ex)
                {
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError,
                    AcousticCommError = CommError.ReplyError,
                };
            }
            return sensorHumidityPolyCoeff2;
        }
        #endregion

        #region SensorHumidityPolyCoeff1 Interface Methods to SET and GET the SensorHumidityPolyCoeff1 value int the Board.

        /// <summary>
        /// SensorHumidityPolyCoeff1 SET --Send SET Command for SensorHumidityPolyCoeff1 to the Acoustic230   
        /// </summary>
        /// <param name="value">system value to be SET at the Acoustic230</param>
        public virtual void SetSensorHumidityPolyCoeff1(float value)
        {
            string cmd = "SET" + "\t" + "0" + "\t" + "58" + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            //make sure the command we SET is what was returned
            if (Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2) != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  SensorHumidityPolyCoeff1={value} was rejected by the controller and stayed as result={result}");
            }
            else
            {
                //only log what we set when debugging, even quiet on what we set back
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info($"SET SensorHumidityPolyCoeff1: [{58}] cmd={cmd}, result={result}");
                }
            }
        }

        /// <summary>
        /// SensorHumidityPolyCoeff1 GET -- Send GET Command for SensorHumidityPolyCoeff1 to the Acoustic230
        /// </summary>
        /// <returns>value read from the Acoustic230</returns>
        public virtual float GetSensorHumidityPolyCoeff1()
        {
            // safe non-true value in case of exception
            float sensorHumidityPolyCoeff1 = 0.0034f;
            string cmd = "GET" + "\t" + "0" + "\t" + "58";
            try
            {
                // Send GET SensorHumidityPolyCoeff1 through the generic layer to the driver
                string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET SensorHumidityPolyCoeff1: [{58}] cmd={cmd}, result={result}");
                }

                // handle fringe case due to serial comms failure and GetAcousticPower returning +infinity
                if (result.Contains("inf"))
                {
                    result = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                sensorHumidityPolyCoeff1 = float.Parse(result, CultureInfo.InvariantCulture);
            }

            //// Rethrow sonolab comm exceptions in order to handle them if parse from getting here ....
            catch (SonoLabAcousticException)
            {
                throw;
            }

            //// Handle a reply that could not be parsed
            catch (FormatException ex)
            {
                var message = "Error parsing reply from board";
                _logger.Error(message, ex);

                throw new SonoLabAcousticException(message, ex)
                {
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError,
                    AcousticCommError = CommError.ReplyError,
                };
            }
            return sensorHumidityPolyCoeff1;
        }
        #endregion

        #region SensorHumidityPolyCoeff0 Interface Methods to SET and GET the SensorHumidityPolyCoeff0 value int the Board.

        /// <summary>
        /// SensorHumidityPolyCoeff0 SET --Send SET Command for SensorHumidityPolyCoeff0 to the Acoustic230   
        /// </summary>
        /// <param name="value">system value to be SET at the Acoustic230</param>
        public virtual void SetSensorHumidityPolyCoeff0(float value)
        {
            string cmd = "SET" + "\t" + "0" + "\t" + "59" + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            //make sure the command we SET is what was returned
            if (Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2) != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  SensorHumidityPolyCoeff0={value} was rejected by the controller and stayed as result={result}");
            }
            else
            {
                //only log what we set when debugging, even quiet on what we set back
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info($"SET SensorHumidityPolyCoeff0: [{59}] cmd={cmd}, result={result}");
                }
            }
        }

        /// <summary>
        /// SensorHumidityPolyCoeff0 GET -- Send GET Command for SensorHumidityPolyCoeff0 to the Acoustic230
        /// </summary>
        /// <returns>value read from the Acoustic230</returns>
        public virtual float GetSensorHumidityPolyCoeff0()
        {
            // safe non-true value in case of exception
            float sensorHumidityPolyCoeff0 = -12.4f;
            string cmd = "GET" + "\t" + "0" + "\t" + "59";
            try
            {
                // Send GET SensorHumidityPolyCoeff0 through the generic layer to the driver
                string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET SensorHumidityPolyCoeff0: [{59}] cmd={cmd}, result={result}");
                }

                // handle fringe case due to serial comms failure and GetAcousticPower returning +infinity
                if (result.Contains("inf"))
                {
                    result = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                sensorHumidityPolyCoeff0 = float.Parse(result, CultureInfo.InvariantCulture);
            }

            //// Rethrow sonolab comm exceptions in order to handle them if parse from getting here ....
            catch (SonoLabAcousticException)
            {
                throw;
            }

            //// Handle a reply that could not be parsed
            catch (FormatException ex)
            {
                var message = "Error parsing reply from board";
                _logger.Error(message, ex);

                throw new SonoLabAcousticException(message, ex)
                {
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError,
                    AcousticCommError = CommError.ReplyError,
                };
            }
            return sensorHumidityPolyCoeff0;
        }
        #endregion

        #region SensorPressureVoltsFull Interface Methods to SET and GET the SensorPressureVoltsFull value int the Board.

        /// <summary>
        /// SensorPressureVoltsFull SET --Send SET Command for SensorPressureVoltsFull to the Acoustic230   
        /// </summary>
        /// <param name="value">system value to be SET at the Acoustic230</param>
        public virtual void SetSensorPressureVoltsFull(float value)
        {
            string cmd = "SET" + "\t" + "0" + "\t" + "60" + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            //make sure the command we SET is what was returned
            if (Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2) != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  SensorPressureVoltsFull={value} was rejected by the controller and stayed as result={result}");
            }
            else
            {
                //only log what we set when debugging, even quiet on what we set back
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info($"SET SensorPressureVoltsFull: [{60}] cmd={cmd}, result={result}");
                }
            }
        }

        /// <summary>
        /// SensorPressureVoltsFull GET -- Send GET Command for SensorPressureVoltsFull to the Acoustic230
        /// </summary>
        /// <returns>value read from the Acoustic230</returns>
        public virtual float GetSensorPressureVoltsFull()
        {
            // safe non-true value in case of exception
            float sensorPressureVoltsFull = 4.5f;
            string cmd = "GET" + "\t" + "0" + "\t" + "60";
            try
            {
                // Send GET SensorPressureVoltsFull through the generic layer to the driver
                string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET SensorPressureVoltsFull: [{60}] cmd={cmd}, result={result}");
                }

                // handle fringe case due to serial comms failure and GetAcousticPower returning +infinity
                if (result.Contains("inf"))
                {
                    result = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                sensorPressureVoltsFull = float.Parse(result, CultureInfo.InvariantCulture);
            }

            //// Rethrow sonolab comm exceptions in order to handle them if parse from getting here ....
            catch (SonoLabAcousticException)
            {
                throw;
            }

            //// Handle a reply that could not be parsed
            catch (FormatException ex)
            {
                var message = "Error parsing reply from board";
                _logger.Error(message, ex);

                throw new SonoLabAcousticException(message, ex)
                {
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError,
                    AcousticCommError = CommError.ReplyError,
                };
            }
            return sensorPressureVoltsFull;
        }
        #endregion

        #region SensorPressureVoltsZero Interface Methods to SET and GET the SensorPressureVoltsZero value int the Board.

        /// <summary>
        /// SensorPressureVoltsZero SET --Send SET Command for SensorPressureVoltsZero to the Acoustic230   
        /// </summary>
        /// <param name="value">system value to be SET at the Acoustic230</param>
        public virtual void SetSensorPressureVoltsZero(float value)
        {
            string cmd = "SET" + "\t" + "0" + "\t" + "61" + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            //make sure the command we SET is what was returned
            if (Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2) != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  SensorPressureVoltsZero={value} was rejected by the controller and stayed as result={result}");
            }
            else
            {
                //only log what we set when debugging, even quiet on what we set back
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info($"SET SensorPressureVoltsZero: [{61}] cmd={cmd}, result={result}");
                }
            }
        }

        /// <summary>
        /// SensorPressureVoltsZero GET -- Send GET Command for SensorPressureVoltsZero to the Acoustic230
        /// </summary>
        /// <returns>value read from the Acoustic230</returns>
        public virtual float GetSensorPressureVoltsZero()
        {
            // safe non-true value in case of exception
            float sensorPressureVoltsZero = 0.5f;
            string cmd = "GET" + "\t" + "0" + "\t" + "61";
            try
            {
                // Send GET SensorPressureVoltsZero through the generic layer to the driver
                string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET SensorPressureVoltsZero: [{61}] cmd={cmd}, result={result}");
                }

                // handle fringe case due to serial comms failure and GetAcousticPower returning +infinity
                if (result.Contains("inf"))
                {
                    result = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                sensorPressureVoltsZero = float.Parse(result, CultureInfo.InvariantCulture);
            }

            //// Rethrow sonolab comm exceptions in order to handle them if parse from getting here ....
            catch (SonoLabAcousticException)
            {
                throw;
            }

            //// Handle a reply that could not be parsed
            catch (FormatException ex)
            {
                var message = "Error parsing reply from board";
                _logger.Error(message, ex);

                throw new SonoLabAcousticException(message, ex)
                {
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError,
                    AcousticCommError = CommError.ReplyError,
                };
            }
            return sensorPressureVoltsZero;
        }
        #endregion

        #region SensorPressureMeasMaxPsi Interface Methods to SET and GET the SensorPressureMeasMaxPsi value int the Board.

        /// <summary>
        /// SensorPressureMeasMaxPsi SET --Send SET Command for SensorPressureMeasMaxPsi to the Acoustic230   
        /// </summary>
        /// <param name="value">system value to be SET at the Acoustic230</param>
        public virtual void SetSensorPressureMeasMaxPsi(float value)
        {
            string cmd = "SET" + "\t" + "0" + "\t" + "62" + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            //make sure the command we SET is what was returned
            if (Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2) != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  SensorPressureMeasMaxPsi={value} was rejected by the controller and stayed as result={result}");
            }
            else
            {
                //only log what we set when debugging, even quiet on what we set back
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info($"SET SensorPressureMeasMaxPsi: [{62}] cmd={cmd}, result={result}");
                }
            }
        }

        /// <summary>
        /// SensorPressureMeasMaxPsi GET -- Send GET Command for SensorPressureMeasMaxPsi to the Acoustic230
        /// </summary>
        /// <returns>value read from the Acoustic230</returns>
        public virtual float GetSensorPressureMeasMaxPsi()
        {
            // safe non-true value in case of exception
            float sensorPressureMeasMaxPsi = 15f;
            string cmd = "GET" + "\t" + "0" + "\t" + "62";
            try
            {
                // Send GET SensorPressureMeasMaxPsi through the generic layer to the driver
                string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET SensorPressureMeasMaxPsi: [{62}] cmd={cmd}, result={result}");
                }

                // handle fringe case due to serial comms failure and GetAcousticPower returning +infinity
                if (result.Contains("inf"))
                {
                    result = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                sensorPressureMeasMaxPsi = float.Parse(result, CultureInfo.InvariantCulture);
            }

            //// Rethrow sonolab comm exceptions in order to handle them if parse from getting here ....
            catch (SonoLabAcousticException)
            {
                throw;
            }

            //// Handle a reply that could not be parsed
            catch (FormatException ex)
            {
                var message = "Error parsing reply from board";
                _logger.Error(message, ex);

                throw new SonoLabAcousticException(message, ex)
                {
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError,
                    AcousticCommError = CommError.ReplyError,
                };
            }
            return sensorPressureMeasMaxPsi;
        }
        #endregion

        #region SensorPressureMeasMinPsi Interface Methods to SET and GET the SensorPressureMeasMinPsi value int the Board.

        /// <summary>
        /// SensorPressureMeasMinPsi SET --Send SET Command for SensorPressureMeasMinPsi to the Acoustic230   
        /// </summary>
        /// <param name="value">system value to be SET at the Acoustic230</param>
        public virtual void SetSensorPressureMeasMinPsi(float value)
        {
            string cmd = "SET" + "\t" + "0" + "\t" + "63" + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            //make sure the command we SET is what was returned
            if (Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2) != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  SensorPressureMeasMinPsi={value} was rejected by the controller and stayed as result={result}");
            }
            else
            {
                //only log what we set when debugging, even quiet on what we set back
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info($"SET SensorPressureMeasMinPsi: [{63}] cmd={cmd}, result={result}");
                }
            }
        }

        /// <summary>
        /// SensorPressureMeasMinPsi GET -- Send GET Command for SensorPressureMeasMinPsi to the Acoustic230
        /// </summary>
        /// <returns>value read from the Acoustic230</returns>
        public virtual float GetSensorPressureMeasMinPsi()
        {
            // safe non-true value in case of exception
            float sensorPressureMeasMinPsi = 0f;
            string cmd = "GET" + "\t" + "0" + "\t" + "63";
            try
            {
                // Send GET SensorPressureMeasMinPsi through the generic layer to the driver
                string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET SensorPressureMeasMinPsi: [{63}] cmd={cmd}, result={result}");
                }

                // handle fringe case due to serial comms failure and GetAcousticPower returning +infinity
                if (result.Contains("inf"))
                {
                    result = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                sensorPressureMeasMinPsi = float.Parse(result, CultureInfo.InvariantCulture);
            }

            //// Rethrow sonolab comm exceptions in order to handle them if parse from getting here ....
            catch (SonoLabAcousticException)
            {
                throw;
            }

            //// Handle a reply that could not be parsed
            catch (FormatException ex)
            {
                var message = "Error parsing reply from board";
                _logger.Error(message, ex);

                throw new SonoLabAcousticException(message, ex)
                {
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError,
                    AcousticCommError = CommError.ReplyError,
                };
            }
            return sensorPressureMeasMinPsi;
        }
        #endregion

        #region SensorWaterLevelVoltsFull Interface Methods to SET and GET the SensorWaterLevelVoltsFull value int the Board.

        /// <summary>
        /// SensorWaterLevelVoltsFull SET --Send SET Command for SensorWaterLevelVoltsFull to the Acoustic230   
        /// </summary>
        /// <param name="value">system value to be SET at the Acoustic230</param>
        public virtual void SetSensorWaterLevelVoltsFull(float value)
        {
            string cmd = "SET" + "\t" + "0" + "\t" + "64" + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            //make sure the command we SET is what was returned
            if (Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2) != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  SensorWaterLevelVoltsFull={value} was rejected by the controller and stayed as result={result}");
            }
            else
            {
                //only log what we set when debugging, even quiet on what we set back
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info($"SET SensorWaterLevelVoltsFull: [{64}] cmd={cmd}, result={result}");
                }
            }
        }

        /// <summary>
        /// SensorWaterLevelVoltsFull GET -- Send GET Command for SensorWaterLevelVoltsFull to the Acoustic230
        /// </summary>
        /// <returns>value read from the Acoustic230</returns>
        public virtual float GetSensorWaterLevelVoltsFull()
        {
            // safe non-true value in case of exception
            float sensorWaterLevelVoltsFull = 10f;
            string cmd = "GET" + "\t" + "0" + "\t" + "64";
            try
            {
                // Send GET SensorWaterLevelVoltsFull through the generic layer to the driver
                string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET SensorWaterLevelVoltsFull: [{64}] cmd={cmd}, result={result}");
                }

                // handle fringe case due to serial comms failure and GetAcousticPower returning +infinity
                if (result.Contains("inf"))
                {
                    result = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                sensorWaterLevelVoltsFull = float.Parse(result, CultureInfo.InvariantCulture);
            }

            //// Rethrow sonolab comm exceptions in order to handle them if parse from getting here ....
            catch (SonoLabAcousticException)
            {
                throw;
            }

            //// Handle a reply that could not be parsed
            catch (FormatException ex)
            {
                var message = "Error parsing reply from board";
                _logger.Error(message, ex);

                throw new SonoLabAcousticException(message, ex)
                {
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError,
                    AcousticCommError = CommError.ReplyError,
                };
            }
            return sensorWaterLevelVoltsFull;
        }
        #endregion

        #region SensorWaterLevelVoltsZero Interface Methods to SET and GET the SensorWaterLevelVoltsZero value int the Board.

        /// <summary>
        /// SensorWaterLevelVoltsZero SET --Send SET Command for SensorWaterLevelVoltsZero to the Acoustic230   
        /// </summary>
        /// <param name="value">system value to be SET at the Acoustic230</param>
        public virtual void SetSensorWaterLevelVoltsZero(float value)
        {
            string cmd = "SET" + "\t" + "0" + "\t" + "65" + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            //make sure the command we SET is what was returned
            if (Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2) != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  SensorWaterLevelVoltsZero={value} was rejected by the controller and stayed as result={result}");
            }
            else
            {
                //only log what we set when debugging, even quiet on what we set back
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info($"SET SensorWaterLevelVoltsZero: [{65}] cmd={cmd}, result={result}");
                }
            }
        }

        /// <summary>
        /// SensorWaterLevelVoltsZero GET -- Send GET Command for SensorWaterLevelVoltsZero to the Acoustic230
        /// </summary>
        /// <returns>value read from the Acoustic230</returns>
        public virtual float GetSensorWaterLevelVoltsZero()
        {
            // safe non-true value in case of exception
            float sensorWaterLevelVoltsZero = 0f;
            string cmd = "GET" + "\t" + "0" + "\t" + "65";
            try
            {
                // Send GET SensorWaterLevelVoltsZero through the generic layer to the driver
                string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET SensorWaterLevelVoltsZero: [{65}] cmd={cmd}, result={result}");
                }

                // handle fringe case due to serial comms failure and GetAcousticPower returning +infinity
                if (result.Contains("inf"))
                {
                    result = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                sensorWaterLevelVoltsZero = float.Parse(result, CultureInfo.InvariantCulture);
            }

            //// Rethrow sonolab comm exceptions in order to handle them if parse from getting here ....
            catch (SonoLabAcousticException)
            {
                throw;
            }

            //// Handle a reply that could not be parsed
            catch (FormatException ex)
            {
                var message = "Error parsing reply from board";
                _logger.Error(message, ex);

                throw new SonoLabAcousticException(message, ex)
                {
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError,
                    AcousticCommError = CommError.ReplyError,
                };
            }
            return sensorWaterLevelVoltsZero;
        }
        #endregion

        #region SensorWaterLevelMeasMaxMm Interface Methods to SET and GET the SensorWaterLevelMeasMaxMm value int the Board.

        /// <summary>
        /// SensorWaterLevelMeasMaxMm SET --Send SET Command for SensorWaterLevelMeasMaxMm to the Acoustic230   
        /// </summary>
        /// <param name="value">system value to be SET at the Acoustic230</param>
        public virtual void SetSensorWaterLevelMeasMaxMm(float value)
        {
            string cmd = "SET" + "\t" + "0" + "\t" + "66" + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            //make sure the command we SET is what was returned
            if (Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2) != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  SensorWaterLevelMeasMaxMm={value} was rejected by the controller and stayed as result={result}");
            }
            else
            {
                //only log what we set when debugging, even quiet on what we set back
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info($"SET SensorWaterLevelMeasMaxMm: [{66}] cmd={cmd}, result={result}");
                }
            }
        }

        /// <summary>
        /// SensorWaterLevelMeasMaxMm GET -- Send GET Command for SensorWaterLevelMeasMaxMm to the Acoustic230
        /// </summary>
        /// <returns>value read from the Acoustic230</returns>
        public virtual float GetSensorWaterLevelMeasMaxMm()
        {
            // safe non-true value in case of exception
            float sensorWaterLevelMeasMaxMm = 43.6f;
            string cmd = "GET" + "\t" + "0" + "\t" + "66";
            try
            {
                // Send GET SensorWaterLevelMeasMaxMm through the generic layer to the driver
                string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET SensorWaterLevelMeasMaxMm: [{66}] cmd={cmd}, result={result}");
                }

                // handle fringe case due to serial comms failure and GetAcousticPower returning +infinity
                if (result.Contains("inf"))
                {
                    result = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                sensorWaterLevelMeasMaxMm = float.Parse(result, CultureInfo.InvariantCulture);
            }

            //// Rethrow sonolab comm exceptions in order to handle them if parse from getting here ....
            catch (SonoLabAcousticException)
            {
                throw;
            }

            //// Handle a reply that could not be parsed
            catch (FormatException ex)
            {
                var message = "Error parsing reply from board";
                _logger.Error(message, ex);

                throw new SonoLabAcousticException(message, ex)
                {
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError,
                    AcousticCommError = CommError.ReplyError,
                };
            }
            return sensorWaterLevelMeasMaxMm;
        }
        #endregion

        #region SensorWaterLevelMeasMinMm Interface Methods to SET and GET the SensorWaterLevelMeasMinMm value int the Board.

        /// <summary>
        /// SensorWaterLevelMeasMinMm SET --Send SET Command for SensorWaterLevelMeasMinMm to the Acoustic230   
        /// </summary>
        /// <param name="value">system value to be SET at the Acoustic230</param>
        public virtual void SetSensorWaterLevelMeasMinMm(float value)
        {
            string cmd = "SET" + "\t" + "0" + "\t" + "67" + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            //make sure the command we SET is what was returned
            if (Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2) != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  SensorWaterLevelMeasMinMm={value} was rejected by the controller and stayed as result={result}");
            }
            else
            {
                //only log what we set when debugging, even quiet on what we set back
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info($"SET SensorWaterLevelMeasMinMm: [{67}] cmd={cmd}, result={result}");
                }
            }
        }

        /// <summary>
        /// SensorWaterLevelMeasMinMm GET -- Send GET Command for SensorWaterLevelMeasMinMm to the Acoustic230
        /// </summary>
        /// <returns>value read from the Acoustic230</returns>
        public virtual float GetSensorWaterLevelMeasMinMm()
        {
            // safe non-true value in case of exception
            float sensorWaterLevelMeasMinMm = 0f;
            string cmd = "GET" + "\t" + "0" + "\t" + "67";
            try
            {
                // Send GET SensorWaterLevelMeasMinMm through the generic layer to the driver
                string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET SensorWaterLevelMeasMinMm: [{67}] cmd={cmd}, result={result}");
                }

                // handle fringe case due to serial comms failure and GetAcousticPower returning +infinity
                if (result.Contains("inf"))
                {
                    result = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                sensorWaterLevelMeasMinMm = float.Parse(result, CultureInfo.InvariantCulture);
            }

            //// Rethrow sonolab comm exceptions in order to handle them if parse from getting here ....
            catch (SonoLabAcousticException)
            {
                throw;
            }

            //// Handle a reply that could not be parsed
            catch (FormatException ex)
            {
                var message = "Error parsing reply from board";
                _logger.Error(message, ex);

                throw new SonoLabAcousticException(message, ex)
                {
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError,
                    AcousticCommError = CommError.ReplyError,
                };
            }
            return sensorWaterLevelMeasMinMm;
        }
        #endregion

        #region ThrmWaterTempSteinhartHartA Interface Methods to SET and GET the ThrmWaterTempSteinhartHartA value int the Board.

        /// <summary>
        /// ThrmWaterTempSteinhartHartA SET --Send SET Command for ThrmWaterTempSteinhartHartA to the Acoustic230   
        /// </summary>
        /// <param name="value">system value to be SET at the Acoustic230</param>
        public virtual void SetThrmWaterTempSteinhartHartA(float value)
        {
            string cmd = "SET" + "\t" + "0" + "\t" + "68" + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            //make sure the command we SET is what was returned
            if (Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2) != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  ThrmWaterTempSteinhartHartA={value} was rejected by the controller and stayed as result={result}");
            }
            else
            {
                //only log what we set when debugging, even quiet on what we set back
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info($"SET ThrmWaterTempSteinhartHartA: [{68}] cmd={cmd}, result={result}");
                }
            }
        }

        /// <summary>
        /// ThrmWaterTempSteinhartHartA GET -- Send GET Command for ThrmWaterTempSteinhartHartA to the Acoustic230
        /// </summary>
        /// <returns>value read from the Acoustic230</returns>
        public virtual float GetThrmWaterTempSteinhartHartA()
        {
            // safe non-true value in case of exception
            float thrmWaterTempSteinhartHartA = 0.001129241f;
            string cmd = "GET" + "\t" + "0" + "\t" + "68";
            try
            {
                // Send GET ThrmWaterTempSteinhartHartA through the generic layer to the driver
                string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET ThrmWaterTempSteinhartHartA: [{68}] cmd={cmd}, result={result}");
                }

                // handle fringe case due to serial comms failure and GetAcousticPower returning +infinity
                if (result.Contains("inf"))
                {
                    result = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                thrmWaterTempSteinhartHartA = float.Parse(result, CultureInfo.InvariantCulture);
            }

            //// Rethrow sonolab comm exceptions in order to handle them if parse from getting here ....
            catch (SonoLabAcousticException)
            {
                throw;
            }

            //// Handle a reply that could not be parsed
            catch (FormatException ex)
            {
                var message = "Error parsing reply from board";
                _logger.Error(message, ex);

                throw new SonoLabAcousticException(message, ex)
                {
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError,
                    AcousticCommError = CommError.ReplyError,
                };
            }
            return thrmWaterTempSteinhartHartA;
        }
        #endregion

        #region ThrmWaterTempSteinhartHartB Interface Methods to SET and GET the ThrmWaterTempSteinhartHartB value int the Board.

        /// <summary>
        /// ThrmWaterTempSteinhartHartB SET --Send SET Command for ThrmWaterTempSteinhartHartB to the Acoustic230   
        /// </summary>
        /// <param name="value">system value to be SET at the Acoustic230</param>
        public virtual void SetThrmWaterTempSteinhartHartB(float value)
        {
            string cmd = "SET" + "\t" + "0" + "\t" + "69" + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            //make sure the command we SET is what was returned
            if (Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2) != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  ThrmWaterTempSteinhartHartB={value} was rejected by the controller and stayed as result={result}");
            }
            else
            {
                //only log what we set when debugging, even quiet on what we set back
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info($"SET ThrmWaterTempSteinhartHartB: [{69}] cmd={cmd}, result={result}");
                }
            }
        }

        /// <summary>
        /// ThrmWaterTempSteinhartHartB GET -- Send GET Command for ThrmWaterTempSteinhartHartB to the Acoustic230
        /// </summary>
        /// <returns>value read from the Acoustic230</returns>
        public virtual float GetThrmWaterTempSteinhartHartB()
        {
            // safe non-true value in case of exception
            float thrmWaterTempSteinhartHartB = 0.0002341077f;
            string cmd = "GET" + "\t" + "0" + "\t" + "69";
            try
            {
                // Send GET ThrmWaterTempSteinhartHartB through the generic layer to the driver
                string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET ThrmWaterTempSteinhartHartB: [{69}] cmd={cmd}, result={result}");
                }

                // handle fringe case due to serial comms failure and GetAcousticPower returning +infinity
                if (result.Contains("inf"))
                {
                    result = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                thrmWaterTempSteinhartHartB = float.Parse(result, CultureInfo.InvariantCulture);
            }

            //// Rethrow sonolab comm exceptions in order to handle them if parse from getting here ....
            catch (SonoLabAcousticException)
            {
                throw;
            }

            //// Handle a reply that could not be parsed
            catch (FormatException ex)
            {
                var message = "Error parsing reply from board";
                _logger.Error(message, ex);

                throw new SonoLabAcousticException(message, ex)
                {
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError,
                    AcousticCommError = CommError.ReplyError,
                };
            }
            return thrmWaterTempSteinhartHartB;
        }
        #endregion

        #region ThrmWaterTempSteinhartHartC Interface Methods to SET and GET the ThrmWaterTempSteinhartHartC value int the Board.

        /// <summary>
        /// ThrmWaterTempSteinhartHartC SET --Send SET Command for ThrmWaterTempSteinhartHartC to the Acoustic230   
        /// </summary>
        /// <param name="value">system value to be SET at the Acoustic230</param>
        public virtual void SetThrmWaterTempSteinhartHartC(float value)
        {
            string cmd = "SET" + "\t" + "0" + "\t" + "70" + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            //make sure the command we SET is what was returned
            if (Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2) != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  ThrmWaterTempSteinhartHartC={value} was rejected by the controller and stayed as result={result}");
            }
            else
            {
                //only log what we set when debugging, even quiet on what we set back
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info($"SET ThrmWaterTempSteinhartHartC: [{70}] cmd={cmd}, result={result}");
                }
            }
        }

        /// <summary>
        /// ThrmWaterTempSteinhartHartC GET -- Send GET Command for ThrmWaterTempSteinhartHartC to the Acoustic230
        /// </summary>
        /// <returns>value read from the Acoustic230</returns>
        public virtual float GetThrmWaterTempSteinhartHartC()
        {
            // safe non-true value in case of exception
            float thrmWaterTempSteinhartHartC = 8.775468E-08f;
            string cmd = "GET" + "\t" + "0" + "\t" + "70";
            try
            {
                // Send GET ThrmWaterTempSteinhartHartC through the generic layer to the driver
                string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET ThrmWaterTempSteinhartHartC: [{70}] cmd={cmd}, result={result}");
                }

                // handle fringe case due to serial comms failure and GetAcousticPower returning +infinity
                if (result.Contains("inf"))
                {
                    result = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                thrmWaterTempSteinhartHartC = float.Parse(result, CultureInfo.InvariantCulture);
            }

            //// Rethrow sonolab comm exceptions in order to handle them if parse from getting here ....
            catch (SonoLabAcousticException)
            {
                throw;
            }

            //// Handle a reply that could not be parsed
            catch (FormatException ex)
            {
                var message = "Error parsing reply from board";
                _logger.Error(message, ex);

                throw new SonoLabAcousticException(message, ex)
                {
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError,
                    AcousticCommError = CommError.ReplyError,
                };
            }
            return thrmWaterTempSteinhartHartC;
        }
        #endregion

        #region ThrmAmbientTempSteinhartHartA Interface Methods to SET and GET the ThrmAmbientTempSteinhartHartA value int the Board.

        /// <summary>
        /// ThrmAmbientTempSteinhartHartA SET --Send SET Command for ThrmAmbientTempSteinhartHartA to the Acoustic230   
        /// </summary>
        /// <param name="value">system value to be SET at the Acoustic230</param>
        public virtual void SetThrmAmbientTempSteinhartHartA(float value)
        {
            string cmd = "SET" + "\t" + "0" + "\t" + "256" + "\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);

            //make sure the command we SET is what was returned
            if (Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2) != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  ThrmAmbientTempSteinhartHartA={value} was rejected by the controller and stayed as result={result}");
            }
            else
            {
                //only log what we set when debugging, even quiet on what we set back
                if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
                {
                    _logger.Info($"SET ThrmAmbientTempSteinhartHartA: [{256}] cmd={cmd}, result={result}");
                }
            }
        }

        /// <summary>
        /// ThrmAmbientTempSteinhartHartA GET -- Send GET Command for ThrmAmbientTempSteinhartHartA to the Acoustic230
        /// </summary>
        /// <returns>value read from the Acoustic230</returns>
        public virtual float GetThrmAmbientTempSteinhartHartA()
        {
            // safe non-true value in case of exception
            float thrmAmbientTempSteinhartHartA = 0.001129241f;
            string cmd = "GET" + "\t" + "0" + "\t" + "256";
            try
            {
                // Send GET ThrmAmbientTempSteinhartHartA through the generic layer to the driver
                string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info($"GET ThrmAmbientTempSteinhartHartA: [{256}] cmd={cmd}, result={result}");
                }

                // handle fringe case due to serial comms failure and GetAcousticPower returning +infinity
                if (result.Contains("inf"))
                {
                    result = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }

                thrmAmbientTempSteinhartHartA = float.Parse(result, CultureInfo.InvariantCulture);
            }

            //// Rethrow sonolab comm exceptions in order to handle them if parse from getting here ....
            catch (SonoLabAcousticException)
            {
                throw;
            }

            //// Handle a reply that could not be parsed
            catch (FormatException ex)
            {
                var message = "Error parsing reply from board";
                _logger.Error(message, ex);

                throw new SonoLabAcousticException(message, ex)
                {
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError,
                    AcousticCommError = CommError.ReplyError,
                };
            }
            return thrmAmbientTempSteinhartHartA;
        }
        #endregion

    }
}
