/*
 * Sorts move results into three groups: in progress, completed without failure, and failed.
 * MoveNotRequired counts as completed, and Unknown and MoveNotStarted both count as failures.
 */
using Taldarix.Common.Interfaces;

namespace Taldarix.Common.Interfaces
{
    public static class MoveResultExtensionMethods
    {
        public static bool StillMoving(this MoveResult result)
        {
            return result == MoveResult.MoveInProgress;
        }

        public static bool CompletedWithoutFailure(this MoveResult result)
        {
            switch (result)
            {
                case MoveResult.MoveSucceeded:
                case MoveResult.MoveNotRequired:
                    return true;

                default:
                    return false;
            }
        }

        public static bool Failed(this MoveResult result)
        {
            switch (result)
            {
                // A result in none of the three sets gives false to all three, so Failed is not
                // the negation of CompletedWithoutFailure.
                case MoveResult.MoveNotStarted:
                case MoveResult.MoveStoppedManually:
                case MoveResult.OtherMoveFailure:
                case MoveResult.MoveTimeout:
                case MoveResult.Unknown:
                    return true;

                default:
                    return false;
            }
        }
    }
}
