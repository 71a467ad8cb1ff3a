using System;
using System.Collections.Generic;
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
    /// The remote API (the core's APIServer JsonRemoteApi and RequestHandler, and its HttpApi) as the program's container wires it,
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
            File.Copy(Path.Combine(AppContext.BaseDirectory, "SystemFailureErrorCodes.xml"), "SystemFailureErrorCodes.xml"); // beside the program
            SonoLabDatabase.SQLiteFilePath = Path.Combine(_folder, "SonoLab.sqlite");
            UnityContainerSingleton.Initialize();
            _container = UnityContainerSingleton.Instance; // the program's container (SonoLabApplication.Preinitialize)
            var events = new EventAggregator();
            CurrentActivityManager.Initialize(events);
            _container.RegisterInstance<IEventAggregator>(events);
            new ContainerRegistrationManager(_container).DoCompositionRoot();
            _container.RegisterInstance(Fake<IInstrument>.Create(), new ContainerControlledLifetimeManager());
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

        private void StartRemoteApi()
        {
            InstrumentConfiguration.API_IPAddress = "127.0.0.1";
            InstrumentConfiguration.API_Port = FreePort();
            var remoteApi = _container.Resolve<IRemoteApi>();
            remoteApi.Start();
            Assert.True(remoteApi.IsRunning);
            Commands.IPAddress = "127.0.0.1";
            Commands.Port = InstrumentConfiguration.API_Port;
            Commands.RetryLevel = RetryLevel.None;
        }

        private static Reply WaitForMethodState(Func<DeviceStatus, bool> condition)
        {
            Reply reply = Commands.GetDeviceStatus();
            for (int i = 0; i < 200 && !condition(reply.DeviceStatus); i++)
            {
                Thread.Sleep(25);
                reply = Commands.GetDeviceStatus();
            }
            Assert.True(condition(reply.DeviceStatus), reply.DeviceStatus.MethodState.ToString());
            return reply;
        }

        [Fact]
        public void ClientRequestsReachTheServerAndGetItsState()
        {
            StartRemoteApi();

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
        public void RunPauseResumeAndAbortDriveTheMethodRunner()
        {
            var method = new Method { Name = "Shear", TempSetpoint = 7, HolderName = "Plate96", Holder = new Plate { HolderName = "Plate96", NumberOfRows = 8, NumberOfColumns = 12 } };
            var positions = new List<HolderInfo> { new HolderInfo(HolderPosition.A1), new HolderInfo(HolderPosition.A2) };
            method.MethodSteps.Add(new ProcessStep(new Step[] { new TreatmentStep { ID = Guid.NewGuid(), PIP = 75, DF = 20, CPB = 200, Duration = 1 }, new DelayStep { ID = Guid.NewGuid(), Duration = 3 } }, positions, 0, 0, 0, 0, 0));
            var methodManager = Fake<ICurrentMethodManager>.Create(); // a valid method, loaded
            ((Fake<ICurrentMethodManager>)(object)methodManager).Returns["get_CurrentMethod"] = _ => method;
            _container.RegisterInstance(methodManager, new ContainerControlledLifetimeManager());
            _status.OverrideTemp = true;
            StartRemoteApi();
            Commands.Connect();

            Assert.Equal(StatusCode.HolderPositionInvalid, Commands.RunMethod("Z99").StatusCode);
            Assert.Equal(StatusCode.Ok, Commands.RunMethod("A2").StatusCode);
            WaitForMethodState(s => s.MethodState == SonoLab.APIClient.Interfaces.MethodState.Running);
            Assert.Equal(StatusCode.Ok, Commands.PauseMethod().StatusCode);
            WaitForMethodState(s => s.MethodIsPaused); // PauseRequested or Paused
            for (int i = 0; i < 200 && _status.CurrentMethodState != Common.Interfaces.MethodState.Paused; i++)
                Thread.Sleep(25);
            Assert.Equal(StatusCode.ReplyError_ActivityInProgress, Commands.MoveHome().StatusCode);
            Assert.Equal(StatusCode.Ok, Commands.ResumeMethod().StatusCode);
            WaitForMethodState(s => s.MethodState == SonoLab.APIClient.Interfaces.MethodState.Running);
            Assert.Equal(StatusCode.Ok, Commands.AbortMethod().StatusCode);
            Reply done = Commands.WaitUntilMethodIsDone();
            Assert.Equal(SonoLab.APIClient.Interfaces.MethodState.Aborted, done.DeviceStatus.MethodState);
            Commands.Disconnect();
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

        [Fact]
        public void HttpServerStopsWithoutAnotherRequest()
        {
            InstrumentConfiguration.HttpApi_IPAddress = "127.0.0.1";
            InstrumentConfiguration.HttpApi_Port = FreePort();
            var server = _container.Resolve<IHttpApiServer>();
            server.Start();
            for (int i = 0; i < 100 && !server.IsRunning; i++)
                Thread.Sleep(20);
            Assert.True(server.IsRunning);

            server.Stop();
            for (int i = 0; i < 100 && server.IsRunning; i++)
                Thread.Sleep(20);
            Assert.False(server.IsRunning);
        }
    }
}
