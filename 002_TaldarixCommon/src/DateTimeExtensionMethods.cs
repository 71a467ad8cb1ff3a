using System;

namespace Taldarix.Common
{
    /// <summary>
    /// Class that provides helper extension methods to the DateTime structure.
    /// </summary>
    public static class DateTimeExtensionMethods
    {
        private const long TEN_MILLISECONDS_IN_TICKS = 10 * 10000;

        /// <summary>
        /// Returns a string representation of the value of the current DateTime object.
        /// </summary>
        /// <param name="datetime">A <see cref="DateTime"/></param>
        /// <returns>
        /// A System.String of the form "yyyy-MM-dd HH:mm:ss,fff" containing the time value of the current DateTime object.
        /// </returns>
        public static string ToLongDateTimeString(this DateTime datetime) => datetime.ToString("yyyy-MM-dd HH:mm:ss,fff");

        /// <summary>
        /// Determines whether two FileTime objects have the same value.
        /// </summary>
        /// <param name="thisDateTime">A <see cref="DateTime"/></param>
        /// <param name="thatDateTime">A <see cref="DateTime"/> which is the other DateTime object that this instance is to be compared to</param>
        /// <returns>
        ///   <c>true</c> if [is equal to] [the specified datetime]; otherwise, <c>false</c>.
        /// </returns>
        public static bool FileWriteTimesAreEquivalent(this DateTime thisDateTime, DateTime thatDateTime)
        {
            return Math.Abs(thisDateTime.Ticks - thatDateTime.Ticks) <= TEN_MILLISECONDS_IN_TICKS;
        }
    }
}
