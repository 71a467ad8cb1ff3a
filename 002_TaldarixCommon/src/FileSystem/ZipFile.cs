/*
 * Represents a file entry inside a zip archive by its archive path and a full path made of that
 * archive path, '/' and the entry name. Only reading is supported; Exists and Delete throw.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace Taldarix.Common.FileSystem
{
    public class ZipFile : IFile
    {
        private const string ZIP_FILE_EXT = ".zip";

        public string ZipFilePath { get; private set; }
        public string Path { get; private set; }

        public string Name
        {
            get { return System.IO.Path.GetFileNameWithoutExtension(Filename); }
        }

        /// <summary>
        /// Takes the text after the archive path and keeps its last segment:
        /// 'C:\\a\\b.zip/docs/a.txt' gives 'a.txt', and Name then gives 'a'.
        /// </summary>
        public string Filename
        {
            get { return System.IO.Path.GetFileName(LocalPath); }
        }

        /// <summary>
        /// For that example this is '/docs/a.txt'; OpenRead strips the leading '/' to get the entry
        /// name.
        /// </summary>
        private string LocalPath { get { return Path.Substring(ZipFilePath.Length); } }

        public ZipFile(string zipFilePath, string fullPath)
        {
            ZipFilePath = zipFilePath;
            Path = fullPath;
        }


        public bool Exists()
        {
            throw new NotSupportedException();
        }

        public void Delete()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// If no entry matches, the action is never called and nothing is reported. The stream is
        /// valid only inside the action, because the archive is disposed afterwards.
        /// </summary>
        public void OpenRead(Action<Stream> action)
        {
            using (ZipArchive archive = System.IO.Compression.ZipFile.OpenRead(ZipFilePath))
            {
                var entry = archive.GetEntry(LocalPath.TrimStart('/'));
                if (entry == null) return;
                using (var fileStream = entry.Open())
                {
                    action(fileStream);
                }
            }
        }



        public override bool Equals(object thatObject)
        {
            var that = thatObject as ZipFile;
            return that != null
                   && string.Equals(ZipFilePath, that.ZipFilePath, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(Path, that.Path, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(Path);
        }

        public override string ToString()
        {
            return "Name: " + Name + ", Path: " + Path;
        }
    }
}
