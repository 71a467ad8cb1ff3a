/*
 * Groups system failure types into four families by listing members: water-control,
 * treatment-control, motion and treatment errors. The families overlap. Every type
 * IsTreatmentControl230Error accepts is also accepted by IsTreatmentError, which adds the 220
 * treatment failures. Unlisted types return false from every test.
 */
using Taldarix.Common.Interfaces;
namespace Taldarix.Common.Interfaces
{
    public static class SystemFailureTypeExtensionMethods
    {
        public static bool IsWaterControl230Error(this SystemFailureType type)
        {
            switch (type)
            {
                // WaterAdjustment is listed with the Water230 types, so an adjustment failure is
                // handled as a water-control error.
                case SystemFailureType.WaterAdjustment:
                case SystemFailureType.Water230FailedToStart:
                case SystemFailureType.Water230FailedToStartPreCondition:
                case SystemFailureType.Water230Timeout:
                case SystemFailureType.Water230ReservoirError:
                case SystemFailureType.Water230OpError:
                case SystemFailureType.Water230:
                    return true;

                default:
                    return false;
            }
        }

        public static bool IsTreatmentControl230Error(this SystemFailureType type)
        {
            switch (type)
            {
                case SystemFailureType.Treatment230FailedToStart:
                case SystemFailureType.Treatment230FailedToStartPreCondition:
                case SystemFailureType.Treatment230FailedDuringTreament:
                    return true;

                default:
                    return false;
            }
        }

        public static bool IsMotionError(this SystemFailureType type)
        {
            switch (type)
            {
                // Only these two coarse types qualify. The finer motion error codes are sorted by
                // the SystemFailureErrorCodes extension methods instead.
                case SystemFailureType.Motion_Failure:
                case SystemFailureType.Dither_Failure:
                    return true;

                default:
                    return false;
            }
        }

        public static bool IsTreatmentError(this SystemFailureType type)
        {
            switch (type)
            {
                case SystemFailureType.Treatment230FailedToStart:
                case SystemFailureType.Treatment230FailedToStartPreCondition:
                case SystemFailureType.Treatment230FailedDuringTreament:
                // These two 220 entries are what separate this test from
                // IsTreatmentControl230Error.
                case SystemFailureType.Treatment220FailedToStart:
                case SystemFailureType.Treatment220FailedDuringTreament:
                    return true;

                default:
                    return false;
            }
        }
    }
}
