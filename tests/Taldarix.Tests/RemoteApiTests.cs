using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Prism.Events;
using Taldarix.Common;
using Taldarix.Common.Database;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab;
using Taldarix.SonoLab.APIClient;
using Taldarix.SonoLab.APIClient.Interfaces;
using Taldarix.SonoLab.MethodManager;
using Unity;
using Unity.Lifetime;
using Xunit;

namespace Taldarix.Tests
{
    /// <summary>
    /// The remote API (008 APIServer's JsonRemoteApi and RequestHandler, 008 HttpApi) as the program's container wires it,
    /// on 127.0.0.1, driven by the client library; the instrument is a fake.
    /// </summary>
    public class RemoteApiTests : IDisposable
    {
        private readonly string _folder = Directory.CreateTempSubdirectory("RemoteApiTests").FullName;
        private readonly string _previousFolder = Directory.GetCurrentDirectory();
        private readonly IUnityContainer _container;
        private readonly IInstrumentStatus _status;

        public RemoteApiTests()
        {
            InstrumentConfiguration.Instrument = InstrumentType.R230;
            TagLookup.Singleton.LoadParametersFile();
            Directory.SetCurrentDirectory(_folder);
            SonoLabDatabase.SQLiteFilePath = Path.Combine(_folder, "SonoLab.sqlite");
            UnityContainerSingleton.Initialize();
            _container = UnityContainerSingleton.Instance; // the program's container (SonoLabApplication.Preinitialize)
            var events = new EventAggregator();
            CurrentActivityManager.Initialize(events);
            _container.RegisterInstance<IEventAggregator>(events);
            new ContainerRegistrationManager(_container).DoCompositionRoot();
            _container.RegisterInstance(Fake<IInstrument>.Create(), new ContainerControlledLifetimeManager());
            // SystemFailureErrorCodes.xml, which SystemFailuresInfo loads, is not in the first commit
            _container.RegisterInstance(Fake<ISystemFailuresInfo>.Create(), new ContainerControlledLifetimeManager());
            if (!_container.IsRegistered<IMethodRunner>())
                _container.RegisterInstance(Fake<IMethodRunner>.Create(), new ContainerControlledLifetimeManager());
            _status = _container.Resolve<IInstrumentStatus>();
            _status.AcousticsConnected = true;

            Directory.CreateDirectory(Standards.Instance.SonoLab10MethodsDirectory);
            Directory.CreateDirectory(Standards.Instance.SonoLab10PlateDefinitionsDirectory);
            _container.Resolve<IMethodRepository>().SaveMethod(new Method { Name = "Shear", Instrument = InstrumentType.R230, HolderName = "Plate96", TempSetpoint = 7 }, true, true);
        }

        public void Dispose()
        {
            _container.Resolve<IRemoteApi>().Stop();
            Directory.SetCurrentDirectory(_previousFolder);
            UnityContainerSingleton.Initialize();
            _container.Dispose();
            Directory.Delete(_folder, true);
        }

        private static ushort FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = (ushort)((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void ClientRequestsReachTheServerAndGetItsState()
        {
            InstrumentConfiguration.API_IPAddress = "127.0.0.1";
            InstrumentConfiguration.API_Port = FreePort();
            var remoteApi = _container.Resolve<IRemoteApi>();
            remoteApi.Start();
            Assert.True(remoteApi.IsRunning);
            Commands.IPAddress = "127.0.0.1";
            Commands.Port = InstrumentConfiguration.API_Port;
            Commands.RetryLevel = RetryLevel.None;

            Reply beforeConnect = Commands.GetMethodsList();
            Assert.False(beforeConnect.RequestResult);
            Assert.Equal(StatusCode.ApiNotConnected, beforeConnect.StatusCode);

            Assert.True(Commands.Connect().RequestResult);
            Assert.Equal(new[] { "Shear" }, Commands.GetMethodsList().Args);
            Reply loaded = Commands.LoadMethod("Shear");
            Assert.True(loaded.RequestResult, loaded.Message);
            Assert.Equal("Shear", loaded.DeviceStatus.CurrentMethod);
            Reply unknown = Commands.LoadMethod("Nope");
            Assert.Equal(StatusCode.MethodNotFound, unknown.StatusCode);
            Assert.Equal("Shear", unknown.DeviceStatus.CurrentMethod);
            Reply run = Commands.RunMethod(); // Shear has no plate definition
            Assert.Equal(StatusCode.MethodNotValid, run.StatusCode);
            Assert.Equal(MethodValidationResult.BadMethodParameters.ToDescription(), run.Message);
            Assert.Equal(StatusCode.ReplyError_CantChangeMethodState, Commands.PauseMethod().StatusCode);

            var statusRequest = new Request(RequestType.GetDeviceStatus, null);
            Reply status = Command.SendRequest(statusRequest);
            Assert.True(status.DeviceStatus.IsConnected);
            Assert.False(status.DeviceStatus.IsLightOn);
            _status.LightOn = true;
            _status.CurrentMethodState = Common.Interfaces.MethodState.Idle;
            Assert.False(Command.SendRequest(statusRequest).DeviceStatus.IsLightOn); // the same RequestID: the recent reply
            Reply done = Commands.WaitUntilMethodIsDone();
            Assert.True(done.DeviceStatus.IsLightOn);
            Assert.Equal(SonoLab.APIClient.Interfaces.MethodState.Idle, done.DeviceStatus.MethodState);
            Assert.Equal(StatusCode.InvalidRequest, Commands.Execute("Spin").StatusCode);
            Assert.True(Commands.Disconnect().RequestResult);
        }

        [Fact]
        public void HttpGetReadsAStatusProperty()
        {
            InstrumentConfiguration.HttpApi_IPAddress = "127.0.0.1";
            InstrumentConfiguration.HttpApi_Port = FreePort();
            _status.CurrentWaterTemp = 18.5f;
            var server = _container.Resolve<IHttpApiServer>();
            server.Start();
            for (int i = 0; i < 100 && !server.IsRunning; i++)
                Thread.Sleep(20);

            using (var client = new HttpClient())
            {
                string json = client.GetStringAsync($"http://127.0.0.1:{InstrumentConfiguration.HttpApi_Port}/?q=status.CurrentWaterTemp").Result;
                Assert.Equal("{\"status.CurrentWaterTemp\":18.5}", json);
            }
            server.Stop();
        }
    }
}
