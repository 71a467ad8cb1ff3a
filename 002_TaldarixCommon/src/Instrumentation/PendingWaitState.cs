/*
 * Three states a pending wait can report: Waiting, Executing, Done.
 */
namespace Taldarix.Common.Instrumentation
{
    public enum PendingWaitState
    {
        Waiting,
        Executing,
        Done
    }
}
