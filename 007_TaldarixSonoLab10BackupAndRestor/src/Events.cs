/*
 * Defines the Prism event that carries restore progress from RestoreSonoLabCommand to
 * RestoreSonoLabViewModel, and its payload: a folder or status text, a percentage and a
 * processed-file count, where zero percent marks a plain status message.
 */
using Prism.Events;

namespace Taldarix.SonoLab10BackupAndRestore
{
    public class Events
    {
        public class RestoreSonoLabStatusChanged : PubSubEvent<RestoreSonoLabStatus> { }
    }

    public class RestoreSonoLabStatus
    {
        public float CurrentRestorePercent { get; set; }
        public float NumberOfFilesProcessed { get; set; }
        public string CurrentFolder { get; set; }

        public RestoreSonoLabStatus(string currentFolder, float currentRestorePercent, float numberOfFilesProcessed)
        {
            CurrentFolder = currentFolder;
            CurrentRestorePercent = currentRestorePercent;
            NumberOfFilesProcessed = numberOfFilesProcessed;
        }

    }
}
