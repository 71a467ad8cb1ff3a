using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Scripting.Hosting;
using Newtonsoft.Json;
using Prism.Events;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Scripting;
using Taldarix.Scripting.Core;
using Taldarix.SonoLab.APIClient;
using Taldarix.SonoLab.APIClient.Interfaces;
using Xunit;

namespace Taldarix.Tests
{
    // One class, so its tests run one after another: they share the executor's static abort flag and the script logger.
    // ScriptExecutor.Run shows WPF dialogs on its error paths and cannot be compiled where WPF is absent, so these tests
    // execute the script that the executor's constructor prepared (engine, search paths, prelude, builtins) on its scope.
    public class ScriptingTests : IDisposable
    {
        private readonly string _folder = Directory.CreateTempSubdirectory("ScriptingTests").FullName;

        public ScriptingTests()
        {
            typeof(Standards).GetProperty("SonoLab10LogsDirectory").SetValue(Standards.Instance, _folder);
        }

        public void Dispose()
        {
            ScriptExecutor.ClearAbort();
            // the logger creates its files in order on its own thread: the last one there means none is pending
            string logFile = ScriptLogger.Instance.LogFilePath ?? "";
            SpinWait.SpinUntil(() => !logFile.StartsWith(_folder) || File.Exists(logFile), 5000);
            Directory.Delete(_folder, true);
        }

        private ScriptExecutor CreateExecutor(string name, string source)
        {
            var commandsObject = new CommandsObject();
            return new ScriptExecutor(source, Path.Combine(_folder, name), commandsObject, new ScriptingHelpers(commandsObject), new EventAggregator());
        }

        private static ScriptScope Execute(ScriptExecutor executor)
        {
            object Field(string name) => typeof(ScriptExecutor).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(executor);
            var scope = (ScriptScope)Field("_scriptScope");
            ((ScriptSource)Field("_scriptSource")).Execute(scope);
            return scope;
        }

        [Fact]
        public void ScriptRunsWithTheExecutorsBuiltinsAndLogs()
        {
            var executor = CreateExecutor("compute.py", "import time\nlog.WriteLine('computing')\nresult = 6 * 7\nhelpers.LogInfo('result %d' % result)\n");

            ScriptScope scope = Execute(executor);

            Assert.Equal(42, scope.GetVariable<int>("result"));
            string logFile = ScriptLogger.Instance.LogFilePath;
            Assert.StartsWith(Path.Combine(_folder, "compute.py_"), logFile);
            Assert.True(SpinWait.SpinUntil(() => File.Exists(logFile) && File.ReadAllText(logFile).Contains("computing"), 5000));
        }

        [Fact]
        public void ParseTellsASyntaxErrorFromAGoodScript()
        {
            Assert.True(ScriptExecutor.Parse("x = 1\n", out string noError));
            Assert.Null(noError);
            Assert.False(ScriptExecutor.Parse("def (:\n", out string error));
            Assert.Contains("SyntaxError", error);
        }

        [Fact]
        public void AbortStopsASleepingScriptLoop()
        {
            var run = Task.Run(() => Execute(CreateExecutor("loop.py", "while True:\n    context.Sleep(10)\n")));
            Thread.Sleep(300);

            Assert.True(ScriptExecutor.Abort());
            Assert.False(ScriptExecutor.Abort());
            var thrown = Assert.Throws<AggregateException>(() => run.Wait(5000));
            Assert.IsType<SonoLabScriptAbortException>(thrown.InnerException);
        }

        [Fact]
        public void ScriptDrivesTheProgramThroughTheApiUntilAborted()
        {
            var received = new List<string>();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                {
                    listener.Stop();
                    var requestResponse = new RequestResponse(bufferSize: 65536);
                    while (requestResponse.ReceiveMessage(stream, 5000, out string requestString))
                    {
                        var request = JsonConvert.DeserializeObject<Request>(requestString);
                        lock (received) received.Add(request.RequestType);
                        requestResponse.SendResponse(stream, JsonConvert.SerializeObject(new Reply { RequestType = request.RequestType, RequestId = request.RequestID, RequestResult = true, StatusCode = StatusCode.Ok }), 5000);
                    }
                }
            });
            // a later run, as from the editor (each run has its own command object), on the API address of the listener
            CreateExecutor("earlier.py", "");
            var executor = CreateExecutor("api.py", "api.Connect()\nwhile True:\n    api.GetDeviceStatus()\n");
            Commands.IPAddress = "127.0.0.1";
            Commands.Port = (ushort)((IPEndPoint)listener.LocalEndpoint).Port;

            var run = Task.Run(() => Execute(executor));
            Assert.True(SpinWait.SpinUntil(() => { lock (received) return received.Count > 2; }, 5000));
            ScriptExecutor.Abort();

            var thrown = Assert.Throws<AggregateException>(() => run.Wait(5000));
            Assert.IsType<SonoLabScriptAbortException>(thrown.InnerException);
            Assert.Equal("Connect", received[0]);
            Assert.Equal("GetDeviceStatus", received[1]);
        }

        [Fact]
        public void ExcelHelperWritesCellsAndReadsThemBack()
        {
            var excel = new ExcelHelper();
            excel.AddWorksheet("Results");
            excel.SetCell(1, 1, "Sample");
            excel.SetCellInt(1, 2, 7);
            excel.SetCellDouble(2, 2, 2.5);

            Assert.Equal("Sample", excel.GetCell(1, 1));
            Assert.Equal("7", excel.GetCell(1, 2));
            Assert.Equal(2.5.ToString(), excel.GetCell(2, 2));
            Assert.Equal("", excel.GetCell(3, 3));
        }

        [Fact]
        public void CellAddressesNameColumnsBeyondZWithTwoLetters()
        {
            Assert.Equal("z9", XLRange.ToA1(9, 26, false));
            Assert.Equal("$aa$12", XLRange.ToA1(12, 27, true));
            Assert.Equal("ab3", new XLRange().ToA1(Tuple.Create(3, 28)));
        }

        [Fact]
        public void MillimetresAreReadFromTheDigitsBeforeTheUnit()
        {
            var helpers = new ScriptingHelpers(new CommandsObject());

            Assert.Equal(12, helpers.GetMM("Plate_12mm"));
            Assert.Equal(0, helpers.GetMM("Plate"));
        }

        [Fact]
        public void LinesQueuedForAScriptsLogStayInItWhenTheNextScriptStarts()
        {
            ScriptLogger.Instance.CreateFile(Path.Combine(_folder, "first.py"));
            string firstLog = ScriptLogger.Instance.LogFilePath;
            // the first log is held open once made, so its queued lines wait for their retries until the next script has started
            FileStream held = null;
            Assert.True(SpinWait.SpinUntil(() =>
            {
                try { held = new FileStream(firstLog, FileMode.Open, FileAccess.ReadWrite, FileShare.None); return true; }
                catch (IOException) { return false; }
            }, 5000));
            using (held)
            {
                ScriptLogger.Instance.WriteLine("first line");
                ScriptLogger.Instance.Write(".");
                ScriptLogger.Instance.CreateFile(Path.Combine(_folder, "second.py"));
            }
            string secondLog = ScriptLogger.Instance.LogFilePath;
            Assert.True(SpinWait.SpinUntil(() => File.Exists(secondLog) && File.ReadAllText(firstLog).EndsWith("."), 10000));

            Assert.StartsWith("first line", File.ReadAllText(firstLog));
            Assert.EndsWith(Environment.NewLine + ".", File.ReadAllText(firstLog));
            Assert.Equal("", File.ReadAllText(secondLog));
        }
    }
}
