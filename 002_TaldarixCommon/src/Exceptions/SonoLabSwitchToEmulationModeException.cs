/*
 * Marker exception that adds no message or data of its own.
 */
namespace Taldarix.Common.Exceptions
{
    public class SonoLabSwitchToEmulationModeException : SonoLabException
    {
        public SonoLabSwitchToEmulationModeException() : base()
        {
        }
    }
}
