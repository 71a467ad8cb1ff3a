using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Prism.Events;
using Taldarix.AcousticManager;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Xunit;

namespace Taldarix.Tests
{
    public class AcousticTests
    {
        /// <summary>A small acoustic board on 127.0.0.1: answers GET/SET/CFG lines on every socket.</summary>
        private sealed class FakeBoard : IDisposable
        {
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            public readonly ConcurrentDictionary<string, string> Values = new ConcurrentDictionary<string, string>();
            public readonly ConcurrentDictionary<string, string> Errors = new ConcurrentDictionary<string, string>();
            private Stream _taskChannel, _parmChannel;

            public FakeBoard()
            {
                _listener.Start();
                Task.Run(async () =>
                {
                    while (true)
                    {
                        var client = await _listener.AcceptTcpClientAsync();
                        _ = Task.Run(() => Serve(client.GetStream()));
                    }
                });
            }

            public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

            private void Serve(Stream stream)
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var f = line.Split('\t');
                    if (f[0] == "CFG")
                    {
                        if (f[1] == "1") _parmChannel = stream; else _taskChannel = stream;
                        Write(stream, line);
                    }
                    else if (Errors.TryGetValue(f[2], out var code)) Write(stream, $"ERR\t{f[1]}\t{f[2]}\t{code}");
                    else if (f[0] == "SET") Write(stream, $"SET\t{f[1]}\t{f[2]}\t{Values[f[2]] = f[3]}");
                    else Write(stream, $"GET\t{f[1]}\t{f[2]}\t{Values.GetValueOrDefault(f[2], "0")}");
                }
            }

            public void SendEvent(string line) => Write(_parmChannel, line);
            public void SendTask(string line) => Write(_taskChannel, line);

            private static void Write(Stream stream, string line)
            {
                var bytes = Encoding.ASCII.GetBytes(line + "\n");
                lock (stream) stream.Write(bytes, 0, bytes.Length);
            }

            public void Dispose() => _listener.Stop();
        }

        private static Acoustic230Controller Connect(FakeBoard board, InstrumentStatus status)
        {
            InstrumentConfiguration.Taldarix_EmulateAcousticController = false;
            InstrumentConfiguration.Acoustic_IP_Address = "127.0.0.1";
            InstrumentConfiguration.Acoustic_Port = board.Port;
            var controller = new Acoustic230Controller(status, new EventAggregator());
            controller.ConnectToController();
            controller.Init();
            return controller;
        }

        private static void WaitFor(Func<bool> condition)
        {
            var until = DateTime.Now.AddSeconds(5);
            while (!condition() && DateTime.Now < until) Thread.Sleep(20);
            Assert.True(condition());
        }

        [Fact]
        public void Set_round_trips_and_an_ERR_reply_gives_its_exception_type()
        {
            using var board = new FakeBoard();
            var controller = Connect(board, new InstrumentStatus(new EventAggregator(), new StateLock()));

            controller.SetPeakIncidentPower(42.5f);
            Assert.Equal("42.5", board.Values["18"]);
            Assert.Equal(42.5f, controller.GetPeakIncidentPower());

            board.Errors["19"] = "r";
            var ex = Assert.Throws<SonoLabAcousticException>(() => controller.SetDutyFactor(5f));
            Assert.Equal(AcousticExceptionType.ValueOutOfRange, ex.AcousticControllerException);
            board.Errors["19"] = "g";
            ex = Assert.Throws<SonoLabAcousticException>(() => controller.GetDutyFactor());
            Assert.Equal(AcousticExceptionType.InvalidGuixInCommand, ex.AcousticControllerException);
        }

        [Fact]
        public void Connecting_again_closes_the_earlier_connection()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var comm = new Acoustic230Comm();

            comm.Connect("127.0.0.1", port, 1000);
            using var first = listener.AcceptTcpClient();
            comm.Connect("127.0.0.1", port, 1000);
            using var second = listener.AcceptTcpClient();
            first.ReceiveTimeout = 5000;
            Assert.Equal(0, first.GetStream().Read(new byte[1], 0, 1));

            comm.Disconnect();
            listener.Stop();
        }

        [Fact]
        public void Parameter_and_task_events_reach_the_instrument_status()
        {
            using var board = new FakeBoard();
            var status = new InstrumentStatus(new EventAggregator(), new StateLock());
            var controller = Connect(board, status);

            board.SendEvent("EVT\t0:00:00:01.00\t43\t25.50");
            WaitFor(() => status.CurrentWaterTemp == 25.5f);
            board.SendEvent("EVT\t0:00:00:01.10\t94\t1");
            WaitFor(() => status.AcousticsOn);

            controller.DoTreatment(10f, 100, 5f, 2f);
            Assert.Equal("r", board.Values["22"]);
            Assert.Equal(InstrumentTaskResult.Active, status.TreatmentTaskResult);
            board.SendTask("TSK\t0:00:00:12.02\t0\t22\t-er");
            WaitFor(() => status.TreatmentTaskResult == InstrumentTaskResult.Success);
        }

        [Fact]
        public void Values_keep_their_decimal_point_on_a_host_whose_culture_uses_a_comma()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                using var board = new FakeBoard();
                var status = new InstrumentStatus(new EventAggregator(), new StateLock());
                var controller = Connect(board, status);

                controller.SetPeakIncidentPower(42.5f);
                Assert.Equal("42.5", board.Values["18"]);
                board.Values["43"] = "25.5";
                Assert.Equal(25.5f, controller.GetWaterTemperature());
                board.SendEvent("EVT\t0:00:00:01.00\t43\t24.50");
                WaitFor(() => status.CurrentWaterTemp == 24.5f);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        private sealed class NoCurrentMethod : ICurrentMethodManager
        {
            public string CurrentMethodName => null;
            public IMethod CurrentMethod => null;
            public IHolder CurrentHolder => null;
            public MethodValidationResult MethodValidationResult => default;
            public MethodValidationResult SetCurrentMethodName(string newMethodName, ActionSource actionSource, bool checkIfMethodIsRunning = true, bool forceUpdate = false) => default;
            public void RefreshCurrentMethod(bool checkIfMethodIsRunning) { }
        }

        [Fact]
        public void Emulator_runs_a_water_level_task_to_success()
        {
            var status = new InstrumentStatus(new EventAggregator(), new StateLock());
            var emulator = new Acoustic230ControllerEmulator(status, new EventAggregator(), new NoCurrentMethod());
            emulator.StartStatusUpdates();

            emulator.StartWaterLevelControl();
            Assert.Equal(InstrumentTaskResult.Active, status.WaterLevelTask.Result);
            WaitFor(() => status.WaterLevelTask.Result == InstrumentTaskResult.Success);
            emulator.StopStatusThread();
        }

        [Fact]
        public void Emulator_starts_its_status_updates_again_after_a_disconnect()
        {
            var status = new InstrumentStatus(new EventAggregator(), new StateLock());
            var emulator = new Acoustic230ControllerEmulator(status, new EventAggregator(), new NoCurrentMethod());
            emulator.StartStatusUpdates();
            emulator.Disconnect();
            emulator.Disconnect();

            emulator.StartStatusUpdates();
            emulator.StartWaterLevelControl();
            WaitFor(() => status.WaterLevelTask.Result == InstrumentTaskResult.Success);
            emulator.StopStatusThread();
        }
    }
}
