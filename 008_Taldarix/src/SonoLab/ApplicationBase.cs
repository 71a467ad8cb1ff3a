/*
 * Hosts the program as a WPF Application and hands its lifecycle to a SonoLabApplication supplied
 * by the subclass. On startup it creates that object and forwards the command-line arguments to
 * it. On exit it shuts that object down before the base exit logic runs.
 */
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using System.Windows;

namespace Taldarix.SonoLab
{
    public abstract class ApplicationBase : Application
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        private SonoLabApplication _sonoLabApplication;

        /// <summary>
        /// Read this only after OnStartup has run, because the field is assigned there.
        /// </summary>
        public bool IsShuttingDown { get { return _sonoLabApplication.IsShuttingDown; } }

        public ApplicationBase()
        {
            // This runs in the constructor, so the culture is already set when OnStartup creates
            // the SonoLabApplication.
            Common.SystemHelpers.SetUSCulture();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            _sonoLabApplication = CreateSonoLabApplication();

            _sonoLabApplication.OnStartup(e.Args);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            _sonoLabApplication.Shutdown();
            base.OnExit(e);
        }

        protected abstract SonoLabApplication CreateSonoLabApplication();
    }
}
