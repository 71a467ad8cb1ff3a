/*
 * Extension methods that test an ImportExportFileTypes flags value for each of the three export
 * categories, so callers don't call HasFlag directly.
 */
namespace Taldarix.SonoLab.UI.Utilities.ImportExportFiles
{
    public static class ExportFileTypesExtensionMethods
    { 
        /// <summary>
        /// True only when none of the three category flags is set. Any value with at least one
        /// category counts as known.
        /// </summary>
        public static bool IsUnknown(this ImportExportFileTypes exportFileTypes)
        {
            return !exportFileTypes.HasFlag(ImportExportFileTypes.MethodsAndPlateDefinitions) && 
                   !exportFileTypes.HasFlag(ImportExportFileTypes.History) &&
                   !exportFileTypes.HasFlag(ImportExportFileTypes.Log);
        }

        public static bool IncludesMethodsAndPlateDefinitions(this ImportExportFileTypes exportFileTypes)
        {
            return exportFileTypes.HasFlag(ImportExportFileTypes.MethodsAndPlateDefinitions);
        }

        public static bool IncludesHistoryFiles(this ImportExportFileTypes exportFileTypes)
        {
            return exportFileTypes.HasFlag(ImportExportFileTypes.History);
        }

        public static bool IncludesLogFiles(this ImportExportFileTypes exportFileTypes)
        {
            return exportFileTypes.HasFlag(ImportExportFileTypes.Log);
        }
    }
}
