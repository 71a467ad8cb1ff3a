using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Prism.Events;
using Taldarix.AcousticManager;
using Taldarix.Common;
using Taldarix.Common.Database;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.InstrumentManager;
using Taldarix.SonoLab;
using Unity;
using Unity.Lifetime;
using Xunit;

namespace Taldarix.Tests
{
    /// <summary>
    /// Instrument230 (Taldarix.InstrumentManager) as the program resolves it for an R230 in emulation: the core's composition root
    /// (motion emulator, WaterFlowManager230, RFID emulator) and the AcousticManager's acoustic controller emulator.
    /// </summary>
    public class InstrumentTests : IDisposable
    {
        private readonly string _folder = Directory.CreateTempSubdirectory("InstrumentTests").FullName;
        private readonly string _previousFolder = Directory.GetCurrentDirectory();
        private readonly IUnityContainer _container = new UnityContainer();
        private Instrument230 _instrument;
        // the configuration as the other tests left it, given back in Dispose
        private readonly Dictionary<PropertyInfo, object> _configuration = typeof(InstrumentConfiguration).GetProperties(BindingFlags.Public | BindingFlags.Static)
            .Where(p => p.CanRead && p.SetMethod != null && p.SetMethod.IsPublic).ToDictionary(p => p, p => p.GetValue(null));

