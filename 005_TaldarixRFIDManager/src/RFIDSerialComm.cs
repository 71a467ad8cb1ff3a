using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Net.NetworkInformation;
using Prism.Events;

using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

using static Taldarix.Common.Exceptions.SonoLabRFIDException;

namespace Taldarix.RFIDManager
{
    /// <summary>
    /// Class to communicate with the Walvern ITERATION RFID Reader.
    /// </summary>
    public class RFIDSerialComm : RFIDCommBase, IRFIDComm
    {
        public const string NOT_CONNECTED = "Not Connected";
        public const int DELAY_AFTER_RFID_RESET = 8000;

        readonly ABxProtocolSerial _abxProtocol = new ABxProtocolSerial();

        string _validatedCommPort = string.Empty;


        /// <summary>
        /// RFIDSerialComm constructor
        /// </summary>
        /// <param name="eventAggregator">Prism Event Aggregator from dependency injection</param>
        /// <param name="instrumentStatus">Instrument Status object instance from Instrument Status Manager</param>
        /// <param name="systemFailuresInfo">System Failures Info object instance from System Failures Manager</param>
        public RFIDSerialComm(IEventAggregator eventAggregator, IInstrumentStatus instrumentStatus, ISystemFailuresInfo systemFailuresInfo) : base(eventAggregator, instrumentStatus, systemFailuresInfo)
        {
            _logger.Debug("Allocating RFIDSerialComm");
        }

        public async Task<bool> DiscoverRFIDProgrammer(bool _ = false)
        {
            if (ScannerConnected)
                return true;

            ValidatedCommPort = await _abxProtocol.DiscoverConnectedScanner();
            bool rfidDetected = !string.IsNullOrWhiteSpace(ValidatedCommPort);
            _instrumentStatus.RFID_Detected = rfidDetected;

            if (rfidDetected)
            {
                return true;
            }

            _logger.Error("DiscoverRFIDProgrammer: No RFID Scanner was found");
            throw new SonoLabRFIDException("No RFID Scanner was found")
            {
                RFIDCommError = CommError.ConnectionError,
                RFIDError = RFIDErrorType.FailedToConnect
            };
        }

        public bool NeedToReconnect()
        {
            return !_abxProtocol.PortIsOpen || ValidatedCommPort != _abxProtocol.PortName;
        }

        public async Task<bool> Reconnect()
        {
            // If there is rfid port set in the configuration file and the port on the PC does not exist anymore, then we need to try to
            // discover the port to know which port is the right one. This is necessary independently of whether or not the app was able
            // to actually connect with the rfid scanner. The reason is that the user has the chance to delete and/or reinstall ftdi drivers
            // after the a connection with the rfid scanner was established or after a failed attempt to establish such a connection.
            // Note that the rfid port set in the configuration file could contain the default ABX_PORT port number which means 
            // that we don't know what is the right port for rfid
            if (NeedToReconnect())
            {
                // Reconnect to RFID:
                _logger.Info("Reconnect to RFID:");

                // Release the previous connected port if it was valid
                if (PortManager.IsValidPort(ValidatedCommPort))
                {
                    PortManager.PortInUse[ValidatedCommPort] = false;
                    ValidatedCommPort = string.Empty;
                }

                try
                {
                    await DiscoverRFIDProgrammer();
                }
                catch
                {
                    _logger.Info("Unable to reconnect to RFID controller");
                }
            } // if NeedToReconnect()
            else
            {
                // Reconnect to RFID: already connected on {0} and port is still open, no action necessary
                _logger.Info("Reconnect to RFID: already connected on " + ValidatedCommPort + " and port is still open, no action necessary");
            }

            return ScannerConnected;
        } // Reconnect()

        public bool ScannerConnected => !string.IsNullOrEmpty(ValidatedCommPort) && _abxProtocol.PortIsOpen;

        public string ConnectingTo => string.IsNullOrEmpty(ValidatedCommPort) ? NOT_CONNECTED : _abxProtocol.PortName;

        /// <summary>
        /// Port numbers are unique in the port manager. However validated port is not always unique. RFID is more like an optional device.
        /// The instruments need to initialize even if RFID is not present. In this case validated port is not assigned but it is intialized.
        /// So there is no need to make sure it is not assigned to multiple objects. Otherwise, if port number were to be used it must be tracked by
        /// port manager that it is not already taken by another device.
        /// </summary>
        private string ValidatedCommPort
        {
            get => _validatedCommPort;
            set
            {
                if (_validatedCommPort != value)
                {
                    _validatedCommPort = value;
                }
            }
        }

        public void Disconnect()
        {
            try
            {
                _abxProtocol?.Shutdown();
            }
            catch (Exception)
            {

            }
        }

        public IAbxControllerInfo ControllerInfo => _abxProtocol.ControllerInfo;

        #region private methods

        protected override Task TestConnection(string caller = "")
        {
            return Task.Run(() =>
            {            
                if (!ScannerConnected)
                {
                    _logger.Error("ScanTag: No RFID Scanner was found on " + ValidatedCommPort);
                    throw new SonoLabRFIDException("Not connected to RFID Scanner")
                    {
                        RFIDCommError = CommError.ConnectionError,
                        RFIDError = RFIDErrorType.NotConnected
                    };
                }
            });
        }

