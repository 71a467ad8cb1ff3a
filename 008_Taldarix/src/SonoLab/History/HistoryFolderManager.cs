/*
 * Builds and creates the folder for one method run: the history directory, plus the cluster
 * instrument's name on cluster instruments, then the method name joined to the run start time.
 */
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using System.IO;

namespace Taldarix.SonoLab.History
{
    public static class HistoryFolderManager
    {
        private static object _lockObject = new object();
        
        public static string CreateMethodRunFolder(IMethodRunner methodRunner, IMethod method)
        {
            string folderPath = GetFolderPath(methodRunner, method);
            // The lock serializes the existence check and creation among callers in this process.
            lock (_lockObject)
            {
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
            }

            return folderPath;
        }

        public static string GetFolderPath(IMethodRunner methodRunner, IMethod method)
        {
            var path = InstrumentConfiguration.IsClusterInstrument ? $"{Standards.Instance.SonoLab10HistoryDirectory}\\{InstrumentConfiguration.ClusterInstrumentName}" : $"{Standards.Instance.SonoLab10HistoryDirectory}";
            return Path.Combine(path, GetFolderName(methodRunner, method));
        }

        private static string GetFolderName(IMethodRunner methodRunner, IMethod method)
        {
            // For example, method "Shear" gives "Shear_" followed by the start time as
            // MM_dd_yyyy-HH-mm-ss.
            return $"{method.Name}_{methodRunner.StartTime:MM_dd_yyyy-HH-mm-ss}";
        }
    }
}