        public InstrumentTests()
        {
            // InstrumentConfigurationManager.SetConfiguration(R230, restoreEmulationMode: true) without its configuration file (its reader loads WPF)
            InstrumentConfiguration.SetDefaultValues();
            R230Configuration.SetInstrumentOverrides();
            InstrumentConfiguration.Instrument = InstrumentType.R230;
            InstrumentConfiguration.User_EmulationMode = true;
            var events = new EventAggregator();
            UnityContainerSingleton.Instance.RegisterInstance<IEventAggregator>(events);
            Directory.SetCurrentDirectory(_folder);
            SonoLabDatabase.SQLiteFilePath = Path.Combine(_folder, "SonoLab.sqlite");
            Directory.CreateDirectory(Standards.Instance.SonoLab10MethodsDirectory);
            Directory.CreateDirectory(Standards.Instance.SonoLab10PlateDefinitionsDirectory);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "SystemFailureErrorCodes.xml"), "SystemFailureErrorCodes.xml"); // beside the program
            _container.RegisterInstance<IEventAggregator>(events);
            new ContainerRegistrationManager(_container).DoCompositionRoot();
        }

        public void Dispose()
        {
            _instrument?.DisconnectFromInstrument();
            foreach (var setting in _configuration)
                setting.Key.SetValue(null, setting.Value);
            Directory.SetCurrentDirectory(_previousFolder);
            _container.Dispose();
            Directory.Delete(_folder, true);
        }

        // The program's R230 registrations
        private void RegisterR230()
        {
            _container.RegisterType<IAcoustic230Controller, Board>(new ContainerControlledLifetimeManager());
            _container.RegisterType<Instrument230>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IInstrument, Instrument230>();
            _container.RegisterType<IInstrument230, Instrument230>();
        }

        private async Task<Instrument230> InitializedInstrument()
        {
            RegisterR230();
            _instrument = (Instrument230)_container.Resolve<IInstrument>();
            await _instrument.Init();
            return _instrument;
        }

        private static void WaitFor(Func<bool> condition, int milliseconds = 20000)
        {
            var deadline = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition() && DateTime.Now < deadline)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        [Fact]
        public async Task InstrumentInitialisesFromTheEmulatorsAndReportsItsModel()
        {
            var instrument = await InitializedInstrument();
            var status = _container.Resolve<IInstrumentStatus>();

            Assert.Same(instrument, _container.Resolve<IInstrument230>());
            Assert.Equal("R230", instrument.InstrumentModel);
            Assert.True(status.AcousticsConnected);
            Assert.Equal(MotionConnectionState.Connected, status.MotionConnected);
            Assert.True(status.RFID_Detected);
            Assert.Equal(WaterControlScheme.WCS3_1, InstrumentConfiguration.Water_ControlScheme);
        }

        [Fact]
        public async Task BathFillsAndDrainsThroughTheWaterFlowManager()
        {
            var instrument = await InitializedInstrument();
            var status = _container.Resolve<IInstrumentStatus>();

            instrument.FillBath(25);
            WaitFor(() => !_container.Resolve<IWaterFlowManager>().IsBusy);
            instrument.WaitForWaterAdjustmentToComplete();
            Assert.Equal(WaterAdjustResult.Success, instrument.LastWaterAdjustResult);
            Assert.InRange(instrument.WaterLevel, 24.5f, 25.5f);
            Assert.False(instrument.IsDrained());

            instrument.DrainBath();
            WaitFor(() => status.WaterFlowStatus == WaterFlowState.Off);
            Assert.True(instrument.IsDrained());
        }

        [Fact]
        public async Task TreatmentRunsAndEndsWithItsResult()
        {
            var instrument = await InitializedInstrument();
            var status = _container.Resolve<IInstrumentStatus>();

            instrument.DoTreatment(75f, 200, 10f, 1f);

            Assert.Equal(InstrumentTaskResult.Success, status.TreatmentTaskResult);
            Assert.False(instrument.TreatmentRunning);
            Assert.InRange(instrument.TotalTreatmentTime.TotalSeconds, 0.9, 5);
        }

        /// <summary>
        /// The AcousticManager's emulator with its treatment task run here (its own runs through ExceptionHandler, which loads WPF);
        /// a door may open during the next treatment: the task then ends in error with acoustics inhibited; or the board may reject it.
        /// </summary>
        public class Board : Acoustic230ControllerEmulator
        {
            private readonly IInstrumentStatus _status;
            private bool _inhibited;

            public bool OpenDoorDuringNextTreatment { get; set; }

            public bool RejectNextTreatment { get; set; }

            public Board(IInstrumentStatus instrumentStatus, IEventAggregator eventAggregator, ICurrentMethodManager currentMethodManager)
                : base(instrumentStatus, eventAggregator, currentMethodManager)
            {
                _status = instrumentStatus;
            }

            public override void DoTreatment(float peakIncidentPower, uint cyclesPerBurst, float dutyFactor, float treatmentDuration)
            {
                _inhibited = OpenDoorDuringNextTreatment;
                OpenDoorDuringNextTreatment = false;
                bool rejected = RejectNextTreatment;
                RejectNextTreatment = false;
                Task.Run(() =>
                {
                    _status.TreatmentTaskResult = InstrumentTaskResult.Active;
                    Thread.Sleep(rejected ? 100 : _inhibited ? 500 : (int)(treatmentDuration * 1000));
                    _status.DoorOrCoverOpen = _inhibited;
                    _status.TreatmentTaskResult = rejected ? InstrumentTaskResult.PreConditionsError : _inhibited ? InstrumentTaskResult.OpError : InstrumentTaskResult.Success;
                });
            }

            public override uint GetRunTreatmentFlags() => _inhibited ? (uint)RunTreatmentFlags.AcousticsInhibited : base.GetRunTreatmentFlags();
        }

        [Fact]
        public async Task AScanWhoseTreatmentTheBoardRejectsFails()
        {
            var instrument = await InitializedInstrument();
            ((Board)_container.Resolve<IAcoustic230Controller>()).RejectNextTreatment = true;
            var plate = new Plate { NumberOfRows = 8, NumberOfColumns = 12, ColumnPitch = 9, RowPitch = 9 };

            var failure = Assert.Throws<SonoLabAcousticException>(() => instrument.DoScan(20f, 75f, 200, 10f, 0, 0, HolderPosition.A1, HolderPosition.A3, ScanDirection.Forward, plate));
            Assert.Equal(AcousticExceptionType.RunTreatmentError, failure.AcousticControllerException);
            Assert.Equal(TimeSpan.Zero, instrument.TotalTreatmentTime); // no dose is counted for it
        }

        [Fact]
        public void DoorOpenedDuringATreatmentPausesTheMethodOrFailsTheTreatmentAsTheCoverAllows()
        {
            RegisterR230();
            _instrument = (Instrument230)_container.Resolve<IInstrument>();
            var board = (Board)_container.Resolve<IAcoustic230Controller>();
            var status = _container.Resolve<IInstrumentStatus>();
            var pauses = new List<bool>();
            bool paused = false;
            _instrument.PauseMethod = allowDelayedPause => { pauses.Add(allowDelayedPause); paused = true; };

            // a cover not opened remotely: the method pauses, resumes once the door is closed, and the treatment completes
            InstrumentConfiguration.Instrument_Cover = CoverType.LockableDoor;
            board.OpenDoorDuringNextTreatment = true;
            _instrument.DoTreatment(75f, 200, 10f, 3f, () => paused, () => { status.DoorOrCoverOpen = false; paused = false; });
            Assert.Equal(new[] { false }, pauses);
            Assert.Equal(InstrumentTaskResult.Success, status.TreatmentTaskResult);
            Assert.Equal(MethodStatusReason.None, status.MethodStatusReasonMessage);

            // a cover opened remotely: the treatment fails
            InstrumentConfiguration.Instrument_Cover = CoverType.RemoteOpenableCover;
            board.OpenDoorDuringNextTreatment = true;
            var failure = Assert.Throws<SonoLabAcousticException>(() => _instrument.DoTreatment(75f, 200, 10f, 3f));
            Assert.Contains("Door or Cover is Open", failure.Message);
        }

        [Fact]
        public void ATreatmentFailedByAnOpenDoorLeavesTheDoorInterlockChecked()
        {
            RegisterR230();
            _instrument = (Instrument230)_container.Resolve<IInstrument>();
            var board = (Board)_container.Resolve<IAcoustic230Controller>();
            InstrumentConfiguration.Instrument_Cover = CoverType.RemoteOpenableCover;
            board.OpenDoorDuringNextTreatment = true;

            Assert.Throws<SonoLabAcousticException>(() => _instrument.DoTreatment(75f, 200, 10f, 3f));
            Assert.False(_instrument.TreatmentRunning);
            Assert.True(_instrument.IsCheckDoorInterlockNeeded());
        }

        [Fact]
        public void AReservoirErrorIsToldOnceAndTheNextAdjustmentPasses()
        {
            RegisterR230();
            _instrument = (Instrument230)_container.Resolve<IInstrument>();
            var status = _container.Resolve<IInstrumentStatus>();
            InstrumentConfiguration.Water_ControlScheme = WaterControlScheme.INTERNAL1_0; // a scheme with supply and waste reservoirs
            status.WaterControlOpError = true; // as the water flow manager sets it when the board's water task fails
            status.SupplyReservoirEmpty = true;
            var failure = Assert.Throws<SonoLabAcousticException>(() => _instrument.WaitForWaterAdjustmentToComplete());
            Assert.Equal(AcousticExceptionType.WaterReservoirError, failure.AcousticControllerException);

            status.SupplyReservoirEmpty = false; // the user refills it and adjusts again, with success
            _instrument.WaitForWaterAdjustmentToComplete();
        }

        [Fact]
        public async Task WaterFlowControlTurnsOnWhenTheR230sWaterControlStarts()
        {
            RegisterR230();
            var degasTimeManager = _container.Resolve<IDegasTimeManager>(); // listening, as in the program
            var status = _container.Resolve<IInstrumentStatus>();
            _instrument = (Instrument230)_container.Resolve<IInstrument>();
            await _instrument.Init();
            Assert.True(status.WaterFlowControlOn);
            Assert.True(status.DegasPumpOn);

            // with water flow control on, the DegasTimeManager runs the degas pump only while water is being added,
            // and the water a fill adds adds degas time
            var degasTimeBeforeFill = degasTimeManager.DegasTimeRemaining;
            _instrument.FillBath(25);
            WaitFor(() => !_container.Resolve<IWaterFlowManager>().IsBusy);
            _instrument.WaitForWaterAdjustmentToComplete();
            Assert.Equal(WaterFlowState.Circulating, status.WaterFlowStatus);
            Assert.False(status.DegasPumpOn);
            Assert.True(degasTimeManager.DegasTimeRemaining > degasTimeBeforeFill);
        }
    }
}
