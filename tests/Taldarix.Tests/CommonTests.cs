using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using Prism.Events;
using Taldarix.Common;
using Taldarix.Common.Configuration;
using Taldarix.Common.Database;
using Taldarix.Common.FileSystem;
using Taldarix.Common.Interfaces;
using Unity;
using Xunit;
using File = System.IO.File;

namespace Taldarix.Tests
{
    // One class, so its tests run one after another: they share InstrumentConfiguration, SonoLabDatabase and the current folder.
    public class CommonTests : IDisposable
    {
        private readonly string _folder = Directory.CreateTempSubdirectory("CommonTests").FullName;

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ConfigFileSettingsAreAppliedAndBadOnesReported()
        {
            string path = Path.Combine(_folder, "SonoLab.config");
            File.WriteAllText(path, @"<?xml version=""1.0"" encoding=""utf-8"" ?>
<configuration>
    <appSettings>
        <add key=""Application_Beep"" value=""true"" />
        <add key=""Motion_LoadPosition"" value=""1.5, -2, 35"" />
        <add key=""Reconnect_Max_WaitTime"" value=""soon"" />
        <add key=""No_Such_Setting"" value=""1"" />
    </appSettings>
</configuration>");
            InstrumentConfiguration.Application_Beep = false;

            // LoadSettings is what ConfigurationOverrides runs on each config file; its caller also shows the results in a WPF dialog
            var loadSettings = typeof(ConfigurationOverrides).GetMethod("LoadSettings", BindingFlags.NonPublic | BindingFlags.Static);
            var results = (List<SettingLoadResult>)loadSettings.Invoke(null, new object[] { CustomConfigFile.CreateCustomConfigFile(path) });

            Assert.True(InstrumentConfiguration.Application_Beep);
            Assert.True(ConfigurationOverrides.IsOverridden(() => InstrumentConfiguration.Application_Beep));
            Assert.Equal(new[] { 1.5, -2, 35 }, InstrumentConfiguration.Motion_LoadPosition.ToList());
            Assert.Equal(2, results.Count);
            Assert.Contains(results, r => r.Outcome == SettingLoadOutcome.InvalidSettingValue && r.SettingName == "Reconnect_Max_WaitTime" && r.SettingValue == "soon");
            Assert.Contains(results, r => r.Outcome == SettingLoadOutcome.UnrecognizedSetting && r.SettingName == "No_Such_Setting");
        }

        [Fact]
        public void KeyValueStoreKeepsValuesInItsSQLiteFile()
        {
            SonoLabDatabase.SQLiteFilePath = Path.Combine(_folder, "SonoLab.sqlite");
            var startTime = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Local);
            var writer = new KeyValueRepository();
            writer.SetValue(DatabaseKey.LastSonoLabStartTime, startTime);
            writer.SetValue(DatabaseKey.BoardSettingsFailures, new Dictionary<string, List<int>> { ["Gain"] = new List<int> { 1, 2 } });
            writer.SetValue(DatabaseKey.ExportFilePath, "old");
            writer.SetValue(DatabaseKey.ExportFilePath, "new");

            var reader = new KeyValueRepository();
            Assert.Equal(startTime, reader.GetDateTimeValue(DatabaseKey.LastSonoLabStartTime));
            Assert.Equal(new List<int> { 1, 2 }, reader.GetObjectValue<Dictionary<string, List<int>>>(DatabaseKey.BoardSettingsFailures, out bool found)["Gain"]);
            Assert.True(found);
            Assert.Equal("new", reader.GetValue(DatabaseKey.ExportFilePath));
            Assert.Null(reader.GetIntValue(DatabaseKey.RemindToArchiveEvery));
            Assert.True(reader.DeleteKey(DatabaseKey.ExportFilePath));
            Assert.False(new KeyValueRepository().KeyExists(DatabaseKey.ExportFilePath));
        }

