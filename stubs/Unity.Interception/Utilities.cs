// Stand-in for the Unity.Interception package's string helper, which NuGet does not serve here.
using System.Collections.Generic;

namespace Unity.Interception.Utilities
{
    public static class EnumerableExtensions
    {
        public static string JoinStrings(this IEnumerable<string> strings, string separator)
        {
            return string.Join(separator, strings);
        }
    }
}
