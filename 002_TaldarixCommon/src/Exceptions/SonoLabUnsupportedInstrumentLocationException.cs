/*
 * Exception naming an instrument location that is not supported; the location appears in both the
 * message and ToString.
 */
namespace Taldarix.Common.Exceptions
{
    public class SonoLabUnsupportedInstrumentLocationException : SonoLabException
    {
        public InstrumentLocation InstrumentLocation { get; private set; }

        /// <summary>
        /// This form leaves InstrumentLocation at its default value, and the message names no
        /// location.
        /// </summary>
        public SonoLabUnsupportedInstrumentLocationException() 
            : base("Position is not supported on this instrument.")
        {
        }

        public SonoLabUnsupportedInstrumentLocationException(InstrumentLocation instrumentLocation) 
            : base($"{instrumentLocation} position is not supported on this instrument.")
        {
            InstrumentLocation = instrumentLocation;
        }

        public override string ToString()
        {
            return $"SonoLabUnsupportedInstrumentLocationException: {Message}. InstrumentLocation={InstrumentLocation}";
        }
    }
}
