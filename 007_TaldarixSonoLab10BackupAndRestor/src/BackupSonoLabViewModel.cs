/*
 * Dialog view model for making a backup. It proposes a timestamped zip name in the user's
 * Documents folder, shows how many files and folders the data directory holds, and lets the user
 * pick another destination folder. The Backup command is enabled only when the folder exists, the
 * names are valid and no work is running. It runs BackupSonoLabCommand on a background task with a
 * wait cursor, using a zip path that does not overwrite an existing file. Property setters call
 * UpdateUI so the commands' enabled states follow edits.
 */
using Taldarix.Common;
using Taldarix.Common.FileSystem;
using Taldarix.SonoLab.UI.ViewModels;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Taldarix.SonoLab10BackupAndRestore
{
    public class BackupSonoLabViewModel : DialogViewModelBase
    {
        private readonly BackupSonoLabCommand _backupSonoLabCommand;
        private readonly Common.Interfaces.IDialogBoxManager _dialogBoxManager;
        private IFolder _destinationFolder;
        private string _backupFilename;
        private string _backupStats;

        private Common.Interfaces.ILogger _logger = Common.LoggerManager.GetLogger();

        public IFolder DestinationFolder
        {
            get => _destinationFolder;
            set
            {
                _destinationFolder = value;
                // Only DestinationPath is raised here; SelectFolder calls UpdateUI afterwards so
                // the Backup command re-checks CanBackup.
                RaisePropertyChanged(nameof(DestinationPath));
            }
        }

        public string BackupFilename
        {
            get => _backupFilename;
            set
            {
                SetProperty(ref _backupFilename, value);

                // Re-evaluates the commands so Backup turns on or off as the filename becomes
                // valid or invalid.
                UpdateUI();
            }
        }

        public string BackupStats
        {
            get => _backupStats;
            set
            {
                SetProperty(ref _backupStats, value);

                UpdateUI();
            }
        }

        /// <summary>
        /// Recomputed on every read, so each backup gets a non-colliding zip path built from the
        /// current folder and filename.
        /// </summary>
        public ZipFolder DestinationZipFolder => ComputeDestinationZipFolder();
        public string DestinationPath => DestinationFolder.Path;

        public DelegateCommand SelectFolderCommand { get; private set; }

        public DelegateCommand BackupCommand { get; set; }
        public DelegateCommand CloseCommand { get; set; }

        public BackupSonoLabViewModel(BackupSonoLabCommand backupSonoLabCommand, Common.Interfaces.IDialogBoxManager dialogBoxManager)
        {
            _backupSonoLabCommand = backupSonoLabCommand;
            _dialogBoxManager = dialogBoxManager;

            SelectFolderCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(SelectFolder, () => !IsBusy, _logger);
            BackupCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Backup, CanBackup, _logger);
            CloseCommand = new DelegateCommand(CloseDialog, () => !IsBusy);
            Initialize();
        }

        private void CloseDialog()
        {
            UILogger.LogCommand(UICommand.BackupAndRestore_BackupSonoLab_Close);
            Cancel();
        }

        private bool CanBackup()
        {
            // DestinationFolder is checked first because DestinationPath dereferences it; the
            // short-circuiting && stops before that when it is null.
            return DestinationFolder != null
                && FileSystemHelpers.IsValidFolderName(DestinationPath)
                && FileSystemHelpers.IsValidFileName(BackupFilename)
                && Directory.Exists(DestinationPath)
                && !IsBusy;
        }

        protected override void UpdateUI()
        {
            BackupCommand.RaiseCanExecuteChanged();
            CloseCommand.RaiseCanExecuteChanged();
            SelectFolderCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(DestinationPath));
            RaisePropertyChanged(nameof(BackupFilename));
        }

        private void Backup()
        {
            UILogger.LogCommand(UICommand.BackupAndRestore_BackupSonoLab_Backup);

            // Runs the backup off the calling thread so the dialog stays responsive; the commands'
            // CanExecute checks use IsBusy while it runs.
            Task.Run(() =>
            {
                UIHelpers.UseWaitCursor(() =>
                {
                    DoBusy(() =>
                    {
                        try
                        {
                            var backupSuccessful = _backupSonoLabCommand.BackupSonoLab(DestinationZipFolder);
                            // No message on false, because the copy helpers already showed an
                            // error dialog for that case.
                            if (backupSuccessful)
                            {
                                _dialogBoxManager.ShowMessage("SonoLab Backup succeeded", "SonoLab Backup", MessageBoxButton.OK, MessageBoxImage.None);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Reached by exceptions BackupSonoLab lets through, such as the
                            // rethrown UnauthorizedAccessException or a failure writing the info
                            // file.
                            var errorMsg = $"Failed to create the SonoLab backup" + Environment.NewLine + Environment.NewLine + ex.Message;
                            StaticDialogBoxManager.ShowMessage(errorMsg, "Backup SonoLab Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                            _logger.Error(errorMsg);
                        }
                    });
                });
            });
        }

        public void Initialize()
        {
            // The name holds month_day_year-hour-minute-second with a 24-hour hour, so two backups
            // made within the same second would get the same base name.
            BackupFilename = $"SonoLab_Backup_{DateTime.Now:MM_dd_yyyy-HH-mm-ss}.zip";
            var myDocumentsFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            SetDestinationFolder(new Folder(myDocumentsFolderPath, false));

            // Both counts are recursive over the whole data directory, so they include files that
            // backup does not copy, such as root files other than .config and .sqlite.
            var numberOfFiles = Directory.GetFiles(Standards.Instance.SonoLab10Directory, "*", SearchOption.AllDirectories).Count();
            var numberOfSubFolders = Directory.GetDirectories(Standards.Instance.SonoLab10Directory, "*", SearchOption.AllDirectories).Count();
            BackupStats = $"{numberOfFiles} files" + $" / {numberOfSubFolders} folders to backup";
        }

        private void SelectFolder()
        {
            var vm = new SelectFolderViewModel(DestinationFolder);
            StaticDialogBoxManager.ShowDialog(vm);
            // Cancelling the picker keeps the current destination folder.
            if (vm.IsCancelled) return;

            SetDestinationFolder(vm.Folder);

            UpdateUI();
        }

        private void SetDestinationFolder(IFolder folder)
        {
            DestinationFolder = folder;
        }

        /// <summary>
        /// When useExistingZipFolder is false, this adds _1, _2 and so on before the extension
        /// until no file exists at the path: if X.zip and X_1.zip exist, the result is X_2.zip.
        /// When it is true, the sanitized name is used even if that file already exists.
        /// </summary>
        public ZipFolder ComputeDestinationZipFolder(bool useExistingZipFolder = false)
        {
            string destinationZipFilepath;
            string destinationZipFilename;
            var sanitizedFilename = FileSystemHelpers.SanitizeFileName(BackupFilename);
            if (useExistingZipFolder)
            {
                destinationZipFilename = FileSystemHelpers.EnsureExtension(FileSystemHelpers.RemoveExtension(sanitizedFilename, "zip") ?? "", "zip");
                destinationZipFilepath = Path.Combine(DestinationFolder.Path, destinationZipFilename);
            }
            else
            {
                var numOfAttempts = 0;
                do
                {
                    // The first attempt, with a count of 0, adds no suffix.
                    var numAsString = numOfAttempts == 0 ? "" : $"_{numOfAttempts}";
                    destinationZipFilename = FileSystemHelpers.EnsureExtension(FileSystemHelpers.RemoveExtension(sanitizedFilename, "zip") + numAsString, "zip");
                    destinationZipFilepath = Path.Combine(DestinationFolder.Path, destinationZipFilename);
                    ++numOfAttempts;
                } while (System.IO.File.Exists(destinationZipFilepath));
            }

            return new ZipFolder(destinationZipFilepath, false);
        }
    }
}
