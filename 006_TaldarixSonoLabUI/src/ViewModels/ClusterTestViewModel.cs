/*
 * Drives a test page that moves three cluster devices (an acoustic controller, a motion controller
 * and an RFID bit converter) between network addresses and checks that each still answers. Each
 * device has three addresses: an editable target bound to the view, a private record of the
 * address the device is believed to hold, and a shared value in InstrumentConfiguration that is
 * rewritten only after a change finishes. Commands connect, send the change, wait, disconnect or
 * restart, and append each step to the shared Status log. Two repeat commands stress the same
 * paths: one cycles an acoustic change and revert, the other adds and removes an instrument
 * through the cluster manager.
 */
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.Cluster;
using Prism.Commands;
using Prism.Events;
using System;
using System.Threading;
using System.Windows;

namespace Taldarix.SonoLab.UI.ViewModels
{
    /// <summary>
    /// A view model whose commands all report through Status. Work runs inline in the command
    /// handlers, with Thread.Sleep and timed dialogs pausing between steps.
    /// </summary>
    public class ClusterTestViewModel : ViewModelBase
    {
        #region Members
        /// <summary>
        /// Logger handed to the exception wrapper of the two repeat commands.
        /// </summary>
        private readonly ILogger _logger = LoggerManager.GetLogger();
        /// <summary>
        /// Device and cluster interfaces come from the constructor. The acoustic and motion methods
        /// connect and disconnect within each call rather than holding a connection open.
        /// </summary>
        private readonly IAcoustic230Controller _acoustic230Controller;
        private readonly IMotionController _motionController;
        private readonly IRFIDHTTPComm _rfidHTTPComm;
        /// <summary>
        /// Used only by the motion repeat cycle, to add and remove a test instrument.
        /// </summary>
        private readonly IClusterManagement _clusterManagement;

        /// <summary>
        /// Address each device is believed to hold now. Change commands act only when the bound
        /// target differs from it, and revert commands only when it differs from the default. It is
        /// updated only at the end of the try block, so a failure before that leaves the old
        /// address recorded.
        /// </summary>
        private string _currentAcousticURL;
        private string _currentMotionURL;
        private string _currentRFID_URL;

        // public properties
        private string _acousticURL;
        private string _acousticCommandResult;
        private string _numOfAcousticChangeIPRepeats;
        private string _motionURL;
        private string _motionCommandResult;
        private string _numOfMotionAddRevertRepeats;
        private string _rfidURL;
        private string _rfidCommandResult;        
        /// <summary>
        /// One running log shared by every command. Most steps append to it, while some failure
        /// paths and the acoustic repeat start assign it outright.
        /// </summary>
        private string _status;
        /// <summary>
        /// Default addresses. The constructor starts both the current and target values from these,
        /// and the revert commands write them back.
        /// </summary>
        const string ACOUSTIC_DEFAULT_IP = "192.168.0.22";
        const string MOTION_DEFAULT_IP = "192.168.0.5";
        const string RFID_DEFAULT_IP = "192.168.0.7";
        /// <summary>
        /// Base MAC for the acoustic controller. A change adds the last octet of the new address to
        /// it, and a revert writes it back unchanged; for a target ending in .60 the MAC becomes
        /// this base plus 0x3c.
        /// </summary>
        const UInt64 DEFAULT_MAC_ADDRESS = 0x020A0B0C0D0E;
        /// <summary>
        /// Set by the acoustic change and revert catch blocks and cleared only when an acoustic
        /// repeat starts. Only that repeat loop reads it, to stop after a failed cycle.
        /// </summary>
        private bool _errorChangingAcousticIP = false;
        #endregion

        #region Commands
        public DelegateCommand ChangeAcousticIPCommand { get; set; }
        public DelegateCommand DefaultAcousticIPCommand { get; set; }
        public DelegateCommand ResetAcousticCommand { get; set; }
        public DelegateCommand TestAcousticIPCommand { get; set; }
        public DelegateCommand RepeatChangeAcousticIPCommand { get; set; }
        
