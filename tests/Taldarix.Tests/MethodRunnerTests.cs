using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Prism.Events;
using Taldarix.Common;
using Taldarix.Common.Database;
using Taldarix.Common.Events;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.InstrumentManager;
using Taldarix.SonoLab;
using Taldarix.SonoLab.History;
using Taldarix.SonoLab.MethodManager;
using Taldarix.SonoLab.UI.ViewModels;
using Unity;
using Unity.Lifetime;
using Xunit;

namespace Taldarix.Tests
{
    /// <summary>
    /// The container's MethodRunner on a recording fake instrument: a process step (treatment, delay) over A1 and A2;
    /// and on the emulated R230 as the program builds it for EMULATE.
    /// </summary>
    public class MethodRunnerTests : IDisposable
    {
        private readonly string _folder = Directory.CreateTempSubdirectory("MethodRunnerTests").FullName;
        private readonly string _previousFolder = Directory.GetCurrentDirectory();
        private IUnityContainer _container;
        private readonly Fake<IInstrument> _instrument;
        private readonly Fake<ISystemFailuresInfo> _failures;
        private readonly IEventAggregator _events = new EventAggregator();
        private readonly List<string> _niblets = new List<string>();
        private readonly ManualResetEventSlim _done = new ManualResetEventSlim();
        private readonly IHistoryFileWriter _historyFileWriter;
        private readonly ILimsFileWriter _limsFileWriter;
        private MethodState _finalState;
        private Instrument230 _emulated;
        private Dictionary<PropertyInfo, object> _configuration;

        public MethodRunnerTests()
        {
            InstrumentConfiguration.Instrument = InstrumentType.R230;
            InstrumentConfiguration.IPValidationRequirementApproach = IPValidationRequirementApproach.Holder;
            TagLookup.Singleton.LoadParametersFile();
            Directory.SetCurrentDirectory(_folder);
            SonoLabDatabase.SQLiteFilePath = Path.Combine(_folder, "SonoLab.sqlite");
            // the parser finds the positions manager in the program's container
            UnityContainerSingleton.Initialize();
            _container = UnityContainerSingleton.Instance;
            CurrentActivityManager.Initialize(_events);
            _container.RegisterInstance(_events);
            new ContainerRegistrationManager(_container).DoCompositionRoot();

            var method = new Method { Name = "Shear", TempSetpoint = 7, HolderName = "Plate96", Holder = new Plate { HolderName = "Plate96", NumberOfRows = 8, NumberOfColumns = 12 } };
            var positions = new List<HolderInfo> { new HolderInfo(HolderPosition.A1), new HolderInfo(HolderPosition.A2) };
            method.MethodSteps.Add(new ProcessStep(new Step[] { new TreatmentStep { ID = Guid.NewGuid(), PIP = 75, DF = 20, CPB = 200, Duration = 2 }, new DelayStep { ID = Guid.NewGuid(), Duration = 0.4f } }, positions, 0, 0, 0, 0, 0));
            var methodManager = Fake<ICurrentMethodManager>.Create();
            ((Fake<ICurrentMethodManager>)(object)methodManager).Returns["get_CurrentMethod"] = _ => method;
            Use(methodManager);
            _instrument = (Fake<IInstrument>)(object)Use(Fake<IInstrument>.Create());
            _failures = (Fake<ISystemFailuresInfo>)(object)Use(Fake<ISystemFailuresInfo>.Create());
            _container.Resolve<IInstrumentStatus>().OverrideTemp = true;

            // the history writers end their files on WaitForPostRunActionsDone before the test goes on
            _historyFileWriter = _container.Resolve<IHistoryFileWriter>();
            _limsFileWriter = _container.Resolve<ILimsFileWriter>();
            _events.GetEvent<MethodBeginNiblet>().Subscribe(n => { lock (_niblets) _niblets.Add(n.Name + (n is MotionNiblet m ? " " + m.Position : "")); }, true);
            _events.GetEvent<WaitForPostRunActionsDone>().Subscribe(s => { _finalState = s; _done.Set(); }, true);
        }

        public void Dispose()
        {
            _emulated?.DisconnectFromInstrument();
            foreach (var setting in _configuration ?? new Dictionary<PropertyInfo, object>())
                setting.Key.SetValue(null, setting.Value);
            Directory.SetCurrentDirectory(_previousFolder);
            UnityContainerSingleton.Initialize();
            Directory.Delete(_folder, true);
        }

        private T Use<T>(T instance)
        {
            _container.RegisterInstance(instance, new ContainerControlledLifetimeManager());
            return instance;
        }

