/*
 * Turns an instrument location into the activity type for moving there, with one case per
 * location.
 */
using Taldarix.Common.Interfaces;
using System;

namespace Taldarix.Common
{
    public static class InstrumentLocationExtensionMethods
    {
        public static ActivityType GetActivityType(this InstrumentLocation position)
        {
            switch (position)
            {
                case InstrumentLocation.Start:
                    return ActivityType.MoveToStart;
                case InstrumentLocation.Load:
                    return ActivityType.MoveToLoad;
                case InstrumentLocation.Center:
                    return ActivityType.MoveToCenter;
                case InstrumentLocation.Service:
                    return ActivityType.MoveToService;
                case InstrumentLocation.RFIDScan:
                    return ActivityType.MoveToRFID;
                case InstrumentLocation.WaterAdjust:
                    return ActivityType.MoveToWaterAdjust;
                // Any location without a case throws instead of falling back to a generic move, so
                // each new location needs its own case and a matching activity type.
                default:
                    throw new ArgumentException(String.Format("Unknown InstrumentLocation: {0}", position));
            }
        }
    }
}
