/*
 * Builds the read-only confirmation page of the import and export wizards from the parent wizard's
 * selections. On each entry it clears Messages and refills it with headings, each followed by the
 * files it introduces. Whether export or import text is shown depends on the parent wizard's
 * runtime type, checked again on each access. Update leaves the user able only to go back or to
 * finish, and finishing is allowed only when CanFinish finds something to process.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using Taldarix.Common;
using Taldarix.Common.FileSystem;
using Taldarix.Common.UI.Wizard;

namespace Taldarix.SonoLab.UI.Utilities.ImportExportFiles
{
    class ConfirmSummaryViewModel : WizardStepViewModelBase
    {
        /// <summary>
        /// Casts the shared wizard reference on each access, so the parent wizard must derive from
        /// ImportExportWizardViewModelBase.
        /// </summary>
        private ImportExportWizardViewModelBase ImportExportWizardVM => (ImportExportWizardViewModelBase)_wizardViewModel;

        public bool IsExport => ImportExportWizardVM is ExportWizardViewModel;

        /// <summary>
        /// Wizards that are not exports are read through an as-cast to ImportWizardViewModel, so
        /// they must be that type.
        /// </summary>
        public string SourceOrDestinationPath
        {
            get
            {
                if (IsExport)
                    return (ImportExportWizardVM as ExportWizardViewModel).SelectExportOptionsVM.DestinationZipFolder.Path;
                else
                    return (ImportExportWizardVM as ImportWizardViewModel).SelectImportFolderVM.SourcePath;
            }
        }

        public string SourceOrDestinationText
        {
            get
            {
                if (IsExport)
                    return "This export zip file will be created:";
                else
                    return "Import source:";
            }
        }

        /// <summary>
        /// Holds a mix of heading strings and file objects, shown in the order they were added.
        /// </summary>
        public ObservableCollection<object> Messages { get; set; } = new ObservableCollection<object>();

        public ConfirmSummaryViewModel(WizardViewModelBase wizardViewModel) : base(wizardViewModel)
        { }

        /// <summary>
        /// Clears messages left over from an earlier pass before base initialization runs.
        /// </summary>
        public override void Initialize()
        {
            UIHelpers.Invoke(Messages.Clear);
            base.Initialize();
        }

        /// <summary>
        /// This is the last step, so Next is always off; Back stays on so that choices can still be
        /// changed.
        /// </summary>
        public override void Update()
        {
            _wizardViewModel.Subtitle = "Confirm " + ImportExportWizardVM.Name + " Choices";
            _wizardViewModel.CanMoveBack = true;
            _wizardViewModel.CanMoveNext = false;
            _wizardViewModel.CanFinish = CanFinish();
            base.Update();
        }

        /// <summary>
        /// Rebuilds the list on every entry, whichever direction the user came from, so the
        /// messages reflect the latest selections and don't pile up.
        /// </summary>
        public override void Entering(bool backnext)
        {
            UIHelpers.Invoke(Messages.Clear);

            if (IsExport)
            {
                EnteringForExport((ExportWizardViewModel)ImportExportWizardVM);
            }
            else
            {
                EnteringForImport((ImportWizardViewModel)ImportExportWizardVM);
            }
        }

        /// <summary>
        /// Import always shows one section for the files to import, or a no-files line in its
        /// place. Sections for skipped files and for duplicates already in the destination appear
        /// only when those lists are non-empty.
        /// </summary>
        private void EnteringForImport(ImportWizardViewModel importWizardVM)
        {

            if (importWizardVM.FilesToImportExport.Any())
            {
                string msg = "These Method and Plate files will be imported:";
                AddMessage(msg);
                AddMessages(importWizardVM.FilesToImportExport);
            }
            else
            {
                AddMessage("There are no files to import.");
            }
            if (importWizardVM.FilesToSkip.Any())
            {
                AddMessage("These files will not be imported:");
                AddMessages(importWizardVM.FilesToSkip);
            }
            if (importWizardVM.Duplicates.Any())
            {
                AddMessage("These files already exist in the destination folder and will not be imported:");
                AddMessages(importWizardVM.Duplicates);
            }
        }

        /// <summary>
        /// Each selected export type adds its own section. showMessage records whether any section
        /// was added, so the fallback line appears only when nothing else was shown.
        /// </summary>
        private void EnteringForExport(ExportWizardViewModel exportWizardVM)
        {
            bool showMessage = false;
            // Suffix spliced into headings. With deletion on, the method heading reads "These
            // Method and Plate files will be exported and then deleted:".
            string deleteStr = exportWizardVM.DeleteFilesAfterExport ? " and then deleted" : "";

            if (exportWizardVM.SelectFileTypeVM.ExportMethodsAndPlateDefinitions)
            {
                // Method and plate files are picked out of FilesToImportExport by extension,
                // because log files are taken from the same list below.
                var filesToProcess =
                    exportWizardVM.FilesToImportExport.Where(f => f.HasExtension(Standards.Instance.MethodExtension)
                                                                  || f.HasExtension(Standards.Instance.PlateExtension)).ToList();

                if (filesToProcess.Any())
                {
                    string msg = "These Method and Plate files will be exported" + deleteStr + ":";
                    AddMessage(msg);
                    AddMessages(filesToProcess);
                    showMessage = true;
                }
            }

            if (exportWizardVM.SelectFileTypeVM.ExportHistory)
            {
                // The history line is added even when no folders are selected, for example "0
                // History folders from before ... will be exported.", so it alone suppresses the
                // fallback message.
                int nbrFolders = exportWizardVM.SelectHistoryDateRangeVM.SelectedFolders.Count();
                DateTime selectedDate = exportWizardVM.SelectHistoryDateRangeVM.GetSelectedDate();
                string msg = string.Format("{0} History folders from before {1} will be exported{2}.", nbrFolders,
                                           selectedDate.ToShortDateString(), deleteStr);
                AddMessage(msg);
                showMessage = true;
            }

            if (exportWizardVM.SelectFileTypeVM.ExportLogs)
            {
                var filesToProcess = exportWizardVM.FilesToImportExport.Where(f => f.HasExtension(Standards.Instance.LogExtension)).ToList();

                if (filesToProcess.Any())
                {
                    string deleteFileMsg = "";
                    // Log files are summed up in one sentence and not listed. When deletion is on,
                    // an extra line warns that log files in use can't be deleted.
                    if (exportWizardVM.DeleteFilesAfterExport)
                    {
                        deleteFileMsg = Environment.NewLine + "Log files currently used by SonoLab will be exported but can't be deleted";
                    }
                    string msg = "SonoLab Log files and Method Failure reports will be exported" + deleteStr + ". " + deleteFileMsg;
                    AddMessage(msg);
                    showMessage = true;
                }
            }

            // Files that are exported but kept are listed whatever file types were chosen.
            if (exportWizardVM.FilesToExportButNotDelete.Any())
            {
                var msg = "These files will be exported but not deleted:";
                AddMessage(msg);
                AddMessages(exportWizardVM.FilesToExportButNotDelete);
                showMessage = true;
            }

            if (!showMessage)
            {
                AddMessage("There are no files to export.");
            }
        }

        /// <summary>
        /// Like the Clear calls, both helpers route every change to Messages through
        /// UIHelpers.Invoke.
        /// </summary>
        private void AddMessage(object msg)
        {
            UIHelpers.Invoke(() => Messages.Add(msg));
        }

        private void AddMessages(System.Collections.Generic.IEnumerable<object> msgs)
        {
            UIHelpers.Invoke(() => Messages.AddRange(msgs));
        }

        /// <summary>
        /// History export comes first. When ExportHistory is set, finishing depends only on
        /// selected folders, even if methods are also chosen. A method export can finish with only
        /// orphaned method and plate definitions. Log-only exports and all imports need at least
        /// one file in FilesToImportExport.
        /// </summary>
        private bool CanFinish()
        {
            ExportWizardViewModel exportWizardViewModel = ImportExportWizardVM as ExportWizardViewModel;
            if (exportWizardViewModel != null)
            {
                if (exportWizardViewModel.SelectFileTypeVM.ExportHistory)
                    return exportWizardViewModel.SelectHistoryDateRangeVM.SelectedFolders.Any();
                else if (exportWizardViewModel.SelectFileTypeVM.ExportMethodsAndPlateDefinitions)
                    return (exportWizardViewModel.FilesToImportExport.Any() || exportWizardViewModel.OrphanedMethodsPlateDefinitions.Any());
            }
            return ImportExportWizardVM.FilesToImportExport.Any();
        }
    }
}
