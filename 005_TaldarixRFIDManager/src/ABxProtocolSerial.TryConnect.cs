using System;
using System.Threading.Tasks;
using Taldarix.Common;

namespace Taldarix.RFIDManager
{
    public partial class ABxProtocolSerial
    {
        /// <summary>
        /// Opens the port and asks for the RFID controller's info; the port is kept open, and marked in use, only when a controller replies.
        /// </summary>
        /// <param name="port">The serial port to try</param>
        /// <param name="lastPortUsed">The port is the one the controller was last found on, so it may still be marked in use by us</param>
        private Task<bool> TryConnect(string port, bool lastPortUsed)
        {
            _logger.Info($"TryConnect({port}, lastPortUsed={lastPortUsed})");
            if (!PortManager.IsValidPort(port) || (!lastPortUsed && PortManager.PortInUse[port]))
                return Task.FromResult(false);

            return Task.Run(() =>
            {
                try
                {
                    _portInitialized = _instrumentComm.Initialize(port);
                    _portOpen = _instrumentComm.OpenPort();
                    if (_portOpen && ReadControllerInfo() != null && _scannerInfoRead)
                    {
                        PortManager.PortInUse[port] = true;
                        _logger.Info($"RFID controller found on {port}");
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    _logger.Info($"No RFID controller on {port}: {ex.Message}");
                }

                Shutdown();
                return false;
            });
        }
    }
}