        public DelegateCommand ChangeMotionIPCommand { get; set; }
        public DelegateCommand DefaultMotionIPCommand { get; set; }
        public DelegateCommand BurnMotionIPCommand { get; set; }
        public DelegateCommand TestMotionIPCommand { get; set; }
        public DelegateCommand RepeatAddRevertMotionCommand { get; set; }

        public DelegateCommand ChangeRFIDIPCommand { get; set; }
        public DelegateCommand DefaultRFIDIPCommand { get; set; }
        public DelegateCommand RestartRFIDCommand { get; set; }
        public DelegateCommand TestRFIDIPCommand { get; set; }
        #endregion
        #region CTOR
        /// <summary>
        /// Wires each command to its method and starts every device's current and target address at
        /// its default. Only the two repeat commands are wrapped in ExceptionHandler with the
        /// logger, so exceptions from parsing their count text or thrown inside their loops reach
        /// that wrapper; the single-step methods catch within their own try blocks.
        /// </summary>
        public ClusterTestViewModel(
            IAcoustic230Controller acoustic230Controller,
            IMotionController motionController,
            IRFIDHTTPComm rfidHTTPComm,
            IClusterManagement clusterManagement)
        {
            _acoustic230Controller = acoustic230Controller;
            _motionController = motionController;
            _rfidHTTPComm = rfidHTTPComm;
            _clusterManagement = clusterManagement;
            ChangeAcousticIPCommand = new DelegateCommand(ChangeAcousticIP);
            DefaultAcousticIPCommand = new DelegateCommand(RevertToDefaultAcousticIP);
            ResetAcousticCommand = new DelegateCommand(ResetAcoustic);
            TestAcousticIPCommand = new DelegateCommand(TestAcousticIP);
            RepeatChangeAcousticIPCommand = new DelegateCommand(() => ExceptionHandler.ExecuteLogAndDisplayExceptionAsync(RepeatChangeAcousticIP, _logger));

            ChangeMotionIPCommand = new DelegateCommand(ChangeMotionIP);
            DefaultMotionIPCommand = new DelegateCommand(RevertToDefaultMotionIP);
            BurnMotionIPCommand = new DelegateCommand(BurnMotionIP);
            TestMotionIPCommand = new DelegateCommand(TestMotionIP);
            RepeatAddRevertMotionCommand = new DelegateCommand(() => ExceptionHandler.ExecuteLogAndDisplayExceptionAsync(RepeatAddRevertMotion, _logger));

            ChangeRFIDIPCommand = new DelegateCommand(ChangeRFIDIP);
            DefaultRFIDIPCommand = new DelegateCommand(DefaultRFIDIP);
            RestartRFIDCommand = new DelegateCommand(RestartRFID);
            TestRFIDIPCommand = new DelegateCommand(TestRFIDIP);
            
            // Current and target start equal, so pressing a change command before editing its
            // target only shows the not-changed message.
            _currentAcousticURL = ACOUSTIC_DEFAULT_IP;
            AcousticURL = ACOUSTIC_DEFAULT_IP;
            _currentMotionURL = MOTION_DEFAULT_IP;
            MotionURL = MOTION_DEFAULT_IP;
            _currentRFID_URL = RFID_DEFAULT_IP;
            RFID_URL = RFID_DEFAULT_IP;
            // The acoustic repeat count starts at ten cycles.
            NumOfAcousticChangeIPRepeats = "10";
        }
        #endregion

        #region Properties

        /// <summary>
        /// Editable acoustic target. ChangeAcousticIP reads it, while RevertToDefaultAcousticIP and
        /// the repeat loop write it.
        /// </summary>
        public string AcousticURL
        {
            get { return _acousticURL; }  
            set { SetProperty(ref _acousticURL, value); }
        }
        public string AcousticCommandResult
        {
            get { return _acousticCommandResult; }
            set { SetProperty(ref _acousticCommandResult, value); }
        }
        /// <summary>
        /// Trimmed and parsed with Convert.ToInt32 when a repeat starts. Non-integer text throws
        /// there, and zero or a negative value runs no cycles.
        /// </summary>
        public string NumOfAcousticChangeIPRepeats
        {
            get {  return _numOfAcousticChangeIPRepeats; }
            set { SetProperty(ref _numOfAcousticChangeIPRepeats, value); }
        }

