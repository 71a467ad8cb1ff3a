using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Prism.Events;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.MotionController;
using Taldarix.SonoLab;
using Unity;
using Xunit;

namespace Taldarix.Tests
{
    /// <summary>
    /// The motion controller as the container picks it for the R230 (emulated, or over TCP to a fake Galil board on 127.0.0.1).
    /// </summary>
    public class MotionTests : IDisposable
    {
        private readonly UnityContainer _container = new UnityContainer();
        private IMotionController _motion;

        public MotionTests()
        {
            R230Configuration.SetInstrumentOverrides();
            InstrumentConfiguration.Motion_MovementSpeeds = new List<double> { 1000, 1000, 1000, 1000 };
            _container.RegisterInstance<IEventAggregator>(new EventAggregator());
        }

        public void Dispose()
        {
            _motion?.Disconnect();
            _container.Dispose();
            InstrumentConfiguration.Taldarix_EmulateMotionController = false;
        }

        private IMotionController Resolve(bool emulate)
        {
            InstrumentConfiguration.Taldarix_EmulateMotionController = emulate;
            new ContainerRegistrationManager(_container).DoCompositionRoot();
            _motion = _container.Resolve<IMotionController>();
            return _motion;
        }

        [Fact]
        public void EmulatorHomesMovesScansAndDithers()
        {
            var motion = Resolve(emulate: true);
            var status = _container.Resolve<IInstrumentStatus>();
            Assert.IsType<MotionControllerEmulator>(motion);
            motion.Init();
            motion.MoveAbsolute(new Coordinate(-50, -5, 20), true);
            motion.WaitTillNotMoving();

            motion.EstablishHome();
            motion.WaitTillNotMoving();
            Assert.True(status.IsHomeEstablished);
            Assert.True(status.Position.IsNear(new Coordinate(0, 0, 0, 0)));

            motion.MoveTo(InstrumentLocation.Load);
            motion.WaitTillNotMoving();
            Assert.Equal(MoveResult.MoveSucceeded, motion.LastMoveResult);
            Assert.True(status.Position.IsNear(new Coordinate(0, -5, 35, 0)));

            // a scan: dither on Y while X moves to the scan end at the scan speed
            motion.SetDitherParameters(0, 1, 0, 5);
            motion.StartDither();
            Assert.True(status.Dithering);
            motion.SetSpeeds(new List<double> { 400, 1000, 1000, 1000 });
            motion.SingleAxisAbsoluteMove(Axis.A, -60);
            motion.WaitTillNotMoving(null, true);
            motion.StopDither();
            motion.WaitTilNotDithering();
            Assert.False(status.Dithering);
            Assert.Equal(-60, status.Position[0], 2);
        }

        [Fact]
        public void EmulatorStopEndsAMoveAndLimitsRefuseOne()
        {
            var motion = Resolve(emulate: true);
            var status = _container.Resolve<IInstrumentStatus>();
            motion.Init();
            motion.SetSpeeds(new List<double> { 20, 20, 20, 20 });
            motion.SingleAxisAbsoluteMove(Axis.A, -100);
            Thread.Sleep(150);
            motion.StopMotion(true);
            motion.WaitTillNotMoving();
            Assert.Equal(MoveResult.MoveStoppedManually, motion.LastMoveResult);
            Assert.InRange(status.Position[0], -20, -1);
            Assert.False(motion.RetryUnless_RetryWillAlwaysFail(new SonoLabMotionException("stopped")));

            var ex = Assert.Throws<SonoLabMotionException>(() => motion.MoveAbsolute(new Coordinate(-200, 0, 0), true));
            Assert.Equal(MotionErrorType.TargetBeyondSoftLimit, ex.MotionControllerError);
            Assert.Equal(MoveResult.MoveNotStarted, motion.LastMoveResult);
        }

        [Fact]
        public void ControllerSendsGalilCommandsAndParsesReplies()
        {
            using var board = new FakeGalilBoard();
            InstrumentConfiguration.Motion_IP_Address = $"127.0.0.1:{board.Port}";
            var motion = Resolve(emulate: false);
            Assert.IsType<MotionController.MotionController>(motion);
            motion.Init(null, true);

            motion.MoveAbsolute(new Coordinate(-10, -2, 5), true);
            Assert.Contains("PA -25197,-10079,25197", board.Received);
            Assert.Contains("BG ABC", board.Received);

            // the board's reply: positions in microsteps and the Galil code's Status (homed)
            ICoordinate position = motion.ReadPositions(directRead: true);
            Assert.True(position.IsNear(new Coordinate(-10, -2, 5, 0)));
            Assert.True(_container.Resolve<IInstrumentStatus>().IsHomeEstablished);

            // '?' replies: the error text comes from TC1; a command that is only refused while running is retried, a bad one is not
            Assert.Contains("Unrecognized command", motion.SendWithoutVerify("XX"));
            var busy = Assert.Throws<SonoLabMotionException>(() => motion.BurnParameters());
            Assert.True(motion.RetryUnless_RetryWillAlwaysFail(busy));
            var bad = Assert.Throws<SonoLabMotionException>(() => motion.AssignIP("300.1.1.1"));
            Assert.False(motion.RetryUnless_RetryWillAlwaysFail(bad));
        }

        /// <summary>
        /// Answers Galil commands ('\r' or ';' separated) with data lines and ':', or '?' for an error.
        /// </summary>
        private sealed class FakeGalilBoard : IDisposable
        {
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly Dictionary<string, string> _replies = new Dictionary<string, string>
            {
                ["RP"] = "-25197, -10079, 25197, 0", ["TP"] = "-3937, -1575, 3937, 0", ["TV"] = "0, 0, 0, 0",
                ["SC"] = "1, 1, 1, 1", ["TS"] = "14, 14, 14, 14", ["MG Status"] = "1.0000",
            };
            private readonly Dictionary<string, string> _errors = new Dictionary<string, string>
            {
                ["XX"] = "1 Unrecognized command", ["BN"] = "7 Command not valid while running", ["IA 300,1,1,1"] = "6 Number out of range",
            };

            public List<string> Received { get; } = new List<string>();
            public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

            public FakeGalilBoard()
            {
                _listener.Start();
                new Thread(Serve) { IsBackground = true }.Start();
            }

            private void Serve()
            {
                try
                {
                    using TcpClient client = _listener.AcceptTcpClient();
                    NetworkStream stream = client.GetStream();
                    string lastError = null;
                    var line = new StringBuilder();
                    int b;
                    while ((b = stream.ReadByte()) >= 0)
                    {
                        if (b != '\r') { line.Append((char)b); continue; }
                        foreach (string command in line.ToString().Split(';'))
                        {
                            lock (Received) Received.Add(command);
                            string reply;
                            if (_errors.ContainsKey(command)) { lastError = _errors[command]; reply = "?"; }
                            else if (command == "TC1") reply = lastError + "\r\n:";
                            else reply = _replies.TryGetValue(command, out string data) ? data + "\r\n:" : ":";
                            stream.Write(Encoding.ASCII.GetBytes(reply));
                        }
                        line.Clear();
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is SocketException || ex is ObjectDisposedException)
                {
                    // the test ended
                }
            }

            public void Dispose() => _listener.Stop();
        }
    }
}