        /// <summary>
        /// The container as the program builds it for EMULATE (the core's composition root, R230Application.RegisterInstrument;
        /// the acoustics board InstrumentTests.Board) in place of the constructor's fakes, the R230 configuration given back
        /// at the end; a method over the wells on Plate96 (tagged: the plate's RFID settings) saved, loaded through the current
        /// method manager, the R230 initialised.
        /// </summary>
        private async Task<Instrument230> EmulatedR230(string name, HolderPosition[] wells, Action<Plate> tagged = null)
        {
            _configuration = typeof(InstrumentConfiguration).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.CanRead && p.SetMethod != null && p.SetMethod.IsPublic).ToDictionary(p => p, p => p.GetValue(null));
            InstrumentConfiguration.SetDefaultValues();
            R230Configuration.SetInstrumentOverrides();
            InstrumentConfiguration.User_EmulationMode = true;
            if (tagged != null) InstrumentConfiguration.RFID_NumberOfEmulatedTags = 0; // the RFIDCommEmulator's one fixed tag ID (generated IDs are not counted)
            Standards.Instance.SetupSonoLab10Directories();
            File.Copy(Path.Combine(AppContext.BaseDirectory, "SystemFailureErrorCodes.xml"), "SystemFailureErrorCodes.xml");
            UnityContainerSingleton.Initialize();
            _container = UnityContainerSingleton.Instance;
            _container.RegisterInstance(_events);
            _container.RegisterType<IXDocument, XDocumentWrapper>();
            new ContainerRegistrationManager(_container).DoCompositionRoot();
            R230Application.RegisterInstrument(_container, Fake<IInstrumentInitService>.Create());
            _container.RegisterType<IAcoustic230Controller, InstrumentTests.Board>(new ContainerControlledLifetimeManager());
            _emulated = (Instrument230)_container.Resolve<IInstrument>();

            var plate = new Plate { Name = "Plate96", HolderName = "Plate96", NumberOfRows = 8, NumberOfColumns = 12, ColumnPitch = 9, RowPitch = 9, InstrumentPlateFamily = InstrumentPlateFamily.R230, Source = PlateSource.Taldarix };
            tagged?.Invoke(plate);
            ((HolderRepository)_container.Resolve<IHolderRepository>()).SaveHolder(plate, true, true);
            var method = new Method { Name = name, Instrument = InstrumentType.R230, HolderName = "Plate96", TempSetpoint = 20, MinRunningTemp = 17, MaxRunningTemp = 23 };
            method.MethodSteps.Add(new ProcessStep(new Step[] { new TreatmentStep { ID = Guid.NewGuid(), PIP = 75, DF = 20, CPB = 200, Duration = 1 } }, wells.Select(w => new HolderInfo(w)).ToList(), 0, 0, 0, 20, 0));
            _container.Resolve<IMethodRepository>().SaveMethod(method, true, true);
            var manager = _container.Resolve<ICurrentMethodManager>();
            // loaded before the instrument connects: once connected, a method change prepares the water through ExceptionHandler (WPF)
            Assert.Equal(MethodValidationResult.NoError, CurrentActivityManager.BeginActivity(ActivityType.SelectMethod, ActivityOrigin.API, () => manager.SetCurrentMethodName(name, ActionSource.API)));
            await _emulated.Init();
            _container.Resolve<IInstrumentStatus>().OverrideTemp = true; // the method options' temperature override: Init sets it from the configuration
            return _emulated;
        }

        private static void WaitFor(Func<bool> condition)
        {
            var deadline = DateTime.Now.AddSeconds(10);
            while (!condition() && DateTime.Now < deadline)
                Thread.Sleep(10);
            Assert.True(condition());
        }

        private string[] InstrumentCalls() { lock (_instrument.Calls) return _instrument.Calls.Select(c => c.StartsWith("set_") ? c : c.Split('(')[0]).ToArray(); }