        [Fact]
        public void KeyValueStoreKeepsEachClusterInstrumentsValuesApart()
        {
            SonoLabDatabase.SQLiteFilePath = Path.Combine(_folder, "SonoLab.sqlite");
            var common = new KeyValueRepository();
            var first = new KeyValueRepository();
            first.GetInstrumentName += key => "First";
            common.SetValue(DatabaseKey.ScheduleIsEnabled, false);
            first.SetValue(DatabaseKey.ScheduleIsEnabled, true);

            Assert.Equal(1, common.RenameInstrument("First", "Second"));
            var second = new KeyValueRepository();
            second.GetInstrumentName += key => "Second";
            Assert.True(second.GetBoolValue(DatabaseKey.ScheduleIsEnabled));
            Assert.False(first.KeyExists(DatabaseKey.ScheduleIsEnabled));
            Assert.False(common.GetBoolValue(DatabaseKey.ScheduleIsEnabled));
            Assert.Equal(1, common.DeleteInstrument("Second"));
            Assert.False(second.KeyExists(DatabaseKey.ScheduleIsEnabled));
        }

        // The acoustic board: answers each parameter number it is asked for
        public interface IFakeInstrument230 : IInstrument, IInstrument230 { }

        public class FakeInstrument230 : DispatchProxy
        {
            protected override object Invoke(System.Reflection.MethodInfo method, object[] args)
            {
                switch (method.Name)
                {
                    case "get_LargestGUIx": return 3;
                    case "SendDirectMessage": return "value" + args[0];
                    default: return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
                }
            }
        }

        [Fact]
        public void ParametersDatabaseRecordsSessionsOperationsAndParameterValues()
        {
            string currentDirectory = Directory.GetCurrentDirectory();
            // The SonoLab 10 folder is relative here (no CommonDocuments folder on Linux): the database lands in the test's folder
            Directory.SetCurrentDirectory(_folder);
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Standards.Instance.SonoLab10Directory + "\\" + ParametersDatabase.DEFAULT_DATABASE_FILENAME));
                InstrumentConfiguration.Instrument = InstrumentType.R230;
                InstrumentConfiguration.Taldarix_EmulateAcousticController = false;
                var instrumentStatus = new InstrumentStatus(new EventAggregator(), new StateLock()) { AcousticsConnected = true };
                var manager = new ParamOperationsManager(new EventAggregator(), DispatchProxy.Create<IFakeInstrument230, FakeInstrument230>(), instrumentStatus);

                int session = manager.AddNewSession();
                manager.UpdateInstrumentSerialNumber("SN7");
                manager.StartOperation(ParameterOperationContext.OnDemand, "by test");

