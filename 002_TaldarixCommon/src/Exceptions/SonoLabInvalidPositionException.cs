/*
 * Exception with the fixed message "Invalid position" that can wrap a cause; it derives from
 * Exception, not SonoLabException.
 */
using System;

namespace Taldarix.Common.Exceptions
{
    public class SonoLabInvalidPositionException : Exception
    {
        public SonoLabInvalidPositionException()
            :base("Invalid position")
        {
        }

        public SonoLabInvalidPositionException(Exception ex)
            : base("Invalid position", ex)
        {
        }

    }
}
