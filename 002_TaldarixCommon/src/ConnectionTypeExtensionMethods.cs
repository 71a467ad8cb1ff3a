using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
    /// <summary>
    /// Class that provides helper extension methods to the ConnectionType enumeration class.
    /// </summary>
    public static class ConnectionTypeExtensionMethods
    {
        /// <summary>
        /// Gets whether the connection type is serial communication
        /// </summary>
        /// <param name="connection">A <see cref="ConnectionType"/></param>
        /// <returns></returns>
        public static bool IsSerial(this ConnectionType connection) => connection == ConnectionType.Serial;

        /// <summary>
        /// Gets whether the connection type is an ethernet connection
        /// </summary>
        /// <param name="connection">A <see cref="ConnectionType"/></param>
        /// <returns></returns>
        public static bool IsEthernet(this ConnectionType connection) => connection == ConnectionType.Ethernet;
    }
}
