/*
 * Emulates the acoustic controller in software so the rest of the program can run without hardware
 * attached. Most overrides either store a value in a private field and hand it back, or return a
 * fixed constant while discarding what is set. Once started, a ThreadTimer calls GetStatus every
 * second to copy the emulated door, UV, temperature, power, level, pressure, pump and valve state
 * into the shared IInstrumentStatus, with random noise on several readings. A background thread
 * running RunWaterControl watches WaterLevelTask: SetControlWaterLevel starts or aborts a task,
 * and the thread switches pumps and valves for about two seconds before writing the result back.
 * DoTreatment runs a timed polling loop that StopTreatment, or the end of an IAFAStep niblet, can
 * cut short. Init starts the timer and the water thread, and Disconnect stops them.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Linq;
using System.Linq.Expressions;
using Prism.Events;
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Taldarix.Common.Events;
using Taldarix.Common.Helpers;

namespace Taldarix.AcousticManager
{
    /// <summary>
    /// Provides SonoLab emulation support for the Taldarix ME220 and ME620 with Taldarix 
    /// Water Circulation System (WCS).  The Taldarix instrument can be connected to an optional 
    /// Taldarix On Deck chiller and/or the SADA Trak waste and supply system.
    /// 
    /// Loosely based on the Taldarix Acoustics230 Firmware Serial Command Protocol v1.9
    /// </summary>
    public class Acoustic230ControllerEmulator : Acoustic230Controller
    {
        /// <summary>
        /// Period, in ms, of the status timer that calls GetStatus. It is used both as the delay
        /// before the first tick and as the repeat interval.
        /// </summary>
        private const int STATUS_THREAD_INTERVAL = 1000; // ms
        /// <summary>
        /// Converts durations given in seconds into Stopwatch milliseconds. For example, a 5 s
        /// treatment loops until 5000 ms have elapsed.
        /// </summary>
        private const int SECONDS_TO_MILLISECONDS = 1000; // ms 
        /// <summary>
        /// Fallback instrument serial number, used by the constructor when the configured emulated
        /// serial is an empty string.
        /// </summary>
        private const string EMULATED_INSTRUMENT_SN = "000001";
        private const string EMULATED_BOARD_SN = "12345678";
        private const string EMULATED_PUMP2_SN = "PUMP2SN";
        private const string EMULATED_PUMP1_SN = "PUMP1SN";
        /// <summary>
        /// Temperature, in Celsius, that GetWaterTemperature centres its noise on when no method is
        /// loaded. It is also the initial method temperature setpoint.
        /// </summary>
        private const float EMULATED_MTHD_TEMP_SETPOINT = 20f; // Celsius
        /// <summary>
        /// Initial water level setpoint. GetPowerLevel also reuses this value as a percentage for
        /// its power noise band.
        /// </summary>
        private const int EMULATED_WATERLEVEL_SETPOINT = 10;    // Deviation from power calculation
        private const string EMULATED_SN_WCS = "WCSSN";
        private const string EMULATED_SN_EBOX = "EBOXSN";
        private const string EMULATED_SN_ON_DECK = "ONDECKSN";
        /// <summary>
        /// Lock taken around writes to _abortWaterTask in SetControlWaterLevel. Because it is
        /// static, one lock is shared by every emulator instance.
        /// </summary>
        private static object _abortTaskLock = new object();

        /// <summary>
        /// Supplies the current method, whose TempSetpoint GetWaterTemperature follows when a
        /// method is loaded.
        /// </summary>
        ICurrentMethodManager _currentMethodManager;
        /// <summary>
        /// Timer that drives GetStatus. StopStatusThread sets it to null, and StartStatusUpdates
        /// builds a new one when it finds null.
        /// </summary>
        protected ThreadTimer _statusTimer;
        readonly ILogger _logger = LoggerManager.GetLogger();
        /// <summary>
        /// Thread that runs RunWaterControl. A Thread object can only be started once, so
        /// StartStatusUpdates replaces it once it has run and ended.
        /// </summary>
        private Thread _waterFlowThread;
        /// <summary>
        /// Set by an Abort command. The water loop checks it every 500 ms to end a running task
        /// early and report Abort.
        /// </summary>
        private bool _abortWaterTask = false;
        private bool _runWaterFlowThread;   // flag that controls water flow system emulation thread              
        /// <summary>
        /// Pressure value returned by GetWaterPressure and copied into the status on each tick.
        /// Nothing in this class changes it.
        /// </summary>
        private float _waterPressure = 5f;  //PSI
        /// <summary>
        /// True while the DoTreatment loop runs. StopTreatment clears it, and the loop then exits
        /// at its next 300 ms check.
        /// </summary>
        private bool _treatmentRunning;
        /// <summary>
        /// Fault and reservoir flags that GetStatus copies into the status on every tick. Nothing
        /// in this class sets them, so they stay false.
        /// </summary>
        private bool _doorOrCoverOpen = false;
        private bool _uvDetectFault = false;
        /// <summary>
        /// Outcome of the most recent UV duty-cycle draw in GetStatus.
        /// </summary>
        private bool _uvLightOn = false;
        private bool _wasteReservoirFull = false;
        private bool _supplyReservoirEmpty = false;

        /// <summary>
        /// Set by the constructor from the configured instrument, and possibly replaced in Init by
        /// the emulated instrument name.
        /// </summary>
        private string _instrumentModel;
        /// <summary>
        /// Loaded from configuration in Init and changed by SetAcousticEfficiency. No other
        /// emulated reading uses it.
        /// </summary>
        private float _acousticEfficiency;
        /// <summary>
        /// Peak incident power and duty factor. Their product is the nominal power that
        /// GetPowerLevel reports. HandleMethodStateChanged zeroes both when a method stops
        /// executing.
        /// </summary>
        private float _pip;
        private float _df;
        /// <summary>
        /// Cycles per burst, stored by SetCyclesPerBurst (also called from DoTreatment) and
        /// returned unchanged.
        /// </summary>
        private int _cpb;
        /// <summary>
        /// Method setpoint held for the get/set pair only. GetWaterTemperature follows the current
        /// method rather than this field.
        /// </summary>
        private float _methodTemperatureSetpoint = EMULATED_MTHD_TEMP_SETPOINT;
        /// <summary>
        /// Chiller pump PWM setpoint, stored and returned as given.
        /// </summary>
        private uint _chillerPumpPwmSetpoint = 100;
        /// <summary>
        /// Impedances stored by their setters and returned unchanged. No other member reads them.
        /// </summary>
        private float transducerImpedance = 39.6f;
        private float calibrationImpedance = 39.6f;
        /// <summary>
        /// Returned by GetRunTreatment. SetRunTreatment does not write it, so it keeps its initial
        /// value.
        /// </summary>
        private string _runTreatment = string.Empty;
        /// <summary>
        /// Status and error words returned by GetStatusWord and GetErrorsWord. Nothing here changes
        /// them, so both stay zero.
        /// </summary>
        private ulong _statusWord = 0;
        private ulong _errorsWord = 0;
        /// <summary>
        /// Identity strings that only round-trip through their own get/set pairs.
        /// </summary>
        private string _transducerSerialNumber = "2468";
        private string _transducerModel = "8642";
        private string _controllerBoardVersion = "13579";
        private string _boardSerialNumber = EMULATED_BOARD_SN;
        private string _instrumentSerialNumber;
        private string _pump1SerialNumber = EMULATED_PUMP1_SN;
        private string _pump2SerialNumber = EMULATED_PUMP2_SN;
        /// <summary>
        /// Center frequency held for its get/set pair. GetAcousticFrequency returns a separate
        /// fixed constant and does not read it.
        /// </summary>
        private float _transducerCenterFrequency = 500000f;
        /// <summary>
        /// Cleared as a side effect when pump 1 or the chiller pump is switched off. Re-enabled
        /// only through SetChillerTemperatureControlOn.
        /// </summary>
        private bool _chillerTemperatureControlOn = true;
        /// <summary>
        /// Pump and valve flags. GetStatus reports them, and RunWaterControl changes them during a
        /// water task.
        /// </summary>
        private bool _turnOnPump1 = false;
        private bool _turnOnPump2 = false;
        private bool _supplyValve = false;
        private bool _wasteValve = false;
        private bool _bypassValve = false;
        /// <summary>
        /// The chiller pump starts on only when the configured water control scheme supports a
        /// chiller. Field initializers run before the constructor body.
        /// </summary>
        private bool _chillerPumpOn = InstrumentConfiguration.Water_ControlScheme.IsChillerSupported();
        private bool _uvControlOn = false;
        private const float coefficient = 1f; // slope -- m
        /// <summary>
        /// Fraction, 0 to 1, of GetStatus ticks on which the UV light shows as on while UV control
        /// is enabled. The default of 1 keeps it on every tick.
        /// </summary>
        private float _uvModDutyCycleOn = 1f;
        /// <summary>
        /// Calibration gains, offsets and zero adjustments kept only for round-trip get/set. No
        /// emulated reading is scaled by them.
        /// </summary>
        private float _intensityScalingGain = 10.743173f;
        private float _intensityScalingOffset = 0.028698f;
        private float _voltageDacScalingGain = 24.806538f;
        private float _voltageDacScalingOffset = 1.839664f;
        private float _iSquaredAdcVoltageOffset = 0f;
        private float _iSquaredAdcVoltageGain = 1f;
        private uint _rfPowerZeroAdj = 0;
        private uint _rfISqrdZeroAdj = 0;
        private float _rfPowerAdcVoltageGain = 1f;
        private float _rfPowerAdcVoltageOffset = 0f;
        private float _vadjAdcVoltageGain = 1f;
        private float _vadjAdcVoltageOffset = 0f;
        /// <summary>
        /// Nominal level that GetWaterLevel adds noise to. SetWaterLevelControlMode sets it to 0
        /// when Drain is selected.
        /// </summary>
        private float _waterLevelSetpoint = EMULATED_WATERLEVEL_SETPOINT;      
        /// <summary>
        /// Accessory serial numbers, seeded from the constants and replaceable through their
        /// setters.
        /// </summary>
        private string _serialNumberOnDeck = EMULATED_SN_ON_DECK;
        private string _serialNumberEBox = EMULATED_SN_EBOX;
        private string _serialNumberWcs30 = EMULATED_SN_WCS;
        /// <summary>
        /// Last value passed to SetChillerClearAlarms, returned by GetChillerClearAlarms.
        /// </summary>
        private bool _chillerClearAlarms = false;
        /// <summary>
        /// Flag words returned as they are. Nothing in this class sets them, so they stay zero.
        /// </summary>
        private uint _controlWaterLevelFlags = 0;
        private uint _runTreatmentFlags = 0;
        private float _freqHoppingExcursion = 10000;    // freq hopping freq excursion, Hz
        private float _freqHoppingPeriod = 1;   // freq hopping period, s
        /// <summary>
        /// Watchdog trip counters and list, returned as they are. Nothing here increments or fills
        /// them.
        /// </summary>
        private uint _rfWatchdogTripsDuringTreatmentSlow = 0;
        private uint _rfWatchdogTripsDuringTreatmentFast = 0;
        private uint _rfWatchdogTripsDuringTreatmentNone = 0;
        private string _rfWatchdogTripsDuringTreatmentList = "";
        /// <summary>
        /// Ramp-up times for PIP and DF, stored and returned without being applied to any emulated
        /// reading.
        /// </summary>
        private float _startRampupTimePIP = 11f;
        private float _startRampupTimeDF = 11f;
        /// <summary>
        /// Sensor selector returned by GetBathTemperatureSensor. It has no setter here, so it stays
        /// 1.
        /// </summary>
        private uint _bathTemperatureSensor = 1;

        /// <summary>
        /// Current water control mode as a raw uint. RunWaterControl compares it with
        /// WaterLevelControlMode.Drain to choose between draining and leveling.
        /// </summary>
        private uint _waterLevelControlMode;
        /// <summary>
        /// Last text command given to SetControlWaterLevel. It is matched against the Run and Abort
        /// task command descriptions.
        /// </summary>
        private string _controlWaterLevel;
        /// <summary>
        /// Filling and emptying offsets, stored and returned without affecting the emulated level.
        /// </summary>
        private float _waterLevelTargetOffsetFilling;
        private float _waterLevelTargetOffsetEmptying;
        /// <summary>
        /// Multi-step hopping flag, stored and returned. No hopping is actually emulated.
        /// </summary>
        private bool _freqHoppingMultiStepped;

        /// <summary>
        /// Builds the emulator without starting anything. It subscribes to method events and
        /// creates the timer and the water thread, but neither runs until Init or
        /// StartStatusUpdates.
        /// </summary>
        public Acoustic230ControllerEmulator(IInstrumentStatus instrumentStatus, 
            IEventAggregator eventAggregator, ICurrentMethodManager currentMethodManager)
            : base(instrumentStatus, eventAggregator)
        {
            // An empty configured serial falls back to the constant. Any other configured value is
            // used exactly as given.
            _instrumentSerialNumber = InstrumentConfiguration.EmulatedInstrumentSN == string.Empty
                ? EMULATED_INSTRUMENT_SN
                : InstrumentConfiguration.EmulatedInstrumentSN;
            // Must be assigned before the timer starts, because every GetStatus tick reads
            // CurrentMethod through it.
            _currentMethodManager = currentMethodManager;

            //Handle method save on method reset
            eventAggregator.GetEvent<MethodStateChanged>().Subscribe(HandleMethodStateChanged);
            // Lets the end of an IAFAStep niblet stop a running emulated treatment.
            eventAggregator.GetEvent<MethodEndNiblet>().Subscribe(HandleEndNiblet);

            // setup status timer
            SetInstrumentModel(InstrumentConfiguration.Instrument.ToString());
            // The timer is created here but not started; StartStatusUpdates calls Start.
            _statusTimer = new ThreadTimer(GetStatus, STATUS_THREAD_INTERVAL, STATUS_THREAD_INTERVAL,
                "Accoustic230 Emulation Status");          

            // setup water flow control thread
            _waterFlowThread = new Thread(RunWaterControl)
            {
                Name = "Water Flow Thread",
                IsBackground = true
            };

            // enable water flow task 
            _runWaterFlowThread = true;
        }

        /// <summary>
        /// Called when a niblet ends. Ends the treatment only when that niblet's step is an
        /// IAFAStep.
        /// </summary>
        private void HandleEndNiblet(INiblet niblet)
        {
            // Both conditions must hold. A non-IAFAStep niblet, or a niblet ending while no
            // treatment runs, leaves state untouched.
            if (niblet.Step is IAFAStep && _treatmentRunning)
            {
                StopTreatment();
            }
        }

        //Store PIP and DF for reset to default behavior
        private void HandleMethodStateChanged(MethodState methodState)
        {
            // Once the method is no longer executing, zeroes the current and previous PIP and DF.
            // GetPowerLevel's nominal value then stays 0 until they are set again.
            if (methodState.IsntExecuting())
            {
                _previousDF = _df = _previousPIP = _pip = 0;
            }
        }
 
        /// <summary>
        /// Starts or resumes status updates. It works after StopStatusThread because it rebuilds
        /// whichever of the timer or thread can no longer be used.
        /// </summary>
        public void StartStatusUpdates()
        {
            // StopStatusThread leaves the timer null, so a restart needs a fresh one with the same
            // 1 s interval.
            if (_statusTimer == null)
            {
                _statusTimer = new ThreadTimer(GetStatus, STATUS_THREAD_INTERVAL, STATUS_THREAD_INTERVAL,
                    "Accoustic230 Emulation Status");
            }
            _statusTimer.Start();
            // Acts only when the thread is not alive, so repeated calls never start a second water
            // loop.
            if (!_waterFlowThread.IsAlive)
            {
                // A thread that has run and ended cannot be restarted. Only an unstarted thread,
                // such as the one the constructor built, is reused as it is.
                if (!_waterFlowThread.ThreadState.HasFlag(System.Threading.ThreadState.Unstarted))
                {
                    _waterFlowThread = new Thread(RunWaterControl)
                    {
                        Name = "Water Flow Thread",
                        IsBackground = true
                    };
                }
                // Must be set before Start. Otherwise a loop restarted after StopStatusThread
                // would see the old false value and exit at once.
                _runWaterFlowThread = true;
                _waterFlowThread.Start();
            }
        }

        /// <summary>
        /// Stops the timer and asks the water loop to exit, then waits for the loop to finish.
        /// </summary>
        public void StopStatusThread()
        {
            _statusTimer?.Stop();
            _statusTimer = null;

            // shutdown status thread
            _runWaterFlowThread = false;
            if (_waterFlowThread != null && _waterFlowThread.IsAlive)
            {
                // Blocks the caller until RunWaterControl returns. That can take up to 500 ms when
                // idle, or about two seconds when a water task is in progress.
                _waterFlowThread.Join();
            }
        }

        /// <summary>
        /// Only refreshes the timestamp; the emulator has no parameter stream to restart.
        /// </summary>
        public override void RestartParameterUpdates()
        {
            LastParameterEventDateTime = DateTime.Now;
        }

        public override void StopParameterUpdates()
        {
        }

        // SET\t<rxFlag>\t<guix>\t<value> acoustic firmware command - not used in the Emulator
        // rxFlag is 0 (no reply expected) or 1 (reply expected)
        public override void SetParameterValue(string parmGuix, string value, bool ignoreErrors = false)
        {
            // parmGuix must be a numeric string. Convert.ToInt32 throws for any other text before
            // anything is printed.
            Acoustic230Commands command = (Acoustic230Commands)Convert.ToInt32(parmGuix);

            string requestValue = value;
            // For boolean parameters, "1" becomes "true" and every other value becomes "false".
            if (command.ToCategory().ToLower() == "bool")
            {
                requestValue = (value == "1") ? "true" : "false";
            }

            // The firmware-format line is only written to debug output; nothing is sent anywhere.
            string cmd = "SET" + "\t" + "0" + "\t" + parmGuix + "\t" + requestValue.ToString().ToLower();
            Debug.Print("Send: SET " + command.ToDescription() + " = " + requestValue + "\t[cmd=" + cmd + "]");
        }

        // GET\t<rxFlag>\t<guix>\t acoustic firmware command - not used in the Emulator
        // rxFlag is 0 (no reply expected) or 1 (reply expected)
        public override string GetParameterValue(String parmGuix)
        {
            // This placeholder is returned for any numeric parmGuix. A non-numeric one still
            // throws in the conversion below.
            string value = "xxx";
            string cmd = "SET" + "\t" + "0" + "\t" + parmGuix + "\t";

            Acoustic230Commands command = (Acoustic230Commands)Convert.ToInt32(parmGuix);
            return value;
        }

        public override string GetSccsRevision()
        {
            const string sccsRev = "99999";
            return sccsRev;
        }

        public override string GetRealTimeClock()
        {
            // Reports the host's local clock in the fixed year-first format instead of a
            // controller clock.
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// Poll for 230 status word values (if connected an On Deck chiller (if present) or a SADA Trak (if present))
        /// </summary>
        protected void GetStatus()
        {
            // Reported as true on every tick, so the connection shows as up for as long as the
            // timer runs.
            _instrumentStatus.AcousticsConnected = true;
            _instrumentStatus.DoorOrCoverOpen = _doorOrCoverOpen;
            _instrumentStatus.UvDetectFault = _uvDetectFault;
            // These getters draw fresh noise on each call, so temperature, power and level vary
            // from tick to tick.
            _instrumentStatus.CurrentWaterTemp = GetWaterTemperature();
            _instrumentStatus.CurrentPower = GetPowerLevel();
            _instrumentStatus.CurrentWaterLevel = GetWaterLevel();
            _instrumentStatus.CurrentWaterPressure = GetWaterPressure();
            _instrumentStatus.SupplyReservoirEmpty = _supplyReservoirEmpty;
            _instrumentStatus.WasteReservoirFull = _wasteReservoirFull;
            
            // Which pump flag counts as the circulation pump depends on the configured scheme. For
            // a scheme not listed, CirculationPumpOn keeps its previous value.
            switch (InstrumentConfiguration.Water_ControlScheme)
            {
                case WaterControlScheme.INTERNAL1_0:
                    _instrumentStatus.CirculationPumpOn = GetTurnOnPump2();
                    break;
                case WaterControlScheme.WCS3_0:
                    _instrumentStatus.CirculationPumpOn = GetChillerPumpOn();
                    break;
                case WaterControlScheme.WCS3_1:
                case WaterControlScheme.WCS3_05:
                    _instrumentStatus.CirculationPumpOn = GetTurnOnPump1();
                    break;
            }

            _instrumentStatus.ChillerTempControlOn = GetChillerTemperatureControlOn();
            
            // One uniform draw in [0, 1) per tick, used only for the UV light decision below.
            Random rnd = new Random();
            var random = rnd.NextDouble();
            // Make the UV Lamp Light turn on or off based on the UV duty cycle
            if (_uvControlOn)
            {
                // The light is on when the draw is at or below the duty cycle. For example, 0.25
                // shows on in about a quarter of ticks, and 1 shows on every tick because
                // NextDouble stays below 1.
                _uvLightOn = random <= _uvModDutyCycleOn;
            }
            else
            {
                _uvLightOn = false;
            }
            _instrumentStatus.UVLightOn = _uvLightOn;
            _instrumentStatus.SupplyValveOpen = GetSupplyValve();
            _instrumentStatus.WasteValveOpen = GetWasteValve();
        }

        /// <summary>
        /// Sets the model and efficiency, loads initial parameters and the chiller flag, then
        /// starts the timer and the water thread last.
        /// </summary>
        public override void Init()
        {
            // use InstrumentType enum as a string to get the right configuration xml block
            if (ConfigurationOverrides.IsOverridden(() => InstrumentConfiguration.EmulatedInstrument))
            {
                SetInstrumentModel(Enum.GetName(typeof(InstrumentType), InstrumentConfiguration.EmulatedInstrument));
            }
            _acousticEfficiency = InstrumentConfiguration.EmulatedAcousticEfficiency;

            GetInitialParameters();
            // The status reports a chiller connection exactly when the configured water control
            // scheme supports one.
            _instrumentStatus.ConnectedToChiller = InstrumentConfiguration.Water_ControlScheme.IsChillerSupported();
            Thread.Sleep(500);

            // start parameter update thread
            LastParameterEventDateTime = DateTime.Now;
            // Marks updates as running, matching the timestamp just set.
            _instrumentStatus.ParameterUpdatesStopped = false;

            // Starts the 1 s GetStatus ticks and the water thread. Until this runs, no status
            // fields are updated.
            StartStatusUpdates();
        }

        /// <summary>
        /// Both reset calls ignore their flag and change no state. They only block the caller for
        /// two seconds.
        /// </summary>
        public override void SetChillerReset(bool flag)
        {
            Thread.Sleep(2000);
        }

        public override void SetSystemReset(bool flag)
        {
            Thread.Sleep(2000);
        }

        public override uint GetChillerStatusWord()
        {
            // Reports the TemperatureHigh status value, converted to uint, on every call.
            return Convert.ToUInt32(Acoustics230ChillerStatus.TemperatureHigh);
        }
        
        public override uint GetChillerFaultsWord()
        {
            return 0;
        }

        public override bool IsConnectedToPort()
        {
            return true;
        }
        
        /// <summary>
        /// Returns the setpoint plus uniform noise in [-0.5, 0.5), clamped at 0. For example, a
        /// setpoint of 10 gives 9.5 to 10.5, and after Drain sets 0 the result is 0 to 0.5.
        /// </summary>
        public override float GetWaterLevel()
        {
            var nominalWaterLevel = _waterLevelSetpoint;

            Random rnd = new Random();
            float noise = (float) (rnd.NextDouble() - 0.5);
            return Math.Max(0, nominalWaterLevel + noise);
        }

        public override float GetWaterPressure()
        {
            return _waterPressure;
        }

        /// <summary>
        /// Centres on the loaded method's TempSetpoint, or on 20 °C when none is loaded, and adds
        /// noise in [-0.5, 0.5). For example, a setpoint of 37 gives 36.5 to 37.5. No clamp is
        /// applied.
        /// </summary>
        public override float GetWaterTemperature()
        {
            float nominalWaterTemp = EMULATED_MTHD_TEMP_SETPOINT;
            if (_currentMethodManager.CurrentMethod != null)
            {
                nominalWaterTemp = _currentMethodManager.CurrentMethod.TempSetpoint;
            }

            Random rnd = new Random(); 
            float noise = (float) (rnd.NextDouble() - 0.5);
            return nominalWaterTemp + noise;
        }

        /// <summary>
        /// Fixed temperature and level limits; the setters discard their values.
        /// </summary>
        public override float GetWaterTemperature_ErrLimitLow() { return 5f; }
        public override void SetWaterTemperature_ErrLimitLow(float limit) { }
        public override float GetWaterTemperature_ErrLimitHigh() { return 50f; }
        public override void SetWaterTemperature_ErrLimitHigh(float limit) { }
        public override float GetWaterLevelDeviationMax() { return 0.5f; }

        /// <summary>
        /// Power is zero unless a method is executing, not paused, and AcousticsOn is set.
        /// DoTreatment sets AcousticsOn while its loop runs.
        /// </summary>
        public override float GetPowerLevel()
        {
            MethodState methodState = _instrumentStatus.CurrentMethodState;
            if (methodState.IsntExecuting() || methodState.IsPaused() || !_instrumentStatus.AcousticsOn)
            {
                return 0.0f;
            }
            // The nominal power is PIP times DF; for example, PIP 100 and DF 0.2 give 20.
            var nominalPowerLevel = _pip * _df;
            var noise = (new Random().NextDouble() - 0.5);

            const int levelPercentDeviation = EMULATED_WATERLEVEL_SETPOINT;
            // The noise band is ±5% of nominal: 10 / 100 × 20 × noise, with noise in [-0.5, 0.5),
            // gives -1 to +1, so readings fall between 19 and 21. Dividing by 100.0 avoids integer
            // division.
            var levelNoise = (float)(levelPercentDeviation / 100.0 * nominalPowerLevel * noise);
            return nominalPowerLevel + levelNoise;
        }

        public override float GetMethodTemperatureSetpoint()
        {
            return _methodTemperatureSetpoint;
        }
        public override void SetMethodTemperatureSetpoint(float tempsetpoint)
        {
            _methodTemperatureSetpoint = tempsetpoint;
        }
        public override uint GetChillerPumpPwmSetpoint()
        {
            return _chillerPumpPwmSetpoint;
        }
        public override void SetChillerPumpPwmSetpoint(uint value)
        {
            _chillerPumpPwmSetpoint = value;
        }
        
        public override void SetInstrumentModel(string model)
        {
            _instrumentModel = model;
        }

        public override string GetInstrumentModel()
        {
            return _instrumentModel;
        }

        /// <summary>
        /// Both overloads mark the controller connected without opening any link. The arguments are
        /// ignored.
        /// </summary>
        public override void ConnectToController()
        {
            Connected = true;
        }

        public override void ConnectToController(bool commandChannelOnly, string ipAddress = null, bool singleAttempt = false)
        {
            Connected = true;
        }

        /// <summary>
        /// Stops the timer and water thread before clearing AcousticsConnected, so that no later
        /// tick sets it back to true.
        /// </summary>
        public override void Disconnect()
        {
            // shutdown timers
            StopStatusThread();
            _instrumentStatus.AcousticsConnected = false;
            _logger.Info("Disconnected from Acoustic Controller Emulator");
        }

        // treatment for Acoustic Controller emulator
        public override void DoTreatment(float peakIncidentPower, uint cyclesPerBurst, float dutyFactor,
            float treatmentDuration)
        {
            // The treatment body is passed to TaskHelpers.RunLogAndDisplayException together with
            // the logger.
            TaskHelpers.RunLogAndDisplayException(() =>
            {
                // Tags the thread with its managed id so emulated treatment threads can be told
                // apart in logs.
                Thread.CurrentThread.Name = $"Emulated Treatment ({Thread.CurrentThread.ManagedThreadId})";
                _treatmentRunning = true;
                SetTreatmentParameters(peakIncidentPower, cyclesPerBurst, dutyFactor);
                // SetAcousticTreatmentDuration ignores its value. The loop below uses
                // treatmentDuration directly.
                SetAcousticTreatmentDuration(treatmentDuration);
                var watch = new Stopwatch();
                _logger.Info($"started treatment for a duration of: {treatmentDuration} seconds");
                watch.Start();
                // Enables nonzero readings from GetPowerLevel for the length of the treatment.
                _instrumentStatus.AcousticsOn = true;
                Thread.Sleep(300);

                _instrumentStatus.TreatmentTaskResult = InstrumentTaskResult.Active;

                // Polls every 300 ms. For example, a 5 s treatment ends once elapsed time reaches
                // 5000 ms, at most one sleep late, and a stop is seen within about 300 ms.
                while (_treatmentRunning && watch.ElapsedMilliseconds < treatmentDuration * SECONDS_TO_MILLISECONDS)
                {
                    Thread.Sleep(300);
                }
                watch.Stop();
                _instrumentStatus.AcousticsOn = false;
                // Success is reported both when time runs out and when StopTreatment ends the loop
                // early.
                _instrumentStatus.TreatmentTaskResult = InstrumentTaskResult.Success;
            }, _logger);
        }

        /// <summary>
        /// Clears the run flag and reports Success at once. The treatment loop writes Success again
        /// when it exits.
        /// </summary>
        public override void StopTreatment()
        {
            _treatmentRunning = false;
            _instrumentStatus.TreatmentTaskResult = InstrumentTaskResult.Success;
        }

        /// <summary>
        /// The value is ignored; each call increments the counter that GetRunTreatmentCid returns.
        /// </summary>
        public override void SetRunTreatment(string value)
        {
            _cidRunTreatment++;
        }

        public override uint GetRunTreatmentCid()
        {
            return _cidRunTreatment;
        }
        
        public override void SetTransducerImpedance(float value)
        {
            transducerImpedance = value;
        }

        public override float GetTransducerImpedance()
        {
            return transducerImpedance;
        }

        public override void SetCalibrationImpedance(float value)
        {
            calibrationImpedance = value;
        }

        public override float GetCalibrationImpedance()
        {
            return calibrationImpedance;
        }
        public override void SetAcousticEfficiency(float value)
        {
            _acousticEfficiency = value;
        }

        public override float GetAcousticEfficiency()
        {
            return _acousticEfficiency;
        }

        public override void SetAcousticFrequency(float value)
        {
        }

        /// <summary>
        /// Fixed frequency value; SetAcousticFrequency discards its input.
        /// </summary>
        public override float GetAcousticFrequency()
        {
            const float value = 500000;
            return value;
        }

        public override void SetPeakIncidentPower(float value)
        {
            _pip = value;
        }

        public override float GetPeakIncidentPower()
        {
            return _pip;
        }

        public override void SetDutyFactor(float value)
        {
            _df = value;
        }

        public override float GetDutyFactor()
        {
            return _df;
        }

        public override void SetCyclesPerBurst(int value)
        {
            _cpb = value;
        }

        public override int GetCyclesPerBurst()
        {
            return _cpb;
        }

        public override void SetAcousticTreatmentDuration(float value)
        {
        }

        /// <summary>
        /// Fixed duration of 5, independent of anything passed to SetAcousticTreatmentDuration.
        /// </summary>
        public override float GetAcousticTreatmentDuration()
        {
            const float value = 5;
            return value;
        }

        public override void SetUseDynamicBraking(bool value)
        {
        }

        public override bool GetUseDynamicBraking()
        {
            const bool value = true;
            return value;
        }

        public override string GetRunTreatment()
        {
            return _runTreatment;
        }

        /// <summary>
        /// Progress is reported as 0 on every call, even while DoTreatment is running.
        /// </summary>
        public override uint GetTreatmentProgressPct()
        {
            const uint value = 0;
            return value;
        }

        public override void SetRfWatchdogTime(uint value)
        {

        }
        public override uint GetRfWatchdogTime()
        {
            const uint value = 0;
            return value;
        }

        /// <summary>
        /// Never reports homed.
        /// </summary>
        public override bool GetIsHomed()
        {
            const bool value = false;
            return value;
        }

        /// <summary>
        /// Pump speeds, supply voltages, temperatures and the other sensor readings below all
        /// return 0.
        /// </summary>
        public override float GetSpeedPump1()
        {
            return 0;
        }

        public override float GetSpeedPump2()
        {
            return 0;
        }

        public override float GetVoltageMonitor_p48V()
        {
            return 0;
        }

        public override float GetVoltageMonitor_p24V()
        {
            return 0;
        }

        public override float GetVoltageMonitor_p12V()
        {
            return 0;
        }

        public override float GetVoltageMonitor_p5V()
        {
            return 0;
        }

        public override float GetVoltageMonitor_n5V()
        {
            return 0;
        }

        public override float GetVoltageMonitor_n12V()
        {
            return 0;
        }

        public override float GetBatteryVoltage()
        {
            return 0;
        }

        public override float GetMcuTemperature()
        {
            return 0;
        }

        public override float GetMeasuredVadj()
        {
            return 0;
        }

        public override float GetISquared()
        {
            return 0;
        }

        public override float GetHumidity()
        {
            return 0;
        }

        public override float GetChillerTemperatureMeasured()
        {
            return 0;
        }
      
        public override float GetTemperatureMeasuredHBridge()
        {
            return 0;
        }

        public override float GetTemperatureMeasuredVadjReg()
        {
            return 0;
        }

        /// <summary>
        /// Both words remain at their initial zero, so no status bits or errors are ever reported.
        /// </summary>
        public override ulong GetStatusWord()
        {
            return _statusWord;
        }

        public override ulong GetErrorsWord() 
        {
            return _errorsWord;
        }

        public override void SetChillerPumpSerialNumber(string value)
        {
        }

        /// <summary>
        /// Fixed chiller pump serial; its setter discards the value.
        /// </summary>
        public override string GetChillerPumpSerialNumber()
        {
            const string value = "CHILLERSN";
            return value;
        }

        public override string GetChillerIDN()
        {
            const string value = "";
            return value;
        }
        /// <summary>
        /// The serial set here replaces the configured or fallback value from the constructor.
        /// </summary>
        public override void SetInstrumentSerialNumber(string value)
        {
            _instrumentSerialNumber = value;
        }

        public override string GetInstrumentSerialNumber()
        {
            return _instrumentSerialNumber;
        }

        public override void SetTransducerSerialNumber(string value)
        {
            _transducerSerialNumber = value;
        }

        public override string GetTransducerSerialNumber()
        {
            return _transducerSerialNumber;
        }

        public override void SetTransducerModel(string value)
        {
            _transducerModel = value;
        }

        public override string GetTransducerModel()
        {
            return _transducerModel;
        }

        public override void SetControllerBoardVersion(string value)
        {
            _controllerBoardVersion = value;
        }

        public override string GetControllerBoardVersion()
        {
            return _controllerBoardVersion;
        }

        public override void SetBoardSerialNumber(string value)
        {
            _boardSerialNumber = value;
        }

        public override string GetBoardSerialNumber()
        {
            return _boardSerialNumber;
        }

        public override void SetSerialNumberPump1(string value)
        {
            _pump1SerialNumber = value;
        }

        public override string GetSerialNumberPump1()
        {
            return _pump1SerialNumber;
        }

        public override void SetSerialNumberPump2(string value)
        {
            _pump2SerialNumber = value;
        }

        public override string GetSerialNumberPump2()
        {
            return _pump2SerialNumber;
        }

        public override void SetTransducerCenterFrequency(float value)
        {
            _transducerCenterFrequency = value;
        }

        public override float GetTransducerCenterFrequency()
        {
            return _transducerCenterFrequency;
        }

        // Both instrument with network-enabled communications.
        public override void SetEnetMacAddr(ulong value)
        {
        }

        /// <summary>
        /// Fixed network settings; each matching setter discards its value.
        /// </summary>
        public override ulong GetEnetMacAddr()
        {
            return 0x020A0BC00D0E;
        }

        public override void SetIpUseDhcp(bool value)
        {
        }

        public override bool GetIpUseDhcp()
        {
            const bool value = false;
            return value;
        }

        public override void SetIpAddress(uint value)
        {
        }

        public override uint GetIpAddress()
        {
            const uint value = 0xC0A8A816;
            return value;
        }

        public override void SetIpNetMask(uint value)
        {
        }

        public override uint GetIpNetMask()
        {
            const uint value = 0xFFFFFF00;
            return value;
        }

        public override void SetIpGateway(uint value)
        {
        }

        public override uint GetIpGateway()
        {
            const uint value = 0xC0A8A801;
            return value;
        }

        public override void SetIpPortRmtCtl(uint value)
        {
        }

        public override uint GetIpPortRmtCtl()
        {
            const uint value = 0x08AE;
            return value;
        }

        /// <summary>
        /// Fixed humidity, pressure, level and temperature limits and pump speed deviations; each
        /// setter discards its value.
        /// </summary>
        public override void SetHumidity_ErrLimitHigh(float value)
        {
        }

        public override float GetHumidity_ErrLimitHigh()
        {
            const float value = 50f;
            return value;
        }

        public override void SetWaterPressure_ErrLimitLow(float value)
        {
        }

        public override float GetWaterPressure_ErrLimitLow()
        {
            const float value = 1f;
            return value;
        }

        public override void SetWaterPressure_ErrLimitHigh(float value)
        {
        }

        public override float GetWaterPressure_ErrLimitHigh()
        {
            const float value = 50f;
            return value;
        }

        public override void SetWaterLevel_ErrLimitLow(float value)
        {
        }

        public override float GetWaterLevel_ErrLimitLow()
        {
            const float value = 5f;
            return value;
        }

        public override void SetWaterLevel_ErrLimitHigh(float value)
        {
        }

        public override float GetWaterLevel_ErrLimitHigh()
        {
            const float value = 50f;
            return value;
        }

        public override void SetMethodWaterTemp_ErrLimitLow(float value)
        {
        }

        public override float GetMethodWaterTemp_ErrLimitLow()
        {
            const float value = 5f;
            return value;
        }

        public override void SetMethodWaterTemp_ErrLimitHigh(float value)
        {
        }

        public override float GetMethodWaterTemp_ErrLimitHigh()
        {
            const float value = 50f;
            return value;
        }

        public override void SetSpeedPump1_ErrDeviationMax(float value)
        {
        }

        public override float GetSpeedPump1_ErrDeviationMax()
        {
            const float value = 5f;
            return value;
        }

        public override void SetSpeedPump2_ErrDeviationMax(float value)
        {
        }

        public override float GetSpeedPump2_ErrDeviationMax()
        {
            const float value = 5f;
            return value;
        }
        
        public override bool GetBatteryChargingEnabled()
        {
            const bool value = true;
            return value;
        }

        /// <summary>
        /// The only setter that turns chiller temperature control back on after a pump switch-off
        /// has cleared it.
        /// </summary>
        public override void SetChillerTemperatureControlOn(bool value)
        {
            _chillerTemperatureControlOn = value;
        }

        public override bool GetChillerTemperatureControlOn()
        {
            return _chillerTemperatureControlOn;
        }

        public override void SetSpeedSetpointPump1(float value)
        {
        }

        /// <summary>
        /// Fixed pump speed setpoints; the setters discard their values.
        /// </summary>
        public override float GetSpeedSetpointPump1()
        {
            const float value = 79;
            return value;
        }

        /// <summary>
        /// Turning pump 1 off also turns chiller temperature control off. Turning it on leaves that
        /// flag unchanged.
        /// </summary>
        public override void SetTurnOnPump1(bool value)
        {
            _turnOnPump1 = value;
            if (!_turnOnPump1)
            {
                _chillerTemperatureControlOn = false;
            }
        }

        public override bool GetTurnOnPump1()
        {
            return _turnOnPump1;
        }

        public override void SetSpeedSetpointPump2(float value)
        {
        }

        public override float GetSpeedSetpointPump2()
        {
            const float value = 10;
            return value;
        }

        public override void SetTurnOnPump2(bool value)
        {
            _turnOnPump2 = value;
        }

        public override bool GetTurnOnPump2()
        {
            return _turnOnPump2;
        }

        /// <summary>
        /// Same rule as pump 1: switching the chiller pump off clears chiller temperature control,
        /// and switching it on does not restore it.
        /// </summary>
        public override void SetChillerPumpOn(bool value)
        {
            _chillerPumpOn = value;
            if (!_chillerPumpOn)
            {
                _chillerTemperatureControlOn = false;
            }
        }

        public override bool GetChillerPumpOn()
        {
            return _chillerPumpOn;
        }

        public override void SetSupplyValve(bool value)
        {
            _supplyValve = value;
        }

        public override bool GetSupplyValve()
        {
            return _supplyValve;
        }

        public override void SetWasteValve(bool value)
        {
            _wasteValve = value;
        }

        public override bool GetWasteValve()
        {
            return _wasteValve;
        }

        public override void SetBypassValve(bool value)
        {
            _bypassValve = value;
        }

        public override bool GetBypassValve()
        {
            return _bypassValve;
        }
        
        /// <summary>
        /// Light state is kept in the shared status rather than a field, so both accessors read and
        /// write IInstrumentStatus.LightOn.
        /// </summary>
        public override void SetLightControl(bool value)
        {
            _instrumentStatus.LightOn = value;
        }

        public override bool GetLightControl()
        {
            return _instrumentStatus.LightOn;
        }
        
        public override void SetDoorButtonPower(bool value)
        {
        }

        public override bool GetDoorButtonPower()
        {
            const bool value = false;
            return value;
        }

        public override void SetBoardFanMode(uint value)
        {
        }

        public override uint GetBoardFanMode()
        {
            return 0;
        }
        
        public override void SetUvControlOn(bool value)
        {
            _uvControlOn = value;
        }

        public override bool GetUvControlOn()
        {
            return _uvControlOn;
        }

        public override void SetUvMod_TotalPeriod(uint value)
        {
        }

        /// <summary>
        /// Fixed UV modulation period; its setter discards the value.
        /// </summary>
        public override uint GetUvMod_TotalPeriod()
        {
            const uint value = 900;
            return value;
        }

        public override void SetUvMod_DutyCycleOn(float value)
        {
            _uvModDutyCycleOn = value;
        }

        public override float GetUvMod_DutyCycleOn()
        {
            return _uvModDutyCycleOn;
        }

        /// <summary>
        /// Returns a fresh random current from 0 up to 1, rounded to four decimal places.
        /// </summary>
        public override float GetUvLampCurrent()
        {
            var rnd = new Random();
            return (float)Math.Round(1 * rnd.NextDouble(), 4);
        }

        public override void SetIntensityScalingGain(float value)
        {
            _intensityScalingGain = value;
        }

        public override float GetIntensityScalingGain()
        {
            return _intensityScalingGain;
        }

        public override void SetIntensityScalingOffset(float value)
        {
            _intensityScalingOffset = value;
        }

        public override float GetIntensityScalingOffset()
        {
            return _intensityScalingOffset;
        }

        public override void SetVoltageDacScalingGain(float value)
        {
            _voltageDacScalingGain = value;
        }

        public override float GetVoltageDacScalingGain()
        {
            return _voltageDacScalingGain;
        }

        public override void SetVoltageDacScalingOffset(float value)
        {
            _voltageDacScalingOffset = value;
        }

        public override float GetVoltageDacScalingOffset()
        {
            return _voltageDacScalingOffset;
        }

        public override void SetISquaredAdcVoltageOffset(float value)
        {
            _iSquaredAdcVoltageOffset = value;
        }

        public override float GetISquaredAdcVoltageOffset()
        {
            return _iSquaredAdcVoltageOffset;
        }

        public override void SetISquaredAdcVoltageGain(float value)
        {
            _iSquaredAdcVoltageGain = value;
        }

        public override float GetISquaredAdcVoltageGain()
        {
            return _iSquaredAdcVoltageGain;
        }

        public override void SetRfPowerZeroAdj(uint value)
        {
            _rfPowerZeroAdj = value;
        }

        public override uint GetRfPowerZeroAdj()
        {
            return _rfPowerZeroAdj;
        }

        public override void SetRfISqrdZeroAdj(uint value)
        {
            _rfISqrdZeroAdj = value;
        }

        public override uint GetRfISqrdZeroAdj()
        {
            return _rfISqrdZeroAdj;
        }

        public override void SetRfPowerAdcVoltageGain(float value)
        {
            _rfPowerAdcVoltageGain = value;
        }

        public override float GetRfPowerAdcVoltageGain()
        {
            return _rfPowerAdcVoltageGain;
        }

        public override void SetRfPowerAdcVoltageOffset(float value)
        {
            _rfPowerAdcVoltageOffset = value;
        }

        public override float GetRfPowerAdcVoltageOffset()
        {
            return _rfPowerAdcVoltageOffset;
        }

        public override void SetVadjAdcVoltageGain(float value)
        {
            _vadjAdcVoltageGain = value;
        }

        public override float GetVadjAdcVoltageGain()
        {
            return _vadjAdcVoltageGain;
        }

        public override void SetVadjAdcVoltageOffset(float value)
        {
            _vadjAdcVoltageOffset = value;
        }

        public override float GetVadjAdcVoltageOffset()
        {
            return _vadjAdcVoltageOffset;
        }

        #region Water Level Integration

        /// <summary>
        /// Water loop body. While the run flag is set, each pass either performs one water task or
        /// sleeps 500 ms.
        /// </summary>
        private void RunWaterControl()
        {
            _logger.Info($"Acoustic Controller Emulator: Starting Water Flow Control thread");
            while (_runWaterFlowThread)
            {
                // Becomes active when SetControlWaterLevel receives Run. The task starts on the
                // next pass of this loop.
                if (_instrumentStatus.WaterLevelTask.Result.IsActive())
                {
                    string taskName = string.Empty;
                    Stopwatch taskWatch = new Stopwatch();
                    taskWatch.Reset();

                    // Captures pump and valve states so that a leveling task can put them back
                    // afterwards.
                    bool priorPumpState = GetChillerPumpOn();
                    bool priorPump1State = GetTurnOnPump1();
                    bool priorPump2State = GetTurnOnPump2();
                    bool priorSupplyValveState = GetSupplyValve();
                    bool priorwasteValveState = GetWasteValve();

                    // Drain opens waste and closes supply. Every other mode is treated as
                    // leveling, with supply open and waste closed.
                    if (_waterLevelControlMode == (uint)WaterLevelControlMode.Drain)
                    {
                        taskName = "Draining";
                        SetChillerPumpOn(true);
                        SetWasteValve(true);
                        SetSupplyValve(false);
                    }
                    else
                    {
                        taskName = "Leveling";
                        SetChillerPumpOn(true);
                        SetWasteValve(false);
                        SetSupplyValve(true);
                    }
                    _logger.Info($"Acoustic Controller Emulator: Started task:{taskName}");

                    taskWatch.Start();
                    // Each task lasts about 2 s and checks the abort flag every 500 ms, so an
                    // abort is noticed within about half a second.
                    while ((taskWatch.ElapsedMilliseconds < 2 * SECONDS_TO_MILLISECONDS) && !_abortWaterTask)
                    {
                        Thread.Sleep(500);
                    }
                    taskWatch.Stop();

                    // After draining, every pump and valve is switched off. After leveling, the
                    // captured states are restored. Restoring pump 1 or the chiller pump as off
                    // also clears chiller temperature control, and nothing here turns it back on.
                    if (_waterLevelControlMode == (uint)WaterLevelControlMode.Drain) 
                    {
                        SetChillerPumpOn(false);
                        SetTurnOnPump2(false);
                        SetTurnOnPump1(false);
                        SetWasteValve(false);
                        SetSupplyValve(false);
                    }
                    else
                    {
                        SetChillerPumpOn(priorPumpState);
                        SetTurnOnPump2(priorPump2State);
                        SetTurnOnPump1(priorPump1State);
                        SetSupplyValve(priorSupplyValveState);
                        SetWasteValve(priorwasteValveState);
                    }

                    // The abort flag is not cleared here; it stays set until the next Run command,
                    // which clears it.
                    if (_abortWaterTask)
                    {
                        _logger.Info($"Acoustic Controller Emulator Water control: {taskName} was aborted");
                        // Writes the final task state after the pump and valve setters have run.
                        // Until it is written, the task still reads as active.
                        _instrumentStatus.WaterLevelTask = new WaterTask(InstrumentTaskResult.Abort,
                            InstrumentTaskStatus.Idle);
                    }
                    else
                    {
                        _logger.Info($"Acoustic Controller Emulator Water control: {taskName} completed");
                        _instrumentStatus.WaterLevelTask = new WaterTask(InstrumentTaskResult.Success, 
                            InstrumentTaskStatus.Idle);
                    }
                    _logger.Info($"Acoustic Controller Emulator Water control: Done with {taskName}");
                }
                else
                {
                    // Idle poll interval between checks for a new water task.
                    Thread.Sleep(500);
                }
            }

            _logger.Info("Acoustic Controller Emulator: Shutting down Water Flow Control status thread");
        }

        /// <summary>
        /// Drain also zeroes the level setpoint, so GetWaterLevel reports near-empty readings.
        /// Other modes keep the current setpoint.
        /// </summary>
        public override void SetWaterLevelControlMode(uint value)
        {
            if (value == (uint)WaterLevelControlMode.Drain)
            {
                _waterLevelSetpoint = 0;
            }
            _waterLevelControlMode = value;
        }

        public override uint GetWaterLevelControlMode()
        {
            return _waterLevelControlMode;
        }

        public override void SetWaterLevelSetpoint(float value)
        {
            _waterLevelSetpoint = value;
        }

        public override float GetWaterLevelSetpoint()
        {
            return _waterLevelSetpoint;
        }

        // Set Control Water Level State -- takes a number and converts it to Control command
        public override void SetControlWaterLevel(string value)
        {
            // Strings other than the Run and Abort descriptions are stored but trigger nothing.
            _controlWaterLevel = value;
            if (_controlWaterLevel == TaskCommand.Run.ToDescription())
            {
                // Run clears the abort flag before marking the task active. This keeps the water
                // loop from treating the new task as already aborted.
                lock (_abortTaskLock)
                {
                    _abortWaterTask = false;
                }
                _instrumentStatus.WaterLevelTask = new WaterTask(InstrumentTaskResult.Active,
                    InstrumentTaskStatus.Running);
            }
            if (_controlWaterLevel == TaskCommand.Abort.ToDescription())
            {
                lock (_abortTaskLock)
                {
                    _abortWaterTask = true;
                }
                // Aborted and Idle are reported immediately. The running loop notices the flag
                // within about 500 ms and then writes Abort again.
                _instrumentStatus.WaterLevelTask = new WaterTask(InstrumentTaskResult.Abort,
                    InstrumentTaskStatus.Idle);
            }
        }

        // Gets the text value 
        public override string GetControlWaterLevel()
        {
            return _controlWaterLevel;
        }

        public override void SetWaterLevelTargetOffsetFilling(float value)
        {
            _waterLevelTargetOffsetFilling = value;
        }

        public override float GetWaterLevelTargetOffsetFilling()
        {
            return _waterLevelTargetOffsetFilling;
        }

        public override void SetWaterLevelTargetOffsetEmptying(float value)
        {
            _waterLevelTargetOffsetEmptying = value;
        }

        public override float GetWaterLevelTargetOffsetEmptying()
        {
            return _waterLevelTargetOffsetEmptying;
        }
        #endregion

        public override void SetSerialNumberOnDeck(string value)
        {
            _serialNumberOnDeck = value;
        }

        public override string GetSerialNumberOnDeck()
        {
            return _serialNumberOnDeck;
        }

        public override void SetSerialNumberEBox(string value)
        {
            _serialNumberEBox = value;
        }

        public override string GetSerialNumberEBox()
        {
            return _serialNumberEBox;
        }

        public override void SetSerialNumberWcs30(string value)
        {
            _serialNumberWcs30 = value;
        }

        public override string GetSerialNumberWcs30()
        {
            return _serialNumberWcs30;
        }

        /// <summary>
        /// The mask is ignored; the only effect is clearing WaterAdjustTimeout in the status.
        /// </summary>
        public override void SetErrorsWordMaskClear(ulong mask)
        {
            _instrumentStatus.WaterAdjustTimeout = false;
        }

        /// <summary>
        /// A true request blocks the caller for one second before it is stored. A false request is
        /// stored at once.
        /// </summary>
        public override void SetChillerClearAlarms(bool value)
        {
            if (value)
            {
                Thread.Sleep(1000);
            }
            _chillerClearAlarms = value;
        }

        public override bool GetChillerClearAlarms()
        {
            return _chillerClearAlarms;
        }

        public override uint GetControlWaterLevelFlags()
        {
            return _controlWaterLevelFlags;
        }

        public override uint GetRunTreatmentFlags()
        {
            return _runTreatmentFlags;
        }

        public override float GetFreqHoppingExcursion()
        {
            return _freqHoppingExcursion;
        }

        public override void SetFreqHoppingExcursion(float value)
        {
            _freqHoppingExcursion = value;
        }

        public override float GetFreqHoppingPeriod()
        {
            return _freqHoppingPeriod;
        }

        public override void SetFreqHoppingPeriod(float value)
        {
            _freqHoppingPeriod = value;
        }

        public override bool GetFreqHoppingMultiStepped()
        {
            return _freqHoppingMultiStepped;
        }

        public override void SetFreqHoppingMultiStepped(bool value)
        {
            _freqHoppingMultiStepped = value;
        }

        public override uint GetRfWatchdogTripsDuringTreatmentSlow()
        {
            return _rfWatchdogTripsDuringTreatmentSlow;
        }

        public override uint GetRfWatchdogTripsDuringTreatmentFast()
        {
            return _rfWatchdogTripsDuringTreatmentFast;
        }

        public override uint GetRfWatchdogTripsDuringTreatmentNone()
        {
            return _rfWatchdogTripsDuringTreatmentNone;
        }

        public override string GetRfWatchdogTripsDuringTreatmentList()
        {
            return _rfWatchdogTripsDuringTreatmentList;
        }

        public override float GetStartRampupTimePIP()
        {
            return _startRampupTimePIP;
        }

        public override void SetStartRampupTimePIP(float ramptime)
        {
            _startRampupTimePIP = ramptime;
        }

        public override float GetStartRampupTimeDF()
        {
            return _startRampupTimeDF;
        }

        public override void SetStartRampupTimeDF(float ramptime)
        {
            _startRampupTimeDF = ramptime;
        }

        /// <summary>
        /// The circulation pump depends on the configured instrument type: R230 and R230X give
        /// Pump1, ML230 gives Pump2, and any other type gives Unknown. The result is returned as a
        /// uint.
        /// </summary>
        public override uint GetWaterSystemPumpCirc()
        {
            var pumpConfiguration = Acoustic230Pumps.Unknown;
            switch (InstrumentConfiguration.Instrument)
            {
                case InstrumentType.R230:
                case InstrumentType.R230X:
                    pumpConfiguration = Acoustic230Pumps.Pump1;
                    break;
                case InstrumentType.ML230:
                    pumpConfiguration = Acoustic230Pumps.Pump2;
                    break;
            }

            return (uint)pumpConfiguration;
        }

        /// <summary>
        /// Returns the fixed sensor selector; no setter exists here.
        /// </summary>
        public override uint GetBathTemperatureSensor()
        {
            return _bathTemperatureSensor;
        }
    }
}
