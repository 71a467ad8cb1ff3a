/*
 * Splits a combined option into two flags: LogAndDisplay sets both, LogOnly and DisplayOnly set
 * one each, and any other value sets neither.
 */
using Taldarix.Common.Interfaces;

namespace Taldarix.Common.Interfaces
{
    public static class LogAndDisplayOptionExtensionMethods
    {
        public static bool Log(this LogAndDisplayOption option) => option == LogAndDisplayOption.LogAndDisplay || option == LogAndDisplayOption.LogOnly;
        public static bool Display(this LogAndDisplayOption option) => option == LogAndDisplayOption.LogAndDisplay || option == LogAndDisplayOption.DisplayOnly;
    }
}
