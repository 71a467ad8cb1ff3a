using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using System;
using System.Threading.Tasks;
using static Taldarix.Common.ByteArrayExtensionMethods;

namespace Taldarix.RFIDManager
{
    /// <summary>
    /// Emulate RFID communication
    /// </summary>
    public class RFIDCommEmulator : IIRFIDCommEmulator
    {
        #region fields

        /// <summary>
        /// Always create an returnable tag
        /// </summary>
        public IRFIDTag CurrentTag { get; set; } = new RFIDEmulatedTag();

        /// <summary>
        /// Record failures in the failure log
        /// </summary>
        private ISystemFailuresInfo _systemFailuresInfo;

        /// <summary>
        /// Number of unique tagIds that can be simulated
        /// Zero = always one value
        /// </summary>
        private int _numberOfTagIds;


        private readonly ILogger _logger = Taldarix.Common.LoggerManager.GetLogger();

        /// <summary>
        /// Emulate a bad reply
        /// Default order of precedence:
        /// - good/bad reply,
        /// - good/bad serial number for FIRST FAILURES WHILE CONTINUOUSLY TRYING TO CONNECT ON STARTUP is done once at the beginning,
        /// - then always good serial number
        /// </summary>
        private bool _emulateBadInfoReply = false;

        /// <summary>
        /// Emulate a bad serial number
        /// Default order of precedence:
        /// - good/bad reply,
        /// - good/bad serial number for FIRST FAILURES WHILE CONTINUOUSLY TRYING TO CONNECT ON STARTUP is done once at the beginning,
        /// - then always good serial number
        /// </summary>
        private bool _emulateBadSerialNumber = false;

        /// <summary>
        /// index into current tag id number
        /// </summary>
        private int _currentTagIdNumber = 0;

        /// <summary>
        /// scanner connected;
        /// </summary>
        private bool _scannerConnected = true;

        /// <summary>
        /// Number of emulated 0x00000000 bad serial number RFID failures so far.
        /// </summary>
        int _numEmulatedBadSerialNumbers = 0;

        /// <summary>
        /// Flag for emulating failure for initial startup tries
        /// </summary>
        bool _startupFailureEmulated = false;

        IAbxControllerInfo _controllerInfo = new AbxControllerInfo();

        #endregion

        #region properties

        /// <summary>
        /// Characteristics of the consumable to emulate
        /// </summary>
        public string EmulatedPartNumber { get; set; } = Taldarix.Common.InstrumentConfiguration.RFID_EmulatedConsumablePartNumber;

        #endregion

        #region constructor 

        /// <summary>
        /// Emulates RFID comm for other communication types
        /// These settings are ONLY used in EMULATION.
        /// </summary>
        /// <param name="systemFailuresInfo">Record failures in the failure log</param>
        public RFIDCommEmulator(ISystemFailuresInfo systemFailuresInfo)
        {
            _numberOfTagIds = Taldarix.Common.InstrumentConfiguration.RFID_NumberOfEmulatedTags;
            _systemFailuresInfo = systemFailuresInfo;
            ScannerConnected = !_emulateBadInfoReply;     //emulate good reply (or bad, if configured)
        }

        #endregion

        #region interface implementation
        /// <summary>
        /// Discover the RFID programmer
        /// </summary>
        /// <param name="dropExistingConnectionFirst">Try to drop any existing connection first</param>
        /// <returns>True if succeeded</returns>
        public async Task<bool> DiscoverRFIDProgrammer(bool dropExistingConnectionFirst = false)
        {
            // Temporary, to emulate a failure at instrument startup
            if (!_startupFailureEmulated && _numEmulatedBadSerialNumbers < Taldarix.Common.InstrumentConfiguration.Taldarix_RFID_EmulatedBadSerialNumbers)
            {
                // emulate failure and then succeed
                _startupFailureEmulated = true;
                _numEmulatedBadSerialNumbers++;
                _logger.Error($"Emulating failure {_numEmulatedBadSerialNumbers}: invalid serial number (0x00000000) in RFID Controller Info at program startup");
            }
            ScannerConnected = true;
            return true;
        }

        public async Task<bool> Reconnect()
        {
            return true;
        }

        public bool NeedToReconnect() => false;

        public void Disconnect()
        {
            ScannerConnected = false;
        }

        /// <summary>
        /// Emulated scanner connected
        /// </summary>
        public bool ScannerConnected
        {
            get => _scannerConnected && !_emulateBadInfoReply;       // simulate good or bad info reply
            private set => _scannerConnected = value;
        }

        /// <summary>
        /// Last read tag ID
        /// </summary>
        public string CurrentTagID { get; set; }

        /// <summary>
        /// Return a name to indicate we're emulating an RFID communicating tag
        /// </summary>
        public string ConnectingTo => "Emulated RFID";

        /// <summary>
        /// Emulated tag "ID"
        /// </summary>
        /// <returns></returns>
        internal string GetEmulatedTagID()
        {
            // the tag id to return
            string tempTagID = string.Empty;
            if (_numberOfTagIds > 0)
            {
                tempTagID = $"GeneratedTagId{_currentTagIdNumber}";
                _currentTagIdNumber = (_currentTagIdNumber + 1) % _numberOfTagIds;
            }
            else
            {
                tempTagID = "PDPqHpmZ1N0eE4k9y8k0q0FI1CF4ODhbW1lvCCAgEvE=";
            }

            return tempTagID;
        }

