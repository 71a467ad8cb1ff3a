/*
 * The Method/Plate Editor program: sets up the core's classes as SonoLab does (container, instrument
 * configuration of the last instrument type run, else the R230's, parameter tags), shows the method editor and the
 * plate editor, and publishes the configured instrument type, which the editors wait for.
 */
using System;
using System.Windows;
using MethodEditorGUI;
using MethodEditorGUI.ViewModels;
using Prism.Events;
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab;
using Unity;

namespace MethodAndPlateEditor
{
    public partial class App : Application
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        public App()
        {
            SystemHelpers.SetUSCulture();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            try
            {
                CommandLineArgs.Args = e.Args;
                InstrumentConfiguration.ApplicationType = ApplicationType.MethodAndPlateEditor;
                LoggerManager.Configure(null, null);
                _logger.Info("===== Method/Plate Editor startup. Version: " + Standards.Instance.ApplicationVersionFull);

                var container = UnityContainerSingleton.Instance;
                container.RegisterTypeIfNotAlreadyRegistered<IEventAggregator, EventAggregator>(ContainerTypeLifetime.ContainerControlled);
                container.RegisterTypeIfNotAlreadyRegistered<IDialogBoxManager, DialogBoxManager>(ContainerTypeLifetime.ContainerControlled);
                new ContainerRegistrationManager(container).DoCompositionRoot();

                var instrumentType = container.Resolve<ILastInstrumentTypeRunRepository>().GetLastInstrumentTypeRun();
                if (instrumentType == InstrumentType.None)
                    instrumentType = InstrumentType.R230; // none recorded: the type this SonoLab runs as (R230Application.InitialInstrumentType)
                InstrumentConfigurationManager.SetConfiguration(instrumentType);
                TagLookup.Singleton.LoadParametersFile();

                var methodEditor = container.Resolve<MethodEditorUserControlViewModel>();
                methodEditor.SetMethodPropertyProvider();
                var plateEditor = container.Resolve<PlateEditorUserControlViewModel>();

                var mainWindow = new MainWindow(methodEditor, plateEditor);
                MainWindow = mainWindow;
                StaticDialogBoxManager.MainWindow = mainWindow;
                mainWindow.Show();

                plateEditor.IsVisible = true;
                container.Resolve<IEventAggregator>().GetEvent<Events.SelectedInstrumentTypeChanged>().Publish(InstrumentConfiguration.Instrument);
            }
            catch (Exception exception)
            {
                _logger.Error("Method/Plate Editor failed to start", exception);
                MessageBox.Show("Exception message: " + exception.Message, "Error Starting Application", MessageBoxButton.OK, MessageBoxImage.Hand);
                Shutdown();
            }
        }
    }
}
