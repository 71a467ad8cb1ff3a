/*
 * Drives the Galil motion board through IMotionCommunicator. Positions, speeds and limits are in mm (mm/s, mm/s²)
 * here and in microsteps on the board (InstrumentConfiguration.Motion_MicrostepsPerMM); axis 0 is the board's axis A.
 * Moves are PA/BG commands; homing and dithering run the Galil code routines named by Motion_HomeRoutineName and
 * Motion_DitherRoutineName, which report through the board's program variable Status (MotionStatus bits: Homed,
 * Moving, Dithering). The dither routine reads its parameters from DitA, DitB, DitC (radii, microsteps), DitSpd
 * (microsteps/s) and DitDly (ms) and ends when DitStop is set. A status thread reads the board's data record and
 * reports it through IInstrumentStatus.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace Taldarix.MotionController
{
    public class MotionController : IMotionController
    {
        protected const string AXIS_LETTERS = "ABCDEFGH";
        private const int STATUS_UPDATE_PERIOD_MS = 100;
        private const int WAIT_POLL_MS = 20;
        private const int MOVE_TIMEOUT_MS = 60000;
        private const int LONG_MOVE_TIMEOUT_MS = 300000;
        private const int DITHER_STOP_TIMEOUT_MS = 10000;
        private const short COMMAND_TIMEOUT_MS = 5000;
        private const double LIMIT_TOLERANCE_MM = 0.01;

        protected readonly ILogger _logger = LoggerManager.GetLogger();
        protected static readonly ILogger _motionLogger = LoggerManager.GetLogger("MotionLog");

        protected readonly IMotionCommunicator _communicator;
        protected readonly IInstrumentStatus _instrumentStatus;
        protected readonly object _commLock = new object();

        protected List<double> _speeds = new List<double>();
        private List<double> _encodersInstalled = new List<double>();
        private int[] _encoderUses = new int[0];
        private bool[] _pendingAxes = new bool[0];
        private bool _homingInProgress;
        private bool _manualStop;
        private bool _speedChangedForMove;
        private Action _lastMove;
        private Thread _statusThread;
        private CancellationTokenSource _statusCancellation;

        public MotionController(IMotionCommunicator communicator, IInstrumentStatus instrumentStatus)
        {
            _communicator = communicator;
            _instrumentStatus = instrumentStatus;
            _communicator.TryReconnectAfterTimeout = DropConnectionAndReconnect;
            _communicator.ReinitializeVariables = () => { SetSpeeds(_speeds); SetSoftLimits(); };

            CenterPosition = InstrumentConfiguration.Motion_CenterPosition;
            RFIDScanPosition = InstrumentConfiguration.Motion_OverrideRFIDScanPosition ?? InstrumentConfiguration.Motion_RFIDScanPosition;
            ForwardSoftLimits = InstrumentConfiguration.Motion_OverrideForwardLimits ?? InstrumentConfiguration.Motion_ForwardLimits;
            ReverseSoftLimits = InstrumentConfiguration.Motion_OverrideReverseLimits ?? InstrumentConfiguration.Motion_ReverseLimits;
            _encodersInstalled = InstrumentConfiguration.Motion_EncoderInstalled;
            _speeds = InstrumentConfiguration.Motion_MovementSpeeds;
        }

        protected static int NumberOfAxes => InstrumentConfiguration.Motion_NumberOfAxes;

        #region Connection

        public bool Connected { get; set; }

        public DateTime LastStatusUpdateTimestamp { get; set; }

        public void Init(ICenterPositionProvider centerPosProvider = null, bool skipInitialization = false, CancellationToken token = default)
        {
            Connect(token);
            if (skipInitialization) return;

            if (InstrumentConfiguration.Motion_BlockPorts) Send("IK 1");
            SetSpeeds(InstrumentConfiguration.Motion_MovementSpeeds);
            SetAccelerations(InstrumentConfiguration.Motion_Accelerations);
            SetSoftLimits();
            UpdateStatus();
            StartStatusUpdates();
        }

        public void Connect(CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            _logger.Info($"Connecting to motion controller at {InstrumentConfiguration.Motion_IP_Address}");
            try
            {
                lock (_commLock)
                {
                    _communicator.GTimeout(COMMAND_TIMEOUT_MS);
                    _communicator.GOpen(InstrumentConfiguration.Motion_IP_Address);
                }
                Connected = true;
            }
            catch (Exception ex)
            {
                Connected = false;
                _instrumentStatus.MotionConnected = MotionConnectionState.NotConnected;
                throw ex as SonoLabMotionException ?? new SonoLabMotionException(ex.Message, MotionErrorType.FailedToConnect, CommError.ConnectionError);
            }
            _instrumentStatus.MotionConnected = MotionConnectionState.Connected;
        }

        public void Disconnect(bool ignoreConnectionStatus = false)
        {
            StopStatusUpdates();
            lock (_commLock)
            {
                _communicator.GClose();
            }
            Connected = false;
            if (!ignoreConnectionStatus)
            {
                _instrumentStatus.MotionConnected = MotionConnectionState.NotConnected;
            }
        }

        public void Reconnect()
        {
            _instrumentStatus.MotionConnected = MotionConnectionState.Reconnecting;
            Init();
        }

        public bool DropConnectionAndReconnect()
        {
            try
            {
                lock (_commLock)
                {
                    _communicator.GClose();
                    _communicator.GOpen(InstrumentConfiguration.Motion_IP_Address);
                }
                Connected = true;
            }
            catch (Exception ex)
            {
                _logger.Warn("Reconnecting to the motion controller failed", ex);
                Connected = false;
            }
            _instrumentStatus.MotionConnected = Connected ? MotionConnectionState.Connected : MotionConnectionState.NotConnected;
            return Connected;
        }

        public void AssignIP(string newIP)
        {
            Send("IA " + newIP.Split(':')[0].Replace('.', ','));
        }

        public void BurnParameters()
        {
            Send("BN");
        }

        public void ResetController(bool dontReconnectIfTimeOut = false)
        {
            lock (_commLock)
            {
                _communicator.SendCommand("RS", dontReconnectIfTimeOut);
            }
        }

        #endregion Connection

        #region Status

        public void StartStatusUpdates()
        {
            if (_statusThread != null) return;
            _statusCancellation = new CancellationTokenSource();
            CancellationToken token = _statusCancellation.Token;
            _statusThread = new Thread(() =>
            {
                while (!token.IsCancellationRequested)
                {
                    try
                    {
                        UpdateStatus();
                    }
                    catch (Exception ex)
                    {
                        _motionLogger.Warn("Motion status update failed", ex);
                    }
                    token.WaitHandle.WaitOne(STATUS_UPDATE_PERIOD_MS);
                }
            }) { IsBackground = true, Name = "MotionStatus" };
            _statusThread.Start();
        }

        public void StopStatusUpdates()
        {
            _statusCancellation?.Cancel();
            if (_statusThread != null && _statusThread != Thread.CurrentThread) _statusThread.Join();
            _statusThread = null;
        }

        /// <summary>
        /// Reads the board and reports its state through IInstrumentStatus.
        /// </summary>
        protected MotionCommunicator.GDataRecord2103 UpdateStatus()
        {
            MotionCommunicator.GDataRecord2103 record;
            MotionStatus status;
            lock (_commLock)
            {
                record = ReadRecord();
                status = ReadProgramStatus();
            }
            List<double> position = record.GetPosition().Zip(InstrumentConfiguration.Motion_MicrostepsPerMM, (p, c) => Math.Round(p / c, 3)).ToList();
            List<DataRecordAxisSwitchStates> switches = record.GetSwitchStates();

            _instrumentStatus.Position = new Coordinate(position);
            _instrumentStatus.EncoderPosition = new Coordinate(record.GetEncoderPositionInMm().Select(p => Math.Round(p, 3)));
            _instrumentStatus.AxisStates = switches;
            _instrumentStatus.StopCodes = record.GetStopCodes();
            _instrumentStatus.LimitStates = switches.Select((s, axis) => GetLimitState(s, position[axis], axis)).ToList();
            _instrumentStatus.InAtomicMotion = record.GetAxisStates().Any(s => s.HasFlag(DataRecordAxisStatus.MoveInProgress));
            _instrumentStatus.Dithering = status.HasFlag(MotionStatus.Dithering);
            _instrumentStatus.IsHomeEstablished = status.HasFlag(MotionStatus.Homed);
            _instrumentStatus.EncoderUses = _encoderUses.Sum();
            LastStatusUpdateTimestamp = DateTime.Now;
            return record;
        }

        private LimitState GetLimitState(DataRecordAxisSwitchStates switches, double position, int axis)
        {
            LimitState state = LimitState.LimitsInactive;
            if (!switches.HasFlag(DataRecordAxisSwitchStates.ForwardLimitInactive)) state |= LimitState.ForwardLimitSwitchActive;
            if (!switches.HasFlag(DataRecordAxisSwitchStates.ReverseLimitInactive)) state |= LimitState.ReverseLimitSwitchActive;
            if (SoftLimitsOn && axis < ForwardSoftLimits.Count && position >= ForwardSoftLimits[axis]) state |= LimitState.ForwardSoftLimitActive;
            if (SoftLimitsOn && axis < ReverseSoftLimits.Count && position <= ReverseSoftLimits[axis]) state |= LimitState.ReverseSoftLimitActive;
            return state;
        }

        protected virtual MotionCommunicator.GDataRecord2103 ReadRecord()
        {
            return _communicator.GRecord<MotionCommunicator.GDataRecord2103>(false);
        }

        protected virtual MotionStatus ReadProgramStatus()
        {
            try
            {
                return (MotionStatus)(int)ParseNumber(_communicator.SendCommand("MG Status"));
            }
            catch (SonoLabMotionException ex) when (ex.MotionCommError == CommError.CommandError)
            {
                return MotionStatus.Uninitialized; // no Galil code on the board
            }
        }

        protected virtual bool IsHomingRoutineRunning()
        {
            return ParseNumber(Send("MG _XQ0")) >= 0;
        }

        public virtual List<AxisState> GetAxisStates()
        {
            try
            {
                return MotionCommunicator.ParseValues(Send("TS")).Select(v => (AxisState)(int)v).Take(NumberOfAxes).ToList();
            }
            catch (FormatException)
            {
                return Enumerable.Repeat(AxisState.ParseError, NumberOfAxes).ToList();
            }
        }

        public string QueryControllerState()
        {
            var record = UpdateStatus();
            var sb = new StringBuilder();
            sb.AppendLine($"Connected: {Connected}, homed: {_instrumentStatus.IsHomeEstablished}, dithering: {_instrumentStatus.Dithering}, last move: {LastMoveResult}");
            sb.AppendLine($"Position (mm): {_instrumentStatus.Position}");
            sb.AppendLine($"Encoder position (mm): {_instrumentStatus.EncoderPosition}");
            sb.AppendLine($"Velocities: {string.Join(", ", record.GetVelocities())}");
            sb.AppendLine($"Stop codes: {string.Join(", ", record.GetStopCodes())}");
            sb.AppendLine($"Axis status: {string.Join(", ", record.GetAxisStates())}");
            sb.Append($"Limits: {string.Join(", ", _instrumentStatus.LimitStates)}");
            return sb.ToString();
        }

        public ICoordinate ReadPositions(double xTargetToEmulate = double.MinValue, bool directRead = false)
        {
            if (directRead || _statusThread == null) UpdateStatus();
            return _instrumentStatus.Position;
        }

        public bool IsInMotion()
        {
            if (!Connected) return false;
            UpdateStatus();
            return _homingInProgress || _instrumentStatus.InAtomicMotion;
        }

        public virtual int GetInputs()
        {
            return (int)ParseNumber(Send("MG _TI1"));
        }

        public virtual string GetFirmwareVersion()
        {
            return Send("\u0012\u0016"); // ^R^V: firmware revision
        }

        public virtual string GetSerialNumber()
        {
            return ParseNumber(Send("MG _BN")).ToString(CultureInfo.InvariantCulture);
        }

        public void LoadFirmware(string filename)
        {
            lock (_commLock)
            {
                _communicator.GProgramDownloadFile(filename);
            }
            Send("BP");
        }

        public string GetEncoderUseStatistics()
        {
            return "Encoder uses: " + string.Join(", ", _encoderUses.Select((n, axis) => $"{AxisLetter(axis)}={n}"));
        }

        public void SetEncodersInstalled(List<double> installed, bool updateConfiguration = true)
        {
            _encodersInstalled = installed;
            if (updateConfiguration) InstrumentConfiguration.Motion_EncoderInstalled = installed;
        }

        public void ClearControllerStatus()
        {
            LastMoveResult = MoveResult.None;
            _instrumentStatus.MotionFault = false;
            _instrumentStatus.DitherFault = false;
            _instrumentStatus.MotionManuallyStopped = false;
            _instrumentStatus.CriticalMotionError = string.Empty;
        }

        public string SendWithoutVerify(string message)
        {
            try
            {
                return Send(message);
            }
            catch (SonoLabMotionException ex)
            {
                return "? " + ex.Message;
            }
        }

        public string ReadGMessage()
        {
            lock (_commLock)
            {
                return _communicator.GMessage();
            }
        }

        public bool RetryUnless_RetryWillAlwaysFail(Exception ex)
        {
            if (LastMoveResult == MoveResult.MoveStoppedManually) return false;
            if (ex.Data[nameof(TC0ResultCode)] is TC0ResultCode code) return !code.RetryWillFail();
            if (ex is SonoLabMotionException motionException)
            {
                switch (motionException.MotionControllerError)
                {
                    case MotionErrorType.FailedToConnect:
                    case MotionErrorType.TargetBeyondSoftLimit:
                    case MotionErrorType.UserTerminated:
                    case MotionErrorType.LightCurtainBreach:
                    case MotionErrorType.DoorOrCoverOpened:
                        return false;
                }
            }
            return true;
        }

        #endregion Status

        #region Positions and limits

        public ICoordinate CenterPosition { get; set; }

        public int HomeOffset { get; set; }

        public ICoordinate RFIDScanPosition { get; set; }

        public virtual ICoordinate GetNetRFIDScanPosition()
        {
            return RFIDScanPosition?.Copy();
        }

        private bool _softLimitsOn = true;
        public bool SoftLimitsOn
        {
            get => _softLimitsOn;
            set
            {
                _softLimitsOn = value;
                if (Connected) SetSoftLimits();
            }
        }

        public List<double> ReverseSoftLimits { get; set; }

        public List<double> ForwardSoftLimits { get; set; }

        public void SetSoftLimits()
        {
            if (SoftLimitsOn)
            {
                Send("FL " + ToBoardValues(ForwardSoftLimits));
                Send("BL " + ToBoardValues(ReverseSoftLimits));
            }
            else
            {
                Send("FL " + string.Join(",", Enumerable.Repeat(int.MaxValue, NumberOfAxes)));
                Send("BL " + string.Join(",", Enumerable.Repeat(-int.MaxValue, NumberOfAxes)));
            }
        }

        public bool IsTargetInLimits(ICoordinate targets, ref string msg, bool threeAxisMove = false, bool logWarning = false)
        {
            if (!SoftLimitsOn) return true;
            int axes = Math.Min(targets.Length, threeAxisMove ? 3 : NumberOfAxes);
            for (int axis = 0; axis < axes; axis++)
            {
                if (targets[axis] > ForwardSoftLimits[axis] + LIMIT_TOLERANCE_MM || targets[axis] < ReverseSoftLimits[axis] - LIMIT_TOLERANCE_MM)
                {
                    msg = $"Target {targets[axis]:F2} mm of axis {AxisLetter(axis)} is beyond its soft limits ({ReverseSoftLimits[axis]:F2} to {ForwardSoftLimits[axis]:F2} mm)";
                    if (logWarning) _logger.Warn(msg);
                    return false;
                }
            }
            return true;
        }

        #endregion Positions and limits

        #region Motion

        public MoveResult LastMoveResult { get; set; } = MoveResult.None;

        public void EstablishHome()
        {
            _logger.Info($"Establishing home with {InstrumentConfiguration.Motion_HomeRoutineName}");
            PrepareMove();
            _homingInProgress = true;
            _lastMove = EstablishHome;
            BeginHoming();
        }

        public void MoveAbsolute(ICoordinate coordinate, bool threeAxisMove = false, bool IgnoreDEncoderCheck = false, bool checkCoordinates = true)
        {
            int axes = Math.Min(coordinate.Length, threeAxisMove ? 3 : NumberOfAxes);
            StartMove(Enumerable.Range(0, NumberOfAxes).Select(axis => axis < axes ? coordinate[axis] : (double?)null).ToArray(), null, checkCoordinates);
            _lastMove = () => MoveAbsolute(coordinate, threeAxisMove, IgnoreDEncoderCheck, checkCoordinates);
        }

        public void MoveRelative(ICoordinate coordinate, bool threeAxisMove, bool IgnoreDEncoderCheck = false, bool checkCoordinates = true)
        {
            ICoordinate position = ReadPositions(directRead: true);
            int axes = Math.Min(coordinate.Length, threeAxisMove ? 3 : NumberOfAxes);
            StartMove(Enumerable.Range(0, NumberOfAxes).Select(axis => axis < axes && coordinate[axis] != 0 ? position[axis] + coordinate[axis] : (double?)null).ToArray(), null, checkCoordinates);
            _lastMove = () => MoveRelative(coordinate, threeAxisMove, IgnoreDEncoderCheck, checkCoordinates);
        }

        public void MoveSingleAxisRelative(Axis axis, double distance, double speed)
        {
            int index = (int)axis;
            ICoordinate position = ReadPositions(directRead: true);
            var targets = new double?[NumberOfAxes];
            var speeds = new double?[NumberOfAxes];
            targets[index] = position[index] + distance;
            speeds[index] = speed;
            StartMove(targets, speeds, true);
            _lastMove = () => MoveSingleAxisRelative(axis, distance, speed);
        }

        public void SingleAxisAbsoluteMove(Axis axis, double target, bool checkCoordinates = true)
        {
            var targets = new double?[NumberOfAxes];
            targets[(int)axis] = target;
            StartMove(targets, null, checkCoordinates);
            _lastMove = () => SingleAxisAbsoluteMove(axis, target, checkCoordinates);
        }

        public void MoveTo(InstrumentLocation location)
        {
            ICoordinate target;
            switch (location)
            {
                case InstrumentLocation.Load: target = InstrumentConfiguration.Motion_LoadPosition; break;
                case InstrumentLocation.Service: target = InstrumentConfiguration.Motion_ServicePosition; break;
                case InstrumentLocation.Center: target = CenterPosition; break;
                case InstrumentLocation.RFIDScan: target = GetNetRFIDScanPosition(); break;
                case InstrumentLocation.WaterAdjust: target = InstrumentConfiguration.Motion_WaterAdjust; break;
                default: throw new SonoLabUnsupportedInstrumentLocationException(location);
            }
            _logger.Info($"Motion MoveTo {location} {target}");
            MoveAbsolute(target, InstrumentConfiguration.Motion_ThreeAxisMove);
        }

        public void RepeatMove()
        {
            if (_lastMove == null) throw new SonoLabMotionException("There is no move to repeat", MotionErrorType.CommandFailure);
            _lastMove();
        }

        private void StartMove(double?[] targets, double?[] speeds, bool checkCoordinates)
        {
            if (!_instrumentStatus.IsHomeEstablished && !_homingInProgress)
            {
                _logger.Warn("Moving before home has been established");
            }
            if (checkCoordinates)
            {
                string msg = string.Empty;
                ICoordinate position = _instrumentStatus.Position ?? Coordinate.CreateCoordinateOfLength(NumberOfAxes);
                var full = new Coordinate(targets.Select((t, axis) => t ?? (axis < position.Length ? position[axis] : 0)));
                if (!IsTargetInLimits(full, ref msg, false, true))
                {
                    LastMoveResult = MoveResult.MoveNotStarted;
                    throw new SonoLabMotionException(msg, MotionErrorType.TargetBeyondSoftLimit);
                }
            }
            PrepareMove();
            _pendingAxes = targets.Select(t => t.HasValue).ToArray();
            _speedChangedForMove = speeds != null;
            for (int axis = 0; axis < targets.Length && axis < _encoderUses.Length; axis++)
            {
                if (targets[axis].HasValue && axis < _encodersInstalled.Count && _encodersInstalled[axis] == 1.0) _encoderUses[axis]++;
            }
            _motionLogger.Info($"Move to {string.Join(",", targets.Select(t => t?.ToString("F3", CultureInfo.InvariantCulture) ?? "-"))}");
            BeginMove(targets, speeds);
        }

        private void PrepareMove()
        {
            if (_encoderUses.Length != NumberOfAxes) _encoderUses = new int[NumberOfAxes];
            _manualStop = false;
            _instrumentStatus.MotionManuallyStopped = false;
            LastMoveResult = MoveResult.MoveInProgress;
        }

        /// <summary>
        /// Starts a move of the axes that have a target (mm), at the given speeds (mm/s) where given.
        /// </summary>
        protected virtual void BeginMove(double?[] targets, double?[] speeds)
        {
            if (speeds != null)
            {
                Send("SP " + string.Join(",", speeds.Select((s, axis) => s.HasValue ? ToBoardValue(s.Value, axis) : string.Empty)).TrimEnd(','));
            }
            Send("PA " + string.Join(",", targets.Select((t, axis) => t.HasValue ? ToBoardValue(t.Value, axis) : string.Empty)).TrimEnd(','));
            Send("BG " + string.Concat(targets.Select((t, axis) => t.HasValue ? AxisLetter(axis).ToString() : string.Empty)));
        }

        protected virtual void BeginHoming()
        {
            Send($"XQ {InstrumentConfiguration.Motion_HomeRoutineName},0");
        }

        public void StopMotion(bool manualStop = false)
        {
            _logger.Info($"Stopping motion, manual={manualStop}");
            _manualStop = manualStop;
            if (manualStop)
            {
                _instrumentStatus.MotionManuallyStopped = true;
            }
            StopAxes(string.Empty);
        }

        public void StopMotor(int motor)
        {
            StopAxes(AxisLetter(motor).ToString());
        }

        /// <summary>
        /// Stops the given axes (all axes and routines when empty).
        /// </summary>
        protected virtual void StopAxes(string axes)
        {
            Send(axes.Length == 0 ? "ST" : "ST " + axes);
        }

        public void WaitTillNotMoving(Action stopHandler = null, bool longTimeout = false)
        {
            int timeout = longTimeout || _homingInProgress ? LONG_MOVE_TIMEOUT_MS : MOVE_TIMEOUT_MS;
            DateTime deadline = DateTime.Now.AddMilliseconds(timeout);
            MotionCommunicator.GDataRecord2103 record;
            while (true)
            {
                record = UpdateStatus();
                List<DataRecordAxisStatus> states = record.GetAxisStates();
                bool moving = _pendingAxes.Where((pending, axis) => pending && axis < states.Count && states[axis].HasFlag(DataRecordAxisStatus.MoveInProgress)).Any();
                if (!moving && !(_homingInProgress && IsHomingRoutineRunning())) break;
                if (DateTime.Now > deadline)
                {
                    LastMoveResult = MoveResult.MoveTimeout;
                    throw new SonoLabMotionException($"Motion did not complete within {timeout / 1000} s", MotionErrorType.WaitForMotionToCompleteTimeout);
                }
                Thread.Sleep(WAIT_POLL_MS);
            }
            EvaluateMove(record);
        }

        private void EvaluateMove(MotionCommunicator.GDataRecord2103 record)
        {
            bool homing = _homingInProgress;
            bool[] axes = homing ? Enumerable.Repeat(true, NumberOfAxes).ToArray() : _pendingAxes;
            _homingInProgress = false;
            _pendingAxes = new bool[0];
            if (LastMoveResult != MoveResult.MoveInProgress) return;

            if (_speedChangedForMove)
            {
                _speedChangedForMove = false;
                SetSpeeds(_speeds);
            }
            List<StopCode> stopCodes = record.GetStopCodes().Where((c, axis) => axis < axes.Length && axes[axis]).ToList();
            if (_manualStop)
            {
                LastMoveResult = MoveResult.MoveStoppedManually;
            }
            else if (stopCodes.Contains(StopCode.StopCommandIssued) || stopCodes.Contains(StopCode.AbortCommandIssued))
            {
                if (_instrumentStatus.LightCurtainCrossed)
                {
                    LastMoveResult = MoveResult.LightCurtainBreachStoppedMove;
                    throw new SonoLabMotionException("Motion stopped by a light curtain breach", MotionErrorType.LightCurtainBreach);
                }
                if (_instrumentStatus.DoorOrCoverOpen)
                {
                    LastMoveResult = MoveResult.CoverOrDoorOpenedStoppedMove;
                    throw new SonoLabMotionException("Motion stopped because the door or cover opened", MotionErrorType.DoorOrCoverOpened);
                }
                LastMoveResult = MoveResult.ActivityAborted;
                throw new SonoLabMotionException("Motion was stopped", MotionErrorType.UserTerminated);
            }
            else if (homing)
            {
                if (!_instrumentStatus.IsHomeEstablished)
                {
                    LastMoveResult = MoveResult.OtherMoveFailure;
                    throw new SonoLabMotionException($"{InstrumentConfiguration.Motion_HomeRoutineName} ended without establishing home", MotionErrorType.FailedToHome);
                }
                LastMoveResult = MoveResult.MoveSucceeded;
            }
            else if (stopCodes.Contains(StopCode.StoppedByForwardLimit) || stopCodes.Contains(StopCode.StoppedByReverseLimit))
            {
                LastMoveResult = MoveResult.MoveStoppedByLimit;
                throw new SonoLabMotionException("Move stopped by a limit: " + string.Join(", ", stopCodes), MotionErrorType.TargetBeyondSoftLimit);
            }
            else if (stopCodes.All(c => c == StopCode.AtTarget))
            {
                LastMoveResult = MoveResult.MoveSucceeded;
            }
            else
            {
                LastMoveResult = MoveResult.OtherMoveFailure;
                _instrumentStatus.MotionFault = true;
                throw new SonoLabMotionException("Move failed: " + string.Join(", ", stopCodes), MotionErrorType.MotionFault);
            }
            _motionLogger.Info($"Move ended: {LastMoveResult}, position {_instrumentStatus.Position}");
        }

        public void SetSpeeds(List<double> speeds)
        {
            _speeds = speeds;
            Send("SP " + ToBoardValues(speeds));
        }

        public void RestoreDefaultSpeeds()
        {
            SetSpeeds(InstrumentConfiguration.Motion_MovementSpeeds);
        }

        public void SetAccelerations(List<double> accelerations)
        {
            Send("AC " + ToBoardValues(accelerations));
        }

        public virtual List<int> GetAmplifierGains()
        {
            return MotionCommunicator.ParseValues(Send("AG " + string.Join(",", Enumerable.Repeat("?", NumberOfAxes)))).Select(g => (int)g).ToList();
        }

        public virtual void SetAmplifierGains(List<int> gains)
        {
            Send("AG " + string.Join(",", gains));
        }

        #endregion Motion

        #region Dither

        protected float[] _ditherParameters = new float[5];

        public void SetDitherParameters(float aRadius, float bRadius, float cRadius, float speed, uint delay = 0)
        {
            _ditherParameters = new[] { aRadius, bRadius, cRadius, speed, delay };
            List<double> steps = InstrumentConfiguration.Motion_MicrostepsPerMM;
            double speedSteps = speed * steps[aRadius > 0 ? 0 : 1];
            Send(string.Format(CultureInfo.InvariantCulture, "DitA={0:F0};DitB={1:F0};DitC={2:F0};DitSpd={3:F0};DitDly={4}",
                aRadius * steps[0], bRadius * steps[1], steps.Count > 2 ? cRadius * steps[2] : 0, speedSteps, delay));
        }

        public void StartDither()
        {
            UpdateStatus();
            if (_instrumentStatus.Dithering) return;
            _logger.Info($"Start dither {string.Join(",", _ditherParameters)}");
            BeginDither();
            UpdateStatus();
        }

        public void StopDither()
        {
            EndDither();
        }

        protected virtual void BeginDither()
        {
            Send($"DitStop=0;XQ {InstrumentConfiguration.Motion_DitherRoutineName},1");
        }

        protected virtual void EndDither()
        {
            Send("DitStop=1");
        }

        public void WaitTilNotDithering(Action stopHandler = null)
        {
            DateTime deadline = DateTime.Now.AddMilliseconds(DITHER_STOP_TIMEOUT_MS);
            while (true)
            {
                UpdateStatus();
                if (!_instrumentStatus.Dithering) return;
                if (DateTime.Now > deadline)
                {
                    _instrumentStatus.DitherFault = true;
                    throw new SonoLabMotionException($"Dithering did not stop within {DITHER_STOP_TIMEOUT_MS / 1000} s", MotionErrorType.MotionFault);
                }
                Thread.Sleep(WAIT_POLL_MS);
            }
        }

        public void ResetDitherFailure()
        {
            _instrumentStatus.DitherFault = false;
        }

        #endregion Dither

        #region Helpers

        protected string Send(string command)
        {
            lock (_commLock)
            {
                return _communicator.SendCommand(command);
            }
        }

        protected static char AxisLetter(int axis) => AXIS_LETTERS[axis];

        private static string ToBoardValue(double mm, int axis)
        {
            double value = mm * InstrumentConfiguration.Motion_MicrostepsPerMM[axis];
            return Math.Round(Math.Max(-int.MaxValue, Math.Min(int.MaxValue, value))).ToString(CultureInfo.InvariantCulture);
        }

        private static string ToBoardValues(List<double> values)
        {
            return string.Join(",", values.Take(NumberOfAxes).Select((v, axis) => ToBoardValue(v, axis)));
        }

        private static double ParseNumber(string reply)
        {
            return double.Parse(reply.Trim(), CultureInfo.InvariantCulture);
        }

        #endregion Helpers
    }
}
