using System;

namespace Taldarix.Common
{
    /// <summary>
    /// Class that provides helper extension methods to the Bool class.
    /// </summary>
    public static class BoolExtensionMethods
    {
        /// <summary>
        /// Executes the specified action if this boolValue were true
        /// </summary>
        /// <param name="boolValue">if set to <c>true</c> [bool value].</param>
        /// <param name="action">The action.</param>
        public static void ExecuteIfTrue(this bool boolValue, Action action)
        {
            if (boolValue)
            {
                action();
            }
        }

        /// <summary>
        /// Executes the if false.
        /// </summary>
        /// <param name="boolValue">if set to <c>true</c> [bool value].</param>
        /// <param name="action">The action.</param>
        public static void ExecuteIfFalse(this bool boolValue, Action action)
        {
            if (!boolValue)
            {
                action();
            }
        }
    }
}
