/*
 * Adds serial-port handling to IDeviceComm: listing ports, initializing from a port name, opening
 * a port in three ways, and closing it.
 */
using System.Collections.Generic;
using System.IO.Ports;

using Taldarix.Common;


namespace Taldarix.RFIDManager
{
    /// <summary>
    /// DeviceComm for a Serial device
    /// </summary>
    public interface ISerialDeviceComm: IDeviceComm
    {
        List<string> GetPorts();
        bool Initialize(string comPort);
        bool OpenPort();
        bool OpenPort(ThreadsafePort port);
        bool OpenPort(string portName, int baudRate);
        void ClosePort();
    }
}
