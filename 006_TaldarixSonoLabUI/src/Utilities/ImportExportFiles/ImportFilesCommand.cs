/*
 * Copies the chosen method and plate definition files into the fixed SonoLab 10 method and plate
 * definition directories. Any failure is reported to the log and to the user instead of being
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Taldarix.Common;
using Taldarix.Common.FileSystem;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.UI.Utilities.ImportExportFiles
{
    public class ImportFilesCommand
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();
        private IDialogBoxManager _dialogBoxManager;

        public ImportFilesCommand(IDialogBoxManager dialogBoxManager)
        {
            _dialogBoxManager = dialogBoxManager;
        }

        /// <summary>
        /// Methods are copied before plate definitions, so an exception while copying methods
        /// leaves the plate definitions uncopied. Every failure reaches the same catch, which logs
        /// a warning, shows an error box and returns false. An empty sequence skips its folder
        /// entirely. Inputs may be lazy queries, in which case Any() and CopyHere each enumerate
        /// them.
        /// </summary>
        public bool ImportMethodAndPlateDefFiles(IEnumerable<IFile> methodSourceFiles, IEnumerable<IFile> plateDefSourceFiles)
        {
            var result = true;
            try
            {
                if (methodSourceFiles.Any())
                {
                    var methodsDestinationFolder = new Folder(Standards.Instance.SonoLab10MethodsDirectory, false);
                    methodsDestinationFolder.CopyHere(methodSourceFiles);
                }
                if (plateDefSourceFiles.Any())
                {
                    var plateDefsDestinationFolder =
                        new Folder(Standards.Instance.SonoLab10PlateDefinitionsDirectory, false);
                    plateDefsDestinationFolder.CopyHere(plateDefSourceFiles);
                }
            }
            catch (Exception exception)
            {
                result = false;
                _logger.Warn(exception.Message, exception);
                _dialogBoxManager.ShowMessage(exception.Message, "Import Failed", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return result;
        }

    }
}
