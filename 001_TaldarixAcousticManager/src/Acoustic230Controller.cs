using System;
using System.Globalization;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Prism.Events;

namespace Taldarix.AcousticManager
{
    public class Acoustic230Controller : Acoustic230Command, IAcoustic230Controller
    {
        const int PARM_EVENT_CHANNEL_ID = 1;
        const int TASK_EVENT_CHANNEL_ID = 2;

        const int ACOUSTIC230_TIMEOUT = 3000;       //Timeout for sending Commands & receiving responses
        const int ACOUSTIC230_TASK_TIMEOUT = 0;    //Timeout for sending Task Events

        const int CHILLER_CIRCUIT_BREAKER_TIMEOUT = 30;     // 30 seconds

        const int ITEMS_IN_PARM_EVENT = 4;

        private readonly ILogger _logger = LoggerManager.GetLogger();

        //Event Channels
        protected IAcoustic230Comm _acoustic230TaskEventComm = new Acoustic230Comm();
        protected IAcoustic230Comm _acoustic230ParmEventComm = new Acoustic230Comm();

        protected IInstrumentStatus _instrumentStatus;
        protected IEventAggregator _eventAggregator;

        private TimeoutCircuitBreaker _chillerConnectedCircuitBreaker = new TimeoutCircuitBreaker(CHILLER_CIRCUIT_BREAKER_TIMEOUT);

        protected uint _previousCPB = 0;
        protected float _previousDF = 0f;
        protected float _previousPIP = 0f;

        /// <summary>
        /// Gets or sets the last DateTime that a parameter event message was received from the Acoustic Controller.
        /// </summary>
        /// <value>The last parameter event date time for message received from the Acoustic Controller.</value>
        public DateTime LastParameterEventDateTime { get; set; }

        public Acoustic230Controller(IInstrumentStatus instrumentStatus, IEventAggregator eventAggregator)
        {
            _instrumentStatus = instrumentStatus;
            _eventAggregator = eventAggregator;

            _acoustic230ParmEventComm.EventReceived += HandleParmEventReceived;
            _acoustic230ParmEventComm.RemoteDisconnect += HandleRemoteDisconnect;

            _acoustic230TaskEventComm.EventReceived += HandleTaskEventReceived;
            _acoustic230TaskEventComm.RemoteDisconnect += HandleRemoteDisconnect;
        }

        void HandleRemoteDisconnect(object sender, EventArgs e)
        {
            ExceptionHandler.ExecuteAndLogException(()=>
            {
                _logger.Info("Received Remote Disconnect event");
                Disconnect();
                _instrumentStatus.AcousticsConnected = false;
            }, _logger);
            
        }

