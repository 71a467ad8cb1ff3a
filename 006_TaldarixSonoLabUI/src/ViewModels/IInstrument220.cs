using Taldarix.Common;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.UI.ViewModels
{
    /// <summary>
    /// What the 220 firmware terminals ask of a 220-type instrument (LE220, E220): acoustics on or
    /// off, a raw controller message and its reply, and the controller's status bits.
    /// </summary>
    public interface IInstrument220 : IInstrument
    {
        void AllowAcoustics(bool allow);
        string SendDirectMessage(string message);
        Instrument220StatusFlags GetStatusCode();
    }
}
