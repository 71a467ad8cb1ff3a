/*
 * Adds predicate lookups over an IFolder's direct children: GetChildFolder returns the first
 * matching folder or null, and HasFile tells whether any child file matches.
 */
using System;
using System.Linq;

namespace Taldarix.Common.FileSystem
{
    public static class IFolderExtensionMethods
    {
        public static IFolder GetChildFolder(this IFolder thisFolder, Func<IFolder, bool> predicate)
        {
            return thisFolder.GetChildFolders().FirstOrDefault(iFolder => predicate(iFolder));
        }

        public static bool HasFile(this IFolder thisFolder, Func<IFile, bool> predicate)
        {
            return thisFolder.GetChildFiles().Any(iFile => predicate(iFile));
        }

    }

}