                Assert.Equal(session, manager.Get_PK_CurrentSession());
                Assert.Equal("SN7", manager.GetInstrumentSerialNumber());
                var records = manager.GetParamsForLatestSession("SN7").OrderBy(r => r.ParamGUIx).ToList();
                Assert.Equal(new[] { "value0", "value1", "value2", "value3" }, records.Select(r => r.ParamValue));
                Assert.All(records, r => Assert.Equal(("SN7", "On-Demand", "by test"), (r.SerialNumber, r.Context, r.Note)));
            }
            finally
            {
                Directory.SetCurrentDirectory(currentDirectory);
            }
        }

        [Fact]
        public void ParameterCategoriesLoadFromTheShippedFileAndFilterTheSavedSession()
        {
            string currentDirectory = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(_folder);
            try
            {
                Directory.CreateDirectory(Standards.Instance.SonoLab10Directory);
                InstrumentConfiguration.Instrument = InstrumentType.R230;
                var instrumentStatus = new InstrumentStatus(new EventAggregator(), new StateLock()) { AcousticsConnected = true };
                var manager = new ParamOperationsManager(new EventAggregator(), DispatchProxy.Create<IFakeInstrument230, FakeInstrument230>(), instrumentStatus);

                manager.AddNewSession();
                manager.UpdateInstrumentSerialNumber("SN8");
                manager.StartOperation(ParameterOperationContext.OnDemand, "by test");

                string category = Assert.Single(manager.Categories);
                Assert.Equal(4, manager.GetParamsForLatestSession("SN8", category).Count());
            }
            finally
            {
                Directory.SetCurrentDirectory(currentDirectory);
            }
        }

        [Fact]
        public void FileLoggerWritesALine()
        {
            string logFile = Path.Combine(_folder, "SonoLab.log");
            var appender = new FileAppender { File = logFile, Layout = new PatternLayout("%level %message%newline"), ImmediateFlush = true };
            appender.ActivateOptions();
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(FileLogger).Assembly), appender);
            try
            {
                new FileLogger("CommonTests").Warn("water level checked");

                string text = "";
                for (int i = 0; i < 50 && !text.Contains("water level checked"); i++)
                {
                    Thread.Sleep(100);
                    using (var stream = new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        text = new StreamReader(stream).ReadToEnd();
                }
                Assert.Matches(@"WARN Thread:\[.*\] - water level checked", text);
            }
            finally
            {
                LogManager.GetRepository(typeof(FileLogger).Assembly).ResetConfiguration();
                appender.Close();
            }
        }

        [Fact]
        public void InstrumentStatusPublishesChanges()
        {
            var eventAggregator = new EventAggregator();
            var connected = new List<bool>();
            var positions = new List<ICoordinate>();
            eventAggregator.GetEvent<Taldarix.Common.Events.StatusAcousticsConnectedChanged>().Subscribe(connected.Add);
            eventAggregator.GetEvent<Taldarix.Common.Events.StatusPositionChanged>().Subscribe(positions.Add);
            var status = new InstrumentStatus(eventAggregator, new StateLock());

            status.AcousticsConnected = true;
            status.AcousticsConnected = true;
            status.AcousticsConnected = false;
            status.Position = new Coordinate(1, 2);
            status.Position = new Coordinate(1, 2);
            status.Position = null;

            Assert.Equal(new[] { true, false }, connected);
            Assert.Equal(2, positions.Count);
            Assert.Null(positions[1]);
        }

        [Fact]
        public void BoardErrorsListOnlyTheFlagsThatAreSet()
        {
            var status = new InstrumentStatus(new EventAggregator(), new StateLock());
            ulong doorOpenAnd48vLow = (ulong)(Acoustic230Errors.DoorOrCoverOpenFault | Acoustic230Errors.Voltage48vCriticallyLow);

            Assert.Equal(new[] { "Door or Cover open", "Voltage 48v Critically Low" }, status.GetDetailedBoardErrors(doorOpenAnd48vLow).Split(Environment.NewLine));
        }

        [Fact]
        public void TransducerDoseTotalsKeepTheirPrecision()
        {
            SonoLabDatabase.SQLiteFilePath = Path.Combine(_folder, "SonoLab.sqlite");
            var repository = new DosageRepository();
            repository.AddDosageReading("XD1", 123456.789, 1);
            repository.AddDosageReading("XD1", 1, 0.5);

            Assert.Equal(123457.789, repository.GetDosageForTransducer("XD1").TotalDose, 6);
            Assert.Equal(123457.789, repository.DoseHistory.Single().TotalDose, 6);
        }

        [Fact]
        public void WaterLevelChangeIsAveragedOverNeighbouringSamplesAfterTheBufferWraps()
        {
            var level = new TimeAveragedFloat(3, 0);
            foreach (var sample in new[] { 1f, 2f, 3f, 10f })
                level.AddSample(sample);

            // Held samples, oldest first: 2, 3, 10
            Assert.Equal(4f, level.AverageChange);
        }

        [Fact]
        public void CalibrationValuesRoundToSignificantDigits()
        {
            Assert.Equal(12300f, NumberHelpers.RoundToSignificantDigits(12345.678f, 3));
            Assert.Equal(0.0012346f, NumberHelpers.RoundToSignificantDigits(0.00123456f, 5));
        }

        [Fact]
        public void TestThreadActionFailureReachesItsCallerAndLaterActionsStillRun()
        {
            // UIHelpers runs UI work on this thread in test hosts
            var type = typeof(NumberHelpers).Assembly.GetType("Taldarix.Common.UITestThread");
            var testThread = Activator.CreateInstance(type, true);
            void Invoke(string name, Action action) => type.GetMethod(name).Invoke(testThread, new object[] { action });
            try
            {
                var failure = Assert.Throws<TargetInvocationException>(() => Invoke("Invoke", () => throw new InvalidOperationException("no window")));
                Assert.IsType<InvalidOperationException>(failure.InnerException);

                var release = new ManualResetEventSlim();
                var laterActionRan = new ManualResetEventSlim();
                Invoke("InvokeAsync", () => { release.Wait(); throw new InvalidOperationException("no window"); });
                Invoke("InvokeAsync", laterActionRan.Set);
                release.Set();
                Assert.True(laterActionRan.Wait(5000));
            }
            finally
            {
                type.GetMethod("StopTestThreadWhenEmpty").Invoke(testThread, null);
            }
        }

        [Fact]
        public void ParameterValuesAreHeldToTheirLimitsAndTheHolders()
        {
            InstrumentConfiguration.Instrument = InstrumentType.R230;
            TagLookup.Singleton.LoadParametersFile();
            var plate = new Plate { MaxPIP = 100, EnforceMaxPIP = true, Max_B_DitherDistance = 2, EnforceMax_B_DitherDistance = true };

            Assert.Equal(ParameterValidationResult.Success, ParameterValidation.Validate("AFA.DF", "10"));
            Assert.Equal(ParameterValidationResult.Failure, ParameterValidation.Validate("AFA.DF", "60"));
            Assert.Equal(ParameterValidationResult.Failure, ParameterValidation.Validate("AFA.CPB", "200.5"));
            Assert.Equal(ParameterValidationResult.Failure, ParameterValidation.Validate("Plate.PlateName", ""));
            Assert.Equal(ParameterValidationResult.Success, ParameterValidation.ValidatePIP(plate, "90", "AFA.PIP"));
            Assert.Equal(ParameterValidationResult.Failure, ParameterValidation.ValidatePIP(plate, "150", "AFA.PIP"));
            Assert.Equal(ParameterValidationResult.Failure, ParameterValidation.ValidateDither(plate, "3", "Scan.BDitherRadius"));
            Assert.Equal(ParameterValidationResult.Success, ParameterValidation.ValidateDither(plate, "3", "Process.ADither"));
            Assert.Equal(ParameterValidationResult.Failure, ParameterValidation.ValidateMinTemp(21, 20));
        }

        [Fact]
        public void CoordinatesAndHolderPositionsParse()
        {
            InstrumentConfiguration.Motion_NumberOfAxes = 3;
            Assert.Equal(new[] { 1.5, -2, 35 }, new Coordinate(" 1.5, -2,35 ").ToList());
            Assert.True(Coordinate.TryParse("0, 2.25, 3", out Coordinate coordinate));
            Assert.Equal("0.0, 2.25, 3.0", coordinate.ToString());
            Assert.False(Coordinate.TryParse("1, 2, 3, 4", out _));   // more values than axes
            Assert.False(Coordinate.TryParse("1, x", out _));
            Assert.False(Coordinate.IsValidCoordinateString("1, 2, 3, 4"));

            Assert.True(HolderPositionHelper.TryParseHolderPosition("C4", out HolderPosition position));
            Assert.Equal(HolderPosition.C4, position);
            Assert.Equal(HolderPosition.C4, HolderPositionHelper.ColumnAndRowNumbersToHolderPosition(4, 3));
            Assert.Equal(HolderPosition.H12, HolderPositionHelper.StringToHolderPosition("H12"));
            Assert.False(HolderPositionHelper.TryParseHolderPosition("4C", out _));
            Assert.False(HolderPositionHelper.TryParseHolderPosition("All", out _));
            Assert.Throws<ArgumentException>(() => HolderPositionHelper.StringToHolderPosition("Z99"));
        }

        [Fact]
        public void FolderZipsAndUnzipsWithItsContents()
        {
            string source = Path.Combine(_folder, "Methods");
            Directory.CreateDirectory(source);
            File.WriteAllText(Path.Combine(source, "Prime.mthd"), "<Method />");
            File.WriteAllBytes(Path.Combine(source, "Plate.plt"), new byte[] { 0, 1, 2, 255 });
            File.WriteAllBytes(Path.Combine(source, "Old.zip"), new byte[] { 80, 75, 5, 6 });
            string zipPath = Path.Combine(_folder, "Backup.zip");

            new ZipFolder(zipPath, false).CopyHere(new IFolder[] { new Folder(source, false, "Methods") });

            var zippedFolder = new ZipFolder(zipPath, false).GetDescendantFolder("Methods");
            Assert.Equal(new[] { "Methods" }, new ZipFolder(zipPath, false).GetChildFolderNames());
            string restored = Path.Combine(_folder, "Restored");
            Directory.CreateDirectory(restored);
            new Folder(restored, false, "Restored").CopyHere(zippedFolder.GetChildFiles());

            Assert.Equal(new[] { "Old.zip", "Plate.plt", "Prime.mthd" }, Directory.GetFiles(restored).Select(Path.GetFileName).OrderBy(name => name));
            Assert.All(new Folder(source, false, "Methods").GetChildFiles(), file =>
                Assert.True(file.HasSameContent(new Taldarix.Common.FileSystem.File(Path.Combine(restored, file.Filename)))));
            Assert.False(zippedFolder.GetDescendantFile("Missing.mthd").HasSameContent(new Taldarix.Common.FileSystem.File(Path.Combine(source, "Prime.mthd"))));
        }

        [Fact]
        public void ByteCountsFormatUpToTerabytes()
        {
            Assert.Equal("1.5 KB", Taldarix.Common.Helpers.DoubleExtensionMethods.FormatBytes(1536).Replace(',', '.'));
            Assert.Equal("1024.0 TB", Taldarix.Common.Helpers.DoubleExtensionMethods.FormatBytes(Math.Pow(1024, 5)).Replace(',', '.'));
            Assert.Equal("1024.0 TB", Taldarix.Common.Helpers.LongExtensionMethods.FormatBytes(1L << 50).Replace(',', '.'));
        }

        [Fact]
        public void ColumnValidatedPlateExpandsEachColumnOnce()
        {
            InstrumentConfiguration.Instrument = InstrumentType.R230;   // a line transducer
            TagLookup.Singleton.LoadParametersFile();
            var method = new Method { Holder = new Plate { NumberOfRows = 8, NumberOfColumns = 12, RFIDScanLevel = RFIDScanLevel.Column } };
            method.MethodSteps.Add(new ProcessStep(new Step[] { new DelayStep(5) }, new List<HolderInfo> { new HolderInfo(HolderPosition.A1), new HolderInfo(HolderPosition.B1) }, 0, 0, 0, 0, 0));

            var positions = method.GetExpandedPositions().ToList();
            Assert.Equal(8, positions.Count);
            Assert.Equal(8, positions.Distinct().Count());
        }

        [Fact]
        public void NoLastInstrumentTypeRecordedConfiguresWithoutOverrides()
        {
            // Backup and Restore's start (its App.OnStartup) on a database where SonoLab never recorded a type
            SonoLabDatabase.SQLiteFilePath = Path.Combine(_folder, "SonoLab.sqlite");
            var container = new UnityContainer();
            container.RegisterType<IKeyValueRepository, KeyValueRepository>();
            container.RegisterType<ILastInstrumentTypeRunRepository, LastInstrumentTypeRunRepository>();
            var instrumentType = container.Resolve<ILastInstrumentTypeRunRepository>().GetLastInstrumentTypeRun();

            // SetConfiguration's own step for the type; its next step reads the config files, whose reader loads WPF
            var setInstrumentOverrides = typeof(InstrumentConfigurationManager).GetMethod("SetInstrumentOverrides", BindingFlags.NonPublic | BindingFlags.Static);
            setInstrumentOverrides.Invoke(null, new object[] { instrumentType });

            Assert.Equal(InstrumentType.None, InstrumentConfiguration.Instrument);
        }

        public static double BathVolume => 2.5;

        [Fact]
        public void StaticPropertyOfATypeInAnotherAssemblyEvaluates()
        {
            Assert.Equal(2.5, StaticPropertyEvaluator.EvaluateDouble("Taldarix.Tests.CommonTests.BathVolume"));
        }

        [Fact]
        public void PowerBoardErrorIsAStartTreatmentFailure()
        {
            Assert.True(AcousticExceptionType.StartTreatmentCommandFailed_PowerBoardError.StartTreatmentCommandFailed());
            Assert.True(AcousticExceptionType.StartTreatmentCommandFailed_PowerBoardError.TreatmentDidNotStart());
        }
    }
}
