/*
 * Groups activity types into categories by listing their members: water-level changes, drains and
 * motion. The sets overlap. AutoDrain and Drain are in both water sets, and MoveToRFID is both a
 * water-level change and a motion activity. Any type not listed gives false.
 */
using Taldarix.Common.Interfaces;

namespace Taldarix.Common.Interfaces
{
    public static class ActivityTypeExtensionMethods
    {
        public static bool IsWaterLevelChangeActivity(this ActivityType activityType)
        {
            // MoveToRFID and UserAbort sit here with the fill and drain types, so callers treat
            // them the same when deciding on water-level handling.
            switch (activityType)
            {
                case ActivityType.MoveToRFID:
                case ActivityType.StartFill:
                case ActivityType.UserAbort:
                case ActivityType.Drain:
                case ActivityType.AutoDrain:
                case ActivityType.FillBathOnStartup:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsWaterLevelDrainActivity(this ActivityType activityType)
        {
            // This set is narrower than IsWaterLevelChangeActivity: every type that is true here
            // is also true there, but not the reverse.
            switch (activityType)
            {
                case ActivityType.AutoDrain:
                case ActivityType.Drain:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Does the activity type have anything to do with moving the transducer head?  - i.e. that's what it's doing or some other
        /// motion activity caused it to get there?
        /// </summary>
        /// <param name="activityType"></param>
        /// <returns></returns>
        public static bool IsMotionActivity(this ActivityType activityType)
        {
            // The explicit MoveTo types count here, and so do types that move the head along the
            // way, such as Dither, PrimeStart and ResetMotion.
            switch (activityType)
            {
                case ActivityType.MoveTo:
                case ActivityType.Dither:
                case ActivityType.MoveToStart:
                case ActivityType.MoveToLoad:
                case ActivityType.MoveToService:
                case ActivityType.MoveToCenter:
                case ActivityType.PrimeStart:
                case ActivityType.MoveToNeutral:
                case ActivityType.ResetMotion:
                case ActivityType.MoveToRFID:
                case ActivityType.MoveToWaterAdjust:
                case ActivityType.CenterPartAdjust:
                    return true;
                default:
                    return false;
            }
        }
    }
}
