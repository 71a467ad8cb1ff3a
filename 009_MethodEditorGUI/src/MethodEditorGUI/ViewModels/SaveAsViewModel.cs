/*
 * Drives a save-as dialog. Every change to Name makes the save and overwrite commands re-check
 * whether they can run. Both commands need a non-null name of at most 100 characters that
 * FileSystemHelpers accepts. Save is enabled only when the repository says the name does not
 * exist, and overwrite only when it does, so at most one of them is enabled at a time. Both
 * commands set DialogResult to true and close the dialog, and OverwriteRequested tells the caller
 * which one was used.
 */
using Taldarix.Common;
using Taldarix.Common.FileSystem;
using Taldarix.Common.Interfaces;
using Prism.Commands;
using System;

namespace MethodEditorGUI.ViewModels
{
    /// <summary> View Model for the Save As dialog.</summary>
    public class SaveAsViewModel : DialogViewModelBase
    {
        private const int MAX_FILENAME_LENGTH = 100;

        /// <summary>
        /// Asked for the current name on every CanExecute check, so its answer decides between save
        /// and overwrite.
        /// </summary>
        private IExists _repository;

        /// <summary> The Title of the command.</summary>
        private string _title;

        /// <summary> The name of the command.</summary>
        private string _name;

        /// <summary> True if an error has occurred.</summary>
        private bool HasError { get; set; }

        /// <summary> Gets or sets the Title of the method.</summary>
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                SetProperty(ref _title, value);
            }
        }

        /// <summary> Gets or sets the name of the newly created method.</summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                SetProperty(ref _name, value);
                // The two commands' enabled state depends only on Name, so both are re-checked
                // here.
                SaveCommand.RaiseCanExecuteChanged();
                OverwriteCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Only Overwrite sets this, so after a true DialogResult it tells an overwrite apart from
        /// a plain save.
        /// </summary>
        public bool OverwriteRequested { get; private set; } = false;

        public DelegateCommand SaveCommand { get; set; }

        public DelegateCommand OverwriteCommand { get; set; }

        public DelegateCommand CancelCommand { get; set; }

        public SaveAsViewModel(IExists repository)
        {
            _repository = repository ?? throw new ArgumentNullException(nameof(repository));
            SaveCommand = new DelegateCommand(Save, CanSave);
            OverwriteCommand = new DelegateCommand(Overwrite, CanOverwrite);
            CancelCommand = new DelegateCommand(Cancel);
        }

        private void Overwrite()
        {
            OverwriteRequested = true;

            DialogResult = true;

            RequestClose();
        }

        private bool CanOverwrite()
        {
            // For example, an existing name "Run1" (4 characters) enables overwrite and disables
            // save.
            return IsValidFilename() && _repository.Exists(Name);
        }

        private void Save()

        {
            DialogResult = true;

            RequestClose();
        }

        private bool CanSave()
        {
            return IsValidFilename() && !_repository.Exists(Name);
        }

        private bool IsValidFilename()
        {
            // The null check comes first so Length is never read on null, and the length limit is
            // applied before the helper is called.
            return Name != null &&
                    Name.Length <= MAX_FILENAME_LENGTH &&
                    FileSystemHelpers.IsValidFileName(Name);
        }
    }
}
