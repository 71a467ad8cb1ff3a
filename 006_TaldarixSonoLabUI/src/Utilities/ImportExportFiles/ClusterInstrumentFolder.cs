/*
 * Wraps a folder with the name of the folder that contains it, which history export uses to pick a
 * matching zip subfolder.
 */
using Taldarix.Common.FileSystem;

namespace Taldarix.SonoLab.UI.Utilities.ImportExportFiles
{
    public class ClusterInstrumentFolder : Folder
    {
        public string ParentFolder => System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(Path));

        public ClusterInstrumentFolder(string path, bool includeZips) : base(path, includeZips)
        { }

    }
}
