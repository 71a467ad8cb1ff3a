using System;
using System.IO;
using System.Linq;
using MethodEditorGUI;
using MethodEditorGUI.Helpers;
using MethodEditorGUI.InstrumentAdapters;
using MethodEditorGUI.ViewModels;
using Prism.Events;
using Taldarix.Common;
using Taldarix.Common.Database;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab;
using Taldarix.SonoLab.PlateDiagram;
using Unity;
using Xunit;

namespace Taldarix.Tests
{
    /// <summary>
    /// The Method/Plate Editor (MethodEditorGUI) over the core's repositories as the editor program wires them, in a temp folder.
    /// MethodEditorUserControlViewModel and the step view models hold WPF types (SolidColorBrush, Visibility) and
    /// cannot be loaded without WPF: the method's save and reload is tested on the Method that its ConvertToMethod
    /// builds, through the same repository.
    /// </summary>
    public class MethodEditorTests : IDisposable
    {
        private readonly string _folder = Directory.CreateTempSubdirectory("MethodEditorTests").FullName;
        private readonly string _previousFolder = Directory.GetCurrentDirectory();
        private readonly IUnityContainer _container = UnityContainerSingleton.Instance;
        private readonly EventAggregator _events = new EventAggregator();

        public MethodEditorTests()
        {
            SonoLabDatabase.SQLiteFilePath = Path.Combine(_folder, "SonoLab.sqlite");
            _container.RegisterInstance<IEventAggregator>(_events);
            new ContainerRegistrationManager(_container).DoCompositionRoot();
            _container.RegisterInstance(Fake<IHandheldRFIDManager>.Create()); // plate validation asks the handheld reader (a device)
            InstrumentConfiguration.SetDefaultValues(); // SetConfiguration also reads the override files, which can show WPF messages
            R230Configuration.SetInstrumentOverrides();
            InstrumentConfiguration.Instrument = InstrumentType.R230;
            TagLookup.Singleton.LoadParametersFile(); // from the program's folder
            Directory.SetCurrentDirectory(_folder); // Standards' folders are relative on Linux
            Directory.CreateDirectory(Standards.Instance.SonoLab10MethodsDirectory);
            Directory.CreateDirectory(Standards.Instance.SonoLab10PlateDefinitionsDirectory);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(_previousFolder);
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void EditedPlateAndMethodSaveThroughTheRepositoriesAndReload()
        {
            var plate = new PlateViewModel();
            var adapter = new R230PlateAdapter(_events, plate, _container.Resolve<IMethodAndPlateInfoCache>(), _container.Resolve<IHolderRepository>());
            plate.SetDefaults();
            adapter.SetDefaults();
            plate.NumberOfColumns = "12";
            plate.MaxPIP = "150";
            adapter.SavePlate("Plate96", true);

            var reloaded = new PlateViewModel();
            var reader = new R230PlateAdapter(_events, reloaded, _container.Resolve<IMethodAndPlateInfoCache>(), _container.Resolve<IHolderRepository>());
            Assert.True(reader.Exists("Plate96"));
            Assert.True(reader.LoadPlate("Plate96"));
            Assert.True(reloaded.IsSigned);
            Assert.Equal("12", reloaded.NumberOfColumns);
            Assert.Equal(150f, reloaded.MaxPIP.ToSingle(0f));

            var repository = _container.Resolve<IMethodRepository>();
            var process = new ProcessStep(new Step[] { new TreatmentStep(75, 10, 1000, 30) }, new System.Collections.Generic.List<HolderInfo> { new HolderInfo(HolderPosition.A1) }, 0, 0, 0, 0, 0);
            var method = new Method { Name = "TwoSteps", Instrument = InstrumentType.R230, HolderName = "Plate96", TempSetpoint = 7,
                MethodSteps = new System.Collections.Generic.List<Step> { process, new DelayStep(5) } };
            repository.SaveMethod(method, true, true);
            repository.ClearCache();
            Assert.True(repository.GetMethod("TwoSteps", out IMethod loaded, true).IsLoadableMethod());
            var steps = ((Method)loaded).MethodSteps;
            Assert.Equal(new[] { typeof(ProcessStep), typeof(DelayStep) }, steps.Select(s => s.GetType()));
            Assert.IsType<TreatmentStep>(((ProcessStep)steps[0]).InnerSteps.Single());
            Assert.Equal(5f, ((DelayStep)steps[1]).Duration);
        }

        [Fact]
        public void PlateEditorFlagsABadParameterAndBlocksSave()
        {
            var editor = new PlateEditorUserControlViewModel(new PlateViewModel(), _container.Resolve<IMethodAndPlateInfoCache>(), _container.Resolve<IHolderRepository>());
            editor.PlateVM.SetDefaults(); // as NewPlate does; the instrument switch itself shows errors through WPF

            editor.PlateVM.MaxPIP = "100000";
            Assert.True(editor.PlateVM.HasErrors);
            Assert.False(((System.Windows.Input.ICommand)editor.SavePlateCommand).CanExecute(null));

            editor.PlateVM.MaxPIP = "100";
            Assert.False(editor.PlateVM.HasErrors);
            Assert.True(((System.Windows.Input.ICommand)editor.SavePlateCommand).CanExecute(null));
        }

        [Fact]
        public void PlateDiagramKeepsPickOrderAndSortsByRowOrColumn()
        {
            var diagram = new PlateDiagramViewModel();
            diagram.Initialize(3, 2, UIOrientation.Landscape, PlateDiagramSelectionMode.Wells, true);
            diagram.SetWells(new[] { HolderPosition.A2, HolderPosition.B1, HolderPosition.A1 });
            Assert.Equal(new[] { HolderPosition.A2, HolderPosition.B1, HolderPosition.A1 }, diagram.GetSelectedWells());

            diagram.Sort(new WellOrderEnumerator(3, 2, byColumn: false));
            Assert.Equal(new[] { HolderPosition.A1, HolderPosition.A2, HolderPosition.B1 }, diagram.GetSelectedWells());
            diagram.Sort(new WellOrderEnumerator(3, 2, byColumn: true));
            Assert.Equal(new[] { HolderPosition.A1, HolderPosition.B1, HolderPosition.A2 }, diagram.GetSelectedWells());

            diagram.ClearSelectionAndSequenceNumber(diagram.ColumnViewModels[0].WellViewModels[1]); // B1
            Assert.Equal(new[] { HolderPosition.A1, HolderPosition.A2 }, diagram.GetSelectedWells());
            Assert.Equal(2, diagram.ColumnViewModels[1].WellViewModels[0].SequenceNumber);
        }

        [Fact]
        public void PlateDiagramInWellsModeTogglesAClickedWellAndARow()
        {
            var diagram = new PlateDiagramViewModel();
            diagram.Initialize(3, 2, UIOrientation.Landscape, PlateDiagramSelectionMode.Wells, true);
            diagram.Toggle(new WellPoint(2, 1)); // a click on well A2
            Assert.Equal(new[] { HolderPosition.A2 }, diagram.GetSelectedWells());

            diagram.ToggleRow(2);
            Assert.Equal(new[] { HolderPosition.A2, HolderPosition.B1, HolderPosition.B2, HolderPosition.B3 }, diagram.GetSelectedWells());
        }
    }
}
