/*
 * Abstracts a folder in a browsable tree. It reports its path, name and capability flags, checks
 * and deletes itself, and counts or lists its children by name or as objects. It resolves
 * descendant files and folders from relative paths, walks up to its parent, and copies files or
 * folders into itself.
 */
using System.Collections.Generic;

namespace Taldarix.Common.FileSystem
{
    public interface IFolder
    {
        string Path { get; }
        string Name { get; }

        bool IsTop { get; }
        bool CanAddFiles { get; }
        bool IncludeZips { get; }

        bool Exists();
        void Delete(bool recursive);
        bool IsPathRoot();

        int GetNumberOfAllFiles();
        int GetNumberOfAllFolders();

        IEnumerable<string> GetChildFolderNames();
        IEnumerable<IFolder> GetChildFolders();
        IEnumerable<string> GetChildFilenames();
        IEnumerable<IFile> GetChildFiles();
        IFolder GetDescendantFolder(string relativeFolderPath);
        IFile GetDescendantFile(string relativeItemPath);
        IFolder GetParent();

        void CopyHere(IEnumerable<IFile> sourceFiles);
        void CopyHere(IEnumerable<IFolder> sourceFolders);
    }
}
