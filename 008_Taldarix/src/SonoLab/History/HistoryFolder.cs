/*
 * Represents one stored run-history folder by its timestamp and directory. It reports the combined
 * size of the files directly in that folder and orders folders newest first when sorted. The
 * caller supplies the timestamp, which is not read from the directory, and neither value changes
 * after construction.
 */
using System;
using System.IO;

namespace Taldarix.SonoLab.History
{
    /// <summary>
    /// History folder that exists in the history folder
    /// </summary>
    public class HistoryFolder : IComparable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="timestamp"></param>
        /// <param name="di"></param>
        public HistoryFolder( DateTime timestamp, DirectoryInfo di )
        {
            this.Timestamp = timestamp;
            this.DirInfo = di;
        }

        /// <summary>
        /// The time this folder was created (i.e. when the run was executed)
        /// </summary>
        public DateTime Timestamp { get; private set; }

        /// <summary>
        /// Overall folder where the run history and log files are stored
        /// </summary>
        public DirectoryInfo DirInfo { get; private set; }

        /// <summary>
        /// Returns the total size of all the files in this folder
        /// </summary>
        public long TotalFileSize
        {
            get
            {
                // Reports 0 when the directory does not exist instead of listing it.
                if ( !DirInfo.Exists )
                    return 0;

                long totalFileSize = 0;

                // GetFiles without options lists only the top level, so files in subfolders are
                // not counted, and the sum is recomputed on every read.
                foreach ( var file in DirInfo.GetFiles() )
                {
                    totalFileSize += file.Length;
                }

                return totalFileSize;
            }
        }

        /// <summary>
        /// Compare method for sorting
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo( object obj )
        {
            HistoryFolder hf = (HistoryFolder)obj;

            // A null argument casts to null and sorts after this folder, while an object of
            // another type throws InvalidCastException on the cast above.
            if ( hf == null )
                return -1;

            // Later timestamps compare as smaller, so a folder from 11:00 sorts before one from
            // 10:00, and equal timestamps fall back to comparing full paths.
            if ( this.Timestamp < hf.Timestamp )
                return 1;

            else if ( this.Timestamp > hf.Timestamp )
                return -1;

            else return String.Compare( this.DirInfo.FullName, hf.DirInfo.FullName );
        }

    }
}
