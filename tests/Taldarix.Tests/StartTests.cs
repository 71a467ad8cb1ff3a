using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Prism.Events;
using Taldarix.AcousticManager;
using Taldarix.Common;
using Taldarix.Common.Database;
using Taldarix.Common.Interfaces;
using Taldarix.MotionController;
using Taldarix.RFIDManager;
using Taldarix.SonoLab;
using Unity;
using Xunit;

namespace Taldarix.Tests
{
    /// <summary>
    /// The program's start (Taldarix.SonoLab's App) for EMULATE: the container as SonoLabApplication registers it (Preinitialize's registrations,
    /// the core's composition root, then R230Application.RegisterInstrument, its ContainerRegistrationCompleted handler).
    /// The UI's own registrations (UIContainerRegistrationManager) name WPF windows and are left out here.
    /// </summary>
    public class StartTests : IDisposable
    {
        private readonly string _folder = Directory.CreateTempSubdirectory("StartTests").FullName;
        private readonly string _previousFolder = Directory.GetCurrentDirectory();
        private readonly IUnityContainer _container = new UnityContainer();

        private class InitService : IInstrumentInitService
        {
        }

        /// <summary>SonoLabApplication's start without its splash screen (WPF), to call InitInstrument on the test's container.</summary>
        private class ManFieldApplication : SonoLabApplication
        {
            public ManFieldApplication(IUnityContainer container) { _container = container; }
            public override InstrumentType InitialInstrumentType => InstrumentType.R230;
            protected override ContainerRegistrationManager CreateContainerRegistrationManager(IUnityContainer container) => new ContainerRegistrationManager(container);
            protected override void ShowSplashScreen() { }
            protected override void HideSplashScreen() { }
            protected override void CloseSplashScreen() { }
            public Task<InitInstrumentResult> Init() => InitInstrument();
        }

        public StartTests()
        {
            // SetInstrumentConfiguration for the R230 without its configuration file (its reader loads WPF), then EMULATE
            InstrumentConfiguration.SetDefaultValues();
            R230Configuration.SetInstrumentOverrides();
            InstrumentConfiguration.Instrument = InstrumentType.R230;
            InstrumentConfiguration.User_EmulationMode = true;
            Directory.SetCurrentDirectory(_folder);
            SonoLabDatabase.SQLiteFilePath = Path.Combine(_folder, "SonoLab.sqlite");
            Standards.Instance.SetupSonoLab10Directories();
            // SystemFailuresInfo loads its error descriptions from the current folder, the program's folder at its start
            File.Copy(Path.Combine(AppContext.BaseDirectory, "SystemFailureErrorCodes.xml"), "SystemFailureErrorCodes.xml");
            var events = new EventAggregator();
            UnityContainerSingleton.Instance.RegisterInstance<IEventAggregator>(events);
            _container.RegisterInstance<IEventAggregator>(events);
            _container.RegisterType<IXDocument, XDocumentWrapper>();
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(_previousFolder);
            _container.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void EmulatedR230ResolvesTheInstrumentOnItsEmulatorsAndTheServicesTheStartUses()
        {
            new ContainerRegistrationManager(_container).DoCompositionRoot();
            R230Application.RegisterInstrument(_container, new InitService());

            var instrument = _container.Resolve<IInstrument>();
            Assert.Same(instrument, _container.Resolve<IInstrument230>());
            Assert.IsType<Acoustic230ControllerEmulator>(_container.Resolve<IAcoustic230Controller>());
            Assert.IsType<MotionControllerEmulator>(_container.Resolve<IMotionController>());
            Assert.IsType<RFIDCommEmulator>(_container.Resolve<IRFIDComm>());
            Assert.IsType<InitService>(_container.Resolve<IInstrumentInitService>());

            _container.Resolve<IMethodRunner>();
            _container.Resolve<IRemoteApi>();
            _container.Resolve<IHttpApiServer>();
            _container.Resolve<ILimsFileWriter>();
            _container.Resolve<IHistoryFileWriter>();
            _container.Resolve<IMethodRunSummaryFileWriter>();
            _container.Resolve<IBarcodesFileWriter>();
            _container.Resolve<IRFIDScansFileWriter>();
            _container.Resolve<IScriptInstrumentControl>();
            _container.Resolve<IRFIDHTTPComm>();
            instrument.DisconnectFromInstrument();
        }

        [Fact]
        public async Task ManFieldStandaloneWithNothingAnsweringReportsNoSubsystemsResponding()
        {
            InstrumentConfiguration.User_EmulationMode = false;
            InstrumentConfiguration.Taldarix_ManField_Standalone = true;
            InstrumentConfiguration.Acoustic_IP_Address = InstrumentConfiguration.RFID_IP_Address = "127.0.0.1";
            InstrumentConfiguration.Acoustic_Port = UnusedPort();
            InstrumentConfiguration.Motion_IP_Address = $"127.0.0.1:{UnusedPort()}";
            InstrumentConfiguration.RFID_IP_Port = UnusedPort();
            var application = new ManFieldApplication(_container);
            new ContainerRegistrationManager(_container).DoCompositionRoot();
            R230Application.RegisterInstrument(_container, application);
            try
            {
                Assert.Equal(InitInstrumentResultType.NoSubsystemsResponding, (await application.Init()).Result);
            }
            finally
            {
                InstrumentConfiguration.Taldarix_ManField_Standalone = false;
            }
        }

        private static int UnusedPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            listener.Stop();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }
    }
}
