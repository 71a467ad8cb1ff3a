/*
 * Wraps a single file path and answers questions about it through System.IO: whether it exists,
 * its name with and without extension, its contents and its removal. Deletion goes through
 * Retryer.DoWithRetries under the label "DeleteFile". Two File objects are equal when their paths
 * match ignoring case.
 */
using System;
using System.IO;

namespace Taldarix.Common.FileSystem
{
    public class File : IFile
    {
        /// <summary>
        /// Settable after construction; Name, Filename, equality and every operation read it at
        /// each use.
        /// </summary>
        public string Path
        {
            get;
            set;
        }

        public string Name
        {
            get
            {
                // For "C:\docs\report.txt" this gives "report", while Filename gives "report.txt".
                return System.IO.Path.GetFileNameWithoutExtension(Path);
            }
        }

        public string Filename
        {
            get
            {
                return System.IO.Path.GetFileName(Path);
            }
        }

        public File(string path)
        {
            Path = path;
        }

        public bool Exists()
        {
            return System.IO.File.Exists(Path);
        }

        public void Delete()
        {
            Retryer.DoWithRetries("DeleteFile", () => System.IO.File.Delete(Path));
        }

        /// <summary>
        /// The stream is disposed when the action returns or throws, so the action must not keep it
        /// for later use.
        /// </summary>
        public void OpenRead(Action<Stream> action)
        {
            using (var stream = System.IO.File.OpenRead(Path))
            {
                action(stream);
            }
        }

        public override bool Equals(object thatObject)
        {
            var otherFile = thatObject as File;

            if (otherFile != null)
            {
                return string.Equals(Path, otherFile.Path, StringComparison.OrdinalIgnoreCase);
            }

            return false;
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(Path);
        }

        public override string ToString()
        {
            return "Path: " + Path;
        }
    }
}
