using System.ComponentModel;

namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// An enumeration of possible Sonolab file types that legacy data can be opened with.
    /// </summary>
    public enum FileType
    {
        /// <summary>
        /// An UNKNOWN file type that we require relative to our API calls
        /// </summary>
        Unknown,

        /// <summary>
        /// SonoLab *.SLLF legacy file type.
        /// </summary>
        [Description("Method")]
        Method,

        /// <summary>
        /// SonoLab *.SLPF legacy file type. 
        /// </summary>
        [Description("Plate Definition")]
        PlateDefinition,

        /// <summary>
        /// SonoLab *.SLHF legacy history file type. 
        /// </summary>
        [Description("History")]
        History,

        /// <summary>
        /// SonoLab *.SLLOG legacy log file type. 
        /// </summary>
        [Description("Log")]
        Log
    }
}
