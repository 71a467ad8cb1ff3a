using System;
using System.Threading;
using System.Threading.Tasks;
using Prism.Events;

using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

using static Taldarix.Common.Exceptions.SonoLabRFIDException;

namespace Taldarix.RFIDManager
{
    /// <summary>
    /// Talks to the built-in RFID reader through the Bit Converter over TCP (RFID_IP_Address:RFID_IP_Port).
    /// </summary>
    public class RFIDTcpComm : RFIDCommBase, IRFIDComm
    {
        public const string NOT_CONNECTED = "Not Connected";
        public const int DELAY_AFTER_RFID_RESET = 8000;

        readonly AbxProtocolTcp _abxProtocol = new AbxProtocolTcp();

        public RFIDTcpComm(IEventAggregator eventAggregator, IInstrumentStatus instrumentStatus, ISystemFailuresInfo systemFailuresInfo) : base(eventAggregator, instrumentStatus, systemFailuresInfo)
        {
            _logger.Debug("Allocating RFIDTcpComm");
        }

        public async Task<bool> DiscoverRFIDProgrammer(bool dropExistingConnectionFirst = false)
        {
            if (ScannerConnected && !dropExistingConnectionFirst)
                return true;

            bool rfidDetected = await _abxProtocol.Connect(dropExistingConnectionFirst);
            _instrumentStatus.RFID_Detected = rfidDetected;

            if (rfidDetected)
            {
                // controller info is read when the RFID scanner is opened
                TryReadControllerInfo(out _);
                return true;
            }

            _logger.Error($"DiscoverRFIDProgrammer: No RFID Scanner was found at {InstrumentConfiguration.RFID_IP_Address}:{InstrumentConfiguration.RFID_IP_Port}");
            throw new SonoLabRFIDException("No RFID Scanner was found")
            {
                RFIDCommError = CommError.ConnectionError,
                RFIDError = RFIDErrorType.FailedToConnect
            };
        }

        public bool NeedToReconnect() => !_abxProtocol.IsConnected;

        public async Task<bool> Reconnect()
        {
            if (NeedToReconnect())
            {
                _logger.Info("Reconnect to RFID:");
                try
                {
                    await DiscoverRFIDProgrammer(true);
                }
                catch
                {
                    _logger.Info("Unable to reconnect to RFID controller");
                }
            }
            else
            {
                _logger.Info("Reconnect to RFID: already connected to " + ConnectingTo + ", no action necessary");
            }

            return ScannerConnected;
        }

        public bool ScannerConnected => _abxProtocol.IsConnected;

        public string ConnectingTo => ScannerConnected ? $"{InstrumentConfiguration.RFID_IP_Address}:{InstrumentConfiguration.RFID_IP_Port}" : NOT_CONNECTED;

        public IAbxControllerInfo ControllerInfo => _abxProtocol.ControllerInfo;

        public void ResetBitConverterBox()
        {
            _abxProtocol.ResetBitConverterBox();
        }

        protected override Task TestConnection(string caller = "")
        {
            return Task.Run(() =>
            {
                if (!ScannerConnected)
                {
                    _logger.Error(caller + ": not connected to the RFID Scanner at " + InstrumentConfiguration.RFID_IP_Address);
                    throw new SonoLabRFIDException("Not connected to RFID Scanner")
                    {
                        RFIDCommError = CommError.ConnectionError,
                        RFIDError = RFIDErrorType.NotConnected
                    };
                }
            });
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

                return new RFIDScanResult(rfidTag, rfidTag.IsProgrammed() ? ScanOutcome.Success : ScanOutcome.PlateNotProgrammed);
            }
            catch (SonoLabRFIDException rfidException)
            {
                return new RFIDScanResult(null, HandleScanTagExceptions(rfidException));
            }
        }

        public async Task ProgramTag(IRFIDTag tag, string tagID)
        {
            await TestConnection("ProgramTag");

            // Empty tag data requires special handling in the protocol layer.
            var data = tag.BuildDate == DateTime.MinValue ? RFIDTagData.EMPTY_TAG : new RFIDTagData(tag);
            await _abxProtocol.WriteTagAsync(data, tagID);
        }

        public override bool TryResetController()
        {
            try
            {
                bool reset = _abxProtocol.ResetController();
                Thread.Sleep(DELAY_AFTER_RFID_RESET);
                _logger.Info(reset ? "RFID controller successfully reset" : "Failed to reset RFID controller");
                return reset;
            }
            catch (Exception ex)
            {
                _logger.Error("Exception while resetting RFID controller", ex);
                return false;
            }
        }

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

        public bool TryReadControllerConfig(out string config)
        {
            try
            {
                config = _abxProtocol.ReadControllerConfiguration();
                return true;
            }
            catch (Exception ex)
            {
                config = ex.ToString();
                _logger.Warn(config);
                return false;
            }
        }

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

        public bool TryReadTagData(out string data)
        {
            try
            {
                data = _abxProtocol.ReadTagData();
                return true;
            }
            catch (Exception ex)
            {
                data = ex.ToString();
                _logger.Warn(data);
                return false;
            }
        }
    }
}