        #endregion

        /// <summary>
        /// Reset the Bit Converter box (only implemented for 900)
        /// </summary>
        public void ResetBitConverterBox()
        {
            _logger.Info("There is no BitConverter box on 220 instruments, so reset has no effect.");
        }


        public async Task<IRFIDScanResult> ScanTag()
        {
            try
            {
                await TestConnection("ScanTag");

                CheckForValidControllerInfo(_abxProtocol);
                if (_instrumentStatus.SubState != InstrumentSubState.RFIDBypassTest)
                {
                    _instrumentStatus.SubState = InstrumentSubState.AttemptingRFIDScan;
                }

                IRFIDTag rfidTag = await ReadTagIDAndData(_abxProtocol);
                LogCurrentTag(rfidTag);

                if (rfidTag.IsProgrammed())
                    return new RFIDScanResult(rfidTag, ScanOutcome.Success);

                return new RFIDScanResult(rfidTag, ScanOutcome.PlateNotProgrammed);
            }
            catch (Exception ex)
            {
                if (ex is SonoLabRFIDException rFIDException)
                {
                    ScanOutcome scanOutcome = HandleScanTagExceptions(rFIDException);
                    return new RFIDScanResult(null, scanOutcome);
                }
                else
                    throw;
            }
        }

        /// <summary>
        /// Programs an RFID tag with the specified information.
        /// </summary>
        /// <param name="tag">Tag containing the information (other than tag id) that will be programmed into the plate</param>
        /// <param name="tagID">Tag will be programmed with this tag id value</param>
        public async Task ProgramTag(IRFIDTag tag, string tagID)
        {
            if (!ScannerConnected)
            {
                _logger.Error("ProgramTag: No RFID Processor was found");
                throw new SonoLabRFIDException("Not connected to RFID Scanner")
                {
                    RFIDCommError = CommError.ConnectionError,
                    RFIDError = RFIDErrorType.NotConnected
                };
            }

            // Empty tag data requires special handling in the protocol layer.
            var data = tag.BuildDate == DateTime.MinValue ? RFIDTagData.EMPTY_TAG : new RFIDTagData(tag);

            DateTime opStart = DateTime.Now;
            await _abxProtocol.WriteTagAsync(data, tagID);
            TimeSpan writeTagAsyncTook = DateTime.Now.Subtract(opStart);
            _logger.Info($"WriteTagAsync took {writeTagAsyncTook.TotalMilliseconds} ms");
        } // ProgramTag()

        /// <summary>
        /// Resets the RFID controller
        /// </summary>
        /// <returns>True if the controller was successfully reset, false otherwise</returns>
        public override bool TryResetController()
        {
            try
            {
                bool reset = _abxProtocol.ResetController();
                Thread.Sleep(DELAY_AFTER_RFID_RESET);

                if (reset)
                {
                    _logger.Info("RFID controller successfully reset");
                }
                else
                {
                    _logger.Info("Failed to reset RFID controller");
                }

                return reset;
            }
            catch (Exception ex)
            {
                _logger.Error("Exception while resetting RFID controller", ex);
                return false;
            }
        } // TryResetController()

        /// <summary>
        /// Reads the controller info from the RFID controller
        /// </summary>
        /// <param name="info">The controller info reported by the RFID controller, null if controller info not read</param>
        public bool TryReadControllerInfo(out IAbxControllerInfo info)
        {
            try
            {
                info = _abxProtocol.ReadControllerInfo();
                return true;
            }
            catch (Exception ex)
            {
                info = null;
                _logger.Warn(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Reads the raw controller configuration from the RFID controller
        /// </summary>
        /// <param name="config">The raw hex data in the controller's config register</param>
        public bool TryReadControllerConfig(out string config)
        {
            try
            {
                config = _abxProtocol.ReadControllerConfiguration();
                return true;
            }
            catch (Exception ex)
            {
                string exceptionText = ex.ToString();
                _logger.Warn(exceptionText);
                config = exceptionText;
                return false;
            }
        }

        /// <summary>
        /// Writes the default controller configuration to the RFID controller
        /// </summary>
        public bool TryWriteControllerConfig()
        {
            try
            {
                _abxProtocol.WriteControllerConfiguration();
                return true;
            }
            catch (Exception ex)
            {
                _logger.Warn(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// For use by the Calibration Compensation gui
        /// </summary>
        /// <param name="id">The hex string ID of the tag</param>
        /// <returns>Whether the ID of the tag was successfully read</returns>
        public bool TryReadTagID(out string id)
        {
            id = string.Empty;

            try
            {
                id = _abxProtocol.ReadTagID();
                return true;
            }
            catch (Exception ex)
            {
                _logger.Warn("Exception while trying to read tag ID", ex);
                return false;
            }
        }

        /// <summary>
        /// For use by the Calibration Compensation gui. 
        /// </summary>
        public bool TryReadTagData(out string data)
        {
            try
            {
                data = _abxProtocol.ReadTagData();
                return true;
            }
            catch (Exception ex)
            {
                string exceptionText = ex.ToString();
                _logger.Warn(exceptionText);
                data = exceptionText;
                return false;
            }
        }
    }
}
