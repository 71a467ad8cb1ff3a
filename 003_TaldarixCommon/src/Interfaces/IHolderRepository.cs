using System.Collections.Generic;
using System.IO;

namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// Loads holder (plate) definitions by name or path (Taldarix.SonoLab.MethodManager.HolderRepository).
    /// </summary>
    public interface IHolderRepository
    {
        List<FileInfo> GetHoldersFileInfo();

        MethodValidationResult GetHolder(string holderNameOrPath, out IHolder holder, bool revalidateIfCached = false);

        void ClearCache();

        bool IsCurrent(IHolder holder);
    }
}
