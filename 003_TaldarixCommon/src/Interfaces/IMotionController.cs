using System;
using System.Collections.Generic;
using System.Threading;

namespace Taldarix.Common.Interfaces
{
    public interface IMotionController
    {
        void Init(
            ICenterPositionProvider centerPosProvider = null, 
            bool skipInitialization = false,
            CancellationToken token = default(CancellationToken));

        void Connect(CancellationToken token = default(CancellationToken));
        void Disconnect(bool ignoreConnectionStatus = false);
        void Reconnect();

        void StartStatusUpdates();
        void StopStatusUpdates();

        bool Connected { get; set; }

        /// <summary>
        /// This can be called so that the motion controller can reset the IP address
        /// that it communicates with during managed controller operations.   MC2000
        /// is supposed to allow you to set the IP address during normal communcations
        /// using dynamic IP addresses, but we found that this feature doesn't work.
        /// </summary>
        /// <param name="newIP"></param>
        void AssignIP(string newIP);

        /// <summary>
        /// This will burn in the parameter changes that are applied normally (see RestoreDefaultValues)
        /// to the EEPROM so these changes will survive a motion controller power cycle.
        /// </summary>
        void BurnParameters();

        /// <summary>
        /// Parameter passed through to the motion communicator
        /// </summary>
        /// <param name="dontReconnectIfTimeOut">If true, only one attempt is made to send this message,
        /// and there are no retries if sending fails.</param>
        void ResetController(bool dontReconnectIfTimeOut = false);
        DateTime LastStatusUpdateTimestamp { get; set; }
        #region Housekeeping 
        List<AxisState> GetAxisStates();
        string GetFirmwareVersion();
        void LoadFirmware(string filename);
        string GetEncoderUseStatistics();
        string GetSerialNumber();
        #endregion Housekeeping

        #region Motion

        #region Home

        ICoordinate CenterPosition { get; set; }
        int HomeOffset { get; set; }
        ICoordinate RFIDScanPosition { get; set; }
        ICoordinate GetNetRFIDScanPosition();

        #endregion Home


        /// <summary>
        /// Establish a software defined home by first running the motion controller into an X-axis limit switch.
        /// </summary>
        void EstablishHome();

        /// <summary>
        /// Move to absolute coordinates.
        /// </summary>
        /// <param name="coordinate">The coordinate that will be moved to</param>
        /// <param name="threeAxisMove">If true, x,y and z all move, usually used by route controller which calculates a single target position instead of one for each axis</param>
        /// <param name="IgnoreDEncoderCheck">Used to disable a sanity check that A & B match.   Always true if the motor for A & B aren't installed.  This should only be used in extreme circumstances to force a parked state where the cover is removable in the specified position.</param>
        void MoveAbsolute(ICoordinate coordinate, bool threeAxisMove = false, bool IgnoreDEncoderCheck = false, bool checkCoordinates=true);

        /// <summary>
        /// Move to relative coordinates.
        /// </summary>
        /// <param name="coordinate">The offset from the current position that will be applied to the current position to generate the new commanded position.</param>
        /// <param name="threeAxisMove">If true, x,y and z all move, usually used by route controller which calculates a single target position instead of one for each axis</param>
        /// <param name="IgnoreDEncoderCheck">Used to disable a sanity check that A & B match.   Always true if the motor for A & B aren't installed.  This should only be used in extreme circumstances to force a parked state where the cover is removable in the specified position.</param>
        void MoveRelative(ICoordinate coordinate, bool threeAxisMove, bool IgnoreDEncoderCheck = false, bool checkCoordinates = true);

        /// <summary>
        /// Move given Axis by the given distance
        /// </summary>
        /// <param name="axis">Axis being moved</param>
        /// <param name="distance">Distance value to move axis by</param>
        /// <param name="speed">Speed to move directional axis by</param>
        void MoveSingleAxisRelative(Axis axis, double distance, double speed);

        /// <summary>
        /// Commands the instrument to move along the directional axis (denoted by the axis selected)
        /// to the target position given.
        /// </summary>
        /// <param name="axis">Axis being commanded to new position ("target")</param>
        /// <param name="target">Position the given axis is being commanded to</param>
        void SingleAxisAbsoluteMove(Axis axis, double target, bool checkCoordinates = true);

        /// <summary>
        /// Move to predefined location defined by the InstrumentLocation enumeration.
        /// </summary>
        /// <param name="location">A enumeration value for a predefined location that will be moved to</param>
        void MoveTo(InstrumentLocation location);

        void RepeatMove();

        /// <summary>
        /// Stop any motion in progress
        /// </summary>
        /// <param name="manualStop">Was the stop command generated manually</param>
        void StopMotion(bool manualStop = false);

        /// <summary>
        /// Stops the given motor
        /// </summary>
        /// <param name="motor">The motor that will be stopped</param>
        void StopMotor(int motor);

