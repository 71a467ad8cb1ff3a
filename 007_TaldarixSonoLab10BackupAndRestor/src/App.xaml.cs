using Taldarix.Common;
using Taldarix.Common.Database;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab10BackupAndRestore.Properties;
using Prism.Events;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using Unity;

namespace Taldarix.SonoLab10BackupAndRestore
{
    /// <summary>
    /// Interaction logic for App
    /// </summary>
    public partial class App : Application
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();
        private const string COMMON_STYLES_FILE = "CommonStyles.xaml";
        private const string BLUE_UI_THEME = "Blue";
        private const string GREEN_UI_THEME = "Green";
        private const string THEME_BACKGROUND = "TaldarixBackground";
        private const string THEME_DIALOG_BUTTON_BACKGROUND = "TaldarixDialogButtonBackground";
        private const string THEME_DIALOG_BUTTON_BORDER = "TaldarixDialogButtonBorder";

        /// <summary>
        /// The global application constructor
        /// </summary>
        public App()
        {
            SystemHelpers.SetUSCulture();
        }

        /// <summary>
        /// Override the applications startup event and
        /// add specific code for creating the main window so that our main view model
        /// can be created and wired into the binding context.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                //call the base class
                base.OnStartup(e);

                //identify this application type before anything else is configured
                InstrumentConfiguration.ApplicationType = ApplicationType.BackupAndRestore;
                LoggerManager.Configure(null, null);
                _logger.Info("===== SonoLab 10 Backup and Restore application startup - logging has been configured. Version: " + Standards.Instance.ApplicationVersionFull);

                var container = UnityContainerSingleton.Instance;

                //register the application types in the container
                InitializeUnityContainer(container);

                SetApplicationThemeColors();

                //try to set the instrument configurations so any dialog boxes that require it will show as intended
                if (Directory.Exists(Standards.Instance.SonoLab10Directory) && File.Exists(SonoLabDatabase.SQLiteFilePath))
                {
                    var lastInstrumentTypeRunRepository = container.Resolve<ILastInstrumentTypeRunRepository>();
                    var instrumentType = lastInstrumentTypeRunRepository.GetLastInstrumentTypeRun();
                    InstrumentConfigurationManager.SetConfiguration(instrumentType, false, false);

                    TagLookup.Singleton.LoadParametersFile();
                }

                var mainWindowViewModel = container.Resolve<MainWindowViewModel>();
                var mainWindow = new MainWindow();
                mainWindow.DataContext = mainWindowViewModel;

                //Tag the window created above as the 'Main Window' this is done early so that if a
                //nested dialog is created in a viewmodel (via ShowDialog()) that the dialog view is parented to the
                //instance of the main window!
                Current.MainWindow = mainWindow;
                StaticDialogBoxManager.MainWindow = mainWindow;

                //show the window
                mainWindow.Show();

                if (!SingleInstanceManager.TryStart(Standards.Instance.ApplicationVersion))
                {
                    var title = Standards.Instance.ApplicationVersion;
                    _logger.Info("Another instance of " + title + " is already running");
                    MessageBox.Show("Another instance of " + title + " is already running", "Warning!", MessageBoxButton.OK, MessageBoxImage.Hand);
                    Shutdown();
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show("Exception message: " + exception.Message, "Error Starting Application", MessageBoxButton.OK, MessageBoxImage.Hand);
                Shutdown();
            }
        }

        private static void SetApplicationThemeColors()
        {
            //find the CommonStyles.xaml file
            var commonStyles = Current.Resources.MergedDictionaries.Where(d => d.Source.OriginalString.Contains(COMMON_STYLES_FILE)).FirstOrDefault();
            if (commonStyles is null) throw new SonoLabException($"Could not find {COMMON_STYLES_FILE}");

            var colorSuffix = GREEN_UI_THEME;

            //set the colors specific to the SonoLab app config
            ((System.Windows.Media.SolidColorBrush)commonStyles[THEME_BACKGROUND]).Color = (System.Windows.Media.Color)commonStyles[THEME_BACKGROUND + colorSuffix];
            ((System.Windows.Media.SolidColorBrush)commonStyles[THEME_DIALOG_BUTTON_BACKGROUND]).Color = (System.Windows.Media.Color)commonStyles[THEME_DIALOG_BUTTON_BACKGROUND + colorSuffix];
            ((System.Windows.Media.SolidColorBrush)commonStyles[THEME_DIALOG_BUTTON_BORDER]).Color = (System.Windows.Media.Color)commonStyles[THEME_DIALOG_BUTTON_BORDER + colorSuffix];
        }

        private void InitializeUnityContainer(IUnityContainer container)
        {
            //core prism
            container.RegisterType<IEventAggregator, EventAggregator>(TypeLifetime.ContainerControlled);

            //core application
            container.RegisterType<IDialogBoxManager, DialogBoxManager>(TypeLifetime.ContainerControlled);

            //commands (1-off instances)
            container.RegisterType<RestoreSonoLabCommand, RestoreSonoLabCommand>(TypeLifetime.ContainerControlled);
            container.RegisterType<BackupSonoLabCommand, BackupSonoLabCommand>(TypeLifetime.ContainerControlled);

            //view models (1-off instances)
            container.RegisterType<MainWindowViewModel, MainWindowViewModel>(TypeLifetime.ContainerControlled);

            container.RegisterType<IKeyValueRepository, KeyValueRepository>(TypeLifetime.ContainerControlled);
            container.RegisterType<ILastInstrumentTypeRunRepository, LastInstrumentTypeRunRepository>(TypeLifetime.ContainerControlled);
        }
    }
}
