/*
 * Dialog view model for restoring from a backup zip. It embeds a folder picker rooted at the
 * SonoLab data directory; whenever the picker's Path changes, the selected folder becomes the
 * source. A source is valid only if it is a zip holding the backup info file. For a valid source
 * it counts files on a background task for a summary and a progress denominator. Restore runs
 * RestoreSonoLabCommand in the background, and the subscribed status event updates the percentage
 * and progress text during extraction.
 */
using Taldarix.Common;
using Taldarix.Common.FileSystem;
using Taldarix.SonoLab.UI.ViewModels;
using Prism.Commands;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;

namespace Taldarix.SonoLab10BackupAndRestore
{
    public class RestoreSonoLabViewModel : DialogViewModelBase
    {
        private readonly RestoreSonoLabCommand _restoreSonoLabCommand;
        private readonly Common.Interfaces.IDialogBoxManager _dialogBoxManager;
        private IFolder _sourceFolder;
        private string _restoreFolder;
        private float _currentRestorePercent;
        private string _progressText;

        public SelectFolderViewModel SelectFolderVM { get; private set; }

        public IFolder SourceFolder
        {
            get => _sourceFolder;
            set
            {
                _sourceFolder = value;
                RaisePropertyChanged(nameof(SourcePath));
            }
        }
        public string SourcePath => SourceFolder.Path;

        public string RestoreFolder
        {
            get => _restoreFolder;
            set
            {
                _restoreFolder = value;
                RaisePropertyChanged(nameof(RestoreFolder));
            }
        }

        public float CurrentRestorePercent
        {
            get => _currentRestorePercent;
            set
            {
                _currentRestorePercent = value;
                RaisePropertyChanged(nameof(CurrentRestorePercent));
            }
        }

        public string ProgressText
        {
            get => _progressText;
            set
            {
                _progressText = value;
                RaisePropertyChanged(nameof(ProgressText));
            }
        }

        /// <summary>
        /// True only for a ZipFolder that holds BackupRestorePaths.BACKUP_INFO_FILENAME; it gates
        /// RestoreCommand and makes the ZipFolder cast in Restore hold.
        /// </summary>
        private bool ValidRestoreFolder { get; set; }

        public DelegateCommand SelectFolderCommand { get; private set; }

        public DelegateCommand RestoreCommand { get; set; }

        public DelegateCommand CloseCommand { get; set; }

        private Common.Interfaces.ILogger _logger = Common.LoggerManager.GetLogger();
        /// <summary>
        /// The file count of the chosen source, shown as the denominator in ProgressText; reset to
        /// 0 when the source is not a backup.
        /// </summary>
        private float _numberOfFilesToRestore = 0;

        public RestoreSonoLabViewModel(RestoreSonoLabCommand restoreSonoLabCommand, Common.Interfaces.IDialogBoxManager dialogBoxManager)
        {
            _restoreSonoLabCommand = restoreSonoLabCommand;
            _dialogBoxManager = dialogBoxManager;

            var path = Standards.Instance.SonoLab10Directory;
            var sonoLabFolder = FileSystemHelpers.CreateFolder(path, expectZipFolder: true);

            // Changes to the picker's Path drive source selection through HandlePropertyChanged.
            SelectFolderVM = new SelectFolderViewModel(sonoLabFolder);
            SelectFolderVM.PropertyChanged += HandlePropertyChanged;

            RestoreCommand = new DelegateCommand(Restore, CanRestore);
            CloseCommand = new DelegateCommand(CloseDialog, () => !IsBusy);
            // Progress that RestoreSonoLabCommand publishes through the aggregator passed to
            // RestoreSonoLab arrives in UpdateProgress.
            _eventAggregator.GetEvent<Events.RestoreSonoLabStatusChanged>().Subscribe(UpdateProgress);
            Initialize();
        }

        private void CloseDialog()
        {
            UILogger.LogCommand(UICommand.BackupAndRestore_RestoreSonoLab_Close);
            Cancel();
        }

        private bool CanRestore()
        {
            return ValidRestoreFolder && !IsBusy;
        }

        protected override void UpdateUI()
        {
            RestoreCommand.RaiseCanExecuteChanged();
            CloseCommand.RaiseCanExecuteChanged();
            // Mirrors the busy state into the picker, so it cannot open another folder while a
            // restore or a file count runs.
            SelectFolderVM.IsBusy = IsBusy;
            SelectFolderVM.OpenCommand.RaiseCanExecuteChanged();
        }

