/*
 * Marker exception with no message, data or inner exception, deriving straight from Exception.
 */
using System;

namespace Taldarix.Common.Exceptions
{
    public class SonoLabNoAFAException : Exception
    {
        public SonoLabNoAFAException()
        {
        }
    }
}
