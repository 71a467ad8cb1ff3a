/*
 * Presents the computer's drives as the children of one fixed top-level folder whose path and name
 * are both the same constant. The folder holds no files, reports zero counts and has no parent;
 * asking for its parent throws InvalidOperationException. Each call to GetChildFolderNames or
 * GetChildFolders reads the drive list anew and labels every drive through GetDriveName.
 * GetChildFolders also passes the includeZips flag given at construction on to each Folder.
 * Equality compares the constant path, so any two Drives instances are equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Taldarix.Common.FileSystem
{
    public class Drives : IFolder
    {
        private const string NAME = "This PC";

        public string Path => NAME;

        public string Name => NAME;

        public bool IsTop => true;

        public bool CanAddFiles => false;

        /// <summary>
        /// Set only by the constructor and handed to every child Folder, so all drive folders share
        /// the same setting.
        /// </summary>
        public bool IncludeZips { get; private set; }

        public Drives(bool includeZips)
        {
            IncludeZips = includeZips;
        }

        public bool Exists()
        {
            return true;
        }

        public void Delete(bool recursive)
        {
            throw new NotImplementedException();
        }

        public int GetNumberOfAllFiles()
        {
            return 0;
        }

        public int GetNumberOfAllFolders()
        {
            return 0;
        }

        public IEnumerable<string> GetChildFilenames()
            => new string[0];

        public IEnumerable<IFile> GetChildFiles()
            => new IFile[0];

        public IEnumerable<string> GetChildFolderNames()
        {
            // GetDrives runs at once, but the Select is deferred, so names are built only as the
            // caller enumerates them.
            var driveNames = DriveInfo.GetDrives()
                .Select(driveInfo => GetDriveName(driveInfo));

            return driveNames;
        }

        public IEnumerable<IFolder> GetChildFolders()
        {
            // Each Folder gets the drive's root directory, such as "C:\", the same label
            // GetChildFolderNames yields, and the drive type.
            var subfolders = DriveInfo.GetDrives()
                .Select(driveInfo => new Folder(driveInfo.RootDirectory.FullName, IncludeZips, GetDriveName(driveInfo), driveInfo.DriveType));

            return subfolders;
        }

        public IFile GetDescendantFile(string relativeItemPath)
        {
            throw new NotImplementedException();
        }

        public IFolder GetDescendantFolder(string relativeFolderPath)
        {
            throw new NotImplementedException();
        }

        public IFolder GetParent()
        {
            throw new InvalidOperationException("Cannot get parent: already at top");
        }

        public bool IsPathRoot()
        {
            return false;
        }

        public override bool Equals(object thatObject)
        {
            var otherFolder = thatObject as Drives;

            if (otherFolder != null)
            {
                return string.Equals(Path, otherFolder.Path, StringComparison.OrdinalIgnoreCase);
            }

            return false;
        }

        public override int GetHashCode()
        {
            return Path.GetHashCode();
        }

        public override string ToString()
        {
            return Path;
        }

        private string GetDriveName(DriveInfo driveInfo)
        {
            // Only removable drives get the suffix. A removable "E:\" becomes "E:\" plus two
            // spaces, four spaces and "REMOVABLE", while a fixed "C:\" becomes "C:\" followed by
            // two trailing spaces.
            var type = driveInfo.DriveType == DriveType.Removable ? "    REMOVABLE" : "";
            return driveInfo.Name + "  " + type;
        }

        public void CopyHere(IEnumerable<IFile> sourceFiles)
        {
            throw new NotImplementedException();
        }

        public void CopyHere(IEnumerable<IFolder> sourceFolders)
        {
            throw new NotImplementedException();
        }
    }
}
