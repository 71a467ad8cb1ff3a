/*
 * Drives the main window through three commands: back up, restore and close. The constructor wraps
 * each handler with DelegateCommandHelper and passes it the logger. Backup first checks that the
 * SonoLab 10 directory exists, while restore first asks the operator to confirm. Both then build a
 * new dialog view model around a container-supplied command object and this class's dialog
 * manager, and show it modally. Close and CloseApplication both end in the base class's Close.
 */
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.Common.UI;
using Prism.Commands;
using System;
using System.IO;
using System.Reflection;
using System.Windows;

namespace Taldarix.SonoLab10BackupAndRestore
{
    /// <summary>
    /// View model for the main window of the SonoLab1x
    /// </summary>
    public class MainWindowViewModel : WindowViewModelBase
    {
        public string Version => $"v{Assembly.GetExecutingAssembly().GetName().Version}";

        /// <summary>
        /// The command to back up the SonoLab 10 files
        /// </summary>
        public DelegateCommand BackupSonoLabCommand { get; private set; }

        /// <summary>
        /// The command to restore the SonoLab 10 files
        /// </summary>
        public DelegateCommand RestoreSonoLabCommand { get; private set; }

        /// <summary>
        /// Close this application
        /// </summary>
        public DelegateCommand CloseCommand { get; private set; }

        /// <summary>
        /// App registers both command objects as container-controlled, so every dialog opened from
        /// here receives the same instance.
        /// </summary>
        private readonly BackupSonoLabCommand _backupSonoLabCommand;
        private readonly RestoreSonoLabCommand _restoreSonoLabCommand;
        private readonly IDialogBoxManager _dialogBoxManager;
        private readonly ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// All three arguments are resolved by the Unity container when App resolves this view
        /// model.
        /// </summary>
        public MainWindowViewModel(BackupSonoLabCommand backupSonoLabCommand, RestoreSonoLabCommand restoreSonoLabCommand,
            IDialogBoxManager dialogBoxManager)
        {
            _backupSonoLabCommand = backupSonoLabCommand;
            _restoreSonoLabCommand = restoreSonoLabCommand;
            _dialogBoxManager = dialogBoxManager;

            //create the commands
            BackupSonoLabCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(BackupSonoLab, _logger);
            RestoreSonoLabCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(RestoreSonoLab, _logger);
            CloseCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(() => Close(), _logger);
        }

        /// <summary>
        /// Logs the UI command before the prompt, so a restore that is later canceled is still
        /// recorded as attempted.
        /// </summary>
        private void RestoreSonoLab()
        {
            UILogger.LogCommand(UICommand.BackupAndRestore_Restore);

            //show a confirmation dialog to make sure the user wants to proceed
            var result = StaticDialogBoxManager.ShowMessage(
                            "The Restore operation will override any existing SonoLab 10 data and config information on this computer. Do you want to proceed?\n\n" +
                            "Press YES to continue.\n" +
                            "Press NO to exit without any changes.", "Restore SonoLab?", MessageBoxButton.YesNo, MessageBoxImage.Question);

            //don't proceed unless the operator is comfortable with it
            if (result == MessageBoxResult.No)
            {
                // Only an explicit No stops here, and every other result falls through to the
                // restore dialog.
                _dialogBoxManager.ShowMessage("Restore SonoLab canceled.");
                return;
            }

            // A fresh view model is created on each run, so no dialog state carries over between
            // restores.
            var viewModel = new RestoreSonoLabViewModel(_restoreSonoLabCommand, _dialogBoxManager);
            // StaticDialogBoxManager.MainWindow is set by App before the window is shown, which
            // parents this modal dialog to the main window.
            StaticDialogBoxManager.ShowDialog(viewModel);
        }

        private void BackupSonoLab()
        {
            UILogger.LogCommand(UICommand.BackupAndRestore_Backup);

            // If the directory is missing, backup stops before any dialog opens.
            if (!Directory.Exists(Standards.Instance.SonoLab10Directory))
            {
                _dialogBoxManager.ShowMessage("No SonoLab files exist on this computer.", "SonoLab Backup Canceled", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            //backup is done from a modal viewmodel
            var viewModel = new BackupSonoLabViewModel(_backupSonoLabCommand, _dialogBoxManager);
            StaticDialogBoxManager.ShowDialog(viewModel);
        }

        /// <summary>
        /// Public so MainWindow can shut the application down when SonoLab is already running.
        /// </summary>
        public void CloseApplication()
        {
            Close();
            return;
        }
    }
}
