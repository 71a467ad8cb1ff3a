/*
 * Wraps a file with its parent folder's name and an optional instrument name, so export code can
 * group log and report files by cluster.
 */
using Taldarix.Common.FileSystem;

namespace Taldarix.SonoLab.UI.Utilities.ImportExportFiles
{
    public class ClusterInstrumentFile : File
    {
        public string ParentFolder => System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(Path));

        public string InstrumentName { get; private set; }


        public ClusterInstrumentFile(string path, string instrumentName = "") : base(path)
        {
            InstrumentName = instrumentName;
        }
    }
}
