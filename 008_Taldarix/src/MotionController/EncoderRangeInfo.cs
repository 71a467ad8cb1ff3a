/*
 * Tracks whether one axis's encoder position lies inside the inclusive range [MaxDn, MaxUp] and
 * logs a warning to both the general and the motion log when that state flips. InRange starts
 * true, so the first out-of-range reading is reported. During homing the state still updates, but
 * silently.
 */
using Taldarix.Common;


using Taldarix.Common.Interfaces;
using Taldarix.Common.Exceptions;

namespace Taldarix.MotionController
{
    public class EncoderRangeInfo
    {
        private readonly ILogger _logger = LoggerManager.GetLogger();
        private static readonly ILogger _motionLogger = LoggerManager.GetLogger("MotionLog");

        public bool InRange { get; set; } = true;
        public bool EncodersInstalled { get; private set; } = true;

        /// <summary>
        /// The arguments come in the order maxUp then maxDn, which is the reverse of how the range
        /// is checked.
        /// </summary>
        public EncoderRangeInfo(string axisName, double maxUp, double maxDn, bool encodersInstalled = true)
        {
            this.AxisName = axisName;
            this.MaxDn = maxDn;
            this.MaxUp = maxUp;
            this.EncodersInstalled = encodersInstalled;
        }

        public void ApplyNewEncoderPosition(double position, bool isHomingInProgress)
        {
            // Without encoders InRange is never recomputed and keeps its last value, true by
            // default.
            if (!EncodersInstalled) return;

            bool newInRange = (position >= MaxDn) && (position <= MaxUp);
            // Only transitions are logged, so repeated readings on the same side of a bound
            // produce no further messages.
            if (newInRange != InRange)
            {
                if (!isHomingInProgress)
                {
                    if (newInRange)
                    {
                        var msg = $"{AxisName} is back in range at encoder position {position:F0}";
                        _logger.Warn(msg);
                        _motionLogger.Warn(msg);
                    }
                    else
                    {
                        var msg = $"{AxisName} is out of range at encoder position {position:F0}";
                        _logger.Warn(msg);
                        _motionLogger.Warn(msg);
                    }
                }
                // Updating InRange even while homing means no "back in range" message follows a
                // homing pass that ended inside the range.
                InRange = newInRange;
            }
        }

        public double MaxUp { get; private set; }
        public double MaxDn { get; private set; }
        public string AxisName { get; private set; }
    }

}
