/*
 * A wizard step where the user ticks which kinds of data to export: methods (with plate
 * definitions when the instrument uses plates), history and logs. Each checkbox setter calls
 * Update, which rebuilds the combined ExportFileType flags and enables Next only while at least
 * one box is ticked. Exiting turns the ticked boxes into the wizard title for the later steps.
 * SetExportFileType lets a caller preselect exactly one kind before the step is shown.
 */
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.UI.Wizard;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.UI.Utilities.ImportExportFiles
{
    public class SelectFileTypeViewModel : WizardStepViewModelBase
    {
        #region Properties
        /// <summary>
        /// Casts the shared wizard on every access, so this step works only inside an
        /// ExportWizardViewModel; any other wizard gives an InvalidCastException.
        /// </summary>
        private ExportWizardViewModel ExportWizardVM { get { return (ExportWizardViewModel)_wizardViewModel; } }

        private bool _exportMethodsAndPlateDefinitions;
        public bool ExportMethodsAndPlateDefinitions
        { 
            get => _exportMethodsAndPlateDefinitions;
            set 
            { 
                SetProperty(ref _exportMethodsAndPlateDefinitions, value);
                // Update runs after the new value is stored, so navigation flags and
                // ExportFileType always reflect the latest tick.
                Update(); 
            }
        }
        /// <summary>
        /// Label for the first checkbox; it drops the plate wording on instruments that do not use
        /// plates, matching the text Exiting writes.
        /// </summary>
        public string MethodAndPlateDefinitionsText { get { return InstrumentConfiguration.Instrument.UsesPlates() ? "Methods & Plate Definitions" : "Methods"; } }

        private bool _exportHistory;
        public bool ExportHistory
        { 
            get => _exportHistory;
            set 
            { 
                SetProperty(ref _exportHistory, value);
                Update(); 
            }
        }

        private bool _exportLogs;
        public bool ExportLogs
        { 
            get => _exportLogs;
            set 
            { 
                SetProperty(ref _exportLogs, value);
                Update(); 
            }
        }

        private ImportExportFileTypes _exportFileTypes;
        public ImportExportFileTypes ExportFileType
        {
            get => _exportFileTypes;
            // Private setter: only Update and Exiting change it, so it always follows the
            // checkboxes rather than caller input.
            private set => SetProperty(ref _exportFileTypes, value);
        }
        #endregion

        #region Constructors
        public SelectFileTypeViewModel(WizardViewModelBase wizardViewModel) : base(wizardViewModel) 
        { }
        #endregion

        public override void Initialize()
        {
            ExportWizardVM.Title = "Export Files";
            // Each assignment goes through a setter that calls Update, so the wizard flags are
            // already set before base.Initialize runs.
            ExportMethodsAndPlateDefinitions = true;
            ExportHistory = ExportLogs = false;
            base.Initialize();
        }

        public override void Entering(bool forward)
        {
            ExportWizardVM.Title = "Export Files";
        }

        /// <summary>
        /// Builds the title from the ticked boxes. For example, methods and history ticked on a
        /// plate-less instrument gives "Exporting Methods, " plus the History description, and the
        /// trailing ", " is trimmed afterwards.
        /// </summary>
        public override void Exiting()
        {
            string exportingFileTypesText = "Exporting ";

            if(ExportMethodsAndPlateDefinitions)
            {
                if(!InstrumentConfiguration.Instrument.UsesPlates())
                {
                    exportingFileTypesText += "Methods, ";
                }
                else
                {
                    exportingFileTypesText += $"{ImportExportFileTypes.MethodsAndPlateDefinitions.ToDescription()}, ";
                }
            }
            if(ExportHistory)
            {
                exportingFileTypesText += $"{ImportExportFileTypes.History.ToDescription()}, ";
            }
            if(ExportLogs)
            {
                exportingFileTypesText += $"{ImportExportFileTypes.Log.ToDescription()}, ";
            }
            if(!ExportMethodsAndPlateDefinitions && !ExportHistory && !ExportLogs)
            {
                // Normally unreachable, because Update disables Next when nothing is ticked; this
                // keeps the type and title consistent anyway.
                ExportFileType = ImportExportFileTypes.Unknown;
                exportingFileTypesText += $"{ImportExportFileTypes.Unknown.ToDescription()}, ";
            }

            if(exportingFileTypesText.EndsWith(", "))
            {
                exportingFileTypesText = exportingFileTypesText.Remove(exportingFileTypesText.Length - 2, 2);
            }

            ExportWizardVM.Title = exportingFileTypesText;
        }

        public override void Update()
        {
            ExportWizardVM.Subtitle = "Select File Type to Export";
            ExportWizardVM.CanMoveBack = false;
            ExportWizardVM.CanMoveNext = ExportMethodsAndPlateDefinitions || ExportHistory || ExportLogs;
            ExportWizardVM.CanFinish = false; 

            // Starts from Unknown and ORs in one flag per ticked box, so ticking history and logs
            // yields History | Log.
            ExportFileType = ImportExportFileTypes.Unknown;
            if(ExportMethodsAndPlateDefinitions)
                ExportFileType |= ImportExportFileTypes.MethodsAndPlateDefinitions;
            if(ExportHistory)
                ExportFileType |= ImportExportFileTypes.History;
            if(ExportLogs)
                ExportFileType |= ImportExportFileTypes.Log;

            base.Update();
        }

        /// <summary>
        /// Clears all three boxes, then ticks exactly one. Every assignment calls Update, so Update
        /// runs four times. Unknown falls back to methods, and a combined flag value throws.
        /// </summary>
        public void SetExportFileType(ImportExportFileTypes exportFileType)
        {
            ExportMethodsAndPlateDefinitions = false;
            ExportHistory = false;
            ExportLogs = false;

            switch (exportFileType)
            {
                case ImportExportFileTypes.Unknown:
                case ImportExportFileTypes.MethodsAndPlateDefinitions:
                    ExportMethodsAndPlateDefinitions = true;
                    break;
                case ImportExportFileTypes.History:
                    ExportHistory = true;
                    break;
                case ImportExportFileTypes.Log:
                    ExportLogs = true;
                    break;
                default:
                    throw new SonoLabInvalidStateException();
            }
        }
    }
}
