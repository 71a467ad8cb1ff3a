using System;
using System.Collections.Generic;

namespace Taldarix.Common.Interfaces
{
    public interface IMethodRunner
    {
        #region Fields
        IMethodFailureInfo MethodFailureDetails { get; }
        string MethodErrorMessage { get; }

        #endregion Fields

        #region Methods

        void RunMethod(List<HolderPosition> positionRestrictions = null);

        void PauseMethod(bool allowDelayedPause = false);

        void ResumeMethod();

        void AbortMethod(bool throwExceptionIfNotRunning = true);

        string RFIDSerialNumber { get; }
        string RFIDLotNumber { get; }
        DateTime? RFIDBuildDate { get; }
        DateTime StartTime { get; }
        DateTime EndTime { get; }
        List<HolderPosition> PositionRestrictions { get; }
        bool LaunchedFromAPI { get; }

        /// <summary>
        /// Checks the status of the run - This is used after resume if the pause happened in a milliscopic area.  It returns true if we are at the starting Niblet (end of the last settle step),
        /// and in the water level step when we pause.  This is the case when the pause is trying to reduce level, and we pass the threshhold level in the middle of the line, the pause must have
        /// happened during the "Last settle before process" step.   The pause must be resumed before we start process steps.
        /// </summary>
        /// <returns>Returns true, if the Method runner was paused at the start of running or in 
        /// the niblet where the water level is adjusted</returns>
        bool AtStartingHeightAndRunWaterLevel();
        bool MethodWasPaused { get; }
        bool MethodHasBeenStarted { get; }

        #endregion
    }
}
