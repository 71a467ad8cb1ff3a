using System.ComponentModel;

namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// An enumeration of possible Software applications
    /// </summary>
    public enum ApplicationType
    {
        /// <summary>
        /// An UNKNOWN Software application that we require relative to our API calls
        /// </summary>
        [Description("Unknown")]
        Unknown,

        /// <summary>
        /// SonoLab is a Taldarix main application.
        /// </summary>
        [Description("SonoLab")]
        SonoLab,

        /// <summary>
        /// SonoLab Programmer is a Taldarix software used to program quality assurance labels (QAD)
        /// </summary>
        [Description("Method/Plate Editor")]
        MethodAndPlateEditor,

        /// <summary>
        /// SonoLab RFID Programmer is a Taldarix software used to program QAD Air Blocks.
        /// </summary>
        [Description("RFID Programmer")]
        RFIDProgrammer,

        /// <summary>
        /// A Taldarix software used to convert SonoLab 8.x data to this release and later releases
        /// </summary>
        [Description("SonoLab 8.x Data Converter")]
        SL8xDataConverter,

        /// <summary>
        /// The SonoLab Scripter is a scripting language to expose the the SonoLab 9.x API
        /// to user created python scripts.
        /// </summary>
        [Description("SonoLab Scripter")]
        Scripter,

        /// <summary>
        /// A Taldarix software used to manage clusters in a SonoLab cluster environment
        /// </summary>
        [Description("SonoLab Cluster Manager")]
        ClusterManager,
        
        /// <summary>
        /// A Taldarix software to backup and restore SonoLab's database and settings
        /// </summary>
        [Description("SonoLab Backup and Restore")]
        BackupAndRestore,
        MachineManager,
    }
}