        private void Restore()
        {
            UILogger.LogCommand(UICommand.BackupAndRestore_RestoreSonoLab_Restore);

            Task.Run(() =>
            {
                UIHelpers.UseWaitCursor(() =>
                {
                    DoBusy(() =>
                    {
                        try
                        {
                            // Clears the previous run's progress before new events arrive.
                            CurrentRestorePercent = 0;
                            ProgressText = string.Empty;
                            // The cast holds because RestoreCommand is enabled only when
                            // ValidRestoreFolder is true, which requires a ZipFolder.
                            var restoreSuccessful = _restoreSonoLabCommand.RestoreSonoLab((ZipFolder)SourceFolder, _eventAggregator);
                            if (restoreSuccessful)
                            {
                                RestoreFolder = "Finished restoring " + SourceFolder.Path;
                                _dialogBoxManager.ShowMessage("SonoLab Restore succeeded", "SonoLab Restore", MessageBoxButton.OK, MessageBoxImage.None);
                            }
                        }
                        catch (Exception ex)
                        {
                            var errorMsg = $"Failed to restore the SonoLab backup" + Environment.NewLine + Environment.NewLine + ex.Message;
                            StaticDialogBoxManager.ShowMessage(errorMsg, "Restore SonoLab Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                            _logger.Error(errorMsg);
                        }
                    });
                });
            });
        }

        private void UpdateProgress(RestoreSonoLabStatus statusParms)
        {
            CurrentRestorePercent = statusParms.CurrentRestorePercent;
            // Zero percent carries a status text, such as the removal message or a tick before any
            // file exists, so RestoreFolder shows it unchanged and ProgressText keeps its last
            // value.
            if (statusParms.CurrentRestorePercent == 0)
            {
                RestoreFolder = statusParms.CurrentFolder;
            }
            else
            {
                // For example, 25 percent with 250 processed and 1000 to restore gives "25.0%
                // (250/1000 files)". The percentage comes from the command's own entry count and
                // the denominator from this view model's count, so the two can disagree.
                ProgressText = $"{statusParms.CurrentRestorePercent:F1}% ({statusParms.NumberOfFilesProcessed}/{_numberOfFilesToRestore} files)";
                RestoreFolder = "Restoring " + statusParms.CurrentFolder;
            }
        }

        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SelectFolderVM.Path))
            {
                SetSourceFolder(SelectFolderVM.Folder);
                Update();
            }
        }

        private void Update()
        {
            if (ValidRestoreFolder)
            {
                Task.Run(() =>
                {
                    UIHelpers.UseWaitCursor(() =>
                    {
                        DoBusy(() =>
                        {
                            // Counting runs on a background task; the RaiseCanExecuteChanged call
                            // below runs at once, before this finishes.
                            _numberOfFilesToRestore = SourceFolder.GetNumberOfAllFiles();
                            RestoreFolder = $"{SourceFolder.Path} ({SourceFolder.GetNumberOfAllFolders()} folders/{_numberOfFilesToRestore} files) is a valid SonoLab Backup Zip Folder";
                        });
                    });
                });
            }
            else
            {
                _numberOfFilesToRestore = 0;
                RestoreFolder = "Not a SonoLab Backup Zip Folder";
            }

            RestoreCommand.RaiseCanExecuteChanged();
        }

        public void Initialize()
        {
            var myDocumentsFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var sourceFolder = FileSystemHelpers.CreateFolder(myDocumentsFolderPath, expectZipFolder: true);
            // Falls back to a non-zip Folder for the Documents path when the zip-expecting folder
            // does not exist.
            if (!sourceFolder.Exists())
            {
                sourceFolder = new Folder(myDocumentsFolderPath, true);
            }
            SetSourceFolder(sourceFolder);
            SelectFolderVM.OnLoaded();
        }

        private void SetSourceFolder(IFolder folder)
        {
            // A repeat call with the same folder does nothing, including one that comes back
            // through HandlePropertyChanged after SelectFolderVM.Folder is set.
            if (SourceFolder?.Equals(folder) == true) return;

            SourceFolder = folder;
            SelectFolderVM.Folder = folder;

            // Computed after SourceFolder is assigned because it reads the new folder; Update
            // relies on this value being current.
            ValidRestoreFolder = SourceFolder is ZipFolder && SourceFolder.HasFile(iFile => iFile.Filename == BackupRestorePaths.BACKUP_INFO_FILENAME);
        }
    }
}
