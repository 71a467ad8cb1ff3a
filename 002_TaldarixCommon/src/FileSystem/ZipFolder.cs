/*
 * Presents a zip archive, or a directory inside one, as an IFolder. Its path is the archive's file
 * path followed by an optional inner path separated by '/'. The constructor splits that path into
 * the archive path and a local entry prefix, which is either empty or ends in '/'. Each listing or
 * count opens the archive read-only, scans all entries by that prefix and closes it again, so
 * results reflect the file at the time of the call. Copy operations go through a Zipper opened on
 * the archive, and navigation builds new ZipFolder or ZipFile objects from string paths.
 */
using System;
using System.Collections.Generic;
using log4net;
using Taldarix.Common.Exceptions;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Taldarix.Common.FileSystem
{
    public class ZipFolder : IFolder
    {
        private readonly static Interfaces.ILogger _logger = LoggerManager.GetLogger();
        private const char FOLDER_SEPARATOR_CHAR = '/';
        private const string FOLDER_SEPARATOR = "/";
        private const string ZIP_FILE_EXT = ".zip";

        /// <summary>
        /// The archive's path on disk, ending in the zip extension.
        /// </summary>
        private string _zipFilePath;
        /// <summary>
        /// Entry prefix inside the archive: empty for the archive itself, otherwise something like
        /// 'docs/img/' with a trailing '/'.
        /// </summary>
        private string _localPath;

        public string Path { get; private set; }
        /// <summary>
        /// For 'docs/img/' the last '/' is at index 8 and the one before it at 4, which gives
        /// 'img'. For 'docs/' there is no earlier '/', which gives 'docs'. At the archive root the
        /// archive's file name, such as 'b.zip', is returned.
        /// </summary>
        public string Name
        {
            get
            {
                if (String.IsNullOrEmpty(_localPath)) return System.IO.Path.GetFileName(_zipFilePath);

                var parentFolderSlashPosition = _localPath.LastIndexOf(FOLDER_SEPARATOR_CHAR);
                if (parentFolderSlashPosition == -1)
                    throw new Exception($"Invalid {nameof(_localPath)}, must end in {FOLDER_SEPARATOR}: {_localPath}");

                var grandParentFolderSlashPosition = _localPath.LastIndexOf(FOLDER_SEPARATOR_CHAR, parentFolderSlashPosition - 1);
                if (grandParentFolderSlashPosition == -1)
                    return _localPath.Substring(0, parentFolderSlashPosition);

                return _localPath.Substring(grandParentFolderSlashPosition + 1, parentFolderSlashPosition - grandParentFolderSlashPosition - 1);
            }
        }

        public bool IsTop { get { return false; } }
        public bool CanAddFiles { get { return true; } }
        public bool IncludeZips { get; private set; }

        /// <summary>
        /// A trailing '/' is removed first, then the last '.zip' is found ignoring case. For
        /// 'C:\\a\\b.zip/docs/img/', Path becomes 'C:\\a\\b.zip/docs/img', the archive path
        /// 'C:\\a\\b.zip' and the local path 'docs/img/'.
        /// </summary>
        public ZipFolder(string path, bool includeZips)
        {
            path = path.TrimEnd(FOLDER_SEPARATOR_CHAR);
            int zipFileExtensionStartPos = path.LastIndexOf(ZIP_FILE_EXT, StringComparison.OrdinalIgnoreCase);
            if(zipFileExtensionStartPos == -1) throw new ArgumentException($"{nameof(ZipFolder)} path must specify a zip file, path=" + path);

            _zipFilePath = path.Substring(0, zipFileExtensionStartPos + ZIP_FILE_EXT.Length);
            _localPath = path.Substring(_zipFilePath.Length).TrimStart(FOLDER_SEPARATOR_CHAR);
            _localPath = _localPath.Length == 0 ? _localPath : _localPath + FOLDER_SEPARATOR;
            Path = path;
            IncludeZips = includeZips;
        }

        #region IFolder Members

        /// <summary>
        /// Only the archive file is checked; the inner path is not looked up among its entries.
        /// </summary>
        public bool Exists()
        {
            if (!System.IO.File.Exists(_zipFilePath)) return false;

            return true;
        }

        public void Delete(bool recursive)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// From 'docs/img/', the text before the second-to-last '/' is 'docs', so the parent is the
        /// ZipFolder 'b.zip/docs'. From 'docs/' there is no such '/', so the parent is the archive
        /// root, and the root's own parent is the local directory holding the archive.
        /// </summary>
        public IFolder GetParent()
        {
            // Zip file
            if (String.IsNullOrEmpty(_localPath))
                return new Folder(System.IO.Path.GetDirectoryName(_zipFilePath), IncludeZips);

            if (_localPath.Last() != FOLDER_SEPARATOR_CHAR)
                throw new Exception($"Invalid {nameof(_localPath)}, must end in {FOLDER_SEPARATOR}: {this}");

            var parentFolderSlashPosition = _localPath.LastIndexOf(FOLDER_SEPARATOR_CHAR);
            var grandParentFolderSlashPosition = _localPath.LastIndexOf(FOLDER_SEPARATOR_CHAR, parentFolderSlashPosition - 1);

            if (grandParentFolderSlashPosition == -1)
                return new ZipFolder(_zipFilePath, IncludeZips);

            return new ZipFolder(_zipFilePath + FOLDER_SEPARATOR + _localPath.Substring(0, grandParentFolderSlashPosition), IncludeZips);
        }

        public bool IsPathRoot()
        {
            return false;
        }

        /// <summary>
        /// An empty path returns this same object. Otherwise the prefix is extended, so from
        /// 'docs/' the name 'img' gives 'b.zip/docs/img'.
        /// </summary>
        public IFolder GetDescendantFolder(string relativeFolderPath)
        {
            if (relativeFolderPath == null) throw new ArgumentNullException(nameof(relativeFolderPath));
            if (relativeFolderPath.Length == 0) return this;

            return new ZipFolder(_zipFilePath + FOLDER_SEPARATOR + _localPath + relativeFolderPath, IncludeZips);
        }

        /// <summary>
        /// Null and empty both throw ArgumentNullException. The file's full path is Path plus '/'
        /// plus the name, such as 'C:\\a\\b.zip/docs/a.txt', and ZipFile later recovers the entry
        /// name from it.
        /// </summary>
        public IFile GetDescendantFile(string relativeItemPath)
        {
            if (relativeItemPath == null || relativeItemPath.Length == 0) throw new ArgumentNullException(nameof(relativeItemPath));
            if (relativeItemPath[relativeItemPath.Length - 1] == FOLDER_SEPARATOR_CHAR)
                throw new Exception("Invalid item path,it's a folder path:  " + relativeItemPath);

            return new Taldarix.Common.FileSystem.ZipFile(_zipFilePath, this.Path + FOLDER_SEPARATOR + relativeItemPath);
        }

        /// <summary>
        /// Counts over every entry in the archive, whatever the local path is.
        /// </summary>
        public int GetNumberOfAllFiles()
        {
            using (ZipArchive archive = System.IO.Compression.ZipFile.OpenRead(_zipFilePath))
            {

                // Only concerned with files, not folders
                return archive.Entries.Where(e => !e.FullName.EndsWith(FOLDER_SEPARATOR)).Count();
            }
        }

        /// <summary>
        /// Only explicit directory entries, those ending in '/', are counted; a folder that appears
        /// only inside file entry paths adds nothing.
        /// </summary>
        public int GetNumberOfAllFolders()
        {
            using (ZipArchive archive = System.IO.Compression.ZipFile.OpenRead(_zipFilePath))
            {
                return archive.Entries.Where(e => e.FullName.EndsWith(FOLDER_SEPARATOR)).Count();
            }
        }

        /// <summary>
        /// Directory entries have an empty Name and are skipped. With local path 'docs/', the entry
        /// 'docs/a.txt' has no '/' after index 5 and yields 'a.txt'. The entry 'docs/img/b.png' has
        /// one at index 8 and is left to GetChildFolderNames. The list is complete before the
        /// archive is closed.
        /// </summary>
        public IEnumerable<string> GetChildFilenames()
        {
            using (ZipArchive archive = System.IO.Compression.ZipFile.OpenRead(_zipFilePath))
            {
                var result = new List<string>();
                int localPathLength = _localPath.Length;
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    if (entry.FullName.StartsWith(_localPath, StringComparison.OrdinalIgnoreCase)
                        && !String.IsNullOrEmpty(entry.Name))
                    {
                        // If it is an child file, it must be child entry path after the local path
                        int slashPosition = entry.FullName.IndexOf(FOLDER_SEPARATOR, localPathLength);
                        if (slashPosition == -1)
                        {
                            result.Add(entry.Name);
                        }
                    }

                }
                return result;
            }
        }

        /// <summary>
        /// Deferred: GetChildFilenames runs, and the archive is opened, only when the result is
        /// enumerated.
        /// </summary>
        public IEnumerable<IFile> GetChildFiles()
        {
            return from childName in GetChildFilenames()
                   select GetDescendantFile(childName);

        }


        /// <summary>
        /// With local path 'docs/', both 'docs/img/b.png' and a directory entry 'docs/img/' give
        /// 'img', taken from index 5 up to the '/' at 8, and the set keeps one copy. The entry
        /// 'docs/' itself has no later '/' and is skipped.
        /// </summary>
        public IEnumerable<string> GetChildFolderNames()
        {
           using (ZipArchive archive = System.IO.Compression.ZipFile.OpenRead(_zipFilePath))
            {
                // Use HashSet to deal with folders that are added with an entry
                var result = new HashSet<string>();
                int localPathLength = _localPath.Length;

                var entriesInTheFolder = archive.Entries.Where(e => e.FullName.StartsWith(_localPath, StringComparison.OrdinalIgnoreCase));

                foreach (ZipArchiveEntry entry in entriesInTheFolder)
                {
                    // If it is an child file, it must be child entry path after the local path
                    int slashPosition = entry.FullName.IndexOf(FOLDER_SEPARATOR, localPathLength);
                    if (slashPosition == -1)
                    {
                        // It is not a sub-folder
                        continue;
                    }

                    var subFolderName = entry.FullName.Substring(localPathLength, slashPosition - localPathLength);
                    result.Add(subFolderName);
                }
                return result;
            }
        }

        public IEnumerable<IFolder> GetChildFolders()
        {
            return from childName in GetChildFolderNames()
                   select GetDescendantFolder(childName);
        }


        /// <summary>
        /// Only local File sources are accepted, and they are checked before the archive is opened.
        /// Each becomes an entry named local path plus file name. sourceFilePath is declared
        /// outside the loop so the error message names the file being copied.
        /// UnauthorizedAccessException passes through unwrapped; any other failure is wrapped and
        /// stops the loop, while the using block still disposes the Zipper.
        /// </summary>
        public void CopyHere(IEnumerable<IFile> sourceFiles)
        {
            if (sourceFiles == null || !sourceFiles.Any())
                return;

            if (sourceFiles.Any(file => !(file is File)))
                throw new UnsupportedOperationException("Unsupported file type");

            var sourceFilePath = "";
            using (var zipper = new Zipper(_zipFilePath))
            {
                foreach (var sourceFile in sourceFiles)
                {
                    try
                    {
                        // creating a new zip entry from file, the entry path is the local path + file path
                        sourceFilePath = sourceFile.Path;
                        zipper.CreateEntryFromFile(sourceFilePath, _localPath + sourceFile.Filename);
                        _logger.Info($"Copied file {sourceFilePath} to {Path}");
                    }
                    catch (UnauthorizedAccessException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        string message = $"Error occurred when copying file from {sourceFilePath} to {Path}" + Environment.NewLine + ex.Message;
                        throw new SonoLabException(message, ex);
                    }
                }
            }
        }


        /// <summary>
        /// A single Zipper created on the archive path is passed through the whole recursive copy
        /// and disposed when it ends.
        /// </summary>
        public void CopyHere(IEnumerable<IFolder> sourceFolders)
        {
            if (sourceFolders == null || !sourceFolders.Any()) return;

            if (sourceFolders.Any(folder => !(folder is Folder))) throw new UnsupportedOperationException("Unsupported folder type");

            using (var zipper = new Zipper(_zipFilePath))
            {
                CopyFoldersAndFilesRecursively(sourceFolders, _localPath, zipper);
            }
        }

        /// <summary>
        /// Works depth-first: each folder first gets its directory entry under parentEntryPath,
        /// then one entry per file, then its subfolders under the new prefix. Copying 'C:\\src'
        /// into the root gives 'src/', then 'src/f.txt', then 'src/x/'. Child folders come from
        /// Folder.GetChildFolders, so hidden and skipped folders are left out. If the source Folder
        /// had IncludeZips set, a nested ZipFolder among them fails the type check.
        /// </summary>
        private void CopyFoldersAndFilesRecursively(IEnumerable<IFolder> sourceFolders, string parentEntryPath, Zipper zipper)
        {
            if (sourceFolders == null || !sourceFolders.Any()) return;

            if (sourceFolders.Any(folder => !(folder is Folder))) throw new UnsupportedOperationException("Unsupported folder type");


            foreach (var sourceFolder in sourceFolders)
            {
                // Entry path "folder_name/"
                var entryPath = parentEntryPath + sourceFolder.Name + FOLDER_SEPARATOR;
                zipper.CreateEntry(entryPath);

                //  copy the files  
                var sourceFilePath = "";
                foreach (var sourceFile in sourceFolder.GetChildFiles())
                {
                    try
                    {
                        // creating a new zip entry from file, the entry path is the local path + file path
                        sourceFilePath = sourceFile.Path;
                        zipper.CreateEntryFromFile(sourceFilePath, entryPath + sourceFile.Filename);
                        _logger.Info($"Copied file {sourceFilePath} to {Path}, entry:{entryPath}");
                    }
                    catch (Exception ex)
                    {
                        string message = $"Error occurred when copying file from {sourceFilePath} to {Path}, entry:{entryPath}" + Environment.NewLine + ex.Message;
                        throw new SonoLabException(message, ex);
                    }
                }

                // recursive call for folders
                CopyFoldersAndFilesRecursively(sourceFolder.GetChildFolders(), entryPath, zipper);
            }

        }


        #endregion

        #region Object overrides

        /// <summary>
        /// Two zip folders are equal when their trimmed paths match ignoring case.
        /// </summary>
        public override bool Equals(object thatObject)
        {
            var that = thatObject as ZipFolder;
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
    }
}
