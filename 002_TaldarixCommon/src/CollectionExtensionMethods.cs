using System;
using System.Collections.Generic;
using System.Linq;

// ReSharper disable once CheckNamespace
namespace Taldarix.Common
{
    /// <summary>
    /// Class that provides helper extension methods to the ICollection interface.
    /// </summary>
    public static class CollectionExtensionMethods
    {
        /// <summary>
        /// Gets the last N items.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source">The source.</param>
        /// <param name="N">The n.</param>
        /// <returns>
        /// A <typeparamref name="T"/> value
        /// </returns>
        public static IEnumerable<T> TakeLast<T>(this IEnumerable<T> source, int N)
        {
            return source.Skip(Math.Max(0, source.Count() - N));
        }

        /// <summary>
        /// Adds the items to the collection one by one (an ObservableCollection raises a change for each).
        /// </summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
                collection.Add(item);
        }
    }
}
