/*
 * Reports whether a scan direction is Forward. Every other direction returns false.
 */
using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
    public static class ScanDirectionExtensionMethods
    {
        public static bool IsForwardDirection(this ScanDirection scanDirection)
        {
            return scanDirection == ScanDirection.Forward;
        }

    }
}
