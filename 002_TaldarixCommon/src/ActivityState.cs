/*
 * Lifecycle of an activity, with explicit values 0 to 5 and None (0) as the default. A normal run
 * ends at Completed, while the descriptions order the abort path as AbortRequested, then Aborting,
 * then Aborted.
 */
using System.ComponentModel;

namespace Taldarix.Common
{
    /// <summary>
    /// State of an activity while it is running.
    /// </summary>
    public enum ActivityState
    {
        [Description("Initial state before activity starts running.")]
        None      = 0,

        [Description("The activity is current executing.")]
        Running   = 1,

        [Description("The activity has ended execution.")]
        Completed = 2,

        [Description("About to start aborting the activity.")]
        AbortRequested = 3,

        [Description("The activity is in the process of aborting.")]
        Aborting = 4,

        [Description("The activity has ended execution after being aborted.")]
        Aborted = 5
    }
}
