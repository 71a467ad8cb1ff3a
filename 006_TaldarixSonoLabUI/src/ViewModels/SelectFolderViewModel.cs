/*
 * Lets the user browse a folder tree one level at a time and pick a destination folder. Two
 * folders are tracked. The opened folder is the one whose subfolders fill Children, and FolderVM
 * follows the selected child and is what Folder and Path report. Selecting an entry moves
 * FolderVM, and opening an entry (by command or double-click) makes it the opened folder and
 * rebuilds the list. OK is enabled only once the choice has moved away from the starting folder
 * and the chosen folder accepts files.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Taldarix.Common;
using Taldarix.Common.FileSystem;
using Prism.Commands;

namespace Taldarix.SonoLab.UI.ViewModels
{
    /// <summary>
    /// ViewModel responsible for allowing the user to select a folder.
    /// </summary>
    public class SelectFolderViewModel : DialogViewModelBase
    {
        /// <summary>
        /// Display name of the added parent entry; any entry whose name matches this, ignoring
        /// case, is treated as the parent link.
        /// </summary>
        private const string GO_UP_TEXT = "Go Up";

        public IFolder Folder
        {
            get { return FolderVM.Folder; }
            set { FolderVM.Folder = value; }
        }
        public string Path { get { return FolderVM.Path; } }
        public bool IncludeZips { get; private set; }

        /// <summary>
        /// Assigning an equal view model is ignored, so re-selecting the current folder neither
        /// refreshes Path nor marks the dialog as changed.
        /// </summary>
        private FolderViewModel FolderVM
        {
            get { return _folderVM; }
            set
            {
                if (_folderVM != null && _folderVM.Equals(value))
                    return;

                _folderVM = value;
                RaisePropertyChanged("Path");
                _hasChanged = true;
            }
        }

        /// <summary>
        /// Folder whose contents are listed; FolderVM falls back to it when nothing is selected.
        /// </summary>
        private FolderViewModel _openFolderVM;
        /// <summary>
        /// Set on every real FolderVM change and cleared once loading finishes.
        /// </summary>
        private bool _hasChanged;

        public bool IsZipFile { get { return Folder is ZipFolder; } }
        public ObservableCollection<FolderViewModel> Children { get; private set; }
        public DelegateCommand OKCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }
        public DelegateCommand OpenCommand { get; private set; }
        private FolderViewModel _folderVM;
        public bool IsCancelled { get; private set; }

        public SelectFolderViewModel(IFolder folder)
        {
            Children = new ObservableCollection<FolderViewModel>();
            IncludeZips = folder.IncludeZips;
            // Each entry gets HandleSelectionChanged as its callback, so selection in the list
            // drives FolderVM.
            FolderVM = new FolderViewModel(folder, false, HandleSelectionChanged);
            _openFolderVM = FolderVM;
            OKCommand = new DelegateCommand(OK, CanOK);
            CancelCommand = new DelegateCommand(Cancel);
            OpenCommand = new DelegateCommand(Open, CanOpen);
            IsCancelled = false;
        }

        public override void OnLoaded()
        {
            PopulateChildren();
            base.OnLoaded();
            // Cleared after the initial listing so that the starting folder by itself never
            // enables OK.
            _hasChanged = false;
        }

        public void HandleDoubleClick()
        {
            Open();
        }

        private void PopulateChildren()
        {
            Children.Clear();
            // A top folder gets no parent entry, and a folder that does not exist lists only the
            // parent entry.
            if (!FolderVM.Folder.IsTop)
            {
                Children.Add(new FolderViewModel(new Folder(GO_UP_TEXT, IncludeZips), false, HandleSelectionChanged));
            }
            if (FolderVM.Folder.Exists())
            {
                Children.AddRange(FolderVM.Folder.GetChildFolders().Select(childFolder => new FolderViewModel(childFolder, false, HandleSelectionChanged)));
            }

            // The list was replaced, so the commands that depend on the selection must be queried
            // again.
            OKCommand.RaiseCanExecuteChanged();
            OpenCommand.RaiseCanExecuteChanged();
        }

        private void OK()
        {
            RequestClose();
        }

        private bool CanOK()
        {
            // Example: when the dialog starts at a writable folder, OK stays disabled until a
            // different folder with CanAddFiles is selected or opened.
            return _hasChanged && FolderVM.Folder.CanAddFiles;
        }

        protected override void Cancel()
        {
            IsCancelled = true;
            base.Cancel();
        }

        public override bool Equals(Object obj)
        {
            FolderViewModel vm = obj as FolderViewModel;
            if (vm != null) return this.Folder.Equals(vm.Folder);
            return false;
        }

        public override int GetHashCode()
        {
            return this.Folder.GetHashCode();
        }


        private void Open()
        {
            FolderViewModel selectedFolderVM = GetSelected();
            if (selectedFolderVM == null)
                return;

            // Selecting the parent entry never moves FolderVM, so Folder here may still be a
            // selected child; the parent is taken from the opened folder instead.
            if (IsGoUpFolderViewModel(selectedFolderVM))
            {
                FolderVM = new FolderViewModel(_openFolderVM.Folder.GetParent(), false, null);
                _openFolderVM = FolderVM;
            }
            else
            {
                if (selectedFolderVM.Folder.Exists())
                {
                    FolderVM = selectedFolderVM;
                    _openFolderVM = FolderVM;
                }
                else
                {
                    // A folder that is gone since it was listed is not opened; the user is warned
                    // through UIHelpers.Invoke, and the list is rebuilt from the current folder.
                    UIHelpers.Invoke(() => StaticDialogBoxManager.ShowMessage("Folder not found: " + selectedFolderVM.Folder.Path, "Folder not found",
                        System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation));
                    FolderVM = _openFolderVM;
                }

            }

            PopulateChildren();
            UpdateUI();
        }

        private void HandleSelectionChanged()
        {
            FolderViewModel selectedFolderVM = GetSelected();
            // Deselecting returns the choice to the opened folder, while selecting the parent
            // entry leaves the choice unchanged.
            if (selectedFolderVM == null)
            {
                FolderVM = _openFolderVM;
            }
            else if (!IsGoUpFolderViewModel(selectedFolderVM))
            {
                FolderVM = selectedFolderVM;
            }
            UpdateUI();
            OpenCommand.RaiseCanExecuteChanged();
        }

        private bool IsGoUpFolderViewModel(FolderViewModel folderViewModel)
        {
            return folderViewModel.Name.Equals(GO_UP_TEXT, StringComparison.OrdinalIgnoreCase);
        }

        private FolderViewModel GetSelected()
        {
            return Children.FirstOrDefault(nameVM => nameVM.IsSelected);
        }

        private bool CanOpen()
        {
            return (GetSelected() != null);
        }

        protected override void UpdateUI()
        {
            RaisePropertyChanged("Path");
            OKCommand.RaiseCanExecuteChanged();
        }
    }
}
