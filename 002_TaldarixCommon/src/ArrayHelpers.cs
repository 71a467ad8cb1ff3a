using System;

namespace Taldarix.Common
{
    /// <summary>
    /// Class that provides helper methods to the Array and String.Join methods.
    /// </summary>
    public static class ArrayHelpers
    {
        /// <summary>
        /// Concatenates all of the items in the <paramref name="array"/>, using the specified <paramref name="separator"/>
        /// between each item.
        /// </summary>
        /// <remarks>
        /// A specialized version of the inherent string.Join() function.  Calling STR.Join and passing in an array of NULL objects
        /// or an array containing NULL items returned a <see cref="NullReferenceException"/> since the array contains NULL
        /// references. This function handles NULL objects within an array.
        /// </remarks>
        /// <param name="separator">A <see cref="string"/></param>
        /// <param name="array">An array of <see cref="object"/></param>
        /// <exception cref="ArgumentNullException">separator</exception>
        /// <returns>
        /// A <see cref="string"/> value
        /// </returns>
        public static string Join(string separator, object[] array)
        {
            if (separator == null)
                throw new ArgumentNullException(nameof(separator));

            return array == null ? string.Empty : string.Join(separator, Array.ConvertAll(array, item => item?.ToString()));
        }
    }
}
