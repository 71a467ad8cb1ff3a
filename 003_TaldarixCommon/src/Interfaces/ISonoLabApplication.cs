/*
 * An application-level contract that extends instrument initialization with startup arguments,
 * shutdown state and a restart in emulation mode.
 */
using System.Threading;

namespace Taldarix.Common.Interfaces
{
    public interface ISonoLabApplication : IInstrumentInitService
    {
        void OnStartup(string[] args);

        bool IsShuttingDown { get; set; }
        bool IsClosing { get; }

        /// <summary>
        /// Instructs the application to shut down properly...
        /// </summary>
        void Shutdown();

        void RestartInEmulationMode();

        string CreateCriticalErrorMessage(string msg = "");

        /// <summary>
        /// A settable CancellationTokenSource, so whoever holds it can cancel initialization work
        /// through its token.
        /// </summary>
        CancellationTokenSource CancellationInitialization { get; set; }
    }
}
