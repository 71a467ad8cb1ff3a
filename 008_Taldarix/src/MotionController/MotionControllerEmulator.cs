/*
 * The motion controller with an emulated board (selected by Taldarix_EmulateMotionController): each axis moves
 * from its position towards its target at its speed as time passes, homing runs the axes to 0 and establishes
 * home, dithering turns on and off, and the status is read from this state as the real controller reads the board.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Taldarix.Common;
using Taldarix.Common.Interfaces;

namespace Taldarix.MotionController
{
    public class MotionControllerEmulator : MotionController
    {
        private readonly object _stateLock = new object();
        private double[] _positions;
        private double[] _targets;
        private double[] _axisSpeeds;
        private StopCode[] _stopCodes;
        private DateTime _lastAdvance = DateTime.Now;
        private bool _homing;
        private bool _homed;
        private bool _dithering;
        private List<int> _gains;

        public MotionControllerEmulator(IMotionCommunicator communicator, IInstrumentStatus instrumentStatus)
            : base(communicator, instrumentStatus)
        {
            _positions = new double[NumberOfAxes];
            _targets = new double[NumberOfAxes];
            _axisSpeeds = new double[NumberOfAxes];
            _stopCodes = Enumerable.Repeat(StopCode.AtTarget, NumberOfAxes).ToArray();
            _homed = InstrumentConfiguration.Taldarix_EmulationStartupHomed;
            _gains = InstrumentConfiguration.Motion_AxisGains.Select(g => (int)g).ToList();
        }

        /// <summary>
        /// Moves each moving axis on by the time passed since the last call.
        /// </summary>
        private void Advance()
        {
            DateTime now = DateTime.Now;
            double seconds = (now - _lastAdvance).TotalSeconds;
            _lastAdvance = now;
            for (int axis = 0; axis < _positions.Length; axis++)
            {
                if (_stopCodes[axis] != StopCode.MotorRunning) continue;
                double remaining = _targets[axis] - _positions[axis];
                double step = _axisSpeeds[axis] * seconds;
                if (Math.Abs(remaining) <= step)
                {
                    _positions[axis] = _targets[axis];
                    _stopCodes[axis] = _homing ? StopCode.HomedOrIndexFound : StopCode.AtTarget;
                }
                else
                {
                    _positions[axis] += Math.Sign(remaining) * step;
                }
            }
            if (_homing && _stopCodes.All(c => c != StopCode.MotorRunning))
            {
                _homing = false;
                _homed = _stopCodes.All(c => c == StopCode.HomedOrIndexFound);
                _stopCodes = _stopCodes.Select(c => c == StopCode.HomedOrIndexFound ? StopCode.AtTarget : c).ToArray();
            }
        }

        protected override MotionCommunicator.GDataRecord2103 ReadRecord()
        {
            var record = new MotionCommunicator.GDataRecord2103();
            const byte switches = (byte)(DataRecordAxisSwitchStates.HomeInputInactive | DataRecordAxisSwitchStates.ReverseLimitInactive | DataRecordAxisSwitchStates.ForwardLimitInactive);
            lock (_stateLock)
            {
                Advance();
                for (int axis = 0; axis < _positions.Length; axis++)
                {
                    double steps = _positions[axis] * InstrumentConfiguration.Motion_MicrostepsPerMM[axis];
                    bool moving = _stopCodes[axis] == StopCode.MotorRunning;
                    record.SetAxis(axis, (ushort)(moving ? DataRecordAxisStatus.MoveInProgress : 0), switches, (byte)_stopCodes[axis], (int)Math.Round(steps),
                                   (int)Math.Round(steps / InstrumentConfiguration.Motion_MicrostepsPerEncoderCounts[axis]),
                                   moving ? (int)(_axisSpeeds[axis] * InstrumentConfiguration.Motion_MicrostepsPerMM[axis] * 64) : 0);
                }
            }
            return record;
        }

        protected override MotionStatus ReadProgramStatus()
        {
            lock (_stateLock)
            {
                Advance();
                return (_homed ? MotionStatus.Homed : 0)
                     | (_homing || _stopCodes.Contains(StopCode.MotorRunning) ? MotionStatus.Moving : 0)
                     | (_dithering ? MotionStatus.Dithering : 0);
            }
        }

        protected override bool IsHomingRoutineRunning()
        {
            lock (_stateLock)
            {
                Advance();
                return _homing;
            }
        }

        protected override void BeginMove(double?[] targets, double?[] speeds)
        {
            lock (_stateLock)
            {
                Advance();
                for (int axis = 0; axis < targets.Length; axis++)
                {
                    if (!targets[axis].HasValue) continue;
                    _targets[axis] = targets[axis].Value;
                    _axisSpeeds[axis] = speeds?[axis] ?? _speeds[axis];
                    _stopCodes[axis] = StopCode.MotorRunning;
                }
            }
        }

        protected override void BeginHoming()
        {
            lock (_stateLock)
            {
                Advance();
                _homed = false;
                _homing = true;
                for (int axis = 0; axis < _positions.Length; axis++)
                {
                    _targets[axis] = 0;
                    _axisSpeeds[axis] = _speeds[axis];
                    _stopCodes[axis] = StopCode.MotorRunning;
                }
            }
        }

        protected override void StopAxes(string axes)
        {
            lock (_stateLock)
            {
                Advance();
                for (int axis = 0; axis < _positions.Length; axis++)
                {
                    if ((axes.Length == 0 || axes.Contains(AxisLetter(axis))) && _stopCodes[axis] == StopCode.MotorRunning)
                    {
                        _stopCodes[axis] = StopCode.StopCommandIssued;
                    }
                }
                if (axes.Length == 0)
                {
                    _homing = false;
                    _dithering = false;
                }
            }
        }

        protected override void BeginDither()
        {
            lock (_stateLock) _dithering = true;
        }

        protected override void EndDither()
        {
            lock (_stateLock) _dithering = false;
        }

        public override List<AxisState> GetAxisStates()
        {
            lock (_stateLock)
            {
                Advance();
                return _stopCodes.Select(c => AxisState.ReverseLimitInactive | AxisState.ForwardLimitInactive | (c == StopCode.MotorRunning ? AxisState.InMotion : 0)).ToList();
            }
        }

        public override int GetInputs() => 0;

        public override string GetFirmwareVersion() => "Emulated";

        public override string GetSerialNumber() => "0";

        public override List<int> GetAmplifierGains() => new List<int>(_gains);

        public override void SetAmplifierGains(List<int> gains) => _gains = new List<int>(gains);

        public override ICoordinate GetNetRFIDScanPosition()
        {
            return InstrumentConfiguration.Motion_EmulatedRFIDScanPosition?.Copy() ?? base.GetNetRFIDScanPosition();
        }
    }
}
