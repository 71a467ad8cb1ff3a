/*
 * Starts, stops and reports the state of a remote API endpoint, and exposes its address and port.
 */
using System.Net;

namespace Taldarix.Common.Interfaces
{
    public interface IRemoteApi
    {
        void Start();

        /// <summary>
        /// This overload lets the caller choose the address and port; the parameterless Start takes
        /// neither.
        /// </summary>
        void Start(string ipAddress, ushort portNumber);

        void Stop();

        bool IsRunning { get; }

        bool IsConnected { get; }

        IPAddress IpAddress { get; }

        ushort Port { get; }

        string DiscoverRemoteAPI_IPAddress();
    }
}
