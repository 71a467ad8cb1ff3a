using System;
using System.IO;
using System.Linq;
using Taldarix.Common.Interfaces;

namespace Taldarix.Common.FileSystem
{
    /// <summary>
    /// Folder creation, renaming and copying, and the file-name checks used across SonoLab.
    /// Extensions are given without the dot ("mthd", "zip").
    /// </summary>
    public static class FileSystemHelpers
    {
        private const string ZIP_EXTENSION = ".zip";

        /// <summary>
        /// Creates the folder when it is missing; with overwrite, an existing folder is emptied first.
        /// </summary>
        public static void EnsureFolder(string path, bool overwrite = false, ILogger logger = null)
        {
            if (overwrite && Directory.Exists(path))
            {
                Directory.Delete(path, true);
                logger?.Info($"Removed folder {path}");
            }

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
                logger?.Info($"Created folder {path}");
            }
        }

        /// <summary>
        /// An IFolder for the path: a ZipFolder when the path names a zip file (or a folder inside one), else a Folder.
        /// </summary>
        public static IFolder CreateFolder(string path, bool expectZipFolder = false)
        {
            if (expectZipFolder && path.IndexOf(ZIP_EXTENSION, StringComparison.OrdinalIgnoreCase) >= 0)
                return new ZipFolder(path, expectZipFolder);

            return new Folder(path, expectZipFolder);
        }

        public static void RenameFolder(string originalPath, string newPath, ILogger logger = null)
        {
            if (!Directory.Exists(originalPath))
            {
                logger?.Info($"Folder {originalPath} not found; nothing to rename");
                return;
            }

            Directory.Move(originalPath, newPath);
            logger?.Info($"Renamed folder {originalPath} to {newPath}");
        }

        /// <summary>
        /// Copies the source folder, with all its files and subfolders, into the destination folder.
        /// </summary>
        public static void CopyFoldersRecursively(string sourceFolderPath, string destinationFolderPath)
        {
            var source = new DirectoryInfo(sourceFolderPath);
            string target = Path.Combine(destinationFolderPath, source.Name);
            Directory.CreateDirectory(target);

            foreach (var file in source.GetFiles())
            {
                file.CopyTo(Path.Combine(target, file.Name), true);
            }

            foreach (var folder in source.GetDirectories())
            {
                CopyFoldersRecursively(folder.FullName, target);
            }
        }

        public static bool HasExtension(string filename, string extension)
        {
            return filename != null && filename.EndsWith("." + extension, StringComparison.OrdinalIgnoreCase);
        }

        public static string RemoveExtension(string filename, string extension)
        {
            return HasExtension(filename, extension) ? filename.Substring(0, filename.Length - extension.Length - 1) : filename;
        }

        public static string EnsureExtension(string filename, string extension)
        {
            return HasExtension(filename, extension) ? filename : filename + "." + extension;
        }

        /// <summary>
        /// Removes the characters that a file name cannot hold, and surrounding blanks.
        /// </summary>
        public static string SanitizeFileName(string filename)
        {
            if (filename == null) return null;

            var invalidChars = Path.GetInvalidFileNameChars();
            return new string(filename.Where(c => !invalidChars.Contains(c)).ToArray()).Trim();
        }

        public static bool IsValidFileName(string filename)
        {
            return !string.IsNullOrWhiteSpace(filename) && filename.IndexOfAny(Path.GetInvalidFileNameChars()) == -1;
        }

        public static bool IsValidFolderName(string path)
        {
            return !string.IsNullOrWhiteSpace(path) && path.IndexOfAny(Path.GetInvalidPathChars()) == -1;
        }
    }
}
