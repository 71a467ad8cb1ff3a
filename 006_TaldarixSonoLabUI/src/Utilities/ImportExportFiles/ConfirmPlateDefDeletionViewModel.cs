/*
 * A wizard step that shows the export wizard's orphaned methods and their plate definitions and
 * asks whether those plate definitions should be deleted. It stores the user's answer and sets the
 * wizard's buttons, but it does not touch any files itself.
 */
using System.Collections.Generic;
using Taldarix.SonoLab.UI.Utilities.ImportExportFiles;
using Taldarix.Common;
using Taldarix.Common.FileSystem;
using Taldarix.Common.Interfaces;
using Taldarix.Common.UI.Wizard;
using log4net;

namespace Taldarix.SonoLab.UI.Utilities.ImportExportFiles
{
    class ConfirmPlateDefDeletionViewModel : WizardStepViewModelBase
    {
        /// <summary>
        /// Backing fields for two complementary options. Only Initialize sets them to opposite
        /// values.
        /// </summary>
        private bool _deletePlateDefs;
        private bool _doNotDeletePlateDefs;


        /// <summary>
        /// This cast throws InvalidCastException if the step was built with any other wizard type.
        /// </summary>
        private ExportWizardViewModel ExportWizardVM => (ExportWizardViewModel)_wizardViewModel;

        public List<string> OrphanedMethodsPlateDefinitions => ExportWizardVM.OrphanedMethodsPlateDefinitions;

        public List<string> OrphanedMethods => ExportWizardVM.OrphanedMethods;

        public bool DeletePlateDefs
        {
            get => _deletePlateDefs;
            set => SetProperty(ref _deletePlateDefs, value);
        }

        public bool DoNotDeletePlateDefs
        {
            get => _doNotDeletePlateDefs;
            set => SetProperty(ref _doNotDeletePlateDefs, value);
        }

        public ConfirmPlateDefDeletionViewModel(WizardViewModelBase wizardViewModel) : base(wizardViewModel)
        {

        }

        /// <summary>
        /// Each run starts with deletion off.
        /// </summary>
        public override void Initialize()
        {
            DeletePlateDefs = false;
            DoNotDeletePlateDefs = true;
            base.Initialize();
        }

        public override void Update()
        {
            ExportWizardVM.Subtitle = "Confirm Plate Definition Deletion";
            ExportWizardVM.CanMoveBack = true;
            ExportWizardVM.CanMoveNext = true;
            ExportWizardVM.CanFinish = false;
            base.Update();
        }
    }
}