        /// <summary>
        /// Editable motion target, compared against _currentMotionURL by ChangeMotionIP.
        /// </summary>
        public string MotionURL
        {
            get {  return _motionURL; }
            set { SetProperty(ref _motionURL, value); }
        }

        public string MotionCommandResult
        {
            get { return _motionCommandResult; }
            set { SetProperty(ref _motionCommandResult, value); }
        }
        /// <summary>
        /// Parsed the same way as the acoustic count when the motion repeat starts.
        /// </summary>
        public string NumOfMotionAddRevertRepeats
        {
            get { return _numOfMotionAddRevertRepeats; }
            set { SetProperty(ref _numOfMotionAddRevertRepeats, value); }
        }

        /// <summary>
        /// TestRFIDIP probes this edited address directly. The change commands instead first check
        /// the device at the recorded current address.
        /// </summary>
        public string RFID_URL
        {
            get {  return _rfidURL;}
            set { SetProperty(ref _rfidURL, value); }
        }
        public string RFIDCommandResult
        {
            get { return _rfidCommandResult; }
            set { SetProperty(ref _rfidCommandResult, value); }
        }
        /// <summary>
        /// Running log shown to the user; see the field for who appends and who overwrites.
        /// </summary>
        public string Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
        }


        #endregion

        #region Auxiliary Functions

