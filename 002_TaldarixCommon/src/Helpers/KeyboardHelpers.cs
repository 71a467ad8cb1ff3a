/*
 * Detects touch input by asking Windows how many simultaneous touch points are supported.
 */
using System.Runtime.InteropServices;

namespace Taldarix.Common.Helpers
{
    public static class KeyboardHelpers
    {
        // To be used in SM port to query the hardware to determine if it has capability for touchscreen
        [DllImport("user32.dll")]
        public static extern int GetSystemMetrics(int nIndex);
        private const int SM_MAXIMUMTOUCHES = 95;

        public static bool IsTouchEnabled()
        {
            // Zero means no touch input is available.
            int result = GetSystemMetrics(SM_MAXIMUMTOUCHES);
            return result > 0;
        }
    }
}
