using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Prism.Events;
using Taldarix.AcousticManager;
using Taldarix.Common;
using Taldarix.Common.Database;
using Taldarix.Common.Events;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.InstrumentManager;
using Taldarix.SonoLab;
using Taldarix.SonoLab.History;
using Taldarix.SonoLab.MethodManager;
using Taldarix.SonoLab.Scheduler;
using Unity;
using Unity.Lifetime;
using Xunit;
using File = System.IO.File;

namespace Taldarix.Tests
{
    /// <summary>
    /// The core (Taldarix.SonoLabCore) as its ContainerRegistrationManager wires it, in a temp folder with its own SQLite file;
    /// the instrument and what lies behind it are recording fakes.
    /// </summary>
    public class CoreTests : IDisposable
    {
        private readonly string _folder = Directory.CreateTempSubdirectory("CoreTests").FullName;
        private readonly string _previousFolder = Directory.GetCurrentDirectory();
        private readonly IUnityContainer _container = new UnityContainer();

        public CoreTests()
        {
            InstrumentConfiguration.Instrument = InstrumentType.R230;
            TagLookup.Singleton.LoadParametersFile(); // from the program's folder
            // Standards' folders are relative on Linux (no CommonDocuments): they land in the temp folder
            Directory.SetCurrentDirectory(_folder);
            SonoLabDatabase.SQLiteFilePath = Path.Combine(_folder, "SonoLab.sqlite");
            var events = new EventAggregator();
            CurrentActivityManager.Initialize(events);
            _container.RegisterInstance<IEventAggregator>(events);
            new ContainerRegistrationManager(_container).DoCompositionRoot();
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(_previousFolder);
            _container.Dispose();
            Directory.Delete(_folder, true);
        }

        private T Use<T>(T instance)
        {
            _container.RegisterInstance(instance, new ContainerControlledLifetimeManager());
            return instance;
        }

