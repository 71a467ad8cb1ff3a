/*
 * Null-object IMotionController that holds no state. Only a few members answer: LastMoveResult
 * reads as None, IsInMotion is false, DropConnectionAndReconnect returns true, and the stop and
 * wait methods return at once. Every other member throws NotImplementedException, including the
 * getters and setters of all remaining properties and the LastMoveResult setter. Code using this
 * controller can therefore query for motion and ask it to stop or wait, but any connect, move,
 * read or configuration call fails.
 */
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

namespace Taldarix.MotionController
{
    public class MotionControllerNull : IMotionController
    {
        /// <summary>
        /// Reading Connected throws, so a caller that tests it before acting gets an exception
        /// rather than false.
        /// </summary>
        public bool Connected { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public DateTime LastStatusUpdateTimestamp { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public ICoordinate CenterPosition { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public int HomeOffset { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public ICoordinate RFIDScanPosition { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public bool SoftLimitsOn { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public List<double> ReverseSoftLimits { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public List<double> ForwardSoftLimits { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        /// <summary>
        /// The getter always reports None, but assigning a result throws.
        /// </summary>
        public MoveResult LastMoveResult { get => MoveResult.None; set => throw new NotImplementedException(); }

        public bool WaitingForMoveComplete => throw new NotImplementedException();

        public void ClearControllerStatus() => throw new NotImplementedException();

        /// <summary>
        /// Connect and Init both throw, so no setup step precedes the members that do work; those
        /// work on a fresh instance.
        /// </summary>
        public void Connect(CancellationToken token = default) => throw new NotImplementedException();

        public void Disconnect(bool ignoreConnectionStatus = false) => throw new NotImplementedException();

        public void EstablishHome() => throw new NotImplementedException();

        public List<int> GetAmplifierGains() => throw new NotImplementedException();

        public List<AxisState> GetAxisStates() => throw new NotImplementedException();

        public string GetEncoderUseStatistics() => throw new NotImplementedException();

        public string GetSerialNumber() => throw new NotImplementedException();

        public string GetFirmwareVersion() => throw new NotImplementedException();

        public void LoadFirmware(string filename) => throw new NotImplementedException();

        public int GetInputs() => throw new NotImplementedException();

        public ICoordinate GetNetRFIDScanPosition() => throw new NotImplementedException();

        public void Init(ICenterPositionProvider centerPosProvider = null, bool ignore = false, CancellationToken token = default) => throw new NotImplementedException();

        /// <summary>
        /// Returning false agrees with the wait methods returning at once, so a loop polling for
        /// motion to end exits on its first check.
        /// </summary>
        public bool IsInMotion() => false;

        /// <summary>
        /// Every move request throws, so motion can be stopped and waited on but never started.
        /// </summary>
        public void MoveAbsolute(ICoordinate coordinate, bool threeAxisMove = false, bool IgnoreDEncoderCheck = false, bool checkCoordinates = true) => throw new NotImplementedException();

        public void MoveRelative(ICoordinate coordinate, bool threeAxisMove, bool IgnoreDEncoderCheck = false, bool checkCoordinates = true) => throw new NotImplementedException();

        public void MoveSingleAxisRelative(Axis axis, double distance, double speed) => throw new NotImplementedException();

        public void MoveTo(InstrumentLocation location) => throw new NotImplementedException();

        public string QueryControllerState() => throw new NotImplementedException();

        public string ReadGMessage() => throw new NotImplementedException();

        /// <summary>
        /// Position reads throw whatever the target or directRead arguments are.
        /// </summary>
        public ICoordinate ReadPositions(double xTargetToEmulate = Double.MinValue, bool directRead = false) => throw new NotImplementedException();

        /// <summary>
        /// Reconnect throws, unlike DropConnectionAndReconnect below, which reports success.
        /// </summary>
        public void Reconnect() => throw new NotImplementedException();

        public void RepeatMove() => throw new NotImplementedException();

        public void ResetDitherFailure() => throw new NotImplementedException();

        public void RestoreDefaultSpeeds() => throw new NotImplementedException();

        public bool RetryUnless_RetryWillAlwaysFail(Exception ex) => throw new NotImplementedException();

        public string SendWithoutVerify(string message) => throw new NotImplementedException();

        public void SetAccelerations(List<double> accelerations) => throw new NotImplementedException();

        public void SetAmplifierGains(List<int> gains) => throw new NotImplementedException();

        /// <summary>
        /// Dither parameters and StartDither both throw, whereas StopDither below does nothing, so
        /// dithering can be stopped but not configured or started.
        /// </summary>
        public void SetDitherParameters(float aRadius, float bRadius, float cRadius, float speed, uint delay = 0) => throw new NotImplementedException();

        /// <summary>
        /// This overload and the one taking updateConfiguration both throw.
        /// </summary>
        public void SetEncodersInstalled(List<double> installed) => throw new NotImplementedException();

        public void SetSoftLimits() => throw new NotImplementedException();

        public bool IsTargetInLimits(ICoordinate targets, ref string msg, bool threeAxisMove = false, bool logWarning = false) => throw new NotImplementedException();

        public void SetSpeeds(List<double> speeds) => throw new NotImplementedException();

        public void SingleAxisAbsoluteMove(Axis axis, double target, bool checkCoordinates = true) => throw new NotImplementedException();

        public void StartDither() => throw new NotImplementedException();

        public void StartStatusUpdates() => throw new NotImplementedException();

        /// <summary>
        /// Returns without effect, so stop paths in callers run through without an exception.
        /// </summary>
        public void StopDither()
        {
            //no-op
        }

        /// <summary>
        /// The motor number is not checked, so any value, including an invalid one, is accepted.
        /// </summary>
        public void StopMotor(int motor)
        {
            // no-op
        }

        /// <summary>
        /// manualStop has no effect.
        /// </summary>
        public void StopMotion(bool manualStop=false)
        {
            // no-op
        }

        /// <summary>
        /// StartStatusUpdates and StopStatusUpdates both throw, so status polling cannot be turned
        /// on or off.
        /// </summary>
        public void StopStatusUpdates() => throw new NotImplementedException();

        /// <summary>
        /// stopHandler is never called and longTimeout is ignored; the method returns immediately,
        /// consistent with IsInMotion being false.
        /// </summary>
        public void WaitTillNotMoving(Action stopHandler = null, bool longTimeout = false)
        {
            // no-op
        }

        /// <summary>
        /// Returns immediately without calling stopHandler.
        /// </summary>
        public void WaitTilNotDithering(Action stopHandler = null)
        {
            // no-op
        }

        public void SetEncodersInstalled(List<double> installed, bool updateConfiguration = true) => throw new NotImplementedException();

        public void AssignIP(string newIP) => throw new NotImplementedException();

        public void BurnParameters() => throw new NotImplementedException();

        /// <summary>
        /// ResetController throws whatever dontReconnectIfTimeOut holds.
        /// </summary>
        public void ResetController(bool dontReconnectIfTimeOut = false) => throw new NotImplementedException();
        /// <summary>
        /// Reports success without opening or closing any connection, so a retry loop that calls
        /// this stops after one attempt.
        /// </summary>
        public bool DropConnectionAndReconnect() {
            return true;
        }
    }
}
