/*
 * Which log files Collect gathers; None is 0 and the default.
 */
namespace Taldarix.Common
{
    public enum LogFileCollection
    {
        None,
        All,
        LastWeek,
        LastMonth
    }
}
