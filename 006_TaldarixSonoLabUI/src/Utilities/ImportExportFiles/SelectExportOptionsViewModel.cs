/*
 * An export wizard step that collects the destination folder, the archive name and whether to
 * delete the exported files. The chosen folder is remembered through a write-through cache keyed
 * by DatabaseKey.ExportFilePath. When nothing is stored or the stored folder no longer exists, it
 * falls back to the user's Personal folder. Update enables Next only for a valid, existing folder
 * and a valid file name. ComputeDestinationZipFolder turns the name into a zip path that does not
 * yet exist there.
 */
using System;
using System.IO;
using Taldarix.Common;
using Taldarix.Common.Database;
using Taldarix.Common.FileSystem;
using Taldarix.Common.Interfaces;
using Taldarix.Common.UI.Wizard;
using Taldarix.SonoLab.UI.Utilities.ImportExportFiles;
using Taldarix.SonoLab.UI.ViewModels;
using Prism.Commands;

namespace Taldarix.SonoLab.UI.Utilities.ImportExportFiles
{
    public class SelectExportOptionsViewModel : WizardStepViewModelBase
    {
        private readonly StringWriteThroughCache _destinationPathWriteThroughCache;
        private IFolder _destinationFolder;

        private ImportExportWizardViewModelBase ImportExportWizardViewModel => (ImportExportWizardViewModelBase)_wizardViewModel;
        private ExportWizardViewModel ExportWizardVM => (ExportWizardViewModel)_wizardViewModel;

        public IFolder DestinationFolder
        {
            get => _destinationFolder;
            set
            {
                _destinationFolder = value;
                RaisePropertyChanged(nameof(DestinationPath));
            }
        }

        private string _exportFilename;

        /// <summary>
        /// Each change re-runs Update, so the Next button follows the typed name.
        /// </summary>
        [Parameter("Export.Filename")]
        public string ExportFilename
        {
            get => _exportFilename;
            set
            {
                SetProperty(ref _exportFilename, value);
                Update();
            }
        }

        /// <summary>
        /// Each read probes the file system and may give a different name if files appear between
        /// reads.
        /// </summary>
        public ZipFolder DestinationZipFolder
        {
            get => ComputeDestinationZipFolder();
        }

        public string DestinationPath => DestinationFolder.Path;

        /// <summary>
        /// Forwards to the wizard, so the flag lives there and is shared rather than stored in this
        /// step.
        /// </summary>
        public bool DeleteFilesAfterExport
        {
            get => ImportExportWizardViewModel.DeleteFilesAfterExport;
            set => ImportExportWizardViewModel.DeleteFilesAfterExport = value;
        }

        private ILogger _logger = LoggerManager.GetLogger();

        public DelegateCommand SelectFolderCommand { get; private set; }

        public SelectExportOptionsViewModel(WizardViewModelBase wizardViewModel, IKeyValueRepository keyValueRepository) : base(wizardViewModel)
        {
            _destinationPathWriteThroughCache = new StringWriteThroughCache(keyValueRepository, DatabaseKey.ExportFilePath);

            SelectFolderCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(SelectFolder, _logger);
        }

        /// <summary>
        /// Setting ExportFilename already runs Update before any folder is set, which is why Update
        /// tests DestinationFolder for null before reading DestinationPath. Example: if the stored
        /// path names a deleted folder, Directory.Exists fails, so the Personal folder is used and
        /// written back to the cache.
        /// </summary>
        public override void Initialize()
        {
            DeleteFilesAfterExport = false;
            ExportFilename = string.Empty;

            var defaultPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var destinationPath = _destinationPathWriteThroughCache.Value ?? defaultPath;
            destinationPath = Directory.Exists(destinationPath) ? destinationPath : defaultPath;

            SetDestinationFolder(new Folder(destinationPath, false));

            base.Initialize();
        }

        private void SelectFolder()
        {
            var selectFolderViewModel = new SelectFolderViewModel(DestinationFolder);
            StaticDialogBoxManager.ShowDialog(selectFolderViewModel);

            // A cancelled dialog leaves both the folder and the cache unchanged.
            if (selectFolderViewModel.IsCancelled) return;

            SetDestinationFolder(selectFolderViewModel.Folder);
            Update();
        }

        public override void Update()
        {
            ExportWizardVM.Subtitle = "Specify Export Options";
            ExportWizardVM.CanMoveBack = true;
            ExportWizardVM.CanMoveNext = DestinationFolder != null
                                          && FileSystemHelpers.IsValidFolderName(DestinationPath)
                                          && FileSystemHelpers.IsValidFileName(ExportFilename)
                                          && Directory.Exists(DestinationPath);
            ExportWizardVM.CanFinish = false;
            // These are raised by name for properties not declared in this class.
            RaisePropertyChanged("ExportMethods");
            RaisePropertyChanged("UsesPlates");
            RaisePropertyChanged("AnyMethodsSelected");
            RaisePropertyChanged("AnyPlateDefsSelected");
            RaisePropertyChanged(nameof(DestinationPath));
            RaisePropertyChanged(nameof(ExportFilename));
            base.Update();
        }

        /// <summary>
        /// Every folder change is saved at once, so the next export starts from that folder.
        /// </summary>
        private void SetDestinationFolder(IFolder folder)
        {
            DestinationFolder = folder;
            _destinationPathWriteThroughCache.Value = folder.Path;
        }

        /// <summary>
        /// With useExistingZipFolder, the plain name is used even if that file exists. Otherwise
        /// suffixes _1, _2 and so on are added until System.IO.File.Exists returns false. Example:
        /// the name Batch, with Batch.zip and Batch_1.zip present, loops three times and returns
        /// Batch_2.zip. The name is sanitized first, so the path may differ from what the user
        /// typed.
        /// </summary>
        public ZipFolder ComputeDestinationZipFolder(bool useExistingZipFolder = false)
        {
            string destinationZipFile;
            string destinationZipName;
            string filename = FileSystemHelpers.SanitizeFileName(ExportFilename);

            if (useExistingZipFolder)
            {
                destinationZipName = FileSystemHelpers.EnsureExtension(FileSystemHelpers.RemoveExtension(filename, "zip") ?? "", "zip");
                destinationZipFile = Path.Combine(DestinationFolder.Path, destinationZipName);
            }
            else
            {
                var iteration = 0;
                do
                {
                    string suffix = iteration == 0 ? "" : $"_{iteration}";
                    destinationZipName = FileSystemHelpers.EnsureExtension(FileSystemHelpers.RemoveExtension(filename, "zip") + suffix, "zip");
                    destinationZipFile = Path.Combine(DestinationFolder.Path, destinationZipName);
                    ++iteration;
                } while (System.IO.File.Exists(destinationZipFile));
            }

            return new ZipFolder(destinationZipFile, false);
        } 
    }
}
