/*
 * Drives the import wizard through these steps: choose a source folder, pick methods, pick plate
 * definitions when the instrument uses plates or any are selected, resolve name clashes with
 * existing files, then confirm a summary. Moving between steps recomputes which selected files
 * already exist at the destination. A file with identical content counts as a duplicate and is
 * left out without asking; a file with different content becomes a collision that defaults to
 * Replace. The step view models share Collisions and FilesToImportExport with this class. Finish
 * copies the remaining files through ImportFilesCommand and publishes a list-refresh event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Taldarix.Common;
using Taldarix.Common.Database;
using Taldarix.Common.Exceptions;
using Taldarix.Common.FileSystem;
using Taldarix.Common.Interfaces;
using Taldarix.Common.UI.Wizard;

namespace Taldarix.SonoLab.UI.Utilities.ImportExportFiles
{
    public class ImportWizardViewModel : ImportExportWizardViewModelBase
    {
        private readonly IMethodAndPlateInfoCache _methodAndPlateInfoCache;
        private readonly ImportFilesCommand _importFilesCommand;
        private readonly IDialogBoxManager _dialogBoxManager;
        internal SelectImportFolderViewModel SelectImportFolderVM { get; private set; }
        internal ResolveCollisionsViewModel ResolveCollisionsVM { get; private set; }
        internal ConfirmSummaryViewModel ConfirmSummaryVM { get; private set; }
        public override string Name => "Import";
        /// <summary>
        /// FilesToSkip holds the selected files whose collision is marked Skip. Duplicates holds
        /// the destination-side files found to be identical to a selection.
        /// </summary>
        public List<IFile> FilesToSkip { get; set; } = new List<IFile>();
        public List<IFile> Duplicates { get; private set; } = new List<IFile>();
        internal List<FileCollision> Collisions { get; private set; } = new List<FileCollision>();

        public ImportWizardViewModel(IMethodAndPlateInfoCache methodAndPlateInfoCache,
            IKeyValueRepository keyValueRepository, ImportFilesCommand importFilesCommand, IDialogBoxManager dialogBoxManager)
        {
            _methodAndPlateInfoCache = methodAndPlateInfoCache;
            _importFilesCommand = importFilesCommand;
            _dialogBoxManager = dialogBoxManager;

            SelectImportFolderVM = new SelectImportFolderViewModel(this, keyValueRepository);
            SelectMethodsVM = new SelectMethodsOrPlateDefsViewModel(this, FileType.Method, methodAndPlateInfoCache);
            SelectPlateDefsVM = new SelectMethodsOrPlateDefsViewModel(this, FileType.PlateDefinition, methodAndPlateInfoCache);
            ResolveCollisionsVM = new ResolveCollisionsViewModel(this);
            ConfirmSummaryVM = new ConfirmSummaryViewModel(this);
        }

        /// <summary>
        /// ResolveCollisionsVM is not initialized here; it resets its own position in Entering.
        /// </summary>
        public override void Initialize()
        {
            Title = "Import Method & Plate Definition Files";
            FilesToSkip.Clear();
            Duplicates.Clear();

            SelectImportFolderVM.Initialize();
            SelectMethodsVM.Initialize();
            SelectPlateDefsVM.Initialize();
            ConfirmSummaryVM.Initialize();

            base.Initialize();
        }

        public override IEnumerable<IFile> GetFiles(FileType fileType)
        {
            return fileType == FileType.Method
                ? SelectImportFolderVM.MethodFiles
                : SelectImportFolderVM.PlateDefFiles;
        }

        /// <summary>
        /// Returns the holder name parsed from the method file, or an empty string when ParseMethod
        /// reports failure. The instrument type and creation notes are discarded.
        /// </summary>
        public override string GetPlateDefinitionName(IFile methodFile)
        {
            var plateDefName = "";

            methodFile.OpenRead(stream =>
            {
                InstrumentType instrumentType;
                string holderName;
                if (_methodAndPlateInfoCache.ParseMethod(stream, false, out instrumentType, out holderName,
                    out var unusedCreationNotes))
                    plateDefName = holderName;
            });
            return plateDefName;
        }

        public override WizardStepViewModelBase MoveFirst() => SelectImportFolderVM;

        /// <summary>
        /// The order of checks matters. Leaving SelectMethodsVM first tries the plate definition
        /// step, and falls through to the collision check only when the instrument does not use
        /// plates and no plate definitions are selected. Leaving the folder step repopulates both
        /// selection lists from the newly chosen folder.
        /// </summary>
        public override WizardStepViewModelBase GetNextStepViewModel()
        {
            if (CurrentStepViewModel == SelectImportFolderVM)
            {
                SelectMethodsVM.PopulateFiles();
                SelectPlateDefsVM.PopulateFiles();
                return SelectMethodsVM;
            }
            if (CurrentStepViewModel == SelectMethodsVM && (InstrumentConfiguration.Instrument.UsesPlates()
                                                            || SelectPlateDefsVM.SelectedFiles.Any()))
                return SelectPlateDefsVM;
            if (CurrentStepViewModel == SelectPlateDefsVM || CurrentStepViewModel == SelectMethodsVM)
            {
                // Recomputing resets every collision action to its default, so earlier choices are
                // not carried into this pass.
                ComputeCollisionsAndDuplicates();
                if (Collisions.Any())
                    return ResolveCollisionsVM;
                ComputeConfirmationFiles();
                return ConfirmSummaryVM;
            }
            if (CurrentStepViewModel == ResolveCollisionsVM)
            {
                ComputeConfirmationFiles();
                return ConfirmSummaryVM;
            }
            throw new SonoLabInvalidStateException($"Cannot determine next step view model for {CurrentStepViewModel}");
        }

        /// <summary>
        /// Mirrors GetNextStepViewModel, so the back path skips the plate definition and collision
        /// steps under the same conditions as the forward path.
        /// </summary>
        public override WizardStepViewModelBase GetPreviousStepViewModel()
        {
            if (CurrentStepViewModel == SelectMethodsVM)
                return SelectImportFolderVM;
            if (CurrentStepViewModel == SelectPlateDefsVM)
                return SelectMethodsVM;
            if (CurrentStepViewModel == ResolveCollisionsVM && (InstrumentConfiguration.Instrument.UsesPlates()
                                                                || SelectPlateDefsVM.SelectedFiles.Any()))
                return SelectPlateDefsVM;
            if (CurrentStepViewModel == ResolveCollisionsVM || CurrentStepViewModel == SelectPlateDefsVM)
                return SelectMethodsVM;
            if (CurrentStepViewModel == ConfirmSummaryVM)
            {
                // Collisions are recomputed so the back target matches the current selection. Any
                // Skip choices made earlier are replaced by fresh Replace defaults.
                ComputeCollisionsAndDuplicates();
                if (Collisions.Any())
                    return ResolveCollisionsVM;
                if (InstrumentConfiguration.Instrument.UsesPlates() || SelectPlateDefsVM.SelectedFiles.Any())
                    return SelectPlateDefsVM;
                return SelectMethodsVM;
            }

            throw new SonoLabInvalidStateException($"Cannot determine previous step view model for {CurrentStepViewModel}");
        }

        /// <summary>
        /// Filters again instead of relying on FilesToImportExport as built, leaving out a file
        /// whose collision is Skip or which has an identical copy. Extensions decide which
        /// destination folder each file goes to. On failure ImportFilesCommand has already shown an
        /// error, and base.Finish is not called.
        /// </summary>
        public override void Finish()
        {
            var methodsToImport = FilesToImportExport.Where(file => file.HasExtension(Standards.Instance.MethodExtension))
                                                     .Where(file => !CollisionExists(FileCollisionAction.Skip, file)
                                                                    && !DuplicateExists(file));
            var plateDefsToImport = FilesToImportExport.Where(file => file.HasExtension(Standards.Instance.PlateExtension))
                                                       .Where(file => !CollisionExists(FileCollisionAction.Skip, file)
                                                                      && !DuplicateExists(file));
            var success = _importFilesCommand.ImportMethodAndPlateDefFiles(methodsToImport, plateDefsToImport);
            if (success)
            {
                _eventAggregator.GetEvent<UIEvents.MethodAndPlateListRefreshed>().Publish();
                _dialogBoxManager.ShowMessage("File import succeeded", "File Import", MessageBoxButton.OK);
                base.Finish();
            }
        }

        /// <summary>
        /// Splits the selected files into those to import and those to skip; duplicates go into
        /// neither list. Example: if file A collides and is marked Skip, and file B is identical to
        /// its destination copy, A lands only in FilesToSkip and FilesToImportExport stays empty.
        /// </summary>
        private void ComputeConfirmationFiles()
        {
            FilesToImportExport.Clear();
            FilesToImportExport.AddRange(SelectMethodsVM.SelectedFiles.Where(file =>
                !CollisionExists(FileCollisionAction.Skip, file) && !DuplicateExists(file)));
            FilesToImportExport.AddRange(SelectPlateDefsVM.SelectedFiles.Where(file =>
                !CollisionExists(FileCollisionAction.Skip, file) && !DuplicateExists(file)));
            FilesToSkip.Clear();
            FilesToSkip.AddRange(
                SelectMethodsVM.SelectedFiles.Where(file => CollisionExists(FileCollisionAction.Skip, file) && !DuplicateExists(file)));
            FilesToSkip.AddRange(
                SelectPlateDefsVM.SelectedFiles.Where(file => CollisionExists(FileCollisionAction.Skip, file) && !DuplicateExists(file)));
        }

        /// <summary>
        /// Matches by filename alone, ignoring case and folder, because Duplicates holds
        /// destination files while the argument is a source file.
        /// </summary>
        private bool DuplicateExists(IFile file)
        {
            return Duplicates.Any(duplicate => duplicate.Filename.Equals(file.Filename, StringComparison.OrdinalIgnoreCase));
        }

        private bool CollisionExists(FileCollisionAction collisionAction, IFile file)
        {
            return Collisions.Any(collision => collision.CollisionAction == collisionAction &&
                                               collision.File.Filename.Equals(file.Filename, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Both lists are cleared first so that repeated navigation does not pile up entries.
        /// </summary>
        private void ComputeCollisionsAndDuplicates()
        {
            Duplicates.Clear();
            Collisions.Clear();

            ComputeCollisionsAndDuplicates(SelectMethodsVM.SelectedFiles, Standards.Instance.SonoLab10MethodsDirectory);
            ComputeCollisionsAndDuplicates(SelectPlateDefsVM.SelectedFiles, Standards.Instance.SonoLab10PlateDefinitionsDirectory);
        }

        /// <summary>
        /// A destination file with the same name is either a duplicate, when HasSameContent is
        /// true, or a collision. A name with no existing file produces neither. The brace-less
        /// nested if ties the else to the inner if.
        /// </summary>
        private void ComputeCollisionsAndDuplicates(IEnumerable<IFile> sourceFiles, string destinationFolder)
        {
            foreach (var file in sourceFiles)
            {
                var potentialCollision = new Taldarix.Common.FileSystem.File(Path.Combine(destinationFolder, file.Filename));
                if (potentialCollision.Exists())
                    if (file.HasSameContent(potentialCollision))
                        Duplicates.Add(potentialCollision);
                    else
                        Collisions.Add(new FileCollision(potentialCollision, ComputeCollisionAction(potentialCollision)));
            }
        }

        /// <summary>
        /// Every new collision starts as Replace, whatever the destination file holds.
        /// </summary>
        private FileCollisionAction ComputeCollisionAction(IFile destinationFile)
        {
            return FileCollisionAction.Replace;
        }
    }
}
