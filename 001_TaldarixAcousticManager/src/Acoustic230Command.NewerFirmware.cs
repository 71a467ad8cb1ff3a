using System;
using System.Globalization;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace Taldarix.AcousticManager
{
    public partial class Acoustic230Command : IAcoustic230Command
    {
        /*
         * Parameters of the newer firmware (see the Acoustic230Commands enum in Taldarix.Common)
         */
        public virtual uint GetLowSpeedOscillatorConfig()
        {
            uint result = 0;
            string cmd = string.Format("GET\t0\t{0}", 397);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET LowSpeedOscillatorConfig: [{0}] cmd={1}, result={2}", 397, cmd, str));
                }
                result = uint.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetErrorsCommand(uint value)
        {
            string cmd = "SET\t0\t192\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            uint recvValue = uint.Parse(result);
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  ErrorsCommand={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET ErrorsCommand: [{192}] cmd={cmd}, result={result}");
            }
        }

        public virtual uint GetErrorsCommand()
        {
            uint result = 0;
            string cmd = string.Format("GET\t0\t{0}", 192);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET ErrorsCommand: [{0}] cmd={1}, result={2}", 192, cmd, str));
                }
                result = uint.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetEnetRxPoolStatsCollectInterval(uint value)
        {
            string cmd = "SET\t0\t367\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            uint recvValue = uint.Parse(result);
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  EnetRxPoolStatsCollectInterval={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET EnetRxPoolStatsCollectInterval: [{367}] cmd={cmd}, result={result}");
            }
        }

        public virtual uint GetEnetRxPoolStatsCollectInterval()
        {
            uint result = 0;
            string cmd = string.Format("GET\t0\t{0}", 367);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET EnetRxPoolStatsCollectInterval: [{0}] cmd={1}, result={2}", 367, cmd, str));
                }
                result = uint.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetEnetRxPoolStatsCollectIntervalInit(uint value)
        {
            string cmd = "SET\t0\t368\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            uint recvValue = uint.Parse(result);
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  EnetRxPoolStatsCollectIntervalInit={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET EnetRxPoolStatsCollectIntervalInit: [{368}] cmd={cmd}, result={result}");
            }
        }

        public virtual uint GetEnetRxPoolStatsCollectIntervalInit()
        {
            uint result = 0;
            string cmd = string.Format("GET\t0\t{0}", 368);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET EnetRxPoolStatsCollectIntervalInit: [{0}] cmd={1}, result={2}", 368, cmd, str));
                }
                result = uint.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual string GetEnetRxPoolStats()
        {
            string result = "";
            string cmd = string.Format("GET\t0\t{0}", 369);
            try
            {
                result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET EnetRxPoolStats: [{0}] cmd={1}, result={2}", 369, cmd, result));
                }
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetSignalFunctionExpansionSpare1(uint value)
        {
            string cmd = "SET\t0\t343\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            uint recvValue = uint.Parse(result);
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  SignalFunctionExpansionSpare1={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET SignalFunctionExpansionSpare1: [{343}] cmd={cmd}, result={result}");
            }
        }

        public virtual uint GetSignalFunctionExpansionSpare1()
        {
            uint result = 0;
            string cmd = string.Format("GET\t0\t{0}", 343);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET SignalFunctionExpansionSpare1: [{0}] cmd={1}, result={2}", 343, cmd, str));
                }
                result = uint.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetVadjPwrMeasErrAbortsTreatment(bool value)
        {
            string cmd = "SET\t0\t347\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            bool recvValue = result == "1";
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  VadjPwrMeasErrAbortsTreatment={value} was rejected by the controller and stayed as result={result}");
                throw new SonoLabAcousticSetValueFailedException("Controller rejected SET command value");
            }
            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET VadjPwrMeasErrAbortsTreatment: [{347}] cmd={cmd}, result={result}");
            }
        }

        public virtual bool GetVadjPwrMeasErrAbortsTreatment()
        {
            bool result = false;
            string cmd = string.Format("GET\t0\t{0}", 347);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET VadjPwrMeasErrAbortsTreatment: [{0}] cmd={1}, result={2}", 347, cmd, str));
                }
                result = str != "0";
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetEngCfgFastCaptLogRfPwrISqrMeas(uint value)
        {
            string cmd = "SET\t0\t298\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            uint recvValue = uint.Parse(result);
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  EngCfgFastCaptLogRfPwrISqrMeas={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET EngCfgFastCaptLogRfPwrISqrMeas: [{298}] cmd={cmd}, result={result}");
            }
        }

        public virtual uint GetEngCfgFastCaptLogRfPwrISqrMeas()
        {
            uint result = 0;
            string cmd = string.Format("GET\t0\t{0}", 298);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET EngCfgFastCaptLogRfPwrISqrMeas: [{0}] cmd={1}, result={2}", 298, cmd, str));
                }
                result = uint.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetEngCfgFastCaptLogRfPwrISqrSize(uint value)
        {
            string cmd = "SET\t0\t317\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            uint recvValue = uint.Parse(result);
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  EngCfgFastCaptLogRfPwrISqrSize={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET EngCfgFastCaptLogRfPwrISqrSize: [{317}] cmd={cmd}, result={result}");
            }
        }

        public virtual uint GetEngCfgFastCaptLogRfPwrISqrSize()
        {
            uint result = 0;
            string cmd = string.Format("GET\t0\t{0}", 317);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET EngCfgFastCaptLogRfPwrISqrSize: [{0}] cmd={1}, result={2}", 317, cmd, str));
                }
                result = uint.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetUnusedVadjForcedDropTimeout(uint value)
        {
            string cmd = "SET\t0\t340\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            uint recvValue = uint.Parse(result);
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  UnusedVadjForcedDropTimeout={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET UnusedVadjForcedDropTimeout: [{340}] cmd={cmd}, result={result}");
            }
        }

        public virtual uint GetUnusedVadjForcedDropTimeout()
        {
            uint result = 0;
            string cmd = string.Format("GET\t0\t{0}", 340);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET UnusedVadjForcedDropTimeout: [{0}] cmd={1}, result={2}", 340, cmd, str));
                }
                result = uint.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual float GetHseLseNormRatio()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 394);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET HseLseNormRatio: [{0}] cmd={1}, result={2}", 394, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual uint GetHseLseNormRatioStatus()
        {
            uint result = 0;
            string cmd = string.Format("GET\t0\t{0}", 395);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET HseLseNormRatioStatus: [{0}] cmd={1}, result={2}", 395, cmd, str));
                }
                result = uint.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual float GetWaterPressureInstantaneous()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 360);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET WaterPressureInstantaneous: [{0}] cmd={1}, result={2}", 360, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual bool GetRfWatchdogTripped()
        {
            bool result = false;
            string cmd = string.Format("GET\t0\t{0}", 389);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET RfWatchdogTripped: [{0}] cmd={1}, result={2}", 389, cmd, str));
                }
                result = str != "0";
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual bool GetAcousticWatchdogTripped()
        {
            bool result = false;
            string cmd = string.Format("GET\t0\t{0}", 391);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET AcousticWatchdogTripped: [{0}] cmd={1}, result={2}", 391, cmd, str));
                }
                result = str != "0";
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual bool GetRfWatchdogDisabled()
        {
            bool result = false;
            string cmd = string.Format("GET\t0\t{0}", 318);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET RfWatchdogDisabled: [{0}] cmd={1}, result={2}", 318, cmd, str));
                }
                result = str != "0";
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual string GetZeroAdjDacCalResults()
        {
            string result = "";
            string cmd = string.Format("GET\t0\t{0}", 348);
            try
            {
                result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET ZeroAdjDacCalResults: [{0}] cmd={1}, result={2}", 348, cmd, result));
                }
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetOnTimeTreatments(uint value)
        {
            string cmd = "SET\t0\t350\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            uint recvValue = uint.Parse(result);
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  OnTimeTreatments={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET OnTimeTreatments: [{350}] cmd={cmd}, result={result}");
            }
        }

        public virtual uint GetOnTimeTreatments()
        {
            uint result = 0;
            string cmd = string.Format("GET\t0\t{0}", 350);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET OnTimeTreatments: [{0}] cmd={1}, result={2}", 350, cmd, str));
                }
                result = uint.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetTotalIntegratedPower(ulong value)
        {
            string cmd = "SET\t0\t351\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            ulong recvValue = ulong.Parse(result);
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  TotalIntegratedPower={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET TotalIntegratedPower: [{351}] cmd={cmd}, result={result}");
            }
        }

        public virtual ulong GetTotalIntegratedPower()
        {
            ulong result = 0;
            string cmd = string.Format("GET\t0\t{0}", 351);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET TotalIntegratedPower: [{0}] cmd={1}, result={2}", 351, cmd, str));
                }
                result = ulong.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetTotalBurstCount(ulong value)
        {
            string cmd = "SET\t0\t352\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            ulong recvValue = ulong.Parse(result);
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  TotalBurstCount={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET TotalBurstCount: [{352}] cmd={cmd}, result={result}");
            }
        }

        public virtual ulong GetTotalBurstCount()
        {
            ulong result = 0;
            string cmd = string.Format("GET\t0\t{0}", 352);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET TotalBurstCount: [{0}] cmd={1}, result={2}", 352, cmd, str));
                }
                result = ulong.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual uint GetVadjStatsCount_Pass()
        {
            uint result = 0;
            string cmd = string.Format("GET\t0\t{0}", 383);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET VadjStatsCount_Pass: [{0}] cmd={1}, result={2}", 383, cmd, str));
                }
                result = uint.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual uint GetVadjStatsCount_Warn()
        {
            uint result = 0;
            string cmd = string.Format("GET\t0\t{0}", 384);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET VadjStatsCount_Warn: [{0}] cmd={1}, result={2}", 384, cmd, str));
                }
                result = uint.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual uint GetVadjStatsCount_Fail()
        {
            uint result = 0;
            string cmd = string.Format("GET\t0\t{0}", 385);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET VadjStatsCount_Fail: [{0}] cmd={1}, result={2}", 385, cmd, str));
                }
                result = uint.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual string GetVadjStatsLatest_Pass()
        {
            string result = "";
            string cmd = string.Format("GET\t0\t{0}", 386);
            try
            {
                result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET VadjStatsLatest_Pass: [{0}] cmd={1}, result={2}", 386, cmd, result));
                }
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual string GetVadjStatsLatest_Warn()
        {
            string result = "";
            string cmd = string.Format("GET\t0\t{0}", 387);
            try
            {
                result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET VadjStatsLatest_Warn: [{0}] cmd={1}, result={2}", 387, cmd, result));
                }
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual string GetVadjStatsLatest_Fail()
        {
            string result = "";
            string cmd = string.Format("GET\t0\t{0}", 388);
            try
            {
                result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET VadjStatsLatest_Fail: [{0}] cmd={1}, result={2}", 388, cmd, result));
                }
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual int GetVadjDacResolutionBits()
        {
            int result = -1;
            string cmd = string.Format("GET\t0\t{0}", 345);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET VadjDacResolutionBits: [{0}] cmd={1}, result={2}", 345, cmd, str));
                }
                result = int.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetTempSensErrorLimitHBridge(float value)
        {
            string cmd = "SET\t0\t73\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  TempSensErrorLimitHBridge={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET TempSensErrorLimitHBridge: [{73}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetTempSensErrorLimitHBridge()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 73);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET TempSensErrorLimitHBridge: [{0}] cmd={1}, result={2}", 73, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetTempSensHysteresisHBridge(float value)
        {
            string cmd = "SET\t0\t74\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  TempSensHysteresisHBridge={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET TempSensHysteresisHBridge: [{74}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetTempSensHysteresisHBridge()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 74);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET TempSensHysteresisHBridge: [{0}] cmd={1}, result={2}", 74, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetTempSensErrorLimitVadjReg(float value)
        {
            string cmd = "SET\t0\t90\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  TempSensErrorLimitVadjReg={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET TempSensErrorLimitVadjReg: [{90}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetTempSensErrorLimitVadjReg()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 90);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET TempSensErrorLimitVadjReg: [{0}] cmd={1}, result={2}", 90, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetTempSensHysteresisVadjReg(float value)
        {
            string cmd = "SET\t0\t91\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  TempSensHysteresisVadjReg={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET TempSensHysteresisVadjReg: [{91}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetTempSensHysteresisVadjReg()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 91);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET TempSensHysteresisVadjReg: [{0}] cmd={1}, result={2}", 91, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetMcuTemperature_LoPassDecay(float value)
        {
            string cmd = "SET\t0\t125\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  McuTemperature_LoPassDecay={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET McuTemperature_LoPassDecay: [{125}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetMcuTemperature_LoPassDecay()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 125);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET McuTemperature_LoPassDecay: [{0}] cmd={1}, result={2}", 125, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetPowerLevel_AverageWindow(uint value)
        {
            string cmd = "SET\t0\t226\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            uint recvValue = uint.Parse(result);
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  PowerLevel_AverageWindow={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET PowerLevel_AverageWindow: [{226}] cmd={cmd}, result={result}");
            }
        }

        public virtual uint GetPowerLevel_AverageWindow()
        {
            uint result = 0;
            string cmd = string.Format("GET\t0\t{0}", 226);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET PowerLevel_AverageWindow: [{0}] cmd={1}, result={2}", 226, cmd, str));
                }
                result = uint.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetWaterPressure_LoPassDecay(float value)
        {
            string cmd = "SET\t0\t361\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  WaterPressure_LoPassDecay={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET WaterPressure_LoPassDecay: [{361}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetWaterPressure_LoPassDecay()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 361);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET WaterPressure_LoPassDecay: [{0}] cmd={1}, result={2}", 361, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetWaterLevel_LoPassDecay(float value)
        {
            string cmd = "SET\t0\t185\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  WaterLevel_LoPassDecay={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET WaterLevel_LoPassDecay: [{185}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetWaterLevel_LoPassDecay()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 185);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET WaterLevel_LoPassDecay: [{0}] cmd={1}, result={2}", 185, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetWaterTemperature_InlierRange(float value)
        {
            string cmd = "SET\t0\t301\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  WaterTemperature_InlierRange={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET WaterTemperature_InlierRange: [{301}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetWaterTemperature_InlierRange()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 301);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET WaterTemperature_InlierRange: [{0}] cmd={1}, result={2}", 301, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetWaterTemperature_OutlierAcceptCount(uint value)
        {
            string cmd = "SET\t0\t302\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            uint recvValue = uint.Parse(result);
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  WaterTemperature_OutlierAcceptCount={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET WaterTemperature_OutlierAcceptCount: [{302}] cmd={cmd}, result={result}");
            }
        }

        public virtual uint GetWaterTemperature_OutlierAcceptCount()
        {
            uint result = 0;
            string cmd = string.Format("GET\t0\t{0}", 302);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET WaterTemperature_OutlierAcceptCount: [{0}] cmd={1}, result={2}", 302, cmd, str));
                }
                result = uint.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetWaterTemperature_OutlierAcceptTime(uint value)
        {
            string cmd = "SET\t0\t353\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            uint recvValue = uint.Parse(result);
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  WaterTemperature_OutlierAcceptTime={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET WaterTemperature_OutlierAcceptTime: [{353}] cmd={cmd}, result={result}");
            }
        }

        public virtual uint GetWaterTemperature_OutlierAcceptTime()
        {
            uint result = 0;
            string cmd = string.Format("GET\t0\t{0}", 353);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET WaterTemperature_OutlierAcceptTime: [{0}] cmd={1}, result={2}", 353, cmd, str));
                }
                result = uint.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetWaterTemperature_ValueFreshDuration(uint value)
        {
            string cmd = "SET\t0\t354\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            uint recvValue = uint.Parse(result);
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  WaterTemperature_ValueFreshDuration={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET WaterTemperature_ValueFreshDuration: [{354}] cmd={cmd}, result={result}");
            }
        }

        public virtual uint GetWaterTemperature_ValueFreshDuration()
        {
            uint result = 0;
            string cmd = string.Format("GET\t0\t{0}", 354);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET WaterTemperature_ValueFreshDuration: [{0}] cmd={1}, result={2}", 354, cmd, str));
                }
                result = uint.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetPressureFloor_CircPumpOff(float value)
        {
            string cmd = "SET\t0\t364\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  PressureFloor_CircPumpOff={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET PressureFloor_CircPumpOff: [{364}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetPressureFloor_CircPumpOff()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 364);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET PressureFloor_CircPumpOff: [{0}] cmd={1}, result={2}", 364, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetPressureFloor_CircPumpOff_Config(uint value)
        {
            string cmd = "SET\t0\t365\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            uint recvValue = uint.Parse(result);
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  PressureFloor_CircPumpOff_Config={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET PressureFloor_CircPumpOff_Config: [{365}] cmd={cmd}, result={result}");
            }
        }

        public virtual uint GetPressureFloor_CircPumpOff_Config()
        {
            uint result = 0;
            string cmd = string.Format("GET\t0\t{0}", 365);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET PressureFloor_CircPumpOff_Config: [{0}] cmd={1}, result={2}", 365, cmd, str));
                }
                result = uint.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetUnexpectedWaterLevelChangeThreshold(float value)
        {
            string cmd = "SET\t0\t181\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  UnexpectedWaterLevelChangeThreshold={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET UnexpectedWaterLevelChangeThreshold: [{181}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetUnexpectedWaterLevelChangeThreshold()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 181);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET UnexpectedWaterLevelChangeThreshold: [{0}] cmd={1}, result={2}", 181, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetThrmCtrlPidProcessTempControlledMin(float value)
        {
            string cmd = "SET\t0\t355\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  ThrmCtrlPidProcessTempControlledMin={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET ThrmCtrlPidProcessTempControlledMin: [{355}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetThrmCtrlPidProcessTempControlledMin()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 355);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET ThrmCtrlPidProcessTempControlledMin: [{0}] cmd={1}, result={2}", 355, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetThrmCtrlPidProcessTempControlledMax(float value)
        {
            string cmd = "SET\t0\t356\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  ThrmCtrlPidProcessTempControlledMax={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET ThrmCtrlPidProcessTempControlledMax: [{356}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetThrmCtrlPidProcessTempControlledMax()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 356);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET ThrmCtrlPidProcessTempControlledMax: [{0}] cmd={1}, result={2}", 356, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetVoltageMonitor_p48V_CriticalLow(float value)
        {
            string cmd = "SET\t0\t274\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  VoltageMonitor_p48V_CriticalLow={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET VoltageMonitor_p48V_CriticalLow: [{274}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetVoltageMonitor_p48V_CriticalLow()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 274);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET VoltageMonitor_p48V_CriticalLow: [{0}] cmd={1}, result={2}", 274, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetVoltageMonitor_p48V_ErrLimitLow(float value)
        {
            string cmd = "SET\t0\t100\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  VoltageMonitor_p48V_ErrLimitLow={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET VoltageMonitor_p48V_ErrLimitLow: [{100}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetVoltageMonitor_p48V_ErrLimitLow()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 100);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET VoltageMonitor_p48V_ErrLimitLow: [{0}] cmd={1}, result={2}", 100, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetVoltageMonitor_p48V_ErrLimitHigh(float value)
        {
            string cmd = "SET\t0\t101\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  VoltageMonitor_p48V_ErrLimitHigh={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET VoltageMonitor_p48V_ErrLimitHigh: [{101}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetVoltageMonitor_p48V_ErrLimitHigh()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 101);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET VoltageMonitor_p48V_ErrLimitHigh: [{0}] cmd={1}, result={2}", 101, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetVoltageMonitor_p24V_ErrLimitLow(float value)
        {
            string cmd = "SET\t0\t102\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  VoltageMonitor_p24V_ErrLimitLow={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET VoltageMonitor_p24V_ErrLimitLow: [{102}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetVoltageMonitor_p24V_ErrLimitLow()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 102);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET VoltageMonitor_p24V_ErrLimitLow: [{0}] cmd={1}, result={2}", 102, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetVoltageMonitor_p24V_ErrLimitHigh(float value)
        {
            string cmd = "SET\t0\t103\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  VoltageMonitor_p24V_ErrLimitHigh={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET VoltageMonitor_p24V_ErrLimitHigh: [{103}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetVoltageMonitor_p24V_ErrLimitHigh()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 103);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET VoltageMonitor_p24V_ErrLimitHigh: [{0}] cmd={1}, result={2}", 103, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetVoltageMonitor_p12V_ErrLimitLow(float value)
        {
            string cmd = "SET\t0\t104\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  VoltageMonitor_p12V_ErrLimitLow={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET VoltageMonitor_p12V_ErrLimitLow: [{104}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetVoltageMonitor_p12V_ErrLimitLow()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 104);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET VoltageMonitor_p12V_ErrLimitLow: [{0}] cmd={1}, result={2}", 104, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetVoltageMonitor_p12V_ErrLimitHigh(float value)
        {
            string cmd = "SET\t0\t105\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  VoltageMonitor_p12V_ErrLimitHigh={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET VoltageMonitor_p12V_ErrLimitHigh: [{105}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetVoltageMonitor_p12V_ErrLimitHigh()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 105);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET VoltageMonitor_p12V_ErrLimitHigh: [{0}] cmd={1}, result={2}", 105, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetVoltageMonitor_p5V_ErrLimitLow(float value)
        {
            string cmd = "SET\t0\t106\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  VoltageMonitor_p5V_ErrLimitLow={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET VoltageMonitor_p5V_ErrLimitLow: [{106}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetVoltageMonitor_p5V_ErrLimitLow()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 106);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET VoltageMonitor_p5V_ErrLimitLow: [{0}] cmd={1}, result={2}", 106, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetVoltageMonitor_p5V_ErrLimitHigh(float value)
        {
            string cmd = "SET\t0\t107\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  VoltageMonitor_p5V_ErrLimitHigh={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET VoltageMonitor_p5V_ErrLimitHigh: [{107}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetVoltageMonitor_p5V_ErrLimitHigh()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 107);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET VoltageMonitor_p5V_ErrLimitHigh: [{0}] cmd={1}, result={2}", 107, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetVoltageMonitor_n5V_ErrLimitLow(float value)
        {
            string cmd = "SET\t0\t108\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  VoltageMonitor_n5V_ErrLimitLow={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET VoltageMonitor_n5V_ErrLimitLow: [{108}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetVoltageMonitor_n5V_ErrLimitLow()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 108);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET VoltageMonitor_n5V_ErrLimitLow: [{0}] cmd={1}, result={2}", 108, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetVoltageMonitor_n5V_ErrLimitHigh(float value)
        {
            string cmd = "SET\t0\t109\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  VoltageMonitor_n5V_ErrLimitHigh={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET VoltageMonitor_n5V_ErrLimitHigh: [{109}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetVoltageMonitor_n5V_ErrLimitHigh()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 109);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET VoltageMonitor_n5V_ErrLimitHigh: [{0}] cmd={1}, result={2}", 109, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetVoltageMonitor_n12V_ErrLimitLow(float value)
        {
            string cmd = "SET\t0\t110\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  VoltageMonitor_n12V_ErrLimitLow={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET VoltageMonitor_n12V_ErrLimitLow: [{110}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetVoltageMonitor_n12V_ErrLimitLow()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 110);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET VoltageMonitor_n12V_ErrLimitLow: [{0}] cmd={1}, result={2}", 110, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetVoltageMonitor_n12V_ErrLimitHigh(float value)
        {
            string cmd = "SET\t0\t111\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  VoltageMonitor_n12V_ErrLimitHigh={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET VoltageMonitor_n12V_ErrLimitHigh: [{111}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetVoltageMonitor_n12V_ErrLimitHigh()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 111);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET VoltageMonitor_n12V_ErrLimitHigh: [{0}] cmd={1}, result={2}", 111, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetBatteryVoltage_ErrLimitLow(float value)
        {
            string cmd = "SET\t0\t112\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  BatteryVoltage_ErrLimitLow={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET BatteryVoltage_ErrLimitLow: [{112}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetBatteryVoltage_ErrLimitLow()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 112);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET BatteryVoltage_ErrLimitLow: [{0}] cmd={1}, result={2}", 112, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetMcuTemperature_ErrLimitHigh(float value)
        {
            string cmd = "SET\t0\t113\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  McuTemperature_ErrLimitHigh={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET McuTemperature_ErrLimitHigh: [{113}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetMcuTemperature_ErrLimitHigh()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 113);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET McuTemperature_ErrLimitHigh: [{0}] cmd={1}, result={2}", 113, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetHseLseNormRatio_ErrDeviationPctMax(float value)
        {
            string cmd = "SET\t0\t392\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  HseLseNormRatio_ErrDeviationPctMax={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET HseLseNormRatio_ErrDeviationPctMax: [{392}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetHseLseNormRatio_ErrDeviationPctMax()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 392);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET HseLseNormRatio_ErrDeviationPctMax: [{0}] cmd={1}, result={2}", 392, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetHseLseNormRatio_ErrDeviationPctLax(float value)
        {
            string cmd = "SET\t0\t396\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  HseLseNormRatio_ErrDeviationPctLax={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET HseLseNormRatio_ErrDeviationPctLax: [{396}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetHseLseNormRatio_ErrDeviationPctLax()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 396);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET HseLseNormRatio_ErrDeviationPctLax: [{0}] cmd={1}, result={2}", 396, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetHseLseNormRatio_ErrConsecBeforeErr(uint value)
        {
            string cmd = "SET\t0\t393\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            uint recvValue = uint.Parse(result);
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  HseLseNormRatio_ErrConsecBeforeErr={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET HseLseNormRatio_ErrConsecBeforeErr: [{393}] cmd={cmd}, result={result}");
            }
        }

        public virtual uint GetHseLseNormRatio_ErrConsecBeforeErr()
        {
            uint result = 0;
            string cmd = string.Format("GET\t0\t{0}", 393);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET HseLseNormRatio_ErrConsecBeforeErr: [{0}] cmd={1}, result={2}", 393, cmd, str));
                }
                result = uint.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetWaterPressure_ErrLowDelay(uint value)
        {
            string cmd = "SET\t0\t363\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            uint recvValue = uint.Parse(result);
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  WaterPressure_ErrLowDelay={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET WaterPressure_ErrLowDelay: [{363}] cmd={cmd}, result={result}");
            }
        }

        public virtual uint GetWaterPressure_ErrLowDelay()
        {
            uint result = 0;
            string cmd = string.Format("GET\t0\t{0}", 363);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET WaterPressure_ErrLowDelay: [{0}] cmd={1}, result={2}", 363, cmd, str));
                }
                result = uint.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetWaterLevel_ErrLowConsecCount(uint value)
        {
            string cmd = "SET\t0\t359\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            uint recvValue = uint.Parse(result);
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  WaterLevel_ErrLowConsecCount={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET WaterLevel_ErrLowConsecCount: [{359}] cmd={cmd}, result={result}");
            }
        }

        public virtual uint GetWaterLevel_ErrLowConsecCount()
        {
            uint result = 0;
            string cmd = string.Format("GET\t0\t{0}", 359);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET WaterLevel_ErrLowConsecCount: [{0}] cmd={1}, result={2}", 359, cmd, str));
                }
                result = uint.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetWaterTempCtrlUnreg_ErrDeviationLow(float value)
        {
            string cmd = "SET\t0\t341\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  WaterTempCtrlUnreg_ErrDeviationLow={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET WaterTempCtrlUnreg_ErrDeviationLow: [{341}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetWaterTempCtrlUnreg_ErrDeviationLow()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 341);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET WaterTempCtrlUnreg_ErrDeviationLow: [{0}] cmd={1}, result={2}", 341, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetWaterTempCtrlUnreg_ErrDeviationHigh(float value)
        {
            string cmd = "SET\t0\t342\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  WaterTempCtrlUnreg_ErrDeviationHigh={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET WaterTempCtrlUnreg_ErrDeviationHigh: [{342}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetWaterTempCtrlUnreg_ErrDeviationHigh()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 342);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET WaterTempCtrlUnreg_ErrDeviationHigh: [{0}] cmd={1}, result={2}", 342, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetVadjStats_ErrLimitWarn(float value)
        {
            string cmd = "SET\t0\t381\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  VadjStats_ErrLimitWarn={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET VadjStats_ErrLimitWarn: [{381}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetVadjStats_ErrLimitWarn()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 381);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET VadjStats_ErrLimitWarn: [{0}] cmd={1}, result={2}", 381, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetVadjStats_ErrLimitFail(float value)
        {
            string cmd = "SET\t0\t382\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  VadjStats_ErrLimitFail={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET VadjStats_ErrLimitFail: [{382}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetVadjStats_ErrLimitFail()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 382);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET VadjStats_ErrLimitFail: [{0}] cmd={1}, result={2}", 382, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetChillerConnect_ErrRetryDelay(uint value)
        {
            string cmd = "SET\t0\t362\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            uint recvValue = uint.Parse(result);
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  ChillerConnect_ErrRetryDelay={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET ChillerConnect_ErrRetryDelay: [{362}] cmd={cmd}, result={result}");
            }
        }

        public virtual uint GetChillerConnect_ErrRetryDelay()
        {
            uint result = 0;
            string cmd = string.Format("GET\t0\t{0}", 362);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET ChillerConnect_ErrRetryDelay: [{0}] cmd={1}, result={2}", 362, cmd, str));
                }
                result = uint.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetInhibitionDelay_Pump1(uint value)
        {
            string cmd = "SET\t0\t357\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            uint recvValue = uint.Parse(result);
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  InhibitionDelay_Pump1={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET InhibitionDelay_Pump1: [{357}] cmd={cmd}, result={result}");
            }
        }

        public virtual uint GetInhibitionDelay_Pump1()
        {
            uint result = 0;
            string cmd = string.Format("GET\t0\t{0}", 357);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET InhibitionDelay_Pump1: [{0}] cmd={1}, result={2}", 357, cmd, str));
                }
                result = uint.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetInhibitionDelay_Pump2(uint value)
        {
            string cmd = "SET\t0\t358\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            uint recvValue = uint.Parse(result);
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  InhibitionDelay_Pump2={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET InhibitionDelay_Pump2: [{358}] cmd={cmd}, result={result}");
            }
        }

        public virtual uint GetInhibitionDelay_Pump2()
        {
            uint result = 0;
            string cmd = string.Format("GET\t0\t{0}", 358);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET InhibitionDelay_Pump2: [{0}] cmd={1}, result={2}", 358, cmd, str));
                }
                result = uint.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetBatteryChargingEnabled(bool value)
        {
            string cmd = "SET\t0\t75\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            bool recvValue = result == "1";
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  BatteryChargingEnabled={value} was rejected by the controller and stayed as result={result}");
                throw new SonoLabAcousticSetValueFailedException("Controller rejected SET command value");
            }
            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET BatteryChargingEnabled: [{75}] cmd={cmd}, result={result}");
            }
        }

        public virtual void SetBatteryChargingResistorLow(bool value)
        {
            string cmd = "SET\t0\t344\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            bool recvValue = result == "1";
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  BatteryChargingResistorLow={value} was rejected by the controller and stayed as result={result}");
                throw new SonoLabAcousticSetValueFailedException("Controller rejected SET command value");
            }
            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET BatteryChargingResistorLow: [{344}] cmd={cmd}, result={result}");
            }
        }

        public virtual bool GetBatteryChargingResistorLow()
        {
            bool result = false;
            string cmd = string.Format("GET\t0\t{0}", 344);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET BatteryChargingResistorLow: [{0}] cmd={1}, result={2}", 344, cmd, str));
                }
                result = str != "0";
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetBatteryChargingAutoFastThreshold(float value)
        {
            string cmd = "SET\t0\t346\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  BatteryChargingAutoFastThreshold={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET BatteryChargingAutoFastThreshold: [{346}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetBatteryChargingAutoFastThreshold()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 346);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET BatteryChargingAutoFastThreshold: [{0}] cmd={1}, result={2}", 346, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetPressureFloor_CircPumpOff_Updated(bool value)
        {
            string cmd = "SET\t0\t366\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            bool recvValue = result == "1";
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  PressureFloor_CircPumpOff_Updated={value} was rejected by the controller and stayed as result={result}");
                throw new SonoLabAcousticSetValueFailedException("Controller rejected SET command value");
            }
            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET PressureFloor_CircPumpOff_Updated: [{366}] cmd={cmd}, result={result}");
            }
        }

        public virtual bool GetPressureFloor_CircPumpOff_Updated()
        {
            bool result = false;
            string cmd = string.Format("GET\t0\t{0}", 366);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET PressureFloor_CircPumpOff_Updated: [{0}] cmd={1}, result={2}", 366, cmd, str));
                }
                result = str != "0";
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetZeroAdjDacsCalibrate(bool value)
        {
            string cmd = "SET\t0\t349\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            bool recvValue = result == "1";
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  ZeroAdjDacsCalibrate={value} was rejected by the controller and stayed as result={result}");
                throw new SonoLabAcousticSetValueFailedException("Controller rejected SET command value");
            }
            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET ZeroAdjDacsCalibrate: [{349}] cmd={cmd}, result={result}");
            }
        }

        public virtual bool GetZeroAdjDacsCalibrate()
        {
            bool result = false;
            string cmd = string.Format("GET\t0\t{0}", 349);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET ZeroAdjDacsCalibrate: [{0}] cmd={1}, result={2}", 349, cmd, str));
                }
                result = str != "0";
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetVadjRawZeroImmediate(bool value)
        {
            string cmd = "SET\t0\t193\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            bool recvValue = result == "1";
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  VadjRawZeroImmediate={value} was rejected by the controller and stayed as result={result}");
                throw new SonoLabAcousticSetValueFailedException("Controller rejected SET command value");
            }
            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET VadjRawZeroImmediate: [{193}] cmd={cmd}, result={result}");
            }
        }

        public virtual bool GetVadjRawZeroImmediate()
        {
            bool result = false;
            string cmd = string.Format("GET\t0\t{0}", 193);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET VadjRawZeroImmediate: [{0}] cmd={1}, result={2}", 193, cmd, str));
                }
                result = str != "0";
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetVadjVoltageSetImmediate(float value)
        {
            string cmd = "SET\t0\t380\t" + value.ToString(CultureInfo.InvariantCulture).ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            double recvValue = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
            if (recvValue != Math.Round(value, 2))
            {
                _logger.Warn($"SET: value of  VadjVoltageSetImmediate={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET VadjVoltageSetImmediate: [{380}] cmd={cmd}, result={result}");
            }
        }

        public virtual float GetVadjVoltageSetImmediate()
        {
            float result = 0;
            string cmd = string.Format("GET\t0\t{0}", 380);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET VadjVoltageSetImmediate: [{0}] cmd={1}, result={2}", 380, cmd, str));
                }
                // Test for "infinite" value
                if (str.Contains("inf"))
                {
                    str = float.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
                }
                result = float.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetAcousticWatchdogClear(bool value)
        {
            string cmd = "SET\t0\t390\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            bool recvValue = result == "1";
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  AcousticWatchdogClear={value} was rejected by the controller and stayed as result={result}");
                throw new SonoLabAcousticSetValueFailedException("Controller rejected SET command value");
            }
            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET AcousticWatchdogClear: [{390}] cmd={cmd}, result={result}");
            }
        }

        public virtual bool GetAcousticWatchdogClear()
        {
            bool result = false;
            string cmd = string.Format("GET\t0\t{0}", 390);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET AcousticWatchdogClear: [{0}] cmd={1}, result={2}", 390, cmd, str));
                }
                result = str != "0";
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetRfWatchdogDisableForced(bool value)
        {
            string cmd = "SET\t0\t319\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            bool recvValue = result == "1";
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  RfWatchdogDisableForced={value} was rejected by the controller and stayed as result={result}");
                throw new SonoLabAcousticSetValueFailedException("Controller rejected SET command value");
            }
            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET RfWatchdogDisableForced: [{319}] cmd={cmd}, result={result}");
            }
        }

        public virtual bool GetRfWatchdogDisableForced()
        {
            bool result = false;
            string cmd = string.Format("GET\t0\t{0}", 319);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET RfWatchdogDisableForced: [{0}] cmd={1}, result={2}", 319, cmd, str));
                }
                result = str != "0";
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual string GetEnetPbufAllocationDetails()
        {
            string result = "";
            string cmd = string.Format("GET\t0\t{0}", 370);
            try
            {
                result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET EnetPbufAllocationDetails: [{0}] cmd={1}, result={2}", 370, cmd, result));
                }
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public virtual void SetEnetPbufHistogramsControl(uint value)
        {
            string cmd = "SET\t0\t371\t" + value.ToString().ToLower();
            string result = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
            uint recvValue = uint.Parse(result);
            if (recvValue != value)
            {
                _logger.Warn($"SET: value of  EnetPbufHistogramsControl={value} was rejected by the controller and stayed as result={result}");
            }
            else if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info($"SET EnetPbufHistogramsControl: [{371}] cmd={cmd}, result={result}");
            }
        }

        public virtual uint GetEnetPbufHistogramsControl()
        {
            uint result = 0;
            string cmd = string.Format("GET\t0\t{0}", 371);
            try
            {
                string str = _acoustic230Comm.SendReceiveCommandWithRetry(cmd);
                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info(string.Format("GET EnetPbufHistogramsControl: [{0}] cmd={1}, result={2}", 371, cmd, str));
                }
                result = uint.Parse(str);
            }
            catch (SonoLabAcousticException)
            {
                throw;
            }
            catch (FormatException e)
            {
                string errorMessage = "Error parsing reply from board";
                _logger.Error(errorMessage, e);
                throw new SonoLabAcousticException(errorMessage, e)
                {
                    AcousticCommError = CommError.ReplyError, AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }
    }
}
