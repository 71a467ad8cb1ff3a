using System;

namespace Taldarix.Common.Interfaces
{
    public interface IScriptInstrumentControl
    {
        /// <summary>
        /// Gets or sets the Cover state, if defined
        /// </summary>
        bool CoverOpen { get; set; }
        ICoordinate RFIDScanPosition { get; set; }
        string RFIDLotNumber { get; }
        string RFIDSerialNumber { get; }
        bool SoftLimitsOn { get; set; }
        string InstrumentSerialNumber { get; set; }
        string InstrumentModel { get; set; }

        /// <summary>
        /// Establishes the home position
        /// </summary>
        /// <param name="fromAPI">if the call was made from the API</param>
        void EstablishHome(bool fromAPI = false);

        /// <summary>
        /// Wait 'till the instrument isn't moving anymore but still checks
        /// all the interlocks (looks for limit closings/openings) during the
        /// waiting time.
        /// </summary>
        /// <param name="pauseHandlerName">Name to use in emails, error messages, logs etc</param>
        /// <param name="pauseHandler">The function to execute after being paused</param>
        /// <param name="longTimeout">True if the longer timeout required for initialization</param>
        void WaitTillNotMoving(string pauseHandlerName = "<none>", Action pauseHandler = null, bool longTimeout = false);

        /// <summary>
        /// Moves to the given absolute coordinate
        /// </summary>
        /// <param name="coordinate">The coordinate to move to</param>
        /// <param name="moveCoverAxis"></param>
        /// <param name="checkCoordinates"></param>
        void MoveAbsolute(ICoordinate coordinate, bool moveCoverAxis = false, bool checkCoordinates = true);

        /// <summary>
        /// Moves to the given predefined instrument location
        /// </summary>
        /// <param name="location"></param>
        void MoveTo(InstrumentLocation location);

        void SetMotionSpeed(int speed);
        IRFIDScanResult ScanRFIDTag(bool validateTag = false, bool validatePartNumber = true,
            bool resetAfterFailedReads = true, int partNumber = 0, int maxRetries = 0, Func<bool> pauseHandler = null);
        void DrainBath();
        void WaitForWaterAdjustmentToComplete(Action pauseHandler = null, bool exitWhenMethodStarts = false);

        /// <summary>
        /// Fill bath to a targetLevel. This is generally smart enough to know if the bath
        /// is already overfilled or filled beyond the targetLevel by checking settings and
        /// already active fill cycles.
        /// </summary>
        /// <param name="targetLevel"></param>
        void FillBath(double targetLevel);
        void CirculateWater();

        void SetEncodersInstalled(System.Collections.Generic.List<double> installed);
    }
}