        [Fact]
        public void RunsTheParsedNibletsThroughTheInstrumentAndTheHistoryRecordsTheRun()
        {
            _historyFileWriter.Enable();
            _limsFileWriter.Enable();
            var runner = _container.Resolve<IMethodRunner>();

            // as the API starts it: the run goes on within the activity, which ends with it
            CurrentActivityManager.BeginActivity(ActivityType.RunMethod, ActivityOrigin.API, () => runner.RunMethod());
            Assert.True(_done.Wait(10000));
            WaitFor(CurrentActivityManager.CanBeginActivity);

            Assert.Equal(MethodState.Completed, _finalState);
            Assert.Equal(new[] { "MethodNiblet", "ProcessNiblet", "MotionNiblet A1", "TreatmentNiblet", "DelayNiblet", "SampleDoneNiblet",
                "MotionNiblet A2", "TreatmentNiblet", "DelayNiblet", "SampleDoneNiblet", "EndProcessNiblet" }, _niblets);
            Assert.Equal(new[] { "PrepareToRunMethod", "SetRunWaterLevel", "WaitForWaterAdjustmentToComplete", "set_TempSetpoint(7)", "MoveToFirstPosition", "DoTreatment",
                "MoveAbsolute", "WaitTillNotMoving", "DoTreatment", "PerformPostMethodAction" }, InstrumentCalls());
            Assert.Contains("DoTreatment(75, 200, 20, 2", _instrument.Calls[5]);
            Assert.Equal("PerformPostMethodAction(True, Completed)", _instrument.Calls.Last());
            Assert.True(runner.EndTime - runner.StartTime >= TimeSpan.FromSeconds(0.8));

            var folder = Assert.Single(_container.Resolve<IHistoryDataRepository>().GetHistoryFolders());
            Assert.StartsWith($"Shear_{runner.StartTime:MM_dd_yyyy-HH-mm-ss}", folder.DirInfo.Name);
            var treatments = new ObservableCollection<ITreatmentReading>();
            string treatmentsFile = null;
            Assert.True(_container.Resolve<IHistoryDataService>().LoadTreatmentData(folder.DirInfo.FullName, treatments, ref treatmentsFile));
            Assert.Equal(2, treatments.Count);
            Assert.EndsWith("Method Completed,", File.ReadLines(Path.Combine(folder.DirInfo.FullName, treatmentsFile)).Last());
        }

        [Fact]
        public void PauseHoldsTheRunWhereItIsUntilResumeAndAbortStopsBeforeTheNextNiblet()
        {
            var runner = _container.Resolve<IMethodRunner>();
            var status = _container.Resolve<IInstrumentStatus>();
            var inDelay = new ManualResetEventSlim();
            _events.GetEvent<MethodBeginNiblet>().Subscribe(n => { if (n is DelayNiblet) inDelay.Set(); }, true);

            runner.RunMethod();
            Assert.True(inDelay.Wait(10000));
            runner.PauseMethod();
            WaitFor(() => status.CurrentMethodState == MethodState.Paused);
            Thread.Sleep(600); // longer than the delay: the run stays in it
            Assert.Equal("DelayNiblet", _niblets.Last());
            runner.ResumeMethod();
            Assert.True(_done.Wait(10000));
            Assert.Equal(MethodState.Completed, _finalState);
            Assert.True(runner.MethodWasPaused);
            Assert.Equal(11, _niblets.Count);
            Assert.Equal(2, _niblets.Count(n => n == "DelayNiblet"));

            _done.Reset();
            inDelay.Reset();
            _niblets.Clear();
            runner.RunMethod();
            Assert.True(inDelay.Wait(10000));
            runner.AbortMethod();
            Assert.True(_done.Wait(10000));
            Assert.Equal(MethodState.Aborted, _finalState);
            Assert.Equal("DelayNiblet", _niblets.Last());
            Assert.Equal("PerformPostMethodAction(False, Aborted)", _instrument.Calls.Last());
            Assert.Throws<SonoLabInvalidStateException>(() => runner.AbortMethod());
        }

        [Fact]
        public void AFailingTreatmentEndsTheRunWithItsFailureInfo()
        {
            _instrument.Returns["DoTreatment"] = _ => throw new SonoLabAcousticException("Treatment did not start");
            _failures.Returns["GetLastFailure"] = _ => new SystemFailureInfo(SystemFailureErrorCodes.Treatment230_AcousticsInhibited, SystemFailureType.Treatment230FailedToStart, "inhibited", "Acoustics inhibited");
            var runner = _container.Resolve<IMethodRunner>();

            runner.RunMethod();
            Assert.True(_done.Wait(10000));

            Assert.Equal(MethodState.Failed, _finalState);
            Assert.Equal("TreatmentNiblet", _niblets.Last());
            Assert.DoesNotContain("MoveAbsolute", InstrumentCalls());
            Assert.Equal("PerformPostMethodAction(False, Failed)", _instrument.Calls.Last());
            Assert.Equal(SystemFailureErrorCodes.Treatment230_AcousticsInhibited, runner.MethodFailureDetails.ID);
            Assert.IsType<TreatmentNiblet>(runner.MethodFailureDetails.FailedNiblet);
            Assert.Equal("Acoustics inhibited", runner.MethodErrorMessage);
            Assert.Single(Directory.GetFiles(Standards.Instance.SonoLab10MethodFailureLogsDirectory, "Shear_Failure_Report_*"));
        }

