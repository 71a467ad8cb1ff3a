/*
 * Holds one global, settable IMethodPropertyProvider, which stays null until something assigns it.
 */
using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
    public static class MethodPropertyProvider
    {
        public static IMethodPropertyProvider Instance { get; set; }
    }
}
