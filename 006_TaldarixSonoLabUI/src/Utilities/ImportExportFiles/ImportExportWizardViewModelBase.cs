/*
 * Holds the state and hooks shared by the import and export wizards: the files to act on, a
 * delete-after-export flag, and the two selection steps that the concrete wizard creates. The
 * abstract GetFiles and GetPlateDefinitionName let those selection steps ask the wizard for
 * candidate files and for a method's plate definition.
 */
using System.Collections.Generic;
using Taldarix.Common.FileSystem;
using Taldarix.Common.Interfaces;
using Taldarix.Common.UI.Wizard;

namespace Taldarix.SonoLab.UI.Utilities.ImportExportFiles
{
    public abstract class ImportExportWizardViewModelBase : WizardViewModelBase
    {
        public abstract string Name { get; }
        public List<IFile> FilesToImportExport { get; set; } = new List<IFile>();
        
        private bool _deleteFilesAfterExport;
        public bool DeleteFilesAfterExport
        {
            get => _deleteFilesAfterExport;
            set => SetProperty(ref _deleteFilesAfterExport, value);
        }

        public SelectMethodsOrPlateDefsViewModel SelectMethodsVM { get; set; }
        public SelectMethodsOrPlateDefsViewModel SelectPlateDefsVM { get; set; }

        public abstract IEnumerable<IFile> GetFiles(FileType fileType);
        public abstract string GetPlateDefinitionName(IFile methodFile);

        public override void Initialize()
        {
            DeleteFilesAfterExport = false;
            FilesToImportExport.Clear();

            base.Initialize();
        }
    }
}
