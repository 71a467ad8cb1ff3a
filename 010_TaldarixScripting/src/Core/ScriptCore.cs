/*
 * Gives scripts control of an instrument through a thin wrapper, and declares two Prism pub/sub
 * events for script start and end messages. ScriptInstrumentControl forwards every property and
 * method to the IInstrument passed to its constructor. It holds no state beyond that reference, so
 * all behavior, checks and timing come from the wrapped instrument. A few forwarding calls fill in
 * fixed arguments, so scripts see shorter signatures.
 */
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Taldarix.Scripting.Core;
using Prism.Events;
using Taldarix.SonoLab.APIClient;
using Taldarix.SonoLab.APIClient.Interfaces;
using System;
using System.Collections.Generic;
using System.Timers;
using System.Windows;
using Microsoft.Scripting.Hosting;
using IronPython.Hosting;


namespace Taldarix.Scripting.Core
    {
    /// <summary>
    /// Published through a Prism event aggregator with a string payload; what the string holds is
    /// up to the publisher.
    /// </summary>
    public class ScriptStarting :PubSubEvent<String>{ }
    /// <summary>
    /// Delivers a ScriptExecutionStatus payload to subscribers when a script finishes.
    /// </summary>
    public class ScriptEnded : PubSubEvent<ScriptExecutionStatus> { }

    

    public class ScriptInstrumentControl : IScriptInstrumentControl
        {
        #region ~*~ [Properties] ~*~

        /// <summary>
        /// The one instrument every member delegates to; it is assigned only in the constructor.
        /// </summary>
        private IInstrument _instrument;

        public bool CoverOpen
            {
            get { return _instrument.CoverOpen; }
            set { _instrument.CoverOpen = value; }
            }

        public ICoordinate RFIDScanPosition
            {
            get { return _instrument.RFIDScanPosition; }
            set { _instrument.RFIDScanPosition = value; }
            }

        /// <summary>
        /// Read-only here, so scripts can read the scanned tag's lot number but cannot set it.
        /// </summary>
        public string RFIDLotNumber
            {
            get { return _instrument.RFIDLotNumber; }
            }

        public string RFIDSerialNumber
            {
            get { return _instrument.RFIDSerialNumber; }
            }

        public bool SoftLimitsOn
            {
            get { return _instrument.SoftLimitsOn; }
            set { _instrument.SoftLimitsOn = value; }
            }

        public String InstrumentSerialNumber
            {
            get { return _instrument.InstrumentSerialNumber; }
            set { _instrument.InstrumentSerialNumber = value; }
            }

        public String InstrumentModel
            {
            get { return _instrument.InstrumentModel; }
            set { _instrument.InstrumentModel = value; }
            }

        #endregion

        #region ~*~ [Constructor(s)] ~*~

        /// <summary>
        /// Scripts act on whichever instrument instance is supplied here, and each later call goes
        /// straight to it.
        /// </summary>
        public ScriptInstrumentControl(IInstrument instrument)
            {
            _instrument = instrument;
            }
        #endregion

        #region ~*~ [Methods] ~*~

        public void CirculateWater()
            {
            _instrument.CirculateWater();
            }

        public void DrainBath()
            {
            _instrument.DrainBath();
            }

        public void EstablishHome(bool fromAPI = false)
            {
            _instrument.EstablishHome(fromAPI);
            }

        public void FillBath(double targetLevel)
            {
            _instrument.FillBath(targetLevel);
            }

        public void MoveAbsolute(ICoordinate coordinate, bool moveCoverAxis = false, bool checkCoordinates = true)
            {
            _instrument.MoveAbsolute(coordinate, moveCoverAxis, checkCoordinates);
            }

        public void MoveTo(InstrumentLocation location)
            {
            _instrument.MoveTo(location, "<none>", null);
            }

        public IRFIDScanResult ScanRFIDTag(bool validateTag = false, bool validatePartNumber = true, bool resetAfterFailedReads = true, int partNumber = 0, int maxRetries = 0, Func<bool> pauseHandler = null)
            {
            // All six options pass through unchanged; by default the tag itself is not validated,
            // the part number is, and the reader resets after failed reads.
            return _instrument.ScanRFIDTag(validateTag, validatePartNumber, resetAfterFailedReads, partNumber, maxRetries, pauseHandler);
            }

        public void SetMotionSpeed(int speed)
            {
            _instrument.SetMotionSpeed(speed);
            }

        public void WaitForWaterAdjustmentToComplete(Action pauseHandler = null, bool exitWhenMethodStarts = false)
            {
            _instrument.WaitForWaterAdjustmentToComplete(pauseHandler, exitWhenMethodStarts);
            }

        public void WaitTillNotMoving(string pauseHandlerName = "<none>", Action pauseHandler = null, bool longTimeout = false)
            {
            _instrument.WaitTillNotMoving(pauseHandlerName, pauseHandler, longTimeout);
            }

        public void SetEncodersInstalled(List<double> installed)
        {
            // Always passes true as the second argument, so scripts cannot choose that flag.
            _instrument.SetEncodersInstalled(installed, true);
        }
        #endregion
    }    
}
