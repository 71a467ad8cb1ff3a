/*
 * A wizard step that lists either method files or plate-definition files and lets the user pick
 * which ones to import or export. The list comes from the wizard's GetFiles, and every
 * FileViewModel reports selection changes back through HandleSelectionChanged. Update pushes the
 * subtitle and navigation flags to the wizard. Next depends on selections in both the methods step
 * and the plate-definitions step, so the two instances read each other through the wizard. When a
 * method is selected, the step also selects the plate definition that method names.
 */
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.FileSystem;
using Taldarix.Common.Interfaces;
using Taldarix.Common.UI.Wizard;
using Taldarix.SonoLab.UI.ViewModels;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Taldarix.SonoLab.UI.Utilities.ImportExportFiles
{
    public class SelectMethodsOrPlateDefsViewModel : WizardStepViewModelBase
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        #region Properties
        private ImportExportWizardViewModelBase ImportExportWizardVM { get { return (ImportExportWizardViewModelBase)_wizardViewModel; } }

        private IMethodAndPlateInfoCache _methodAndPlateInfoCache;

        /// <summary>
        /// Fixed in the constructor to Method or PlateDefinition; ComputeSubtitle and CanMoveNext
        /// branch on it.
        /// </summary>
        private FileType _fileType;

        /// <summary>
        /// Re-runs the selection query on each read; Update raises its change notification
        /// explicitly because nothing else does.
        /// </summary>
        public int NumberSelected { get { return SelectedFiles.Count(); } }

        public IEnumerable<IFile> SelectedFiles { get { return FileVMs.Where(fileVM => fileVM.IsSelected).Select(fileVM => fileVM.File); } }

        public DelegateCommand SelectAllCommand { get; private set; }

        public DelegateCommand UnselectAllCommand { get; private set; }

        public ObservableCollection<FileViewModel> FileVMs { get; private set; } = new ObservableCollection<FileViewModel>();
        #endregion

        #region Constructors
        public SelectMethodsOrPlateDefsViewModel(WizardViewModelBase wizardViewModel, FileType fileType, IMethodAndPlateInfoCache methodAndPlateInfoCache) : base(wizardViewModel)
        {
            if(fileType != FileType.Method && fileType != FileType.PlateDefinition)
                throw new ArgumentOutOfRangeException(nameof(fileType));

            _fileType = fileType;
            _methodAndPlateInfoCache = methodAndPlateInfoCache;

            SelectAllCommand = DelegateCommandHelper.CreateWithLogException(SelectAll, _logger);
            UnselectAllCommand = DelegateCommandHelper.CreateWithLogException(UnselectAll, _logger);

        }
        #endregion

        #region Methods
        public override void Initialize()
        {
            // Only empties the list; PopulateFiles must be called afterwards to refill it.
            FileVMs.Clear();
            base.Initialize();
        }

        public override void Update()
        {
            ImportExportWizardVM.Subtitle = ComputeSubtitle();
            ImportExportWizardVM.CanMoveBack = true;
            ImportExportWizardVM.CanMoveNext = CanMoveNext();
            ImportExportWizardVM.CanFinish = false;

            RaisePropertyChanged(nameof(NumberSelected));
            RaisePropertyChanged("SelectButtonText");

            base.Update();
        }

        /// <summary>
        /// Runs through UIHelpers.Invoke so the observable collection is cleared and refilled as
        /// one action; each new item is wired to HandleSelectionChanged.
        /// </summary>
        public void PopulateFiles()
        {
            UIHelpers.Invoke(() =>
            {
                FileVMs.Clear();

                IEnumerable<IFile> files = ImportExportWizardVM.GetFiles(_fileType);

                FileVMs.AddRange(files.Select(file => new FileViewModel(file, HandleSelectionChanged)));
            });
        }

        private bool CanMoveNext()
        {
            //
            // If exporting methods, must have at least one selected
            //
            if(_fileType == FileType.Method && !InstrumentConfiguration.Instrument.UsesPlates())
                return ImportExportWizardVM.SelectMethodsVM.SelectedFiles.Any();

            //
            // If exporting plate defs, must have at least one method or plate def selected
            //
            if(_fileType == FileType.PlateDefinition)
                return ImportExportWizardVM.SelectMethodsVM.SelectedFiles.Any() || ImportExportWizardVM.SelectPlateDefsVM.SelectedFiles.Any();

            // A method step on a plates instrument ends up here and always returns true.
            return true;
        }

        private string ComputeSubtitle()
        {
            switch(_fileType)
            {
                case FileType.Method:
                    return $"Select Methods to {ImportExportWizardVM.Name}";
                case FileType.PlateDefinition:
                    return $"Select Plate Definitions to {ImportExportWizardVM.Name}";
                default:
                    // Unreachable in practice, because the constructor rejects every other file
                    // type.
                    throw new SonoLabInvalidStateException($"Unsupported file type: {_fileType}");
            }
        }

        private void SelectAll()
        {
            foreach(var fileVM in FileVMs)
            {
                fileVM.IsSelected = true;
            }

            // Update runs once after the whole loop rather than once per file.
            Update();
        }

        private void UnselectAll()
        {
            // Rebuilds the collection with the same instances so bound views receive fresh Add
            // notifications carrying the cleared state.
            var oldFileVMs = new List<FileViewModel>(FileVMs);
            FileVMs.Clear();

            foreach(var fileVM in oldFileVMs)
            {
                fileVM.IsSelected = false;
                FileVMs.Add(fileVM);
            }

            Update();
        }

        private void HandleSelectionChanged(FileViewModel fileViewModel)
        {
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                try
                {
                    //
                    // Selecting a method, the corresponding plate def must be also be selected
                    //
                    if(_fileType == FileType.Method && fileViewModel.IsSelected)
                    {
                        // An empty or null name means the method has no plate definition, so
                        // nothing extra is selected; the finally block still runs Update.
                        var plateDefName = ImportExportWizardVM.GetPlateDefinitionName(fileViewModel.File);
                        if(string.IsNullOrEmpty(plateDefName))
                            return;

                        var plateDefFileViewModel = ImportExportWizardVM.SelectPlateDefsVM.FileVMs
                                                    .FirstOrDefault(plateDefFileVM => string.Equals(plateDefFileVM.Name, plateDefName, StringComparison.OrdinalIgnoreCase));

                        if(plateDefFileViewModel != null)
                            plateDefFileViewModel.IsSelected = true;
                    }
                }
                finally
                {
                    // Runs on early return and on exceptions too, so the count and Next stay
                    // current; ExecuteAndLogException logs any exception.
                    Update();
                }
            }, _logger);
        }
        #endregion
    }
}
