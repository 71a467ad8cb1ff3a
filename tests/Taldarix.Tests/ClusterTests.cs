using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Input;
using Prism.Events;
using Taldarix.AcousticManager;
using Taldarix.Common;
using Taldarix.Common.Database;
using Taldarix.Common.Interfaces;
using Taldarix.RFIDManager;
using Taldarix.SonoLab;
using Taldarix.SonoLab.Cluster;
using Unity;
using Unity.Lifetime;
using Xunit;
using File = System.IO.File;

namespace Taldarix.Tests
{
    /// <summary>
    /// The Cluster Manager's logic (the core's ClusterRepository and ClusterManagement) as its ContainerRegistrationManager wires it
    /// into the shared container, in a temp folder with its own SQLite file, with the R230's acoustic controller and HTTP RFID reader it reaches the boards through (not reached here).
    /// </summary>
    public class ClusterTests : IDisposable
    {
        private readonly string _folder = Directory.CreateTempSubdirectory("ClusterTests").FullName;
        private readonly string _previousFolder = Directory.GetCurrentDirectory();
        private readonly ApplicationType _previousApplicationType = InstrumentConfiguration.ApplicationType;
        private readonly IUnityContainer _container;

        public ClusterTests()
        {
            InstrumentConfiguration.Instrument = InstrumentType.R230;
            InstrumentConfiguration.ApplicationType = ApplicationType.ClusterManager;
            // Standards' folders are relative on Linux (no CommonDocuments): they land in the temp folder
            Directory.SetCurrentDirectory(_folder);
            SonoLabDatabase.SQLiteFilePath = Path.Combine(_folder, "SonoLab.sqlite");
            Standards.Instance.SetupSonoLab10Directories();
            UnityContainerSingleton.Initialize();
            _container = UnityContainerSingleton.Instance;
            var events = new EventAggregator();
            CurrentActivityManager.Initialize(events);
            _container.RegisterInstance<IEventAggregator>(events);
            new ContainerRegistrationManager(_container).DoCompositionRoot();
            // what the Cluster Manager's application registers beside (ClusterManagement reaches the boards through them)
            _container.RegisterType<IAcoustic230Controller, Acoustic230Controller>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IRFIDHTTPComm, RFIDHTTPComm>(new ContainerControlledLifetimeManager());
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(_previousFolder);
            InstrumentConfiguration.ApplicationType = _previousApplicationType;
            UnityContainerSingleton.Initialize();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ClusterRepositoryKeepsInstrumentsAndClusterMode()
        {
            var repository = _container.Resolve<IClusterRepository>();
            Assert.Empty(repository.ClusterInstruments);
            repository.AddInstrument(new ClusterInstrument("Lab 1", "192.168.0.30", "192.168.0.31", "192.168.0.32", "8101", InstrumentType.R230));
            repository.AddInstrument(new ClusterInstrument("Lab 2", "192.168.0.33", "192.168.0.34", "192.168.0.35", "8102", InstrumentType.R230));
            repository.ClusterModeOn = true;
            repository.RenameInstrument("Lab 2", "Lab 3");
            Assert.Throws<Exception>(() => repository.RenameInstrument("Lab 1", "lab 3"));
            repository.DeleteInstrument("Lab 1");
            Assert.Throws<Exception>(() => repository.DeleteInstrument("Lab 1"));

            var reloaded = new ClusterRepository(new KeyValueRepository(), new EventAggregator());
            Assert.True(reloaded.ClusterModeOn);
            var kept = Assert.Single(reloaded.ClusterInstruments);
            Assert.Equal(("Lab 3", "192.168.0.33", "192.168.0.35", "8102", InstrumentType.R230),
                (kept.Name, kept.AcousticController_IP, kept.RFIDController_IP, kept.API_Port, kept.InstrumentType));
            Assert.Same(reloaded.FindInstrument("LAB 3"), kept);
        }

        [Fact]
        public void AFreshRepositoryAddsAnInstrumentAndRefusesANameThatDiffersOnlyInCase()
        {
            var repository = new ClusterRepository(new KeyValueRepository(), new EventAggregator());
            repository.AddInstrument(new ClusterInstrument("Lab 1", "192.168.0.30", "192.168.0.31", "192.168.0.32", "8101", InstrumentType.R230));
            Assert.ThrowsAny<Exception>(() => repository.AddInstrument(new ClusterInstrument("LAB 1", "192.168.0.33", "192.168.0.34", "192.168.0.35", "8102", InstrumentType.R230)));

            // the refused one is not kept: the next add saves, and the name is still found
            repository.AddInstrument(new ClusterInstrument("Lab 2", "192.168.0.33", "192.168.0.34", "192.168.0.35", "8102", InstrumentType.R230));
            Assert.Equal(new[] { "Lab 1", "Lab 2" }, new ClusterRepository(new KeyValueRepository(), new EventAggregator()).ClusterInstruments.Select(i => i.Name));
            Assert.Equal("192.168.0.30", repository.FindInstrument("lab 1").AcousticController_IP);
        }

        [Fact]
        public void ClusterManagementAddsRenamesAndRemovesAnInstrumentsFoldersAndConfig()
        {
            var repository = _container.Resolve<IClusterRepository>();
            var management = _container.Resolve<IClusterManagement>();
            var standards = Standards.Instance;
            string[] Folders(string name) => new[]
            {
                Path.Combine(standards.SonoLab10HistoryDirectory, name, "Archive"),
                Path.Combine(standards.SonoLab10LogsDirectory, name, "Method Failure Reports"),
                Path.Combine(standards.SonoLab10DiagnosticsDirectory, name),
                Path.Combine(standards.SonoLab10BoardSettingsDirectory, name),
            };
            string Config(string name) => standards.SonoLab10Directory + @"\" + name + ".config";

            management.AddDiscoveredInstrument(new ClusterInstrument("Lab 1", "192.168.0.42", "192.168.0.43", "192.168.0.44"));
            management.AddDiscoveredInstrument(new ClusterInstrument("Lab 2", "192.168.0.45", "192.168.0.46", "192.168.0.47"));
            Assert.Throws<Exception>(() => management.AddDiscoveredInstrument(new ClusterInstrument("lab 1")));
            Assert.Equal(new[] { "8101", "8102" }, repository.ClusterInstruments.Select(i => i.API_Port));
            Assert.All(Folders("Lab 1"), folder => Assert.True(Directory.Exists(folder), folder));
            Assert.True(File.Exists(Config("Lab 1")));

            management.RenameInstrument("Lab 1", "Lab 3");
            Assert.Equal("8101", repository.FindInstrument("Lab 3").API_Port);
            Assert.All(Folders("Lab 3"), folder => Assert.True(Directory.Exists(folder), folder));
            Assert.All(Folders("Lab 1"), folder => Assert.False(Directory.Exists(folder), folder));
            Assert.True(File.Exists(Config("Lab 3")));
            Assert.False(File.Exists(Config("Lab 1")));

            // the Cluster Manager's start puts back what is missing
            Directory.Delete(Path.Combine(standards.SonoLab10HistoryDirectory, "Lab 2"), true);
            File.Delete(Config("Lab 2"));
            management.EnsureFoldersAndConfigsExist();
            Assert.All(Folders("Lab 2"), folder => Assert.True(Directory.Exists(folder), folder));
            Assert.True(File.Exists(Config("Lab 2")));

            // RemoveInstrument first reverts the boards to their default addresses, which ends in dialogs (WPF);
            // then it deletes the instrument and puts its files away, as here
            repository.DeleteInstrument("Lab 3");
            typeof(ClusterManagement).GetMethod("CleanupInstrumentFilesAndFolders", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(management, new object[] { "Lab 3" });
            Assert.False(File.Exists(Config("Lab 3")));
            Assert.All(Folders("Lab 3"), folder => Assert.False(Directory.Exists(folder), folder));
            Assert.Single(Directory.GetDirectories(standards.SonoLab10LogsDirectory, "Lab 3_REMOVED_*"));
        }

        [Fact]
        public void AnInstrumentAddedWithAddInstrumentsDefaultTypeCanBeLaunched()
        {
            var addInstrument = new Taldarix.SonoLab.UI.ViewModels.AddInstrumentViewModel(_container.Resolve<IClusterManagement>(), _container.Resolve<IClusterRepository>());

            Assert.Equal(addInstrument.InstrumentTypes.First(), addInstrument.SelectedInstrumentType);
            Assert.True(addInstrument.SelectedInstrumentType.CanBeClustered()); // StartNewInstance's check before it launches SonoLab
        }

        [Fact]
        public void TheTestTabsRepeatCommandTakesAMissingRepeatCountAndRunsOffTheCallersThread()
        {
            var cluster = (Fake<IClusterManagement>)(object)Fake<IClusterManagement>.Create();
            var clusterTest = new Taldarix.SonoLab.UI.ViewModels.ClusterTestViewModel(null, null, null, (IClusterManagement)(object)cluster);
            bool Called(string call) { lock (cluster.Calls) return cluster.Calls.Contains(call); }

            // no repeat count typed: the command does not throw (the error is logged and shown, through WPF)
            ((ICommand)clusterTest.RepeatAddRevertMotionCommand).Execute(null);

            // one cycle: the command returns while the cycle (add, 10 s, remove, 10 s) goes on
            clusterTest.NumOfMotionAddRevertRepeats = "1";
            ((ICommand)clusterTest.RepeatAddRevertMotionCommand).Execute(null);
            Assert.False(Called("RemoveInstrument(Test1)"));
            Assert.True(SpinWait.SpinUntil(() => Called("AddInstrument(Test1, R230)"), 5000));
        }
    }
}