        /// <summary>
        /// Update the motion speed that is used when pressing the 1-5 speed buttons.
        /// This changes the changed speed immediately.
        /// </summary>
        /// <param name="speeds">List of new speeds for axes x,y,z,a,b,c</param>
        void SetSpeeds(List<double> speeds);

        /// <summary>
        /// Sets the speeds to motion values, where 5 is on the UI, forces setting to 5 speed if not "firstMove" or
        /// "LongestMove"
        /// </summary>
        void RestoreDefaultSpeeds();

        /// <summary>
        /// Set the dither parameters.   This doesn't start or stop dithering
        /// </summary>
        /// <param name="aRadius">Radius A</param>
        /// <param name="bRadius">Radius B</param>
        /// <param name="cRadius">Radius C</param>
        /// <param name="speed">Speed</param>
        /// <param name="delay">Delay between each step</param>
        void SetDitherParameters(float aRadius, float bRadius, float cRadius, float speed, uint delay = 0);

        /// <summary>
        /// Starts dithering, command is ignored if already dithering/
        /// </summary>
        void StartDither();

        /// <summary>
        /// end dithering
        /// </summary>
        void StopDither();
        void ResetDitherFailure();

        /// <summary>
        /// Returns list of amplifier gains for each motor
        /// </summary>
        /// <returns>List of gains for each motor</returns>
        List<int> GetAmplifierGains();

        /// <summary>
        /// Set the amplifier gain for each motor
        /// </summary>
        /// <param name="gains">List of all the motors and their respective gain</param>
        void SetAmplifierGains(List<int> gains);

        void ClearControllerStatus();

        bool SoftLimitsOn { get; set; }

        /// <summary>
        ///  Use the controller's software coordinates to be able to adjust the holder positions.
        /// </summary>
        void SetSoftLimits();

        List<double> ReverseSoftLimits { get; set; }
        List<double> ForwardSoftLimits { get; set; }

        /// <summary>
        /// Checks to see if the target position is within the defined soft limits.
        /// Errs on the side of caution going outside the limits by a small about, because we are also comparing against the values used for
        /// updating the soft limits when the carrier is adjusted.
        /// </summary>
        /// <returns>true if the target is within soft limits</returns>
        /// <param name="targets">Following sent to SoftLimitsOn:
        ///  Soft limits - Limits the motion to a house safe spot, kind of a virtual house, to allow limited working inside
        ///   the instrument when it isn't safe to run the complete range of motion.   When resuming a method this will force motion back to
        ///   the nearest legal position.   This checks quickly to see if any axes require a reset to the laws window, otherwise it moves all
        ///   axes.  Once the axes are moved to the law window, SoftLimitsOn is check again to determine if motion is still 'Save'
        ///   because the motion controller is where the defined laws window is kept and the new laws window applied.   As soon as an
        ///   axis moves to the new laws window it is no longer in a safe place because the soft limits don't keep the normal limit switch
        ///   band.</param>
        bool IsTargetInLimits(ICoordinate targets, ref string msg, bool threeAxisMove = false, bool logWarning = false);

        /// <summary>
        /// Check data that reports if the last move was cancelled because of a sanity check that either prevented a crash, or returned a bad home
        /// if the move specified to repeat home positions on a failed move
        /// </summary>
        MoveResult LastMoveResult { get; set; }

        /// <summary>
        /// Waits until the instrument stops moving.
        /// </summary>
        /// <param name="longTimeout">True if the timeout during initialization is required, false normally</param>
        void WaitTillNotMoving(Action stopHandler = null, bool longTimeout = false);
        void WaitTilNotDithering(Action stopHandler = null);
        #endregion Motion

        /// <summary>
        /// Sends a command without throwing exceptions - returns the result.  If throwing exceptions/Error logging is desired, use SendCommand
        /// </summary>
        /// <param name="message">command to send</param>
        string SendWithoutVerify(string message);
        string QueryControllerState();
        string ReadGMessage();

        // Reads motion inputs
        // This exists so that client code can borrow the motion control logging mechanism in the
        // Motion comm to log to the motion control log and generate loggings such as undefined
        // messages that are not related to the motion controls.
        int GetInputs();

        // Pass in xTargetToEmulate to force the x target for the emulator
        ICoordinate ReadPositions(double xTargetToEmulate = double.MinValue, bool directRead = false);

        /// <summary>
        /// Updates the acceleration on the motion controller with the values in the configuration manager.   The accelerations array, if passed in, has to
        /// contain 6 values for each of the X,Y,Z, A, B, C Axes
        /// </summary>
        /// <param name="accelerations">Six accelerations</param>
        void SetAccelerations(List<double> accelerations);
        bool RetryUnless_RetryWillAlwaysFail(Exception ex);

        /// <summary>
        /// Sets the configuration for which encoders are installed
        /// </summary>
        /// <param name="installed">list of installed state for each axis 1.0 = installed, anything else is not</param>
        void SetEncodersInstalled(List<double> installed, bool updateConfiguration = true);

        bool IsInMotion();
        bool DropConnectionAndReconnect();
    }
}
