/*
 * Builds the display strings for the dither settings shown in a history grid row, from a process
 * step, a scan step or from nothing. Each value is formatted with one decimal place, and any
 * setting a step kind lacks shows the dash placeholder. All properties are fixed once the
 * constructor returns.
 */
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using System;

namespace Taldarix.SonoLab.History
{

    public class HistoryDitherParameters : IHistoryDitherParametersDisplay
    {
        #region Constructors and private definitions

        /// <summary>
        /// string that is displayed when a dither parameter is not applicable in the history grid
        /// </summary>
        private static String NO_DITHER_PARAMETER = "-";

        private static readonly ILogger _logger = LoggerManager.GetLogger();
        
        /// <summary>
        /// Used when no step applies: every dither column shows the placeholder.
        /// </summary>
        public HistoryDitherParameters(MotionSystem instrumentMotionSystem)
        {
            InstrumentMotionSystem = instrumentMotionSystem;
            AAxisDither = NO_DITHER_PARAMETER;
            BAxisDither = NO_DITHER_PARAMETER;
            CAxisDither = NO_DITHER_PARAMETER;
            DitherSpeed = NO_DITHER_PARAMETER;
            DitherPause = NO_DITHER_PARAMETER;
        }

        public HistoryDitherParameters(ProcessStep process, MotionSystem instrumentMotionSystem)
        {
            InstrumentMotionSystem = instrumentMotionSystem;
            // F1 formats with one decimal place in the current culture, e.g. a radius of 3 becomes
            // "3.0".
            AAxisDither = process.ADitherRadius.ToString("F1");
            BAxisDither = process.BDitherRadius.ToString("F1");
            CAxisDither = process.CDitherRadius.ToString("F1");
            DitherSpeed = process.DitherSpeed.ToString("F1");
            DitherPause = process.DitherPauseDuration.ToString("F1");
        }

        public HistoryDitherParameters(ScanStep scan, MotionSystem instrumentMotionSystem)
        {
            InstrumentMotionSystem = instrumentMotionSystem;
            // A scan step supplies only the B-axis radius and the speed; the A and C axes and the
            // pause stay as placeholders.
            AAxisDither = NO_DITHER_PARAMETER;
            BAxisDither = scan.BDitherRadius.ToString("F1");
            CAxisDither = NO_DITHER_PARAMETER;
            DitherSpeed = scan.DitherSpeed.ToString("F1");
            DitherPause = NO_DITHER_PARAMETER;
        }

#endregion

        public MotionSystem InstrumentMotionSystem { get; private set; }
        public String AAxisDither { get; private set; }
        public String BAxisDither { get; private set; }
        public String CAxisDither { get; private set; }
        public String DitherSpeed { get; private set; }
        public String DitherPause { get; private set; }
    }


}