        /// <summary>
        /// Emulated tag "data"
        /// </summary>
        /// <param name="tag"></param>
        internal void GetEmulatedTagData(IRFIDTag tag)
        {
            tag.TagID = CurrentTagID;
            tag.SerialNumber = _emulateBadSerialNumber ? "0x00000000" : "0x01020304";
            tag.PartNumber = EmulatedPartNumber;
            tag.LotNumber = "EMULATE0";
            tag.BuildDate = DateTime.ParseExact("04172018", "MMddyyyy", null);
            tag.Company = "Taldarix Inc.    ";
            tag.CryptoHash = "PMnEfqFHU3pfeBv04NRlB/V3BpqnHvAjfPCksL9hqMY=";
        }

        public async Task<IRFIDScanResult> ScanTag()
        {
            try
            {
                if (_emulateBadInfoReply)
                    throw new SonoLabRFIDException("Invalid number of bytes received", SonoLabRFIDException.RFIDErrorType.InvalidNumberOfBytes, CommError.None);

                if (_numEmulatedBadSerialNumbers < Taldarix.Common.InstrumentConfiguration.Taldarix_RFID_EmulatedBadSerialNumbers)
                {
                    _numEmulatedBadSerialNumbers++;
                    throw new SonoLabRFIDException($"Valid RFID Controller serial number, but emulating all-zeros failure: {_numEmulatedBadSerialNumbers}", SonoLabRFIDException.RFIDErrorType.AllZerosSerialNumber, CommError.None);
                }

                CurrentTagID = GetEmulatedTagID();              // always generated
                GetEmulatedTagData(CurrentTag);
                return new RFIDScanResult(CurrentTag, ScanOutcome.Success, "");
            }
            catch (Exception e)
            {
                if (e is SonoLabRFIDException rfidEx)
                {
                    // Get the ID of the error we're getting
                    return new RFIDScanResult(CurrentTag, HandleScanTagExceptions(rfidEx), "");
                }
                else
                    throw;
            }
        }

        /// <summary>
        /// Record the exception, and return the scan outcome
        /// </summary>
        /// <param name="rfidEx"></param>
        /// <returns></returns>
        private ScanOutcome HandleScanTagExceptions(SonoLabRFIDException rfidEx)
        {
            SystemFailureErrorCodes errorID;
            ScanOutcome outcome;
            switch (rfidEx.RFIDError)
            {
                case SonoLabRFIDException.RFIDErrorType.TagNotFound:
                    {
                        errorID = SystemFailureErrorCodes.RFID_TagNotFound;
                        outcome = ScanOutcome.TagNotFound;
                        CurrentTag = null;
                        break;
                    }
                case SonoLabRFIDException.RFIDErrorType.AllZerosSerialNumber:
                    {
                        errorID = SystemFailureErrorCodes.RFID_InvalidState;
                        outcome = ScanOutcome.InvalidState;
                        break;
                    }
                case SonoLabRFIDException.RFIDErrorType.InvalidNumberOfBytes:
                    {
                        errorID = SystemFailureErrorCodes.RFID_DataInvalid;
                        outcome = ScanOutcome.InvalidNumberOfBytes;
                        break;
                    }
                case SonoLabRFIDException.RFIDErrorType.ReadFailure:
                    {
                        errorID = SystemFailureErrorCodes.RFID_ScanFailure;
                        outcome = ScanOutcome.ScanFailure;
                        CurrentTag = null;
                        break;
                    }
                case SonoLabRFIDException.RFIDErrorType.NotConnected:
                    {
                        errorID = SystemFailureErrorCodes.RFID_TagNotFound;
                        outcome = ScanOutcome.TagNotFound;
                        CurrentTag = null;
                        break;
                    }
                default:
                    {
                        // Default to no tag ID match
                        errorID = SystemFailureErrorCodes.RFID_TagNotFound;
                        outcome = ScanOutcome.TagNotFound;
                        CurrentTag = null;
                        break;
                    }
            }

            // Record the error
            string errorDetails = $"{rfidEx.Message}{Environment.NewLine}RFIDError: {rfidEx.RFIDError}{Environment.NewLine}RFIDCommError: {rfidEx.RFIDCommError}";
            _systemFailuresInfo.AddRFIDError(errorID, errorDetails);

            // now report the outcome
            return outcome;
        }

        public async Task ProgramTag(IRFIDTag tag, string tagID)
        {

            _logger.Info("RFIDEmulator.ProgramTag");
        }

        public bool TryResetController()
        {
            System.Threading.Thread.Sleep(1000);
            _logger.Info("Emulated RFID controller reset");
            return true;
        }

        public bool TryReadControllerInfo(out IAbxControllerInfo info)
        {
            System.Threading.Thread.Sleep(500);
            info = _controllerInfo;
            return true;
        }

        public bool TryReadControllerConfig(out string config)
        {
            System.Threading.Thread.Sleep(500);
            config = "Emulated RFID controller config";
            return true;
        }

        public bool TryWriteControllerConfig()
        {
            System.Threading.Thread.Sleep(500);
            return true;
        }

        public bool TryReadTagID(out string id)
        {
            try
            {
                CurrentTagID = GetEmulatedTagID();
                id = CurrentTagID;
                return true;
            }
            catch (Exception e)
            {
                string msg = e.ToString();
                _logger.Warn(msg);
                id = msg;
                return false;
            }
        }

        public bool TryReadTagData(out string data)
        {
            try
            {
                GetEmulatedTagData(CurrentTag);
                data = CurrentTag.ToString();
                return true;

            }
            catch (Exception e)
            {
                string msg = e.ToString();
                _logger.Warn(msg);
                data = msg;
                return false;
            }
        }

        public IAbxControllerInfo ControllerInfo => _controllerInfo;

        public void ResetBitConverterBox()
        {
        }
        #endregion

    }
}
