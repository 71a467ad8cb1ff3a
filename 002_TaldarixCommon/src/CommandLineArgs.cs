/*
 * Keeps the process arguments in one static property and answers case-insensitive lookups on them,
 * either by matching a whole argument or by prefix.
 */
using System;
using System.Linq;

namespace Taldarix.Common
{
    public static class CommandLineArgs
    {
        public static string[] Args { get; set; } = null;

        public static string FirstArg => (Args != null && Args.Length > 0) ? Args[0] : null;

        /// <summary>
        /// Args must be assigned before any lookup, because the three lookups pass it straight to
        /// LINQ, which throws on null.
        /// </summary>
        public static bool HasArg(string argName)
            => Args.Any(arg => arg.Equals(argName, StringComparison.OrdinalIgnoreCase));

        public static bool HasArgStartsWith(string argName)
            => Args.Any(arg => arg.StartsWith(argName, StringComparison.OrdinalIgnoreCase));

        public static string ArgStartsWith(string argName)
            => Args.Where(arg => arg.StartsWith(argName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
    }
}