        void HandleTaskEventReceived(object sender, string data)
        {
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                //Task event will look like one of the following:
                //  TSK    0:00:00:12.02        171	404	[ctl, end, ok]
                //  TSK    0:00:00:12.02        22	722093	[apf, end, ok]		        //treatment

                // Split the data up into tab-separated tokens
                string[] taskResultLine = data.Split('\t');

                // Extract Result and Status from last token (task results are returned in '[...]'
                string taskResultCode = taskResultLine.Last();
                InstrumentTaskResult taskResult = TaskEventToResult(taskResultCode );
                InstrumentTaskStatus taskStatus = TaskEventToStatus(taskResultCode);


                //get the task id and cast it to the AcousticCommands type
                int cmdTask = int.Parse(taskResultLine[taskResultLine.Count() - 1 - 1]);
                Acoustic230Commands cmd = (Acoustic230Commands)cmdTask;
                switch (cmd)
                {
                    case  Acoustic230Commands.RT :
                        _logger.Info("HandleTaskEventReceived(" + data + "): Treatment Task Status=" + Enum.GetName(typeof(InstrumentTaskStatus), taskStatus) +
                                    " Result=" + Enum.GetName(typeof(InstrumentTaskResult), taskResult));
                        _instrumentStatus.TreatmentTaskResult = taskResult;
                        break;
                    case  Acoustic230Commands.CWL :
                        _logger.Info("HandleTaskEventReceived(" + data + "): Water Level Task Status=" + Enum.GetName(typeof(InstrumentTaskStatus), taskStatus) +
                                     " Result=" + Enum.GetName(typeof(InstrumentTaskResult), taskResult));
                        WaterTask waterTask = new WaterTask(taskResult, taskStatus);
                        _instrumentStatus.WaterLevelTask = waterTask;
                        break;
                    default :
                        _logger.Warn("HandleTaskEventReceived: Unexpected cmd, cmd=" + cmd  + ", status="+taskStatus + ", result="+taskResult + ", data="+data);
                        break;
                }

            }, _logger, "HandleTaskEventReceived was called with [" + data + "]");

         }


        /// <summary>
        /// Converts a task event from the acoustic board into an instrument task status value.
        /// Ex. "apf = Acoustic Pulsed Fired"
        /// </summary>
        /// <param name="taskEvent"></param>
        /// <returns></returns>
        InstrumentTaskStatus TaskEventToStatus(string taskEvent)
        {
            if (taskEvent == null || taskEvent.Length <= 1)
                return InstrumentTaskStatus.Unknown;

            switch (taskEvent[1])
            {
                case 'a'://treatment  /pAused!/
                    return InstrumentTaskStatus.Paused;
               
                case 'e'://treatment /activE/
                    return InstrumentTaskStatus.Running;

                case 'i'://treatment/initalized/
                    return InstrumentTaskStatus.Idle;

                case 'p'://treatment/stoPped/
                    return InstrumentTaskStatus.Ending;

                case 'r'://treatment/completeD/
                    return InstrumentTaskStatus.Idle;

                case 'u'://treatment /resUmed/
                    return InstrumentTaskStatus.Resuming;
                    
                default :
                    return InstrumentTaskStatus.Unknown;
            }
        }

        /// <summary>
        /// Converts a task event from the acoustic board into an instrument result value.
        /// Ex. "apf = Acoustic Pulsed Fired"
        /// </summary>
        /// <param name="taskEvent"></param>
        /// <returns></returns>
        InstrumentTaskResult TaskEventToResult(string taskEvent)
        {
            const int TASK_RESULT_CHAR_INDEX = 2;
            switch (taskEvent[TASK_RESULT_CHAR_INDEX])
            {
                case 'v': return InstrumentTaskResult.Abort;    // abort/caborted
                case 's': return InstrumentTaskResult.Suspect;    // suspect/cuspect/csuspect
                case 'e': return InstrumentTaskResult.OpError;      // error
                case 'a': return InstrumentTaskResult.OpError;     // failed
                case 'r': return InstrumentTaskResult.Success;         // ok
                case 'p': return InstrumentTaskResult.PreConditionsError;   // /rejected
                case 'o': return InstrumentTaskResult.Timeout;    // timeout

                case 't':
                default:
                    return InstrumentTaskResult.Unknown;

                case 'q':   //bxq
                case 'u':   //suspect
                    break;
            }
            return InstrumentTaskResult.Unknown;
        }

        private Dictionary<string, string> ParseEventData(string data)
        {
            //Parameter Event will look like one of the following:
            //EVT	9:01:58:57.03   38 0.00
            //EVT	9:01:58:58.16   43 25.99
            //EVT	9:01:58:59.10   40 40.60

            var newParmValues = new Dictionary<string, string>();
            string caughtUp = data;
            //data might have a partial event on the end 
            if (!data.EndsWith("\n"))
            {
                caughtUp = data.Remove(data.LastIndexOf("\n") + 1);
                var partialEvent = data.Substring(data.LastIndexOf("\n") + 1);
                _logger.Warn("Removed trailing parameter event data: " + partialEvent );
            }
            //now look for first event
            int firstEvent = data.IndexOf("EVT");
            if ( firstEvent > 0)
            {
                var leadingEvt = data.Substring(0, firstEvent);
                _logger.Warn("Removed leading parameter event data: " + leadingEvt);
            }
            //now parse the event(s)
            var caughtUpTokens = caughtUp.Split(new char[] {'\n'});
            List<string[]> CompleteTokensList =
                caughtUpTokens
                    .Where(s => s.StartsWith("EVT"))
                    .Select(s => s.Split('\t'))
                    .Where(l => l.Count() == ITEMS_IN_PARM_EVENT)
                    .ToList();

            foreach (var completeEvent in CompleteTokensList)
            {
                //Each parameter event will look like the following:
                // Evt  0:00:38.34  43	27.952	
                // 0: EVT
                // 1: timestamp
                // 2: Command (Statistic to retrieve)
                // 3: Value
                newParmValues[completeEvent[2]] = completeEvent[3];
            }

            if (CompleteTokensList.Count > 10)
            {
                //something is odd we got a lot of events to process - just log for now
                _logger.Warn(
                    $"Acoustic230Controller.ParseEventData received a batch of {CompleteTokensList.Count} parameter events");
            }

            return newParmValues;
        }

        private void DumpStatAndErrFlags(Acoustic230Commands cmd, string flagsValue)
        {
            if (cmd == Acoustic230Commands.STAT)
            {
                ulong statusWord;
                if (ulong.TryParse(flagsValue, out statusWord))
                {
                    Debug.Print("STAT: " + StatToFlags(statusWord));
                    _logger.Info("STAT: " + StatToFlags(statusWord));
                }
            }
            else if (cmd == Acoustic230Commands.ERR)
            {
                ulong errWord;
                if (ulong.TryParse(flagsValue, out errWord))
                {
                    Debug.Print("ERR: " + ErrToFlags(errWord));
                    _logger.Info("ERR: " + ErrToFlags(errWord));
                }

            }

        }

        private void DumpNewParmValues(Acoustic230Commands cmd, string parmVal)
        {
            //some integer values can't be parsed into float, which is right, but we don't want to log lots of message with their value so don't attempt when it's an int
            var isIntValue = cmd.ToString().StartsWith("ERR") || cmd.ToString().StartsWith("STAT");
            if (!isIntValue)
            {
                float valueAsFloat;

                if (float.TryParse(parmVal, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out valueAsFloat))
                {
                    _logger.Info($"EVT: {cmd} {valueAsFloat}");
                }
            }
        }

        public string StatToFlags(ulong statusWord)
        {
            StringBuilder sb = new StringBuilder();

            Acoustic230Status statFlags = (Acoustic230Status)statusWord;

            if (statFlags.HasFlag(Acoustic230Status.AcousticsOn)) sb.Append("\tACOUSTICS_ON");
            if (statFlags.HasFlag(Acoustic230Status.MotionInProgress_NotImplemented)) sb.Append("\tMOTION_IN_PROGRESS");
            if (statFlags.HasFlag(Acoustic230Status.MethodInProgress_NotImplemented)) sb.Append("\tMETHOD_IN_PROGRESS");
            if (statFlags.HasFlag(Acoustic230Status.Pump1On)) sb.Append("\tPUMP_1_ON");
            if (statFlags.HasFlag(Acoustic230Status.Pump2On)) sb.Append("\tPUMP_2_ON");
            if (statFlags.HasFlag(Acoustic230Status.SupplyValveOpen)) sb.Append("\tSUPPLY_VALVE_OPEN");
            if (statFlags.HasFlag(Acoustic230Status.WasteValveOpen)) sb.Append("\tWASTE_VALVE_OPEN");
            if (statFlags.HasFlag(Acoustic230Status.BypassValveOpen)) sb.Append("\tBYPASS_VALVE_OPEN");
            if (statFlags.HasFlag(Acoustic230Status.TankLightOn)) sb.Append("\tTANK_LIGHT_ON");
            if (statFlags.HasFlag(Acoustic230Status.UVControlOn)) sb.Append("\tUV_CONTROL_ON");
            if (statFlags.HasFlag(Acoustic230Status.HWTemperatureControl_NotImplemented)) sb.Append("\tHW_TEMPERATURE_CONTROL");
            if (statFlags.HasFlag(Acoustic230Status.ConnectedToChiller)) sb.Append("\tCONNECTED_TO_CHILLER");
            if (statFlags.HasFlag(Acoustic230Status.TruPowerTestIP_NotImplemented)) sb.Append("\tTRUPOWER_TEST_IP");
            if (statFlags.HasFlag(Acoustic230Status.ValveCheckRoutineIP_NotImplemented)) sb.Append("\tVALVE_CHECK_ROUTINE_IP");
            if (statFlags.HasFlag(Acoustic230Status.WaterLevelSensorRoutineIP_NotImplemented)) sb.Append("\tWATER_LEVEL_SENSOR_ROUTINE_IP");
            if (statFlags.HasFlag(Acoustic230Status.BathCleaningIP_NotImplemented)) sb.Append("\tBATH_CLEANING_IP");
            if (statFlags.HasFlag(Acoustic230Status.MaintenanceDue_NotImplemented)) sb.Append("\tMAINTENANCE_DUE");
            if (statFlags.HasFlag(Acoustic230Status.UVDetect)) sb.Append("\tUV_DETECT");
            if (statFlags.HasFlag(Acoustic230Status.UVModDutyOn)) sb.Append("\tUV_MOD_DUTY_ON");
            if (statFlags.HasFlag(Acoustic230Status.ExpInterrupt)) sb.Append("\tEXP_INTERRUPT");
            if (statFlags.HasFlag(Acoustic230Status.ChillerTempControlOn)) sb.Append("\tCHILLER_TEMP_CTRL_ON");
            if (statFlags.HasFlag(Acoustic230Status.ChillerPumpOn)) sb.Append("\tCHILLER_PUMP_ON");

            return sb.ToString();
        }


        public string ErrToFlags(ulong errWord)
        {
            StringBuilder sb = new StringBuilder();

            Acoustic230Errors errsFlags = (Acoustic230Errors)errWord;

            if (errsFlags.HasFlag(Acoustic230Errors.DoorOrCoverOpenFault)) sb.Append("\tDOOR_OPEN_FAULT");
            if (errsFlags.HasFlag(Acoustic230Errors.WaterTank1Fault)) sb.Append("\tWATER_TANK1_FAULT  (Revolution - Door Open)");
            if (errsFlags.HasFlag(Acoustic230Errors.WaterTank2Fault)) sb.Append("\tWATER_TANK2_FAULT (Revolution - Door Closed )");
            if (errsFlags.HasFlag(Acoustic230Errors.LowWaterLevelLegacy)) sb.Append("\tLOW_WATER_LEVEL_LEGACY"); // apparently not used (Revolution - E-stop, door latch open or interlock broken)
            if (errsFlags.HasFlag(Acoustic230Errors.StopSwitchPressed)) sb.Append("\tSTOP_SWITCH_PRESSED");
            if (errsFlags.HasFlag(Acoustic230Errors.MotorsDisabled)) sb.Append("\tMOTORS_DISABLED");
            if (errsFlags.HasFlag(Acoustic230Errors.MethodWaterTempTooLow)) sb.Append("\tWATER_TEMP_TOO_LOW");
            if (errsFlags.HasFlag(Acoustic230Errors.MethodWaterTempTooHigh)) sb.Append("\tWATER_TEMP_TOO_HIGH");
            if (errsFlags.HasFlag(Acoustic230Errors.HostCommLost_NotImplemented)) sb.Append("\tHOST_COMM_LOST");
            if (errsFlags.HasFlag(Acoustic230Errors.WaterNotDegassed_NotImplemented)) sb.Append("\tWATER_NOT_DEGASSED");
            if (errsFlags.HasFlag(Acoustic230Errors.TETempFault)) sb.Append("\tCOMM_ERROR");
            if (errsFlags.HasFlag(Acoustic230Errors.TempControlUnregulated)) sb.Append("\tTEMP_CONTROL_UNREGULATED");
            if (errsFlags.HasFlag(Acoustic230Errors.TempControlFault)) sb.Append("\tTEMP_CONTROL_FAULT");
            if (errsFlags.HasFlag(Acoustic230Errors.TempDefaultSetpoint)) sb.Append("\tTEMP_DEFAULT_SETPOINT");
            if (errsFlags.HasFlag(Acoustic230Errors.OvertempU39Hbridge)) sb.Append("\tOVERTEMP_U39_HBRIDGE");
            if (errsFlags.HasFlag(Acoustic230Errors.OvertempU40Vadj)) sb.Append("\tOVERTEMP_U40_VADJ");
            if (errsFlags.HasFlag(Acoustic230Errors.FanFail)) sb.Append("\tFAN_FAIL");
            if (errsFlags.HasFlag(Acoustic230Errors.WatchdogErrorSlow_DEPRECATED)) sb.Append("\tWATCHDOG_ERROR_SLOW");
            if (errsFlags.HasFlag(Acoustic230Errors.WatchdogErrorFast_DEPRECATED)) sb.Append("\tWATCHDOG_ERROR_FAST");
            if (errsFlags.HasFlag(Acoustic230Errors.InvalidVcoFrequency_NotImplemented)) sb.Append("\tINVALID_VCO_FREQUENCY");
            if (errsFlags.HasFlag(Acoustic230Errors.FrequencyTooLow)) sb.Append("\tFREQUENCY_TOO_LOW");
            if (errsFlags.HasFlag(Acoustic230Errors.FrequencyTooHigh)) sb.Append("\tFREQUENCY_TOO_HIGH");
            if (errsFlags.HasFlag(Acoustic230Errors.DutyFactorTooLow)) sb.Append("\tDUTY_FACTOR_TOO_LOW");
            if (errsFlags.HasFlag(Acoustic230Errors.DutyFactorTooHigh)) sb.Append("\tDUTY_FACTOR_TOO_HIGH");
            if (errsFlags.HasFlag(Acoustic230Errors.CyclesPerBurstTooLow)) sb.Append("\tCYCLES_PER_BURST_TOO_LOW");
            if (errsFlags.HasFlag(Acoustic230Errors.CyclesPerBurstTooHigh)) sb.Append("\tCYCLES_PER_BURST_TOO_HIGH");
            if (errsFlags.HasFlag(Acoustic230Errors.ZeroAdjustDacCalPwdUpTestWarn)) sb.Append("\tERROR_IN_VOLTAGE");
            if (errsFlags.HasFlag(Acoustic230Errors.PipTooHigh)) sb.Append("\tPIP_TOO_HIGH");
            if (errsFlags.HasFlag(Acoustic230Errors.ResSupplyEmpty)) sb.Append("\tRES_SUPPLY_EMPTY");
            if (errsFlags.HasFlag(Acoustic230Errors.ResWasteFull)) sb.Append("\tRES_WASTE_FULL");
            if (errsFlags.HasFlag(Acoustic230Errors.UvDetectFault)) sb.Append("\tUV_DETECT_FAULT");
            if (errsFlags.HasFlag(Acoustic230Errors.PressureTooHigh)) sb.Append("\tPRESSURE_TOO_HIGH");
            if (errsFlags.HasFlag(Acoustic230Errors.PressureTooLow)) sb.Append("\tPRESSURE_TOO_LOW");
            if (errsFlags.HasFlag(Acoustic230Errors.HumidityTooHigh)) sb.Append("\tHUMIDITY_TOO_HIGH");
            if (errsFlags.HasFlag(Acoustic230Errors.CabTempTooHigh_NotImplemented)) sb.Append("\tCAB_TEMP_TOO_HIGH");
            if (errsFlags.HasFlag(Acoustic230Errors.ExtChillerError)) sb.Append("\tEXT_CHILLER_ERROR");
            if (errsFlags.HasFlag(Acoustic230Errors.AWaterlevelLowFault)) sb.Append("\tA_BATHLEVEL_LOW_FAULT");
            if (errsFlags.HasFlag(Acoustic230Errors.AWaterlevelHighFault)) sb.Append("\tA_BATHLEVEL_HIGH_FAULT");
            if (errsFlags.HasFlag(Acoustic230Errors.WaterWorksOverflow_NotImplemented)) sb.Append("\tWATER_WORKS_OVERFLOW");
            if (errsFlags.HasFlag(Acoustic230Errors.WaterAdjustTimeout)) sb.Append("\tWATER_ADJUST_TIMEOUT");
            if (errsFlags.HasFlag(Acoustic230Errors.Available1)) sb.Append("\tMOTION HOMING_FAILED");
            if (errsFlags.HasFlag(Acoustic230Errors.MotionFault_NotImplemented)) sb.Append("\tMOTION_FAULT");
            if (errsFlags.HasFlag(Acoustic230Errors.Available2)) sb.Append("\tTRU_POWER_CAL_FAIL");
            if (errsFlags.HasFlag(Acoustic230Errors.Available3)) sb.Append("\tMOTION_LIMIT_TRIPPED");
            if (errsFlags.HasFlag(Acoustic230Errors.McuTemperatureTooHigh)) sb.Append("\tMCU TEMPERATURE TOO HIGH");
            if (errsFlags.HasFlag(Acoustic230Errors.BatteryVoltageLow)) sb.Append("\tBATTERY VOLTAGE LOW");
            if (errsFlags.HasFlag(Acoustic230Errors.PowerSupplyMeasError)) sb.Append("\tPOWER_SUPPLY_MEAS_ERROR");
            if (errsFlags.HasFlag(Acoustic230Errors.WaterTank3Fault_NotImplemented)) sb.Append("\tWATER_TANK3_FAULT");
            if (errsFlags.HasFlag(Acoustic230Errors.EStop_NotImplemented)) sb.Append("\tE-STOP?");
            if (errsFlags.HasFlag(Acoustic230Errors.FlashWriteError_NotImplemented)) sb.Append("\tFLASH_WRITE_ERROR");
            if (errsFlags.HasFlag(Acoustic230Errors.ValveLeakError)) sb.Append("\tVALVE_LEAK_ERROR");
            if (errsFlags.HasFlag(Acoustic230Errors.ConsumableRejected_NotImplemented)) sb.Append("\tCONSUMABLE_REJECTED");
            if (errsFlags.HasFlag(Acoustic230Errors.ExpFault)) sb.Append("\tEXP_FAULT");
            if (errsFlags.HasFlag(Acoustic230Errors.ABathlevelNotAtSetpoint)) sb.Append("\tA_BATHLEVEL_NOT_AT_SETPOINT");
            if (errsFlags.HasFlag(Acoustic230Errors.WdFastSlowPwrUpTestFailed)) sb.Append("\tMEASURED_POWER_ERROR");
            if (errsFlags.HasFlag(Acoustic230Errors.Pump2SpeedError)) sb.Append("\tPUMP_2_SPEED_ERROR");
            if (errsFlags.HasFlag(Acoustic230Errors.Pump1SpeedError)) sb.Append("\tPUMP_1_SPEED_ERROR");
            if (errsFlags.HasFlag(Acoustic230Errors.WatchdogError_DEPRECATED)) sb.Append("\tWATCHDOG_ERROR");
            if (errsFlags.HasFlag(Acoustic230Errors.SpareSensor)) sb.Append("\tSPARE_SENSOR");
            if (errsFlags.HasFlag(Acoustic230Errors.WatchdogPowerUpTestFailed)) sb.Append("\tWATCHDOG_PWR_UP_TST_FAILED");

            return sb.ToString();
        }

        private void HandleParmEventReceived(object sender, string data)
        {
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                //Parameter Event will look like one of the following:
                //EVT	9:01:58:57.03   38 0.00
                //EVT	9:01:58:58.16   43 25.99
                //EVT	9:01:58:59.10   40 40.60

                DateTime currentDT = DateTime.Now;
                //check if parameter updates have stopped and are now resuming
                if (_instrumentStatus.ParameterUpdatesStopped)
                {
                    _instrumentStatus.ParameterUpdatesStopped = false;
                        _logger.Info($"Parameter updates resumed after {(currentDT - LastParameterEventDateTime).TotalSeconds} seconds");

                }
                LastParameterEventDateTime = currentDT;

                Stopwatch eventStopwatch = new Stopwatch();
                eventStopwatch.Start();
                var newParmValues = ParseEventData(data);
                
                foreach (var newParmValue in newParmValues)
                {
                    Stopwatch parameterStopwatch = new Stopwatch();
                    parameterStopwatch.Start();

                    ExceptionHandler.ExecuteAndLogException(() =>
                    {

                        int cmdInt = int.Parse(newParmValue.Key);
                        string parmValue = newParmValue.Value;

                        Acoustic230Commands cmd = (Acoustic230Commands) cmdInt;
                        if (InstrumentConfiguration.Taldarix_DebugInstrumentParamUpdates)
                        {
                            DumpStatAndErrFlags(cmd, parmValue);
                            DumpNewParmValues(cmd, parmValue);
                        }
                        
                        switch ((Acoustic230Commands) cmdInt)
                        {
                            case Acoustic230Commands.RW:
                                //Set the Instrument Status Power Level
                                _instrumentStatus.CurrentPower = float.Parse(parmValue, CultureInfo.InvariantCulture);
                                break;
                            case Acoustic230Commands.RH:
                                // Set the Instrument Status Humidity Value
                                _instrumentStatus.CurrentHumidity = float.Parse(parmValue, CultureInfo.InvariantCulture);
                                break;
                            case Acoustic230Commands.PR:
                                //Set the Instrument Status Water Pressure
                                _instrumentStatus.CurrentWaterPressure = float.Parse(parmValue, CultureInfo.InvariantCulture);
                                break;
                            case Acoustic230Commands.HM:
                                //Set the Instrument Status Water Level
                                _instrumentStatus.CurrentWaterLevel = float.Parse(parmValue, CultureInfo.InvariantCulture);
                                break;
                            case Acoustic230Commands.RB:
                                // Set the Instrument Status Water Temperature
                                _instrumentStatus.CurrentWaterTemp = float.Parse(parmValue, CultureInfo.InvariantCulture);
                                break;
                            case Acoustic230Commands.STAT:
                                //Parse out the status values and set them in the instrument status
                                ParseStatusWord(parmValue);
                                break;
                            case Acoustic230Commands.ERR:
                                //Parse out the error values and set them in the instrument status
                                ParseErrorWord(parmValue);
                                break;
                            case Acoustic230Commands.CSW:
                                //Parse out the chiller status values and set them in the instrument status
                                ParseChillerStatusWord(parmValue);
                                break;
                            case Acoustic230Commands.CFW:
                                //Parse out the chiller fault values and set them in the instrument status
                                    ParseChillerFaultsWord(parmValue);
                                    break;
                        }
                        parameterStopwatch.Stop();
                        if (parameterStopwatch.ElapsedMilliseconds > 1000)
                        {
                            _logger.Warn($"HandleParmEventReceived: parameter took {parameterStopwatch.ElapsedMilliseconds} ms. cmd={cmd}, value={parmValue}");
                        }
                    }, _logger, "HandleParmEventReceived was called with [" + data + "]");
                }
                eventStopwatch.Stop();
                if (eventStopwatch.ElapsedMilliseconds > 1000)
                {
                    _logger.Warn($"HandleParmEventReceived: event took {eventStopwatch.ElapsedMilliseconds} ms");
                }
            }, _logger);
        }

        private void ParseStatusWord(string status)
        {
            try
            {
                var statusw = ulong.Parse(status);
                _instrumentStatus.BoardStatus = statusw;
                ParseStatusWord(statusw);
            }
            catch (FormatException fe)
            {
                _logger.Error("Unable to parse status word data: [" + status + "]" + Environment.NewLine + fe.Message, fe);
            }

            
        }
        
        private void ParseStatusWord(ulong status)
        {
            //Parse out the status values and set them in the instrument status
            Acoustic230Status boardstatus = (Acoustic230Status)status;
            _instrumentStatus.AcousticsOn = boardstatus.HasFlag(Acoustic230Status.AcousticsOn);
            _instrumentStatus.SupplyValveOpen = boardstatus.HasFlag(Acoustic230Status.SupplyValveOpen);
            _instrumentStatus.WasteValveOpen = boardstatus.HasFlag(Acoustic230Status.WasteValveOpen);
            _instrumentStatus.BypassValveOpen = boardstatus.HasFlag(Acoustic230Status.BypassValveOpen);
            _instrumentStatus.LightOn = boardstatus.HasFlag(Acoustic230Status.TankLightOn);
            _instrumentStatus.UVLightOn = boardstatus.HasFlag(Acoustic230Status.UVControlOn);
            _instrumentStatus.HWTemperatureControl = boardstatus.HasFlag(Acoustic230Status.HWTemperatureControl_NotImplemented);
            switch (InstrumentConfiguration.Water_ControlScheme)
            {
                    case WaterControlScheme.INTERNAL1_0:
                        _instrumentStatus.DegasPumpOn = boardstatus.HasFlag(Acoustic230Status.Pump1On);
                        _instrumentStatus.CirculationPumpOn = boardstatus.HasFlag(Acoustic230Status.Pump2On);
                        break;
                    case WaterControlScheme.WCS3_0:
                        _instrumentStatus.DegasPumpOn = boardstatus.HasFlag(Acoustic230Status.Pump1On);
                        _instrumentStatus.CirculationPumpOn = boardstatus.HasFlag(Acoustic230Status.ChillerPumpOn);
                        break;
                    case WaterControlScheme.WCS3_1:
                    case WaterControlScheme.WCS3_05:
                        _instrumentStatus.DegasPumpOn = boardstatus.HasFlag(Acoustic230Status.Pump1On);
                        _instrumentStatus.CirculationPumpOn = boardstatus.HasFlag(Acoustic230Status.Pump1On);
                        break;
            }

            // Debounce the chiller status
            bool currentConnectedToChillerStatus = boardstatus.HasFlag(Acoustic230Status.ConnectedToChiller);
            bool connectedToChillerDebounced = _chillerConnectedCircuitBreaker.UpdateSuccess(currentConnectedToChillerStatus);
            _instrumentStatus.ConnectedToChiller = currentConnectedToChillerStatus && connectedToChillerDebounced;

            _instrumentStatus.ChillerTempControlOn = boardstatus.HasFlag(Acoustic230Status.ChillerTempControlOn);
        }

        private void ParseErrorWord(string errors)
        {
            try
            {
                var errorw = ulong.Parse(errors);
                _instrumentStatus.BoardErrors = errorw;
                ParseErrorWord(errorw);
            }
            catch (FormatException fe)
            {
                _logger.Error("Unable to parse errors word data: [" + errors + "]" + Environment.NewLine + fe.Message, fe);
            }


        }
        private void ParseErrorWord(ulong errors)
        {
            //Parse out the error values and set them in the instrument status
            Acoustic230Errors errorstatus = (Acoustic230Errors)errors;

            //The instrument just reports the door being open as an error, the door open warning will be produced
            _instrumentStatus.DoorOrCoverOpen = errorstatus.HasFlag(Acoustic230Errors.DoorOrCoverOpenFault); 
            if (_instrumentStatus.DoorOrCoverOpen)
            {
                _logger.Info("Instrument error word reports that the cover/door is open");
            }
            _instrumentStatus.WaterTank1Fault = errorstatus.HasFlag(Acoustic230Errors.WaterTank1Fault);
            _instrumentStatus.StopSwitchPressed = errorstatus.HasFlag(Acoustic230Errors.StopSwitchPressed);
            _instrumentStatus.MethodWaterTempTooLow = errorstatus.HasFlag(Acoustic230Errors.MethodWaterTempTooLow);
            _instrumentStatus.MethodWaterTempTooHigh = errorstatus.HasFlag(Acoustic230Errors.MethodWaterTempTooHigh);
            _instrumentStatus.TemperatureControlFault = errorstatus.HasFlag(Acoustic230Errors.TempControlFault);
            _instrumentStatus.UvDetectFault = errorstatus.HasFlag(Acoustic230Errors.UvDetectFault);
            _instrumentStatus.WaterPressureTooHigh = errorstatus.HasFlag(Acoustic230Errors.PressureTooHigh);
            _instrumentStatus.WaterPressureTooLow = errorstatus.HasFlag(Acoustic230Errors.PressureTooLow);
            _instrumentStatus.HumidityTooHigh = errorstatus.HasFlag(Acoustic230Errors.HumidityTooHigh);
            _instrumentStatus.WaterLevelTooLow = errorstatus.HasFlag(Acoustic230Errors.AWaterlevelLowFault);
            _instrumentStatus.WaterLevelTooHigh = errorstatus.HasFlag(Acoustic230Errors.AWaterlevelHighFault);
            _instrumentStatus.SupplyReservoirEmpty = errorstatus.HasFlag(Acoustic230Errors.ResSupplyEmpty);
            _instrumentStatus.WasteReservoirFull = errorstatus.HasFlag(Acoustic230Errors.ResWasteFull);
            _instrumentStatus.ExtChillerError = errorstatus.HasFlag(Acoustic230Errors.ExtChillerError);

            bool waterTimeout = errorstatus.HasFlag(Acoustic230Errors.WaterAdjustTimeout);
            if (waterTimeout)
            {
                _instrumentStatus.CriticalError = true;
            }

            _instrumentStatus.WaterAdjustTimeout = waterTimeout;
        }

        private void ParseChillerFaultsWord(string faults)
        {
            try
            {
                var faultsw = ulong.Parse(faults);
                ParseChillerFaultsWord(faultsw);
            }
            catch (FormatException fe)
            {
                _logger.Error("Unable to parse chiller faults word data: [" + faults + "]" + Environment.NewLine + fe.Message, fe);
            }


        }
        private void ParseChillerFaultsWord(ulong faults)
        {
            if (faults != (ulong)Acoustics230ChillerError.TempAlarm )
            {
                _instrumentStatus.Chiller230Faults = faults;
            }
        }

        private void ParseChillerStatusWord(string status)
        {
            try
            {
                var statusw = ulong.Parse(status);
                ParseChillerStatusWord(statusw);
            }
            catch (FormatException fe)
            {
                _logger.Error("Unable to parse chiller  status word data: [" + status + "]" + Environment.NewLine + fe.Message, fe);
            }


        }
        private void ParseChillerStatusWord(ulong status)
        {
            _instrumentStatus.Chiller230Status = status;
        }



        #region IAcousticController Members
        public virtual bool IsConnectedToPort()
        {
            return _acoustic230Comm.IsConnectedToPort();
        }

        public virtual bool Connected { get; protected set; }


        public virtual void ConnectToController()
        {
            try
            {

                if (InstrumentConfiguration.Taldarix_EmulateAcousticController) throw new SonoLabSwitchToEmulationModeException();


                //Retry the connect to command channel 3x (15 sec interval) - if fail fire event and try again forever
                Retryer.DoWithRetries("_acoustic230Comm.Connect", () =>
                {
                    _acoustic230Comm.Connect(InstrumentConfiguration.Acoustic_IP_Address,
                                             InstrumentConfiguration.Acoustic_Port,
                                             ACOUSTIC230_TIMEOUT,
                                             "Command Channel");
                }, 3, 15*1000, 1, ex =>
                {
                    _eventAggregator.GetEvent<RetryingAcousticConnection>().Publish();
                    return !InstrumentConfiguration.Taldarix_EmulateAcousticController;
                }, () =>
                {
                    if (InstrumentConfiguration.Taldarix_EmulateAcousticController)
                    {
                        throw new SonoLabSwitchToEmulationModeException();
                    }
                });

                //Connect to the task event channel
                Retryer.DoWithRetries("_acoustic230TaskEventComm.Connect", () =>
                        _acoustic230TaskEventComm.Connect(InstrumentConfiguration.Acoustic_IP_Address,
                                                                InstrumentConfiguration.Acoustic_Port,
                                                                ACOUSTIC230_TASK_TIMEOUT,
                                                                "Task Event Channel"), 3, 2000, 1, null, null);

                //Connect to the parameter event channel
                Retryer.DoWithRetries("_acoustic230ParmEventComm.Connect", () =>
                        _acoustic230ParmEventComm.Connect(InstrumentConfiguration.Acoustic_IP_Address,
                                                                InstrumentConfiguration.Acoustic_Port,
                                                                ACOUSTIC230_TIMEOUT,
                                                                "Property Update Channel"), 3, 2000, 1, null, null);

                Connected = true;
            }
            catch (Exception ex) when (ex is SocketException || ex is SonoLabAcousticException)
            {
                //Only if the socket exception is cannot open a connect and emulation mode is turned on
                if (InstrumentConfiguration.Taldarix_EmulateAcousticController) throw new SonoLabSwitchToEmulationModeException();


                Connected = false;

                var errormsg = "Failed to connect to Instrument";
                _logger.Error(errormsg, ex);
                throw new SonoLabAcousticException(errormsg, ex)
                {
                    AcousticCommError = CommError.ConnectionError,
                    AcousticControllerException = AcousticExceptionType.FailedToConnect
                };
            }
        }

        /// <summary>
        /// Connects the command channel alone (the cluster manager's checks of a board), to ipAddress or else the
        /// configured address; singleAttempt tries once, for an address that may hold no controller.
        /// </summary>
        public virtual void ConnectToController(bool commandChannelOnly, string ipAddress = null, bool singleAttempt = false)
        {
            if (!commandChannelOnly)
            {
                ConnectToController();
                return;
            }
            Retryer.DoWithRetries("_acoustic230Comm.Connect", () =>
                    _acoustic230Comm.Connect(ipAddress ?? InstrumentConfiguration.Acoustic_IP_Address,
                                             InstrumentConfiguration.Acoustic_Port,
                                             ACOUSTIC230_TIMEOUT,
                                             "Command Channel"), singleAttempt ? 1 : 3, 2000, 1, null, null);
            Connected = true;
        }

        /// <summary>
        /// Gives the controller a new IP address (dotted form), sent as the board's uint with the first octet highest.
        /// </summary>
        public virtual void SetIpAddress(string ipAddress)
        {
            byte[] octets = System.Net.IPAddress.Parse(ipAddress).GetAddressBytes();
            SetIpAddress(((uint)octets[0] << 24) | ((uint)octets[1] << 16) | ((uint)octets[2] << 8) | octets[3]);
        }

        public virtual void Disconnect(bool commandChannelOnly)
        {
            if (!commandChannelOnly)
            {
                Disconnect();
                return;
            }
            _acoustic230Comm.Disconnect();
            Connected = false;
        }

        public virtual void Disconnect()
        {
            _logger.Info("Disconnecting from acoustic controller");
            if (_instrumentStatus.AcousticsConnected)
            {
                try
                {
                    StopTreatment();
                }
                catch
                {
                }
            }
            ShutdownCommunication();
            Connected = false;
            _instrumentStatus.AcousticsConnected = false;
            _logger.Info("Disconnected from Acoustic Controller");
        }

        /// <summary>
        /// Shutdown all socket connections to the acoustic controller nicely.
        /// </summary>
        private void ShutdownCommunication()
        {
            //Clean up connections
            if (_acoustic230Comm != null)
            {
                _acoustic230Comm.Disconnect();
            }
            if (_acoustic230TaskEventComm != null)
            {
                _acoustic230TaskEventComm.Disconnect();
            }

            if (_acoustic230ParmEventComm != null)
            {
                _acoustic230ParmEventComm.Disconnect();
            }
        }

        protected void SetTreatmentParameters(float PIP, uint CPB, float DF)
        {
            bool parametersChanged = (CPB != _previousCPB || DF != _previousDF) || (PIP != _previousPIP);

            if (parametersChanged)
            {
                _logger.Info($"Setting new treatment parameters. PIP set to: {PIP}, CPB set to: {CPB}, DF set to: {DF})");

                if (CPB != _previousCPB)
                {
                    SetCyclesPerBurst((int)CPB);
                    _previousCPB = CPB;
                }

                if (DF != _previousDF)
                {
                    SetDutyFactor(DF);
                    _previousDF = DF;
                }

                if (PIP != _previousPIP)
                {
                    SetPeakIncidentPower(PIP);
                    _previousPIP = PIP;

                }
            }
        }
        public virtual void DoTreatment(float peakIncidentPower, uint cyclesPerBurst, float dutyFactor, float treatmentDuration)
        {
            //Send the treatment parameters to the acoustic controller, using the 230 command set (not the 130 set)

            try
            {
                _logger.Info($"Sending Treatment Parameters to the instrument, duration={treatmentDuration} peakIncidentPower={peakIncidentPower} cyclesPerBurst={cyclesPerBurst} dutyFactor={dutyFactor}%");


                SetTreatmentParameters(peakIncidentPower, cyclesPerBurst, dutyFactor);
                SetAcousticTreatmentDuration(treatmentDuration);
            }
            catch (Exception ex)
            {
                var errMsg = "DoTreatment: failed to set parameters" + Environment.NewLine;

                _logger.Error(errMsg, ex);
                throw new SonoLabAcousticException(errMsg)
                {
                    AcousticCommError = CommError.CommandError,
                    AcousticControllerException = AcousticExceptionType.TreatmentFailedToSetParameters
                };
            }
            //upon a treatment start set the result back to InProgress, so that any DoTreatment exceptions will keep the result as is
            _instrumentStatus.TreatmentTaskResult = InstrumentTaskResult.Active;
            _logger.Info("AcousticController230->DoTreatment: Sending SetRunTreatment= " + TaskCommand.Run.ToDescription());
            SetRunTreatment(TaskCommand.Run.ToDescription());
        }

        public virtual void StopTreatment()
        {
            _logger.Info("AcousticController230->StopTreatment: Sending SetRunTreatment= " + TaskCommand.End.ToDescription());
            SetRunTreatment(TaskCommand.End.ToDescription());
        }

        public void AbortTreatment()
        {
            _logger.Info("AcousticController230->AbortTreatment: Sending SetRunTreatment= " + TaskCommand.Abort.ToDescription());
            SetRunTreatment(TaskCommand.Abort.ToDescription());
        }

        public void PauseTreatment()
        {

            SetRunTreatment(TaskCommand.Pause.ToDescription());
        }

        public void ResumeTreatment()
        {

            SetRunTreatment(TaskCommand.Resume.ToDescription());
        }

        public void StartWaterLevelControl()
        {
            _instrumentStatus.WaterLevelTask = new WaterTask(InstrumentTaskResult.Active, _instrumentStatus.WaterLevelTask.Status);
            SetControlWaterLevel(TaskCommand.Run.ToDescription());
        }
        public void AbortWaterLevelControl()
        {
            SetControlWaterLevel(TaskCommand.Abort.ToDescription());
        }

        public bool WaterTaskIsRunning
        {
            get
            {
                var waterTaskResult = GetControlWaterLevel();
                InstrumentTaskStatus waterTaskStatus = TaskEventToStatus(waterTaskResult);
                return waterTaskStatus.IsActiveTask();
            }
        }
        /// <summary>
        /// Initialize the acoustic controller, put it into a state ready to use and verify the instrument is as expected
        /// </summary>
        public virtual void Init()
        {
            string exMsg = String.Empty;
            try
            {
                exMsg = "Init: Failed to get initial status from instrument";
                GetInitialParameters();
                GetInitialStatus();

                exMsg = "Init: Failed to configure Instrument to return treatment and water events";
                _logger.Info("Sending treatment event configuration command");
                ConfigureEvents(_acoustic230TaskEventComm, TASK_EVENT_CHANNEL_ID, 12 /*Treatment Start & End Event Mask*/);
                _acoustic230TaskEventComm.StartListeningForEvents("Treatment and Water Events");

                exMsg = "Init: Failed to configure Instrument to return parameter events";
                _logger.Info("Sending parameter event configuration command");
                ConfigureEvents(_acoustic230ParmEventComm, PARM_EVENT_CHANNEL_ID, 2 /*Send parm events on change*/);
                _acoustic230ParmEventComm.StartListeningForEvents("Parameter Events");
                _logger.Info($"Acoustic230Controller Initialized. LastResetDateTime={GetLastResetDateTime()}, LastResetCauseCode={GetLastResetCauseCode()}");
            }
            catch (SonoLabAcousticException ex)
            {
                _logger.Error(exMsg, ex);
                throw;
            }
           
            LastParameterEventDateTime = DateTime.Now;
        }

        public virtual void RestartParameterUpdates()
        {
            _logger.Info("Subscribing from parameter event configuration on parameter channel");
            ConfigureEvents(_acoustic230ParmEventComm, PARM_EVENT_CHANNEL_ID, 2 /*Send parm events on change*/);

            _logger.Info("Restarting listening for events on parameter channel");
            _acoustic230ParmEventComm.StartListeningForEvents("Parameter Events");
            LastParameterEventDateTime = DateTime.Now;
        }

        public virtual void StopParameterUpdates()
        {
            _logger.Info("Stopping listening for events on parameter channel");
            _acoustic230ParmEventComm.StopListeningForEvents("Parameter Events");
            System.Threading.Thread.Sleep(1000);

            _logger.Info("Unsubscribing from parameter event configuration on parameter channel");
            ConfigureEvents(_acoustic230ParmEventComm, PARM_EVENT_CHANNEL_ID, 1 /*Unsubscribe*/);
            System.Threading.Thread.Sleep(1000);
        }



        protected void GetInitialParameters()
        {
            try
            {
                // read the water temp
                _instrumentStatus.CurrentWaterTemp = GetWaterTemperature();

                _instrumentStatus.CurrentPower = GetPowerLevel();

                _instrumentStatus.CurrentWaterLevel = GetWaterLevel();
                _instrumentStatus.CurrentWaterPressure = GetWaterPressure();

                //get the values from the acoustic controller
                InstrumentConfiguration.Water_LevelMin = GetWaterLevel_ErrLimitLow();
                InstrumentConfiguration.Water_LevelMax = GetWaterLevel_ErrLimitHigh() - 1.0f; //set the max just slightly under the error limit to prevent noise from bouncing the value into error
                InstrumentConfiguration.Water_LevelTolerance = GetWaterLevelDeviationMax();

                InstrumentConfiguration.Water_TemperatureMax = GetWaterTemperature_ErrLimitHigh();
                InstrumentConfiguration.Water_TemperatureMin = GetWaterTemperature_ErrLimitLow();



                _logger.Info($"Water_LevelMin={InstrumentConfiguration.Water_LevelMin}, Water_LevelMax={InstrumentConfiguration.Water_LevelMax}, Water_LevelTolerance={InstrumentConfiguration.Water_LevelTolerance}");
                _logger.Info($"Water_TempertureMin={InstrumentConfiguration.Water_TemperatureMin}, Water_TempertureMax={InstrumentConfiguration.Water_TemperatureMax}");

            }
            catch (Exception ex)
            {
                _logger.Error("Unable to read initial instrument parameters. " + ex.Message, ex);
                throw;
            }

        }

        void GetInitialStatus()
        {
            try
            {
                // read the Acoustic Controller Status Word
                ulong statusWord = GetStatusWord();
               
                //parse status word flags
                ParseStatusWord(statusWord);
                
                //read the Acoustic Controller Error Word
                ulong errorWord = GetErrorsWord();

                //parse error word flags
                ParseErrorWord(errorWord);

                //read the Chiller Status Word
                ulong chillerStatus = GetChillerStatusWord();

                //parse chiller status word flags
                ParseChillerStatusWord(chillerStatus);

                //Read the chiller faults word
                ulong chillerFaults = GetChillerFaultsWord();

                //Parse chiller faults word
                ParseChillerFaultsWord(chillerFaults);
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to read initial instrument status. " + ex.Message, ex);
                throw;
            }
        }

        public bool CurrentTreatmentIsRunning()
        {
            //See if this is the current task id being run
            uint taskID = GetRunTreatmentCid();
            return (taskID == _cidRunTreatment);
        }

        /// <summary>
        /// Configure what events the acoustic controller should send the Acoustic task Lib
        /// </summary>
        /// <param name="acoustic230EventComm"> </param>
        /// <param name="channelID">The channel the instrument event will be sent on, 1 = Parameter Update Events, 2 = Treatment/Water/Fault Events</param>
        /// <param name="parmEventMask">The bit mask of what events to send in the event on.</param>
        public virtual void ConfigureEvents(IAcoustic230Comm acoustic230EventComm, int channelID, int parmEventMask)
        {
            //CFG(ConfigureChannel) - The general format is: CFG, channel ID, Mask\n
            //Consists of two hard tabs followed by the number

            //CFG(ConfigureChannel) Command
            string maskValue = "\t" + parmEventMask.ToString();
            string command = string.Format("CFG\t{0}" , channelID) + maskValue;

            string result = acoustic230EventComm.SendReceiveCommandWithRetry(command);
        }

        public virtual void SetParameterValue(string parmGuix, string value, bool ignoreErrors = false)
        {
            Acoustic230Commands cmd = (Acoustic230Commands)Convert.ToInt32(parmGuix);

            string requestValue = value;

            // Handle Boolean commands
            if (cmd.ToCategory().ToLower() == "bool")
            {
                requestValue = (value == "1" ? "true" : "false");
            }

            //SET(SetDataValue) - The general format is: SET, channel_id, data_id, value\n
            //Consists of three hard tabs followed by the number
            string command = "SET" + "\t" + "0" + "\t" + parmGuix + "\t" + requestValue.ToString().ToLower();

            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info( "Sending SET " + cmd.ToDescription() + " = " + requestValue + "\t[cmd=" + command + "]");
            }

            #if DEBUG
            Debug.Write("Send: SET " + cmd.ToDescription() + " = " + requestValue + "\t[cmd=" + command + "]");
            #endif

            try
            {
                //send the command
                var result = _acoustic230Comm.SendReceiveCommandWithRetry(command);
#if DEBUG
                Debug.WriteLine("  Result: " + result);
#endif
                if (!ignoreErrors)
                {
                    //validate the response (value should be same as what we set)
                    string valueToCheck;
                    switch (cmd.ToCategory())
                    {
                        case "bool":
                            //return value true and false are expected as 1 and 0, so convert back
                            valueToCheck = result == "1" ? "true" : valueToCheck = "false";
                            break;
                        case "ulong":
                        case "uint":
                        case "int":
                            valueToCheck = result; //direct string comparison, the acoustic controller must send them back exactly as entered or it's wrong
                            if (result != requestValue)
                            {
                                _logger.Warn("SET: value of " + cmd.ToDescription() + "(" + parmGuix + ")=" + requestValue + " was rejected by the controller and stayed as result=" + result);
                            }
                            return;
                        case "float":
                            //There's precision issues when setting a float value, so always round the value to 2 decimals places (127.50 instead of 127.5)
                            double rounded = Math.Round(float.Parse(result, CultureInfo.InvariantCulture), 2);
                            if (rounded != Math.Round(float.Parse(requestValue, CultureInfo.InvariantCulture), 2))
                            {
                                _logger.Warn("SET: value of " + cmd.ToDescription() + "(" + parmGuix + ") was rejected by the controller and stayed as result=" + result);
                            }
                            return;
                        default:
                            return;
                    }


                    //ToLower on the values to check, just in case they're not exactly as we set the value
                    if (valueToCheck != requestValue.ToLower())
                    {
                        var errMsg = "Controller rejected SET command: value of " + cmd.ToDescription() + "("+ parmGuix +")=" +requestValue +" was rejected by the controller and stayed as result=" +result;
                        _logger.Error(errMsg);
                        throw new SonoLabAcousticSetValueFailedException(errMsg);
                    }
                }
            }
            catch (SonoLabAcousticException ex)
            {
                //only ignore know and expected exceptions
                if (ignoreErrors)
                {
                    _logger.Info("Ignoring SET error [" + ex.Message + "] for " + cmd.ToDescription() + "(" + parmGuix + ") since it is on the ignore errors list");
                }
                else
                {
                    throw;
                }
            }
        }

        public virtual string GetParameterValue(string parmGuix)
        {
            string result;
            //Format GET(GetDataValue) - GET, 0, data_id\n
            string command = "GET\t0\t" + parmGuix;
            Acoustic230Commands cmd = (Acoustic230Commands) Convert.ToInt32(parmGuix);

            try
            {
                result = _acoustic230Comm.SendReceiveCommandWithRetry(command);

                if (InstrumentConfiguration.Taldarix_DebugInstrumentGetCommands)
                {
                    _logger.Info("Sending GET " + cmd.ToDescription() + ": [" + parmGuix + "] cmd=" + command + ", result=" + result);
                }
            }
            catch (SonoLabAcousticException)
            {
                throw; //let the upper level know this call failed, it is responsible for how to handle the failure
            }

            catch (FormatException fe)
            {
                string errMsg = "Error parsing reply from board";

                _logger.Error(errMsg, fe);
                throw new SonoLabAcousticException(errMsg, fe)
                {
                    AcousticCommError = CommError.ReplyError,
                    AcousticControllerException = AcousticExceptionType.InstrumentReplyFormatError
                };
            }
            return result;
        }

        public override void SetSystemReset(bool value)
        {
            //SET(SetDataValue) SystemReset, sent without waiting for a reply
            string command = "SET\t0\t7\t" + value.ToString().ToLower();
            _acoustic230Comm.SendCommand(command);

            if (InstrumentConfiguration.Taldarix_DebugInstrumentSetCommands)
            {
                _logger.Info("SET SystemReset: [7] cmd=" + command);
            }
        }
#endregion
    }
}
