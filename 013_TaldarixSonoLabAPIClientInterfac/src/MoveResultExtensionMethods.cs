namespace Taldarix.SonoLab.APIClient.Interfaces
{
    public static class MoveResultExtensionMethods
    {
        /// <summary>
        /// A more natural way (than IsntExecuting) of describing whether this method is checking the SonoLab object's motion status.
        /// </summary>
        public static bool StillMoving(this MoveResult result)
        {
            return result == MoveResult.MoveInProgress;
        }

        /// <summary>
        /// Simply return true if the SonoLab object has returned one of the expected, non-failing 'motion has concluded' codes.
        /// </summary>
        public static bool CompletedWithoutFailure(this MoveResult result)
        {
            switch (result)
            {
                case MoveResult.MoveCompleted:

                case MoveResult.MoveNotRequired:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Simply return true if the status indicates something went wrong during a motion-based operation.
        /// </summary>
        public static bool Failed(this MoveResult result)
        {
            switch (result)
            {
                case MoveResult.ActuatorFailure:
                case MoveResult.DegasRequired:
                case MoveResult.EmergencyStop:
                case MoveResult.MoveBlocked:
                case MoveResult.PartiallyCompleted:
                case MoveResult.TargetNotReachable:

                    return true;
            }

            return false;
        }
    }
}
