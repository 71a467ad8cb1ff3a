/*
 * Wraps one ThreadsafePort for talking to the instrument over a serial line. Initialize, or
 * OpenPort(string, int) when no port exists yet, creates the port with 8 data bits, no parity, one
 * stop bit and a 2000 ms read timeout; one of the OpenPort overloads then opens it. Write clears
 * both port buffers before sending and returns once the output buffer drains. Read or ReadAsync
 * then collect the reply into an array trimmed to the bytes actually read.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Taldarix.Common;
using Taldarix.Common.Interfaces;

namespace Taldarix.RFIDManager
{
    public class InstrumentComm : ISerialDeviceComm, IDeviceComm
    {
        private const int LOW_BAUD = 9600;
        private const int HIGH_BAUD = 115200;
        private const int BAUD_RATE_WAIT_MILLIS = 50;
        private const int WRITE_WAIT_MILLIS = 50;
        private const int READ_BUFFER_SIZE = 8192;

        private readonly ILogger _logger = LoggerManager.GetLogger();
        private ThreadsafePort _port;

        public ThreadsafePort Port
        {
            get => _port;
            set => _port = value;
        }

        public bool Initialize(string comPort)
        {
            _logger.Info("Initialize(" + comPort + ")");
            _port = new ThreadsafePort(comPort);
            // GetConfiguredPort edits and returns the same _port instance, so this reassignment
            // keeps that object. The port is configured at 9600 baud but not opened, and the
            // method returns true regardless.
            _port = GetConfiguredPort(LOW_BAUD);
            return true;
        }

        /// <summary>
        /// Works on the _port field, so _port must already be set before this is called.
        /// </summary>
        private ThreadsafePort GetConfiguredPort(int baudRate)
        {
            _port.Parity = Parity.None;
            _port.BaudRate = baudRate;
            _port.StopBits = StopBits.One;
            _port.DataBits = 8;
            _port.ReadTimeout = 2000;
            return _port;
        }

        public bool UsingLowBaudRate()
        {
            return _port.BaudRate == LOW_BAUD;
        }

        /// <summary>
        /// Changes the rate on the existing port object; nothing here closes or reopens the port.
        /// </summary>
        public void SetHighBaudRate()
        {
            _port.BaudRate = HIGH_BAUD;
            _logger.Info("Changing to High Baud Rate");
        }

        public void SetLowBaudRate()
        {
            _port.BaudRate = LOW_BAUD;
            _logger.Info("Changing to Low Baud Rate");
        }

        public List<string> GetPorts()
        {
            string[] portNames = ThreadsafePort.GetPortNames();
            List<string> ports = portNames.ToList();
            // Uses the default string sort, so "COM10" comes before "COM2".
            ports.Sort();
            return ports;
        }

        public bool OpenPort()
        {
            bool opened = OpenPort(Port);
            if (opened)
            {
                _logger.Info("Opened " + _port.PortName);
            }
            else
            {
                _logger.Info("Failed to open " + _port?.PortName);
            }
            return opened;
        }

        public bool OpenPort(ThreadsafePort port)
        {
            if (port == null)
                return false;

            if (port.IsOpen)
                return true;

            try
            {
                // Only UnauthorizedAccessException is caught; any other failure from Open
                // propagates to the caller.
                port.Open();
            }
            catch (UnauthorizedAccessException)
            {
                _logger.Info("Unable to open COM port " + port.PortName + ". ");
                return false;
            }
            return port.IsOpen;
        }

        public bool OpenPort(string portName, int baudRate)
        {
            if (string.IsNullOrEmpty(portName))
            {
                _logger.Warn("OpenPort() failed - no portName supplied.");
                return false;
            }

            // When a port object already exists, portName and baudRate are ignored and the
            // existing port is opened with its current settings.
            if (_port != null)
            {
                if (_port.IsOpen)
                    return true;

                try
                {
                    _port.Open();
                }
                catch (UnauthorizedAccessException ex)
                {
                    _logger.Info("Unable to open COM port " + _port.PortName + " for RFID", ex);
                    return false;
                }
                return _port.IsOpen;
            }

            _logger.Info("OpenPort(" + portName + ", " + baudRate.ToString() + ")");
            _port = new ThreadsafePort(portName);
            _port = GetConfiguredPort(baudRate);
            // This Open is not inside a try block, so any failure while opening a new port
            // propagates to the caller.
            _port.Open();
            return _port.IsOpen;
        }

        public void ClosePort()
        {
            if (_port != null && _port.IsOpen)
            {
                _logger.Info("Closed " + _port.PortName);
                _port.Close();
            }
        }

        public bool Write(byte[] message)
        {
            if (_port == null || !_port.IsOpen)
                return false;

            // Discarding the input buffer drops leftover bytes from earlier traffic, so the next
            // read sees only the reply to this message.
            _port.DiscardInBuffer();
            _port.DiscardOutBuffer();
            _port.Write(message, 0, message.Length);
            // Checks every 50 ms until the output buffer is empty and logs each wait at Info.
            while (_port.BytesToWrite > 0)
            {
                _logger.Info("Wait for write to finish");
                Thread.Sleep(WRITE_WAIT_MILLIS);
            }
            return true;
        }

        public byte[] Read(int numberofBytesToRead = 100)
        {
            if (_port == null)
            {
                _logger.Error("Read: InstrumentComm._port is null.");
                return null;
            }

            if (!_port.IsOpen)
            {
                _logger.Error("Read: port " + _port.PortName + " not open.");
                return null;
            }

            byte[] buffer = new byte[READ_BUFFER_SIZE];
            try
            {
                _logger.Debug(string.Format("Reading from port {0}, which is configured for a {1} millisecond read timeout", _port.PortName, _port.ReadTimeout));
                // Reads at most numberofBytesToRead bytes (100 by default) in one call. The result
                // is copied to its exact length, so 12 bytes read give a 12-byte array.
                int bytesRead = _port.Read(buffer, 0, numberofBytesToRead);
                byte[] result = new byte[bytesRead];
                Array.Copy(buffer, 0, result, 0, bytesRead);
                return result;
            }
            catch (Exception ex)
            {
                // The error is logged and then rethrown, so callers still see the failure.
                _logger.Error("RFID Read: " + ex.Message, ex);
                throw;
            }
        }

        public async Task<byte[]> ReadAsync(int numberOfBytesToRead, Func<byte[], bool> checkReplyIsComplete)
        {
            // Unlike Read, a missing or closed port gives an empty array rather than null.
            byte[] readResult = new byte[0];
            if (_port == null)
            {
                _logger.Error("ReadAsync: InstrumentComm._port is null.");
                return readResult;
            }

            if (!_port.IsOpen)
            {
                _logger.Error("ReadAsync: port " + _port.PortName + " not open.");
                return readResult;
            }

            byte[] fullSizeBuffer = new byte[numberOfBytesToRead];
            try
            {
                // checkReplyIsComplete is passed through unchanged, and only the first bytesRead
                // bytes of the buffer are returned.
                int bytesRead = await _port.ReadAsyncWithTimeout(fullSizeBuffer, numberOfBytesToRead, checkReplyIsComplete);
                readResult = new byte[bytesRead];
                Array.Copy(fullSizeBuffer, 0, readResult, 0, bytesRead);
            }
            catch (Exception ex)
            {
                _logger.Error("ReadAsync: " + ex.Message, ex);
                throw;
            }
            return readResult;
        }
    }
}
