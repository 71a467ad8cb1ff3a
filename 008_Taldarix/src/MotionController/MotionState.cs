/*
 * Holds one fixed snapshot of a motion stage's status, error flags and move, finish and dither
 * counts, set once through the constructor. ToString renders it as readable text, and Equals
 * together with the == and != operators compare two snapshots field by field so a change in state
 * can be detected.
 */
using System;
using Taldarix.Common;
   
namespace Taldarix.MotionController
{
    internal class MotionState
    {
        public MotionStatus MotionStatus { get; private set; }
        public MotionError MotionError { get; private set; }
        public int MoveCount { get; private set; }
        public int MoveFinishCount { get; private set; }
        public int DitherCount { get; private set; }

        /// <summary>
        /// Leaves both enums at their zero value and all three counts at 0.
        /// </summary>
        public MotionState()
        {
        }

        public MotionState(MotionStatus status, MotionError error, int MoveStartCount, int FinishCount, int DitherStartCount)
        {
            MotionStatus = status;
            MotionError = error;
            MoveCount = MoveStartCount;
            MoveFinishCount = FinishCount;
            DitherCount = DitherStartCount;
        }

        public override string ToString()
        {
            return String.Format("Status: {0}, Errors: {1}, Move count: {2}, Move Finish count: {3}, Dither count: {4}", 
                MotionStatus, MotionError, MoveCount, MoveFinishCount, DitherCount);

        }

        #region Equality
        public override bool Equals(Object obj)
        {
            // The as cast yields null for a null or non-MotionState argument, which then falls
            // through to false.
            MotionState newMotionState = obj as MotionState;

            // Casting to Object forces a reference null check instead of recursing into the
            // overloaded == operator.
            if ((Object)newMotionState != null)
            {
                if ((MotionStatus == newMotionState.MotionStatus) &&
                    (MotionError == newMotionState.MotionError) &&
                    (MoveCount == newMotionState.MoveCount) &&
                    (MoveFinishCount == newMotionState.MoveFinishCount) &&
                    (DitherCount == newMotionState.DitherCount))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool operator !=(MotionState a, MotionState b)
        {
            return !(a == b);
        }

        public static bool operator ==(MotionState a, MotionState b)
        {
            // Two null snapshots are equal, and null against non-null is not; otherwise the
            // comparison is delegated to Equals.
            if ((Object)a == null)
            {
                return (Object)b == null;
            }
            return a.Equals(b);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + MotionStatus.GetHashCode();
                hash = hash * 31 + MotionError.GetHashCode();
                hash = hash * 31 + MoveCount;
                hash = hash * 31 + MoveFinishCount;
                hash = hash * 31 + DitherCount;
                return hash;
            }
        }
        #endregion Equality
    }
}