        /// <summary>
        /// Runs the acoustic change and revert NumberOfRepeats times against one fixed test
        /// address, stopping at the first cycle whose change or revert sets the error flag. Each
        /// cycle sleeps 10 s after the change and, except the last, 10 s before the next, on top of
        /// whatever the dialogs in the called methods take. With the default of 10 cycles, the
        /// sleeps alone add 10 × 10 + 9 × 10 = 190 s.
        /// </summary>
        private void RepeatChangeAcousticIP()
        {
            const int WAIT_MS = 10000;
            // Cleared here because nothing else resets it; a failure left over from an earlier run
            // would otherwise stop the first cycle at once.
            _errorChangingAcousticIP = false;
            Status = string.Empty;
            
            int NumberOfRepeats = Convert.ToInt32(NumOfAcousticChangeIPRepeats.Trim());
            System.Diagnostics.Trace.WriteLine($"Repeating change IP address of the acoustic controller to the cluster {NumberOfRepeats} times");
            Status = $"Repeating change IP address of the acoustic controller to the cluster {NumberOfRepeats} times\n\n";

            for (int i = 1; i <= NumberOfRepeats; i++)
            {
                // Setting the bound target is what makes ChangeAcousticIP act. If the device is
                // already recorded at this address, the change only shows the not-changed message
                // and sets no error, so the cycle goes on to the revert.
                AcousticURL = "192.168.0.60";
                Status += $"Cycle {i}: Changing Acoustic IP address to {AcousticURL}\n";
                System.Diagnostics.Trace.WriteLine($"Cycle {i}: Changing Acoustic IP address to {AcousticURL}");
                ChangeAcousticIP();
                if (_errorChangingAcousticIP)
                {
                    Status += $"Cycle {i}: REPEATS STOPPED DUE TO ERROR Changing Acoustic IP address to {AcousticURL}\n";
                    break;
                }

                System.Diagnostics.Trace.WriteLine("Waiting 10s to revert");
                Status += $"Waiting 10s to revert\n";
                Thread.Sleep(WAIT_MS);

                Status += $"Cycle {i}: Reverting Acoustic IP address to default {ACOUSTIC_DEFAULT_IP}\n";
                System.Diagnostics.Trace.WriteLine($"Cycle {i}: Reverting Acoustic IP address to default {ACOUSTIC_DEFAULT_IP}");
                // Reverting also writes the default back into AcousticURL, so the next cycle's
                // assignment makes the target differ again.
                RevertToDefaultAcousticIP();
                if (_errorChangingAcousticIP)
                {
                    Status += $"Cycle {i}: REPEATS STOPPED DUE TO ERROR Changing Acoustic IP address to {AcousticURL}\n";
                    break;
                }

                // The last cycle skips the wait and reports the cycle count instead.
                if (i < NumberOfRepeats)
                {
                    Status += $"Cycle {i}: Done, waiting 10s to start next cycle\n";
                    System.Diagnostics.Trace.WriteLine("Waiting 10s to start next cycle");
                    Thread.Sleep(WAIT_MS);
                }
                else
                {
                    Status += $"Cycle {i}: Successfully completed {i} cycles\n";
                }
            }
        }
        /// <summary>
        /// Moves the acoustic controller to AcousticURL in a fixed order: connect, set the IP, set
        /// a MAC derived from the address, wait five seconds, disconnect, reset, then record the
        /// new address. Any exception sets the error flag and replaces the whole Status log with
        /// the message and stack trace, and the new address is not recorded.
        /// </summary>
        private void ChangeAcousticIP()
        {
            if (_currentAcousticURL != AcousticURL)
            {
                try
                {
                    _acoustic230Controller.ConnectToController(true);
                    Status += "Connected to Acoustic Controller at " + InstrumentConfiguration.Acoustic_IP_Address + "\n";
                    string newURL = AcousticURL;
                    _acoustic230Controller.SetIpAddress(newURL);
                    Status += "Acoustic IP address changed to " + AcousticURL + "\n";

                    // The old MAC is read only to show it in the log line below.
                    UInt64 mAC_Address = _acoustic230Controller.GetEnetMacAddr();
                    // The last dotted part becomes the MAC offset. An address with fewer than four
                    // parts throws IndexOutOfRangeException and a non-numeric part throws
                    // FormatException, and both land in the catch. A target ending in .60 gives a
                    // suffix of 60, shown as 3c in the hex log line.
                    string[] substrings = newURL.Split('.');
                    UInt32 suffix = Convert.ToUInt32(substrings[3]);
                    // Offsetting by the last octet gives addresses with different last octets
                    // different MACs.
                    _acoustic230Controller.SetEnetMacAddr(DEFAULT_MAC_ADDRESS + suffix);
                    Status += string.Format("Acoustic MAC Address changed from {0:x} to {1:x} + {2:x} = {3:x}\n", mAC_Address, DEFAULT_MAC_ADDRESS, suffix, DEFAULT_MAC_ADDRESS + suffix);

                    StaticDialogBoxManager.ShowTimedMessage("Waiting 5 seconds after changing IP address", 5);
                    _acoustic230Controller.Disconnect(true);

                    Status += "Disconnected from Acoustic Controller at " + InstrumentConfiguration.Acoustic_IP_Address + "\n";
                    // ResetAcoustic catches its own exceptions and never sets the error flag, so a
                    // failed reset still lets the new address be recorded. InstrumentConfiguration
                    // is written only after it, so the reset's log lines still name the old
                    // address.
                    this.ResetAcoustic();
                    // Logged before the assignment so the line shows both the old and the new
                    // address.
                    Status += "Changed InstrumentConfiguration.Acoustic_IP_Address from " + InstrumentConfiguration.Acoustic_IP_Address + " to " + newURL + "\n";
                    InstrumentConfiguration.Acoustic_IP_Address = newURL;
                    _currentAcousticURL = newURL;
                }
                catch (Exception ex)
                {
                    _errorChangingAcousticIP = true;
                    Status = ex.Message + System.Environment.NewLine + ex.StackTrace + System.Environment.NewLine;
                }
                Status += "---- END ChangeAcousticIP ---\n";
            }
            else
            {
                StaticDialogBoxManager.ShowMessage("Acoustic IP address has not changed!", string.Empty, image: MessageBoxImage.Exclamation);
            }
        }
        /// <summary>
        /// Follows the same sequence as ChangeAcousticIP, but toward the default address and the
        /// base MAC with no offset. It also writes AcousticURL back so the bound field matches. It
        /// is skipped with a warning when the device is already recorded at the default.
        /// </summary>
        private void RevertToDefaultAcousticIP()
        {
            if (_currentAcousticURL != ACOUSTIC_DEFAULT_IP)
            {
                try
                {
                    _acoustic230Controller.ConnectToController(true);
                    Status += "Connected to Acoustic Controller at " + InstrumentConfiguration.Acoustic_IP_Address + "\n";
                    string newURL = ACOUSTIC_DEFAULT_IP;
                    _acoustic230Controller.SetIpAddress(newURL);
                    Status += "Acoustic IP address changed to " + newURL + "\n";

                    UInt64 mAC_Address = _acoustic230Controller.GetEnetMacAddr();
                    _acoustic230Controller.SetEnetMacAddr(DEFAULT_MAC_ADDRESS);
                    Status += string.Format("Acoustic MAC Address changed from {0:x} to Default: {1:x}\n", mAC_Address, DEFAULT_MAC_ADDRESS);

                    StaticDialogBoxManager.ShowTimedMessage("Waiting 5 seconds after changing IP address", 5);
                    _acoustic230Controller.Disconnect(true);

                    Status += "Disconnected from Acoustic Controller at " + InstrumentConfiguration.Acoustic_IP_Address + "\n";
                    this.ResetAcoustic();
                    Status += "Changed InstrumentConfiguration.Acoustic_IP_Address from " + InstrumentConfiguration.Acoustic_IP_Address + " to default: " + newURL + "\n";
                    InstrumentConfiguration.Acoustic_IP_Address = ACOUSTIC_DEFAULT_IP;
                    AcousticURL = newURL;
                    _currentAcousticURL = newURL;
                }
                catch (Exception ex)
                {
                    _errorChangingAcousticIP = true;
                    Status = ex.Message + System.Environment.NewLine + ex.StackTrace + System.Environment.NewLine;
                }
                Status += "---- END DefaultAcousticIP ---\n";
            }
            else
            {
                StaticDialogBoxManager.ShowMessage("Acoustic IP address is already set to default!", string.Empty, image: MessageBoxImage.Exclamation);
            }
        }
        /// <summary>
        /// Connects, sends a system reset, shows a ten-second timed message, then disconnects.
        /// Exceptions are appended to Status and not rethrown, so callers continue as if the reset
        /// worked.
        /// </summary>
        private void ResetAcoustic()
        {
            try
            {
                _acoustic230Controller.ConnectToController(true);
                Status += "Connected to Acoustic Controller at " + InstrumentConfiguration.Acoustic_IP_Address + "\n";
                _acoustic230Controller.SetSystemReset(true);
                StaticDialogBoxManager.ShowTimedMessage("Restarting Acoustic Controller", 10);
                Status += "Sent System Reset to Acoustic Controller at " + InstrumentConfiguration.Acoustic_IP_Address + "\n";
                _acoustic230Controller.Disconnect(true);
                Status += "Disconnected from Acoustic Controller at " + InstrumentConfiguration.Acoustic_IP_Address + "\n";
            }
            catch (Exception ex)
            {
                Status += ex.Message + System.Environment.NewLine + ex.StackTrace + "\n";
            }
        }
        /// <summary>
        /// Reads the controller's real-time clock as a connectivity check and shows the reply in
        /// AcousticCommandResult. On failure the previous result stays and the exception is
        /// appended to Status.
        /// </summary>
        private void TestAcousticIP()
        {
            try
            {
                _acoustic230Controller.ConnectToController(true);
                Status += "Connected to Acoustic Controller at " + InstrumentConfiguration.Acoustic_IP_Address + "\n";
                string result = _acoustic230Controller.GetRealTimeClock();
                AcousticCommandResult = result;
                Status += "Got real time clock value from Acoustic Controller at " + InstrumentConfiguration.Acoustic_IP_Address + "\n";
                _acoustic230Controller.Disconnect(true);
                Status += "Disconnected from Acoustic Controller at " + InstrumentConfiguration.Acoustic_IP_Address + "\n";
            }
            catch (Exception ex)
            {
                Status += ex.Message + System.Environment.NewLine + ex.StackTrace + System.Environment.NewLine;
            }
            Status += "---- END TestAcousticIP ---\n";
        }
        /// <summary>
        /// Adds and then removes a test instrument named Test1 of type R230 through the cluster
        /// manager, NumberOfRepeats times. It sleeps 10 s after each add and after each remove, the
        /// last remove included. Messages published on ClusterInstrumentMessageChanged while it
        /// runs are appended to Status through a temporary subscription.
        /// </summary>
        private void RepeatAddRevertMotion()
        {
            const int WAIT_MS = 10000;
            Status = string.Empty;
           
            // The token is kept so that exactly this handler can be removed after the loop.
            SubscriptionToken subscription = _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Subscribe(statusMessage => Status += statusMessage);

            // Same Trim and Convert.ToInt32 parsing as the acoustic count, so non-numeric text
            // throws before any cycle runs.
            int NumberOfRepeats = Convert.ToInt32(NumOfMotionAddRevertRepeats.Trim());
            System.Diagnostics.Trace.WriteLine($"Repeating Add/Revert of the motion controller to the cluster {NumberOfRepeats} times");

            for (int i = 1; i <= NumberOfRepeats; i++)
            {
                Status += $"Cycle {i}: Adding Cluster Instrument Test1";
                System.Diagnostics.Trace.WriteLine($"Cycle {i}: Adding Cluster Instrument Test1");
                _clusterManagement.AddInstrument("Test1", InstrumentType.R230);
                System.Diagnostics.Trace.WriteLine("Waiting 10s to revert");
                Thread.Sleep(WAIT_MS);
                Status += $"Cycle {i}: Reverting Cluster Instrument Test1";
                System.Diagnostics.Trace.WriteLine($"Cycle {i}: Reverting Cluster Instrument Test1");
                _clusterManagement.RemoveInstrument("Test1");                
                System.Diagnostics.Trace.WriteLine("Waiting 10s to start next cycle");
                Thread.Sleep(WAIT_MS);
            }

            _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Unsubscribe(subscription);
        }
        /// <summary>
        /// Connects to the motion controller through Retryer. The connect step is a local function
        /// so that every attempt Retryer makes appends its own line to Status before calling Init.
        /// </summary>
        private void ConnectToMotionController()
        {
            void connectAction()
            {
                Status += "Trying to connected to Motion Controller at " + InstrumentConfiguration.Motion_IP_Address + "\n";
                _motionController.Init(null, true);
            }

            Retryer.DoWithRetries("_motionController.Init", connectAction, 5, 6000);
        }
        /// <summary>
        /// Moves the motion controller to MotionURL: connect with retries, assign the IP, show a
        /// two-second message, disconnect, then record the address in InstrumentConfiguration and
        /// _currentMotionURL. No burn or reset happens here; BurnMotionIP is a separate command. An
        /// exception replaces the whole Status log and leaves the recorded address unchanged.
        /// </summary>
        private void ChangeMotionIP()
        {
            if (_currentMotionURL != MotionURL)
            {
                try
                {
                    this.ConnectToMotionController();
                    Status += "Connected to Motion Controller at " + InstrumentConfiguration.Motion_IP_Address + "\n";
                    string newURL = MotionURL;
                    _motionController.AssignIP(newURL);
                    Status += "Motion IP address changed to " + newURL + "\n";

                    StaticDialogBoxManager.ShowTimedMessage("Setting new IP Address", 2);
                    _motionController.Disconnect(true);
                 
                    Status += "Disconnected from Motion Controller at " + InstrumentConfiguration.Motion_IP_Address + "\n";
                    // Logged before the assignment so it shows both the old and the new address.
                    Status += "Changed InstrumentConfiguration.Motion_IP_Address from " + InstrumentConfiguration.Motion_IP_Address + " to " + newURL + "\n";
                    InstrumentConfiguration.Motion_IP_Address = newURL;
                    _currentMotionURL = newURL;
                }
                catch (Exception ex)
                {
                    Status = ex.Message + System.Environment.NewLine + ex.StackTrace + "\n";
                }
                Status += "---- END ChangeMotionIP ---\n";
            }
            else
            {
                StaticDialogBoxManager.ShowMessage("Motion IP address has not changed!", string.Empty, image: MessageBoxImage.Exclamation);
            }
        }
        /// <summary>
        /// Mirror of ChangeMotionIP toward the default address, which also writes MotionURL back.
        /// Unlike the change path, its catch appends to Status rather than replacing it.
        /// </summary>
        private void RevertToDefaultMotionIP()
        {
            if (_currentMotionURL != MOTION_DEFAULT_IP)
            {
                try
                {
                    this.ConnectToMotionController();
                    Status += "Connected to Motion Controller at " + InstrumentConfiguration.Motion_IP_Address + "\n";
                    string newURL = MOTION_DEFAULT_IP;
                    _motionController.AssignIP(newURL);
                    Status += "Motion IP address changed to default " + newURL + "\n";

                    StaticDialogBoxManager.ShowTimedMessage("Setting new IP Address", 2);
                    _motionController.Disconnect(true);
                    Status += "Disconnected from Motion Controller at " + InstrumentConfiguration.Motion_IP_Address + "\n";

                    Status += "Changed InstrumentConfiguration.Motion_IP_Address from " + InstrumentConfiguration.Motion_IP_Address + " to default: " + newURL + "\n";
                    InstrumentConfiguration.Motion_IP_Address = MOTION_DEFAULT_IP;
                    MotionURL = newURL;
                    _currentMotionURL = newURL;
                }
                catch (Exception ex)
                {
                    Status += ex.Message + System.Environment.NewLine + ex.StackTrace + "\n";
                }
                Status += "---- END DefaultMotionIP ---\n";
            }
            else
            {
                StaticDialogBoxManager.ShowMessage("Motion IP address is already set to default!", string.Empty, image: MessageBoxImage.Exclamation);
            }
        }
        /// <summary>
        /// Connects, calls BurnParameters, waits five seconds, resets the controller with false,
        /// then disconnects. It changes neither _currentMotionURL nor InstrumentConfiguration.
        /// </summary>
        private void BurnMotionIP()
        {
            try
            {
                this.ConnectToMotionController();
                Status += "Connected to Motion Controller at " + InstrumentConfiguration.Motion_IP_Address + "\n";

                _motionController.BurnParameters();
                Status += "Burned Parameters on Motion Controller at " + InstrumentConfiguration.Motion_IP_Address + "\n";

                Thread.Sleep(5000);
                _motionController.ResetController(false);
                Status += "Reset Motion Controller at " + InstrumentConfiguration.Motion_IP_Address + "\n";

                _motionController.Disconnect(true);
                Status += "Disconnected from Motion Controller at " + InstrumentConfiguration.Motion_IP_Address + "\n";
            }
            catch (Exception ex)
            {
                Status += ex.Message + System.Environment.NewLine + ex.StackTrace + "\n";
            }
        }
        /// <summary>
        /// Reads the firmware version as a connectivity check and shows it in MotionCommandResult.
        /// </summary>
        private void TestMotionIP()
        {
            try
            {
                this.ConnectToMotionController();
                Status += "Connected to Motion Controller at " + InstrumentConfiguration.Motion_IP_Address + "\n";

                string result = _motionController.GetFirmwareVersion();
                MotionCommandResult = result;
                Status += "Got firmwareVersion value from Motion Controller at " + InstrumentConfiguration.Motion_IP_Address + "\n";

                _motionController.Disconnect(true);
                Status += "Disconnected from Motion Controller at " + InstrumentConfiguration.Motion_IP_Address + "\n";
            }
            catch (Exception ex)
            {
                Status += ex.Message + System.Environment.NewLine + ex.StackTrace + "\n";
            }
            Status += "---- END TestMotionIP ---\n";
        }
        /// <summary>
        /// Moves the RFID bit converter to RFID_URL. It first checks the device at the recorded
        /// current address, not at the target, then sends the new address and restarts the device.
        /// The bound, current and InstrumentConfiguration values change only after those steps;
        /// because RestartRFID swallows its own failures, only a failed check or address change
        /// leaves the old address recorded.
        /// </summary>
        private void ChangeRFIDIP()
        {
            if (_currentRFID_URL != RFID_URL)
            {
                Status += "---- START ChangeRFIDIP ---\n";
                string newURL = RFID_URL;

                try
                {
                    _rfidHTTPComm.CheckConnection(_currentRFID_URL);
                    Status += "RFID Bit converter found at " + _currentRFID_URL + "\n";

                    _rfidHTTPComm.ChangeIPAddress(newURL);
                    Status += "RFID IP address changed from " + _currentRFID_URL + "to " + newURL+ "\n";

                    // Runs before InstrumentConfiguration is updated, so the restart log lines
                    // name the old address.
                    this.RestartRFID();
 
                    RFID_URL = newURL;
                    _currentRFID_URL = newURL;
                    InstrumentConfiguration.RFID_IP_Address = newURL;
                }
                catch (Exception ex)
                {
                    Status += "Failed to change IP address of Bit converter found at " + newURL + "\n" + ex.Message + "\n" + ex.StackTrace + "\n";
                }
                Status += "---- END ChangeRFIDIP ---\n";
            }
            else
            {
                StaticDialogBoxManager.ShowMessage("RFID IP address has not changed!", string.Empty, image: MessageBoxImage.Exclamation);
            }
        }
        /// <summary>
        /// Same path as ChangeRFIDIP, with the default address as the target.
        /// </summary>
        private void DefaultRFIDIP()
        {
            if (_currentRFID_URL != RFID_DEFAULT_IP)
            {
                Status += "---- START DefaultRFIDIP ---\n";
                string newURL = RFID_DEFAULT_IP;

                try
                {
                    _rfidHTTPComm.CheckConnection(_currentRFID_URL);
                    Status += "RFID Bit converter found at " + _currentRFID_URL + "\n";

                    _rfidHTTPComm.ChangeIPAddress(newURL);
                    Status += "RFID IP address changed from " + _currentRFID_URL + "to Default: " + newURL + "\n";

                    this.RestartRFID();

                    RFID_URL = newURL;
                    _currentRFID_URL = newURL;
                    InstrumentConfiguration.RFID_IP_Address = newURL;
                }
                catch (Exception ex)
                {
                    Status += "Failed to change IP address of Bit converter from " + _currentRFID_URL + "to Default: " + newURL + "\n" + ex.Message + "\n" + ex.StackTrace + "\n";
                }
                Status += "---- END DefaultRFIDIP ---\n";
            }
            else
            {
                StaticDialogBoxManager.ShowMessage("RFID IP addressis already set to the default!", string.Empty, image: MessageBoxImage.Exclamation);
            }
        }
        /// <summary>
        /// Asks the bit converter to restart and shows a five-second timed message. Failures are
        /// appended to Status and not rethrown, so callers carry on.
        /// </summary>
        private void RestartRFID()
        {
            Status += "---- START RestartRFID ---\n";
            try
            {
                _rfidHTTPComm.RestartBitConverter();
                StaticDialogBoxManager.ShowTimedMessage("Restarting Bit Converter", 5);
                Status += "Reset RFID Bit Converter at " + InstrumentConfiguration.RFID_IP_Address + "\n";
            }
            catch (Exception ex)
            {
                Status += "Failed to reset bit converter at " + InstrumentConfiguration.RFID_IP_Address + "\n" + ex.Message + "\n" + ex.StackTrace + "\n";
            }
            Status += "---- END RestartRFID ---\n";
        }
        /// <summary>
        /// Probes the address typed into RFID_URL, whether or not it has been committed.
        /// RFIDCommandResult becomes FOUND! or NOT FOUND! depending on whether CheckConnection
        /// throws.
        /// </summary>
        private void TestRFIDIP()
        {
            Status += "---- START TestMotionIP ---\n";
            string url = RFID_URL;

            try
            {
                _rfidHTTPComm.CheckConnection(url);
                Status += "RFID Bit converter found at " + url + "\n";
                RFIDCommandResult = "FOUND!";
            }
            catch (Exception ex)
            {
                Status += "RFID Bit converter NOT found at " + url + "\n" + ex.Message + "\n" + ex.StackTrace + "\n";
                RFIDCommandResult = "NOT FOUND!";
            }
            Status += "---- END TestMotionIP ---\n";
        }
        #endregion

    }
}
