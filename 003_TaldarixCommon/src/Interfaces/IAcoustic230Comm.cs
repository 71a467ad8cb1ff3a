using System;

namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// A common interface (or common API) for the 230 NanoScript controller object.
    /// Specifies the methods and properties for sending commands, specifically 
    /// to the Acoustic 230 device.
    /// </summary>
    /// <remarks>Used by both Server and SonoLab which makes using NanoscriptController properties and methods easier across the 
    /// interface.  The AcousticCommandController object returned by the ControllerFactory
    /// implements the interface.  Before making Acoustic Commands, the Connect
    /// method must be called, once the controller is instanciated.</remarks>
    public interface IAcoustic230Comm
    {
        /// <summary>
        /// Connect to the server with this method 
        /// </summary>
        /// <param name="server"> the server name or IP Address.</param>
        /// <param name="port">the port number of the server.</param>
        /// <param name="timeout">time in milliseconds before time-out processing is undertaken.</param>
        /// <param name="connectionName">name of NanoscriptSocket </param>
        void Connect(string server, int port, int timeout, string connectionName);

        /// <summary>
        /// Disconnect from the Acoustic Controllers.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Occurs when an event is received from the Acoustic 230
        /// </summary>
        event EventHandler<string> EventReceived;

        /// <summary>
        /// Occurs when the Acoustic 230 disconnects
        /// </summary>
        event EventHandler RemoteDisconnect;

        /// <summary>
        /// Occurs when the connection to the Acoustic 230 device is lost.
        /// </summary>
        event EventHandler ConnectionLost;

        /// <summary>
        /// Returns True if connected To Port, otherwise False.
        /// </summary>
        bool IsConnectedToPort();

        /// <summary>
        /// Send and receive the command.
        /// </summary>
        /// <param name="cmd">Command to send</param>
        /// <returns></returns>
        string SendReceiveCommandWithRetry(string cmd);

        /// <summary>
        /// Send the specified command.
        /// </summary>
        /// <param name="cmd">Command to send</param>
        void SendCommand(string cmd);

        /// <summary>
        /// Listen for events (if not already listening).
        /// </summary>
        /// <param name="callerName">Name of the caller listening for events.</param> 
        void StartListeningForEvents(string callerName);

        /// <summary>
        /// Stop listening for events (if event count is zero).
        /// </summary>
        /// <param name="callerName">Name of the caller listening for events.</param> 
        void StopListeningForEvents(string callerName);

        int LargestGuix { get; }
    }
}
