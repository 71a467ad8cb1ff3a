/*
 * Extends the application and instrument-init contracts with one more member, CancelShutdown,
 * which returns a bool.
 */
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.UI
{
    public interface IUIApplication : ISonoLabApplication, IInstrumentInitService
    {
        bool CancelShutdown();
    }
}