        private static void WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            var deadline = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition() && DateTime.Now < deadline)
                Thread.Sleep(20);
            Assert.True(condition());
        }

        [Fact]
        public void ScheduleRepositoryKeepsTheSavedSchedule()
        {
            var repository = _container.Resolve<IScheduleRepository>();
            var monday = repository.Schedule.Settings[(int)DayOfWeek.Monday];
            monday.ReadyEnabled = true;
            monday.ReadyTime = new TimeSpan(7, 30, 0);
            monday.MethodName = "Shear 500bp";
            repository.ScheduleIsEnabled = true;
            repository.SaveSchedule();

            var reloaded = new ScheduleRepository(new KeyValueRepository(), new EventAggregator(), _container.Resolve<SonoLab.Cluster.IClusterRepository>());
            var setting = reloaded.Schedule.Settings[(int)DayOfWeek.Monday];
            Assert.True(reloaded.ScheduleIsEnabled);
            Assert.True(setting.ReadyEnabled);
            Assert.Equal(new TimeSpan(7, 30, 0), setting.ReadyTime);
            Assert.Equal("Shear 500bp", setting.MethodName);
            Assert.False(reloaded.Schedule.Settings[(int)DayOfWeek.Tuesday].ReadyEnabled);
        }

        // The periodic task runner's surroundings: a recording instrument, an instrument with no error and every method valid
        private Fake<IInstrument> UseRecordingInstrumentForThePeriodicTaskRunner()
        {
            InstrumentConfiguration.PeriodicTaskRunner_IsEnabled = true;
            InstrumentConfiguration.PeriodicTaskRunner_Period = 100;
            InstrumentConfiguration.Taldarix_ManField_Standalone = false;
            InstrumentConfiguration.Schedule_IsSupported = true;

            var instrument = Fake<IInstrument>.Create();
            Use(instrument);
            Use(Fake<IMethodRepository>.Create()); // every method is valid
            Use(Fake<ICurrentMethodManager>.Create());
            var status = _container.Resolve<IInstrumentStatus>();
            status.AcousticsConnected = true;
            status.ConnectedToChiller = true;
            status.MotionConnected = MotionConnectionState.Connected;
            status.IsHomeEstablished = true;
            return (Fake<IInstrument>)(object)instrument;
        }

        [Fact]
        public void PeriodicTaskRunnerTurnsADueScheduleReadyIntoInstrumentCalls()
        {
            InstrumentConfiguration.Schedule_HomeUponReady = false;
            InstrumentConfiguration.Schedule_WaterLevelWaitTime = TimeSpan.FromMinutes(2);
            InstrumentConfiguration.Schedule_TemperatureWaitTime = TimeSpan.Zero;
            InstrumentConfiguration.Schedule_DegasWaitTime = TimeSpan.FromSeconds(1);
            var calls = UseRecordingInstrumentForThePeriodicTaskRunner().Calls;

            var schedule = _container.Resolve<IScheduleRepository>();
            var today = schedule.Schedule.GetCurrentScheduleSetting();
            today.ReadyEnabled = true;
            today.ReadyTime = TimeSpan.FromMinutes(Math.Ceiling(DateTime.Now.TimeOfDay.TotalMinutes) + 1);
            today.MethodName = "Shear 500bp";
            schedule.ScheduleIsEnabled = true;
            schedule.SaveSchedule();

            var runner = _container.Resolve<IPeriodicTaskRunner>();
            runner.Run(true);
            WaitFor(() => calls.Contains("set_TemperatureControlOn(True)"));
            runner.Run(false);

            Assert.Equal(new[] { "SetMinimumWaterLevel", "WaitForWaterAdjustmentToComplete", "PrepareWaterControl(True)", "set_TemperatureControlOn(True)" },
                calls.Select(c => c.StartsWith("PrepareWaterControl") || c.StartsWith("set_") ? c : c.Split('(')[0]).ToArray());
            Assert.Equal(DateTime.Today, schedule.LastScheduleReadyDateTime.Date);
        }

        [Fact]
        public void PeriodicFillKeepsTemperatureControlOn()
        {
            InstrumentConfiguration.Water_AutoFillIsSupported = true;
            InstrumentConfiguration.Instrument_FixedTransducer = false; // no method loaded: the fill itself has nothing to do
            InstrumentConfiguration.Instrument_ServicePositionSupported = false; // the R230's XPrime axes would count a moving transducer anywhere as at service position
            var instrument = UseRecordingInstrumentForThePeriodicTaskRunner();
            instrument.Returns["get_IsFillRequired"] = _ => true;
            _container.Resolve<IInstrumentStatus>().Position = new Coordinate(0, 0, 0);
            var schedule = _container.Resolve<IScheduleRepository>();
            schedule.PeriodicFillInterval = TimeSpan.Zero;
            schedule.PeriodicFillIsEnabled = true;

            var runner = _container.Resolve<IPeriodicTaskRunner>();
            runner.Run(true);
            WaitFor(() => instrument.Calls.Any(c => c.StartsWith("PrepareWaterControl")));
            runner.Run(false);

            Assert.Equal("PrepareWaterControl(True)", instrument.Calls.First(c => c.StartsWith("PrepareWaterControl")));
        }

        [Fact]
        public void AFillFromADrainedBathThatSettlesAtItsLevelIsNotToppedOff()
        {
            var instrument = (Fake<IInstrument>)(object)Use(Fake<IInstrument>.Create());
            instrument.Returns["IsDrained"] = _ => true;
            Use(Fake<IWaterControlHelper>.Create()); // the level needs no adjusting once settled
            Use(Fake<ICurrentMethodManager>.Create());

            _container.Resolve<IWaterControlCommands>().AdjustWaterLevel(ActivityOrigin.API, 25f);
            WaitFor(() => CurrentActivityManager.CurrentActivity.State.HasEnded());

            Assert.Single(instrument.Calls, c => c.StartsWith("FillBath"));
        }

        // WaterFlowManager230 on a recording board whose water task runs until aborted
        private (IWaterFlowManager, IInstrumentStatus, Fake<IAcoustic230Controller>) UseWaterFlowManagerOnARecordingBoard(InstrumentTaskResult abortResult)
        {
            var board = (Fake<IAcoustic230Controller>)(object)Use(Fake<IAcoustic230Controller>.Create());
            Use(Fake<ISystemFailuresInfo>.Create());
            var status = _container.Resolve<IInstrumentStatus>();
            board.Returns["get_WaterTaskIsRunning"] = _ => true;
            board.Returns["AbortWaterLevelControl"] = _ => status.WaterLevelTask = new WaterTask(abortResult, InstrumentTaskStatus.Idle);
            return (_container.Resolve<IWaterFlowManager>(), status, board);
        }

        [Fact]
        public void AWaterTaskThatFinishesAsItIsAbortedLetsTheWaterCirculate()
        {
            var (manager, status, _) = UseWaterFlowManagerOnARecordingBoard(InstrumentTaskResult.Success);
            status.WaterFlowStatus = WaterFlowState.Leveling;

            manager.Circulate();
            Assert.Equal(WaterFlowState.Circulating, status.WaterFlowStatus);
        }

        [Fact]
        public void ADrainAbortedForALevelAlreadyReachedIsNoLongerShownAsDraining()
        {
            var (manager, status, _) = UseWaterFlowManagerOnARecordingBoard(InstrumentTaskResult.Abort);
            status.CurrentWaterLevel = 20;
            status.WaterFlowStatus = WaterFlowState.Draining;

            manager.AdjustLevel(TargetWaterLevelType.FillUntil, 20);
            Assert.Equal(WaterFlowState.Off, status.WaterFlowStatus); // as the board's valves and pumps now stand
        }

        [Fact]
        public void ADrainTheBoardRejectsTellsItsPreconditions()
        {
            var (manager, status, board) = UseWaterFlowManagerOnARecordingBoard(InstrumentTaskResult.Abort);
            board.Returns["StartWaterLevelControl"] = _ => status.WaterLevelTask = new WaterTask(InstrumentTaskResult.PreConditionsError, InstrumentTaskStatus.Idle);
            status.WaterFlowStatus = WaterFlowState.Circulating;

            var failure = Assert.Throws<SonoLabAcousticException>(() => manager.Drain());
            Assert.Equal(AcousticExceptionType.WaterControlCouldNotStartPreConditions, failure.AcousticControllerException);
            Assert.Equal(WaterAdjustResult.Preconditions_Not_Met, manager.LastWaterAdjustResult);
        }

        [Fact]
        public void AWaterCommandWhoseAbortTheBoardFailsLeavesTheWaterInErrorNotRequested()
        {
            var (manager, status, board) = UseWaterFlowManagerOnARecordingBoard(InstrumentTaskResult.Abort);
            board.Returns["AbortWaterLevelControl"] = _ => throw new SonoLabAcousticException("lost", AcousticExceptionType.NotConnected);

            foreach (Action command in new Action[] { () => manager.AdjustLevel(TargetWaterLevelType.FillUntil, 20), manager.Drain, manager.Circulate, manager.ShutOff })
            {
                status.WaterFlowStatus = WaterFlowState.Unknown;
                Assert.Throws<SonoLabAcousticException>(command);
                Assert.Equal(WaterFlowState.Error, status.WaterFlowStatus); // so the next water command is not refused
                Assert.False(manager.IsBusy);
            }
        }

        [Fact]
        public void HistoryWritersWriteARunsRowsThatTheHistoryReadsBack()
        {
            InstrumentConfiguration.History_SampleInterval = 50;
            var delayStep = new DelayStep { ID = Guid.NewGuid(), Duration = 1 };
            var treatmentStep = new TreatmentStep { ID = Guid.NewGuid(), Duration = 2 };
            var method = new Method { Name = "Shear", Holder = new Plate { HolderName = "Plate96", HolderPartNumber = 520078, NumberOfRows = 8, NumberOfColumns = 12 } };
            var runner = Fake<IMethodRunner>.Create();
            ((Fake<IMethodRunner>)(object)runner).Returns["get_StartTime"] = _ => new DateTime(2025, 3, 4, 5, 6, 7);
            Use(runner);
            Use(Fake<IInstrument>.Create());
            var currentMethodManager = Fake<ICurrentMethodManager>.Create();
            ((Fake<ICurrentMethodManager>)(object)currentMethodManager).Returns["get_CurrentMethod"] = _ => method;
            Use(currentMethodManager);
            var status = _container.Resolve<IInstrumentStatus>();
            status.CurrentWaterTemp = 18.5f;
            _container.Resolve<IHistoryFileWriter>().Enable();
            _container.Resolve<ILimsFileWriter>().Enable();
            var summaryWriter = _container.Resolve<IMethodRunSummaryFileWriter>();
            summaryWriter.Enable();
            var events = _container.Resolve<IEventAggregator>();
            var history = _container.Resolve<IHistoryDataService>();
            var endStates = new List<string>(); // the summary's end state as HistoryStarted, then HistoryDone, tell the history tab
            void ReadEndState(bool changed)
            {
                MethodRunSummary summary = null;
                string summaryFile = null;
                Assert.True(changed && history.LoadSummaryData(summaryWriter.PathToSummaryForRunningMethod, ref summary, ref summaryFile));
                endStates.Add(summary.MethodRunDetails.EndState ?? "");
            }
            events.GetEvent<HistoryStarted>().Subscribe(ReadEndState);
            events.GetEvent<HistoryDone>().Subscribe(ReadEndState);

            events.GetEvent<MethodStateChanged>().Publish(MethodState.Starting);
            events.GetEvent<MethodBeginNiblet>().Publish(new DelayNiblet(1, delayStep));
            Thread.Sleep(400);
            events.GetEvent<MethodEndNiblet>().Publish(new DelayNiblet(1, delayStep));
            events.GetEvent<MethodBeginNiblet>().Publish(new TreatmentNiblet(75, 20, 200, 2, treatmentStep));
            events.GetEvent<MethodEndNiblet>().Publish(new TreatmentNiblet(75, 20, 200, 2, treatmentStep));
            events.GetEvent<WaitForPostRunActionsDone>().Publish(MethodState.Completed);

            Assert.Equal(new[] { "", MethodState.Completed.ToDescription() }, endStates);
            var folder = Assert.Single(_container.Resolve<IHistoryDataRepository>().GetHistoryFolders());
            var measurements = new ObservableCollection<IMeasurementInfo>();
            string measurementsFile = null;
            Assert.Equal(LoadMeasurementsResult.Success, history.LoadMeasurementData(folder.DirInfo.FullName, measurements, ref measurementsFile));
            Assert.NotEmpty(measurements);
            Assert.All(measurements, m => Assert.Equal(delayStep.ID, m.StepID));

            var treatments = new ObservableCollection<ITreatmentReading>();
            string treatmentsFile = null;
            Assert.True(history.LoadTreatmentData(folder.DirInfo.FullName, treatments, ref treatmentsFile));
            var treatment = Assert.Single(treatments);
            Assert.Equal("Treatment Completed", treatment.TreatmentStatus);
            Assert.Equal(75, treatment.PeakIncidentPower);
            Assert.Equal(2, treatment.Duration);
            Assert.Equal("Shear", treatment.ProtocolName);
            Assert.Equal(18.5f, treatment.StartWaterTemperatureInC);
            Assert.EndsWith("Method Completed,", File.ReadLines(Path.Combine(folder.DirInfo.FullName, treatmentsFile)).Last());
        }

        [Fact]
        public void MethodRepositorySignsSavedMethodsAndTellsATamperedFile()
        {
            Directory.CreateDirectory(Standards.Instance.SonoLab10MethodsDirectory);
            Directory.CreateDirectory(Standards.Instance.SonoLab10PlateDefinitionsDirectory);
            var repository = _container.Resolve<IMethodRepository>();
            var method = new Method { Name = "Shear", Instrument = InstrumentType.R230, HolderName = "Plate96", TempSetpoint = 7 };

            repository.SaveMethod(method, true, true);
            repository.GetMethod("Shear", out IMethod reloaded, true);
            Assert.True(reloaded.HasValidSignature);
            Assert.Equal(7, ((Method)reloaded).TempSetpoint);

            string path = Directory.GetFiles(Standards.Instance.SonoLab10MethodsDirectory).Single();
            File.WriteAllText(path, File.ReadAllText(path).Replace("<TempSetpoint>7</TempSetpoint>", "<TempSetpoint>9</TempSetpoint>"));
            repository.ClearCache();
            repository.GetMethod("Shear", out IMethod tampered, true);
            Assert.Equal(9, ((Method)tampered).TempSetpoint);
            Assert.False(tampered.HasValidSignature);

            File.WriteAllText(path, "<Method><Name>");
            repository.ClearCache();
            Assert.Equal(MethodValidationResult.InvalidMethodFile, repository.GetMethod("Shear", out IMethod _, true));
        }

        [Fact]
        public void DiagnosticsZipExportedAsTheDialogCallsItLandsInTheChosenFolder()
        {
            // Collect builds its XML through System.Management (Windows only) and CollectDiagnosticsViewModel needs WPF:
            // the zip stands where Collect leaves it, and Export gets the target as the view model now passes it
            string chosen = Directory.CreateDirectory(Path.Combine(_folder, "Chosen")).FullName;
            Standards.Instance.SetupSonoLab10Directories();
            var zip = new FileInfo(Path.Combine(Standards.Instance.SonoLab10DiagnosticsDirectory, "Diag_R230_SN1_12_18_2026-10-00-00.zip"));
            File.WriteAllText(zip.FullName, "zip");
            Use(Fake<IInstrument>.Create());
            Use(Fake<IAcoustic230Controller>.Create());

            var result = _container.Resolve<IDiagnosticInfoManager>().Export(zip.FullName, Path.Combine(chosen, zip.Name));
            Assert.Equal(ExportResult.Success, result);
            Assert.Equal("zip", File.ReadAllText(Path.Combine(chosen, zip.Name)));
        }

        [Fact]
        public void AUserWhosePasswordWasClearedSetsANewOneAndLogsIn()
        {
            var users = _container.Resolve<IUserRepository>();
            var currentUser = _container.Resolve<ICurrentUserManager>();
            var user = new User { Username = "Operator1", Role = Role.Operator };
            users.Users.Add(user);
            user.ChangePassword("First1");
            user.ResetPassword();   // the admin's Clear Password
            users.Save();

            Assert.False(currentUser.Login("Operator1", ""));
            Assert.True(currentUser.MustSetPassword("Operator1"));
            // what the login's SetPasswordViewModel (not in admin mode) does with the new password
            Assert.False(user.IsPasswordReused("Second2"));
            user.ChangePassword("Second2");
            users.Save();
            users.ResetUsersCache();

            Assert.True(currentUser.Login("Operator1", "Second2"));
            Assert.Equal("Operator1", currentUser.CurrentUsername);
            Assert.False(currentUser.MustSetPassword("Operator1"));
        }
    }

    /// <summary>
    /// A stand-in for an interface that records each call as "Name(arg, ...)" and answers with Returns[name] or the default value.
    /// </summary>
    public class Fake<T> : DispatchProxy where T : class
    {
        public List<string> Calls { get; } = new List<string>();
        public Dictionary<string, Func<object[], object>> Returns { get; } = new Dictionary<string, Func<object[], object>>();

        public static T Create() => DispatchProxy.Create<T, Fake<T>>();

        protected override object Invoke(System.Reflection.MethodInfo targetMethod, object[] args)
        {
            lock (Calls)
            {
                if (!targetMethod.Name.StartsWith("get_"))
                    Calls.Add($"{targetMethod.Name}({string.Join(", ", args ?? new object[0])})");
            }
            if (Returns.TryGetValue(targetMethod.Name, out var answer))
                return answer(args);
            var type = targetMethod.ReturnType;
            if (type == typeof(System.Threading.Tasks.Task))
                return System.Threading.Tasks.Task.CompletedTask;
            return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
        }
    }
}
