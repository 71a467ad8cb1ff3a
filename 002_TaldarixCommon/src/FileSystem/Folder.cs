/*
 * Represents a local directory or a drive root as an IFolder that can be listed, counted, copied
 * into, deleted and compared by its path. Child listings build a new Folder for each subdirectory.
 * When IncludeZips is set, they also build a ZipFolder for each .zip file directly inside, so
 * callers can walk from disk into archives through the same interface. GetParent climbs until it
 * reaches a drive root and then returns a Drives object. Nothing is cached: each call reads the
 * disk again.
 */
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Taldarix.Common.FileSystem
{
    public class Folder : IFolder
    {
        /// <summary>
        /// Caps how many subdirectories GetChildFolders reads. The cap is applied before the hidden
        /// and skip filters, so folders that are filtered out still count toward it.
        /// </summary>
        private const int MAX_NUMBER_OF_CHILDREN = 1000;
        /// <summary>
        /// Matched against a child's full path ignoring case, so only these exact paths are
        /// skipped; a folder with the same name on another drive is still listed.
        /// </summary>
        private static readonly string[] FOLDERS_TO_SKIP =
            new[] {"C:\\Program Files", "C:\\Program Files (x86)", "C:\\ProgramData", "C:\\Windows", "C:\\Windows.old"};
        private readonly ILogger _logger = LoggerManager.GetLogger();

        public string Path { get; private set; }
        public bool IsTop { get { return false; } }
        public bool CanAddFiles { get { return true; } }
        public string Name { get; private set; }
        public bool IncludeZips { get; private set; }
        public DriveType DriveType { get; private set; }

        /// <summary>
        /// Path is assigned before Name because ComputeName reads it when no name is passed.
        /// </summary>
        public Folder(string path, bool includeZips, string name = null, DriveType driveType = DriveType.Unknown)
        {
            Path = path;
            Name = name ?? ComputeName();
            IncludeZips = includeZips;
            DriveType = driveType;
        }

        #region IFolder Members

        public bool Exists()
        {
            return Directory.Exists(Path);
        }

        public void Delete(bool recursive)
        {
            // ".DDD fk" folders are sometimes in use, need to retry to successfully have the files removed
            Retryer.DoWithRetries("DeleteFolder",
                                  () => Directory.Delete(Path, recursive), 5, 200);
        }


        /// <summary>
        /// Counts every file under Path at any depth; zip contents are not opened, so each .zip
        /// counts as one file.
        /// </summary>
        public int GetNumberOfAllFiles()
        {
            return Directory.GetFiles(Path, "*", SearchOption.AllDirectories).Count();
        }

        public int GetNumberOfAllFolders()
        {
            return Directory.GetDirectories(Path, "*", SearchOption.AllDirectories).Count();
        }

        public IEnumerable<string> GetChildFolderNames()
        {
            return GetChildFolders().Select(folder => folder.Name);
        }

        /// <summary>
        /// Subdirectories come first and archives last. The zip file list is read from disk right
        /// here, but the subdirectory query is deferred, so it runs again each time the result is
        /// enumerated.
        /// </summary>
        public IEnumerable<IFolder> GetChildFolders()
        {
            IEnumerable<IFolder> zipFolders = null;
            if (IncludeZips)
            {
                zipFolders = from zipFilePath in Directory.GetFiles(Path, "*.zip")
                             select new ZipFolder(zipFilePath, IncludeZips);
            }


            var di = new DirectoryInfo(Path);
            var folders = from childDi in di.EnumerateDirectories("*", SearchOption.TopDirectoryOnly).Take(MAX_NUMBER_OF_CHILDREN)
                          where !childDi.Attributes.HasFlag(FileAttributes.Hidden) && !FOLDERS_TO_SKIP.Contains(childDi.FullName, StringComparer.OrdinalIgnoreCase)
                          select new Folder(childDi.FullName, IncludeZips);

            return zipFolders != null ? folders.Concat(zipFolders) : folders;
        }

        /// <summary>
        /// Only files directly in Path are returned; .zip files appear here as well as in
        /// GetChildFolders when IncludeZips is set.
        /// </summary>
        public IEnumerable<string> GetChildFilenames()
        {
            return from filePath in Directory.GetFiles(Path)
                   select System.IO.Path.GetFileName(filePath);
        }

        public IEnumerable<IFile> GetChildFiles()
        {
            return from filePath in Directory.GetFiles(Path)
                   select new File(filePath);
        }

        /// <summary>
        /// The folder is not checked for existence, and relativeFolderPath is joined to Path
        /// exactly as given.
        /// </summary>
        public IFolder GetDescendantFolder(string relativeFolderPath)
        {
            return new Folder(System.IO.Path.Combine(Path, relativeFolderPath), IncludeZips);
        }

        public IFile GetDescendantFile(string relativeItemPath)
        {
            throw new NotSupportedException();
        }

        public IFolder GetParent()
        {
            // Path 'D:\' has null Parent directory
            if (IsPathRoot())
                return new Drives(IncludeZips);

            return new Folder(Directory.GetParent(Path).FullName, IncludeZips);
        }

        /// <summary>
        /// True when Path equals its own root: 'C:\\' is a root, but 'C:\\Data' is not, since its
        /// root is 'C:\\'.
        /// </summary>
        public bool IsPathRoot()
        {
            return Path.Equals(System.IO.Path.GetPathRoot(Path), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Each source file is streamed into a file of the same name here, and
        /// System.IO.File.Create replaces that file if it already exists. The first failure stops
        /// the loop with a wrapped exception, and files already copied stay. A source whose
        /// OpenRead never calls the callback, such as a ZipFile with no matching entry, is skipped
        /// without a log line.
        /// </summary>
        public void CopyHere(IEnumerable<IFile> sourceFiles)
        {
            if (sourceFiles == null || !sourceFiles.Any()) return;


            foreach (var sourceFile in sourceFiles)
            {
                var sourceFilePath = sourceFile.Path;
                try
                {
                    sourceFile.OpenRead(sourceFileStream =>
                    {
                        var destPath = System.IO.Path.Combine(Path, sourceFile.Filename);
                        using (var destFileStream = System.IO.File.Create(destPath))
                        {
                            sourceFileStream.CopyTo(destFileStream);
                            _logger.Info($"Copied file {sourceFile.Path} to {destPath}");
                        }
                    });
                }
                catch (Exception ex)
                {
                    string message = $"Error occurred when copying file from {sourceFilePath} to {Path}" + Environment.NewLine + ex.Message;
                    throw new Exception(message, ex);
                }
            }
        }

        /// <summary>
        /// All sources are type-checked before any copy starts, so a list that mixes in a ZipFolder
        /// copies nothing.
        /// </summary>
        public void CopyHere(IEnumerable<IFolder> sourceFolders)
        {
            if (sourceFolders == null || !sourceFolders.Any()) return;

            if (sourceFolders.Any(folder => !(folder is Folder))) throw new UnsupportedOperationException($"Can copy only folders of type {GetType().FullName} is supported");

            foreach (var sourceFolder in sourceFolders)
            {
                var sourceFolderPath = sourceFolder.Path;
                try
                {
                    FileSystemHelpers.CopyFoldersRecursively(sourceFolderPath, Path);
                }
                catch (Exception ex)
                {
                    string message = $"Error occurred when copying file/folder from {sourceFolderPath} to {Path}" + Environment.NewLine + ex.Message;
                    throw new Exception(message, ex);
                }
            }
        }

        #endregion

        #region Object overrides

        public override bool Equals(object thatObject)
        {
            var that = thatObject as Folder;
            return that != null && string.Equals(Path, that.Path, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(Path);
        }

        public override string ToString()
        {
            return Path;
        }

        #endregion


        #region Private members

        /// <summary>
        /// Takes the text after the last backslash, so 'C:\\Data\\Logs' gives 'Logs'. A trailing
        /// backslash, as in 'C:\\Data\\', leaves an empty name and throws, while a root keeps the
        /// whole path as its name.
        /// </summary>
        private string ComputeName()
        {
            if (IsPathRoot()) return Path;

            var lastSlashPosition = Path.LastIndexOf('\\');
            string name = Path.Substring(lastSlashPosition + 1, Path.Length - lastSlashPosition - 1);
            if (string.IsNullOrEmpty(name))
                throw new Exception("Cannot compute name from path: " + Path);

            return name;
        }

        #endregion
    }
}
