using System;
using System.Threading;
using System.Threading.Tasks;
using System.Media;
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Prism.Events;

namespace Taldarix.RFIDManager
{
    public class ProMagHandheldRFIDEmulator : IHandheldRFID_Emulator
    {
        static bool IGNORED_PARAM = true;
        static RFIDScanResult FAILED_SCAN = new RFIDScanResult(null, ScanOutcome.ScanFailure);
        static readonly ILogger _logger = LoggerManager.GetLogger();

        const int MIN_EMULATED_TAG_ID = 1048576;  // x100000
        const int MAX_EMULATED_TAG_ID = 7340031;  // x6FFFFF

        const int MIN_SERIAL_NUMBER = 4096; // x1000
        const int MAX_SERIAL_NUMBER = 65535; // xFFFF

        IEventAggregator _eventAggregator;


        /// <summary>
        /// The number of serial numbers the app has asked the handheld emulator to generate
        /// </summary>
        int _numSerialNumbersEmulated = 0;

        /// <summary>
        /// An ID for a transducer card, which can be used multiple times
        /// </summary>
        string _tagID = null;

        public ProMagHandheldRFIDEmulator(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public Task<IHandheldDiscoveryResult> DiscoverHandheldRFID()
        {
            Discovered = true;

            _eventAggregator.GetEvent<HandheldRFIDCommandResultEvent>().Publish(true);

            IHandheldDiscoveryResult discoveryResult = new HandheldDiscoveryResult(HandheldDiscoveryOutcome.Connected, this.ConnectingTo);

            return Task.FromResult(discoveryResult);
        }


        public Task<bool> Init()
        {
            return Task.FromResult(true);
        }


        #region Generator Methods
        /// <summary>
        /// Generates an ID for an x001 card. If there is not an ID already assigned, a random number between 
        /// MIN_EMULATED_TAG_ID (inclusive) and MAX_EMULATED_TAG_ID (exclusive) is returned
        /// </summary>
        /// <returns>A string representing an ID that is unique to this handheld, an instrument wishing to read </returns>
        private string GenerateEmulatedTagID()
        {            
            // If an ID is already assigned, just return the current tag id
            if (_tagID != null)
                return _tagID;

            Random random = new Random();
            int randomNum = random.Next(MIN_EMULATED_TAG_ID, MAX_EMULATED_TAG_ID);
            _tagID = $"0x{randomNum:X}";
            return _tagID;
        }

        /// <summary>
        /// Generates a serial number for an x001 card. A random number between MIN_SERIAL_NUMBER (inclusive) and MAX_SERIAL_NUMBER (exclusive)
        /// is generated, and the incrementing number of serial numbers that have already been emulated is then appended
        /// as two hex digits
        /// </summary>
        private string GenerateEmulatedSerialNumber()
        {
            Random random = new Random();
            int randomNum = random.Next(MIN_SERIAL_NUMBER, MAX_SERIAL_NUMBER);
            // append the next available number to this card's serial number
            int serialSuffix = this._numSerialNumbersEmulated % 256;    // ensures no more than 2 digits are generated
            this._numSerialNumbersEmulated++;

            return $"EMUL{randomNum:X}{serialSuffix:X2}";
        }
        #endregion

        #region IHandheldRFID implementation
        public string CurrentTagID { get; set; } = string.Empty;

        public IRFIDTag CurrentTag { get; set; } = null;

        public bool Discovered { get; private set; } = false;

        public bool PowerUpSoundEnabled { get; private set; } = true;
        
        public int PartNumber { get; set; } = 520291; // x7F063

        public string FirmwareVersion => "v1.2.3";

        public string DeviceModel => "Emulated GAO ProMag";

        public string ConnectingTo => "Emulated";

        public bool AutoPollingEnabled => false;

        public bool Connected => Discovered;

        public bool LastCommandSucceeded => Connected;

        public bool IsInitializing => false;

        public void Disconnect()
        {
            Discovered = false;
        }

        /// <summary>
        /// Simulate a scan of a handheld card, generating an ID if one has not been generated for this instance and then checking the validity of
        /// the data (if an ID for this instance has already been generated, of course the crypto hash would be valid, al la ProMag-200).
        /// </summary>
        /// <param name="token">A value set by the calling app to indicate its wish to cancel the operation</param>
        /// <returns>A task with a result of an RFIDScanResult. Nothing should ever be null</returns>
        public async Task<IRFIDScanResult> ScanTag(CancellationToken token, bool _)
        {
            try
            {
                HandheldSendOutcome idResult = await this.TryReadTagID(token, IGNORED_PARAM);
                
                if (idResult != HandheldSendOutcome.Success) return FAILED_SCAN;

                // "Place card over the handheld scanner" actually means "call TryReadTagData()"
                // Reading the tag's ID is the easy part, next comes all of the validation:
                HandheldSendOutcome tagResult = await this.TryReadTagData(token, IGNORED_PARAM);

                if (tagResult != HandheldSendOutcome.Success) return FAILED_SCAN;

                _eventAggregator.GetEvent<HandheldRFIDCommandResultEvent>().Publish(true);

                this.CurrentTag.TagID = CurrentTagID;  // The x001 card knows how to set its own ID in TryReadTagID()
                
                return new RFIDScanResult(this.CurrentTag, ScanOutcome.Success);
            }
            catch(Exception ex)
            {
                _logger.Error($"Exception while trying to read tag and ID with handheld RFID:{Environment.NewLine}{ex}", ex);
                return FAILED_SCAN;
            }            
        }
        #endregion

        #region IHandheldRFID_Emulator implementation
        public Task<bool> TryReadFirmwareVersion()
        {
            return Task.FromResult(true);
        }

        public Task<HandheldSendOutcome> TryReadTagData(CancellationToken _1, bool _2)
        {
            CurrentTag = new RFIDTag
            {
                TagID = CurrentTagID,
                SerialNumber = GenerateEmulatedSerialNumber(),
                PartNumber = this.PartNumber.ToString(),
                LotNumber = "EMUL_LOT",
                BuildDate = DateTime.Now.Subtract(TimeSpan.FromDays(180)),
                Company = "Taldarix Inc.    ",
                CryptoHash = "PMnEfqFHU3pfeBv04NRlB/V3BpqnHvAjfPCksL9hqMY="
            };

            return Task.FromResult(HandheldSendOutcome.Success);
        }

        public Task<HandheldSendOutcome> TryReadTagID(CancellationToken _1, bool _2)
        {
            // Emulated handheld cards need to generate an ID as soon as possible since -- unlike each card produced
            // by the GAO -- they don't come with a set build date and other info
            CurrentTagID = this.GenerateEmulatedTagID();

            return Task.FromResult(HandheldSendOutcome.Success);
        }

        public Task<bool> TrySoundBeeper(int numBeeps)
        {
            for (int i = 0; i < numBeeps; i++)
            {
                SystemSounds.Beep.Play();
                Thread.Sleep(1000);
            }
            return Task.FromResult(true);
        }

        public Task<bool> TryToggleAutoPolling(bool doPoll = false)
        {
            // AutoPolling isn't supported in the app at this time, so unimportant to support in emulator
            return Task.FromResult(true);
        }

        public Task<bool> TryTogglePowerUpSound(bool enabled = true)
        {
            PowerUpSoundEnabled = enabled;
            return Task.FromResult(true);
        }

        public Task<bool> TryPingHandheldDevice()
        {
            return Task.FromResult(Discovered);
        }

        public Task<IHandheldDiscoveryResult> TestForHandheldRFID(string port)
        {
            Discovered = true;
            return Task.FromResult((IHandheldDiscoveryResult)new HandheldDiscoveryResult(HandheldDiscoveryOutcome.Connected, port));
        }
        #endregion
    }
}
