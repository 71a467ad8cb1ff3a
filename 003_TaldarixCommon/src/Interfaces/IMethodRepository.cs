/*
 * Stores and retrieves methods by name. It covers listing, loading with validation, saving,
 * deleting, archiving and clearing the cache.
 */
using System.Collections.Generic;
using System.IO;

namespace Taldarix.Common.Interfaces
{
    public interface IMethodRepository : IExists
    {
        List<string> GetMethodNames();
        IEnumerable<FileInfo> GetMethodsFileInfo();
        /// <summary>
        /// Returns a validation result and hands the method back through an out parameter;
        /// revalidateIfCached defaults to false.
        /// </summary>
        MethodValidationResult GetMethod(string methodName, out IMethod method, bool revalidateIfCached = false);

        void SaveMethod(IMethod method, bool sign, bool isNew);
        void DeleteMethod(string methodName);
        void ArchiveMethod(string methodName, bool archiveAsCopy);
        bool IsMethodArchived(string methodName);
        bool IsMethodFilename(string filename, out string methodName);
        void ClearCache();
        bool IsCurrent(IMethod method);
    }


}