        [Fact]
        public async Task AMethodLoadedThroughTheCurrentMethodManagerRunsToItsEndOnTheEmulatedInstrument()
        {
            await EmulatedR230("Shear", new[] { HolderPosition.A1, HolderPosition.A2 });

            _container.Resolve<IMethodRunner>().RunMethod();
            Assert.True(_done.Wait(60000));

            Assert.Equal(MethodState.Completed, _finalState);
            Assert.Equal(new[] { "MotionNiblet A1", "MotionNiblet A2" }, _niblets.Where(n => n.StartsWith("Motion")));
            Assert.Equal(2, _niblets.Count(n => n == "SampleDoneNiblet"));
            Assert.Equal(MoveResult.MoveSucceeded, _container.Resolve<IMotionController>().LastMoveResult);
        }

        [Fact]
        public void ScanBarcodeDialogNamesColumnsAtColumnLevelAndWellsInTheChosenOrderAtWellLevel()
        {
            var status = _container.Resolve<IInstrumentStatus>();
            var columns = new ScanBarcodeViewModel(status, BarcodeScanLevel.Column, new List<HolderPosition> { HolderPosition.A3, HolderPosition.A1 });
            Assert.Equal(("Column", "1", "Next Column", false), (columns.PositionLabel, columns.PositionText, columns.NextButtonLabel, columns.IsOrderVisible));

            var wells = new ScanBarcodeViewModel(status, BarcodeScanLevel.Position, new List<HolderPosition> { HolderPosition.B1, HolderPosition.A2 });
            Assert.Equal(("Position", "A2", "Next Position", true), (wells.PositionLabel, wells.PositionText, wells.NextButtonLabel, wells.IsOrderVisible));
            wells.IsColumnsFirst = false; // down each column first: B1, then A2
            Assert.Equal("B1", wells.PositionText);
        }

        [Fact]
        public async Task ACompletedTreatmentAddsItsDoseToTheDoseHistory()
        {
            var instrument = await EmulatedR230("Dose", new[] { HolderPosition.A1 });

            _container.Resolve<IMethodRunner>().RunMethod();
            Assert.True(_done.Wait(60000));

            Assert.Equal(MethodState.Completed, _finalState);
            var dose = Assert.Single(_container.Resolve<IDosageRepository>().DoseHistory);
            Assert.Equal(instrument.TransducerSerialNumber, dose.SerialNumber);
            Assert.Equal(75 * 20 / 100.0, dose.TotalDose, 3); // AIP = PIP x DF
            Assert.InRange(dose.TotalDuration, 0.8, 3);
        }

        [Fact]
        public async Task TheBuiltInRFIDScanIsRecordedAndAConsumableAtItsUsageLimitStopsTheRun()
        {
            // a plate that needs its RFID tag read and may be used once a position
            await EmulatedR230("Tagged", new[] { HolderPosition.A1 }, plate => { plate.RequiresIPValidation = true; plate.RFIDScanLevel = RFIDScanLevel.Single; plate.MaxUsagesPerPosition = 1; });
            _container.Resolve<IConsumableUsageRepository>().Initialize(); // as the program's start does
            _container.Resolve<IRFIDScansFileWriter>().Enable();
            var runner = _container.Resolve<IMethodRunner>();

            // under the limit: the run completes, its RFID scans file holds the tag, and A1's use is counted
            runner.RunMethod();
            Assert.True(_done.Wait(60000));
            Assert.Equal(MethodState.Completed, _finalState);
            var rfidFile = Assert.Single(Directory.GetFiles(Standards.Instance.SonoLab10HistoryDirectory, "RFID_*", SearchOption.AllDirectories));
            Assert.Equal("All, 0x01020304, EMULATE0, " + new DateTime(2018, 4, 17), File.ReadLines(rfidFile).Last());

            // the same consumable, now at its limit: the run stops at the scan, before any treatment
            _done.Reset();
            _niblets.Clear();
            runner.RunMethod();
            Assert.True(_done.Wait(60000));
            Assert.Equal(MethodState.Failed, _finalState);
            Assert.DoesNotContain("TreatmentNiblet", _niblets);
            Assert.Equal("Consumable usage limit exceeded at position(s): A1", runner.MethodErrorMessage);
        }
    }
}
