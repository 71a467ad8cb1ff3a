namespace Taldarix.Common
{
    /// <summary>
    /// Indicates whether a value was set in a configuration file, in code, or not set yet.
    /// </summary>
    public enum ConfigSettingSource
    {
        /// <summary>
        /// Value has not been set yet.
        /// </summary>
        Unknown,

        /// <summary>
        /// Value has been set in a configuration file.
        /// </summary>
        ConfigFile, 

        /// <summary>
        /// Value has been set in code.
        /// </summary>
        Code
    }
}
