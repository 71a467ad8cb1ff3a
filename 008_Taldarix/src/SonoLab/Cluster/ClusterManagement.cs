/*
 * Puts each instrument of a cluster on its own addresses and tracks it from one computer. Its
 * acoustic, motion and RFID boards are moved off the shared default 192.168.0.x addresses onto
 * free ones, recorded in the cluster repository with an API port, and moved back when the
 * instrument is reverted or removed. Each board change follows one pattern: connect at the
 * currently configured address, assign, restart or reset, wait, then validate at the new address,
 * while progress text goes out on the ClusterInstrumentMessageChanged event. Free addresses and
 * ports come from reserved lists that must be rebuilt before each add or scan, and several steps
 * swap the static InstrumentConfiguration addresses and put them back, so calls that depend on
 * those addresses must not overlap. It also scans a fixed address range for instruments, notifies
 * running instances over the API client, and starts or switches to per-instrument SonoLab
 * processes found through their WMI command lines.
 */
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Exceptions;
using Taldarix.Common.FileSystem;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.APIClient;
using Taldarix.SonoLab.APIClient.Interfaces;
using Taldarix.SonoLab.APIServer;
using Prism.Events;
using System;
using System.Linq;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.IO;
using System.Management;
using Taldarix.Common.Helpers;
using System.Text.RegularExpressions;
using Unity;
using File = System.IO.File;

namespace Taldarix.SonoLab.Cluster
{
    /// <summary>
    /// One instance holds the reserved address and port lists, the emulation address list and the
    /// scan cancel flag. The reserved lists are rebuilt per operation, while the cancel flag is
    /// meant to be set from another call while a scan is running.
    /// </summary>
    public class ClusterManagement : IClusterManagement
    {
        /// <summary>
        /// These tokens build the command line of every launched SonoLab process, and
        /// CLUSTER_INSTRUMENT_ARG is also the text searched for in running processes' command
        /// lines. Changing it would stop FindClusterInstrumentInstance from recognizing instances
        /// started with the old value.
        /// </summary>
        private const string CLUSTER_INSTRUMENT_ARG = "INSTRUMENT:";
        private const string CLUSTER_USER_ARG = "USER:";
        private const string MANFIELD_ARG = "MANFIELD";
        private const string EMULATION_ARG = "EMULATE";
        /// <summary>
        /// A current user with this name is not passed on the command line, so the launched
        /// instance gets no USER argument.
        /// </summary>
        private const string DEFAULT_BUILTIN_USERNAME = "Default";
        /// <summary>
        /// Sentinel returned by CheckMotionConnection and CheckRFIDConnection in place of an
        /// address and compared against by ChangeBoardIP. Because of that, a real board address can
        /// never be this string.
        /// </summary>
        private const string NA = "N/A";

        private static readonly ILogger _logger = LoggerManager.GetLogger();

        private readonly IClusterRepository _clusterRepository;
        private readonly IRemoteApi _remoteApi;
        private readonly IAcoustic230Controller _acoustic230Controller;
        private readonly IMotionController _motionController;
        private readonly IRFIDHTTPComm _rfidHTTPComm;
        private readonly IEventAggregator _eventAggregator;
        private readonly ICurrentUserManager _currentUserManager;

        /// <summary>
        /// Both lists are cleared and refilled by UpdateReservedIPAddressAndAPIPorts. GetNewIP and
        /// GetNewAPIPort only read them and never add what they hand out, so callers must move
        /// their own counter past an address they have just taken.
        /// </summary>
        private List<string> _reservedIPs = new List<string>();
        private List<int> _reservedAPIPorts = new List<int>();

        /// <summary>
        /// Host numbers for cluster boards start at 30. ENDING_SUBNET only bounds the
        /// FindClusterInstruments loop; GetNewIP has no upper limit of its own.
        /// </summary>
        private const int STARTING_SUBNET = 30;
        private const int ENDING_SUBNET = 50;
        private const int STARTING_API_PORT = 8101;
        private const string IP_FORMAT = "192.168.0.";

        /// <summary>
        /// Base value for acoustic controller MAC addresses; ChangeAcousticMACAddress adds the last
        /// address octet to it so each cluster address gets its own MAC.
        /// </summary>
        private const ulong DEFAULT_MAC_ADDRESS = 0x020A0B0C0D0E;

        /// <summary>
        /// These waits run only when the matching board is real, not emulated, and give the board
        /// time to come back after its address changes.
        /// </summary>
        private const int DELAY_AFTER_CHANGING_ACOUSTIC_IP = 5000;  // milliseconds
        private const int DELAY_AFTER_CHANGING_MOTION_IP = 5000;    // milliseconds
        private const int DELAY_AFTER_CHANGING_RFID_IP = 7000;      // milliseconds

        /// <summary>
        /// Addresses the emulated acoustic controller answers at in PingInstrument. An empty list
        /// means every address answers, so clearing it without refilling changes what scans and
        /// reverts find.
        /// </summary>
        List<string> _foundSubnetsForEmulation = new List<string>();
        /// <summary>
        /// Cleared at the start of FindClusterInstruments and set by CancelFindInstruments. The
        /// scan reads it once per address, so a cancel takes effect only after the current probe,
        /// which can be slow, has finished.
        /// </summary>
        private bool _cancelScanForInstruments = false;

        public ClusterManagement(IClusterRepository clusterRepository, IRemoteApi remoteApi, 
                                 IMotionController motionController, 
                                 IEventAggregator eventAggregator, ICurrentUserManager currentUserManager)
        {
            _clusterRepository = clusterRepository;
            _remoteApi = remoteApi;
            _motionController = motionController;
            _eventAggregator = eventAggregator;
            _currentUserManager = currentUserManager;

            // The acoustic and RFID controllers are resolved only for 230-type instruments running
            // as the cluster manager, and otherwise these two fields stay null. The motion
            // controller always comes from the constructor argument.
            if (InstrumentConfiguration.Instrument.Is230Type() && InstrumentConfiguration.ApplicationType == ApplicationType.ClusterManager)
            {
                // Get instances for things that do not need to be reconstructed each time.
                _acoustic230Controller = UnityContainerSingleton.Instance.Resolve<IAcoustic230Controller>();
                _rfidHTTPComm = UnityContainerSingleton.Instance.Resolve<IRFIDHTTPComm>();
            }
        }

        /// <summary>
        /// Runs AddFoldersAndConfig for every instrument already in the repository, so any folder
        /// or config file that has gone missing is created again on each call.
        /// </summary>
        public void EnsureFoldersAndConfigsExist()
        {
            var clusterInstruments = _clusterRepository.ClusterInstruments;
            foreach (var instrument in clusterInstruments)
            {
                AddFoldersAndConfig(instrument.Name);
            }
        }

        #region Update banned IPs 

        /// <summary>
        /// The IP list gets the three default board addresses, every local adapter address and all
        /// three board addresses of each registered instrument; the port list gets every registered
        /// API port. Each stored API_Port must be text Convert.ToInt32 accepts, otherwise the port
        /// step throws after the IP list has already been rebuilt.
        /// </summary>
        private void UpdateReservedIPAddressAndAPIPorts()
        {
            _reservedIPs.Clear();

            // Add IP addresses of default known instruments
            _reservedIPs.Add(InstrumentConfiguration.Acoustic_IP_Address);
            _reservedIPs.Add(InstrumentConfiguration.Motion_IP_Address);
            _reservedIPs.Add(InstrumentConfiguration.RFID_IP_Address);
            
            // Add IP addresses of all computer's adapters (LAN/WIFI so we don't grab it's already on the instrument)
            _reservedIPs.AddRange(NetworkHelpers.GetAdaptersIp());

            // Add IP addresses of all the instruments in the cluster
            _reservedIPs.AddRange(_clusterRepository.ClusterInstruments.Select(inst => inst.AcousticController_IP).ToList());
            _reservedIPs.AddRange(_clusterRepository.ClusterInstruments.Select(inst => inst.MotionController_IP).ToList());
            _reservedIPs.AddRange(_clusterRepository.ClusterInstruments.Select(inst => inst.RFIDController_IP).ToList());
            
            _reservedAPIPorts.Clear();
            _reservedAPIPorts.AddRange(_clusterRepository.ClusterInstruments.Select(inst => Convert.ToInt32(inst.API_Port)).ToList());
        }

        private string GetNewIP(string ipFormat, ref int subnetStartingIP)
        {
            string newIP = string.Format("{0}{1}",ipFormat, subnetStartingIP);
            bool ipExistsInReserveList;
            
            do
            {
                if (_reservedIPs.Contains(newIP))
                {
                    ipExistsInReserveList = true;
                    subnetStartingIP++;
                    newIP = string.Format("{0}{1}", ipFormat, subnetStartingIP);
                }
                else
                {
                    break;
                }
            }
            while (ipExistsInReserveList);
            
            return newIP;
        }

        /// <summary>
        /// Always starts at STARTING_API_PORT, so the result is the lowest unreserved port from
        /// 8101 upward. With 8101 and 8102 reserved it returns 8103. The port it returns is not
        /// added to the reserved list.
        /// </summary>
        private int GetNewAPIPort()
        {
            int newPort = STARTING_API_PORT;
            bool portExistsInReserveList;

            do
            {
                if (_reservedAPIPorts.Contains(newPort))
                {
                    portExistsInReserveList = true;
                    newPort++;
                }
                else
                {
                    break;
                }
            }
            while (portExistsInReserveList);

            return newPort;
        }
        #endregion

        #region Method that detect instruments on the network

        /// <summary>
        /// This method will connect without going through the Init/Disconnect process
        /// MotionController.Init/DisConnect is too heavy handed for cluster manager/singleton.
        /// </summary>
        private void ConnectToMotionControllerWithoutInitialization(bool connectingForPing = false)
        {
            _logger.Info("Trying to connect to Motion controller at IP " + InstrumentConfiguration.Motion_IP_Address);
            // Ping mode passes only 2 attempts to Retryer so a probe for an absent controller
            // gives up quickly. A real connection passes 15 attempts with 5000 ms between them.
            int retries = connectingForPing ? 2 : 15;

            // Motion controller disconnects after 10 seconds of user inactivity, because there is no way to reconnect to the motion controller
            // if it has been disconnected for more than 10 seconds, we will try to connect to it up to 15 times here:
            Retryer.DoWithRetries("_motionController.Init", () => _motionController.Init(null, true), retries, 5000);

            // Connected is checked after the retries, so a failed connection always ends in an
            // exception; CheckMotionConnection catches it and reports the controller as not found.
            if (!_motionController.Connected)
            {
                throw new Exception("Failed to connect to Motion controller at IP " + InstrumentConfiguration.Motion_IP_Address);
            }
        }

        /// <summary>
        /// This will ping the instrument controller using the ip address provided
        /// and determine whether or not the instrument is connected at that IP
        /// <para>The bool paramater foundInEmulation is only used when Taldarix_EmulateAcousticController is true.</para>
        /// </summary>
        private bool PingInstrument(string ipAddress, bool foundInEmulation = true)
        {
            // In emulation no hardware is contacted. A foundInEmulation of false always gives
            // false, which callers use when a target address must look free. Otherwise, after a
            // one-second delay, the address counts as found when _foundSubnetsForEmulation is
            // empty or contains it.
            if (InstrumentConfiguration.Taldarix_EmulateAcousticController)
            {
                if (!foundInEmulation)
                    return false;

                Thread.Sleep(1000);

                // Emulation acoustic controller will only respond to IPs in the list coming after a 1 sec delay
                if (_foundSubnetsForEmulation.Count() > 0 && !_foundSubnetsForEmulation.Contains(ipAddress))
                    return false;

                return true;
            }

            bool foundInstrument = false;
            try
            {
                // A connect that completes counts as found and any exception counts as not found.
                // Disconnect runs on both paths so the shared acoustic controller is left
                // disconnected for the next probe.
                _acoustic230Controller.ConnectToController(true, ipAddress, true);

                _acoustic230Controller.Disconnect(true);
                _logger.Info("Found an acoustic controller at IP " + ipAddress + ".");
                foundInstrument = true;
            }
            catch (Exception ex)
            {
                _logger.Info("Cound not find an acoustic controller at IP " + ipAddress + ".  " + ex.Message);
                _acoustic230Controller.Disconnect(true);
                foundInstrument = false;
            }

            return foundInstrument;
        }

        #endregion

        #region Assign IP for factory defaults acoustic/motion/rfid

        /// <summary>
        /// Moves one board from its default address to newBoardIP. Each case first requires a board
        /// answering at the default address, and throws SonoLabException if there is none. If a
        /// board already answers at the target, it shows a message and returns without changing
        /// anything. Only then does it run the matching Change*IP method, logging and rethrowing
        /// its errors.
        /// </summary>
        public void ChangeBoardIP(ChangeBoardIPType boardToChange, string newBoardIP)
        {
            string value;

            switch (boardToChange)
            {
                case ChangeBoardIPType.Acoustic:
                    value = "Testing connection to acoustic controller board....";
                    _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(value);
                    _logger.Info("Verifying that there is an instrument with the default acoustic controller IP address connected at " + InstrumentConfiguration.Acoustic_IP_Address);

                    if (!PingInstrument(InstrumentConfiguration.Acoustic_IP_Address))
                    {
                        throw new SonoLabException("Cannot find a acoustic controller board at the default IP of " + InstrumentConfiguration.Acoustic_IP_Address + ".");
                    }

                    _logger.Info("Checking if there is an acoustic board at the target IP address of "+ newBoardIP);
                    // Passing false makes an emulated target probe report free, so in emulation
                    // the change always goes ahead.
                    if (PingInstrument(newBoardIP, false))
                    {
                        StaticDialogBoxManager.ShowMessage("The acoustic controller board is already set to an IP address of " + newBoardIP);
                        return;
                    }

                    // The default-address check has passed and the target is free, so the publish
                    // here completes the "Testing connection" line started above.
                    value = "OK" + Environment.NewLine;
                    _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(value);

                    try
                    {
                        value = "Assigning new IP Address " + newBoardIP + " to Acoustic Controller" + Environment.NewLine;
                        _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(value);
                        ChangeAcousticIP(newBoardIP);
                        value = "Done" + Environment.NewLine + Environment.NewLine;
                        _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(value);
                    }
                    catch (Exception e)
                    {
                        _logger.Error("Error changing default acoustic controller IP address to " + newBoardIP, e);
                        throw;
                    }
                    break;

                case ChangeBoardIPType.Motion:
                    
                    value = "Testing connection to motion controller board....";
                    _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(value);
                    _logger.Info("Verifying that there is an instrument with the default motion controller IP address connected at " + InstrumentConfiguration.Motion_IP_Address);

                    // ping: true limits the motion probe to two connection attempts so a missing
                    // board fails fast; a real board that needs more attempts will be reported as
                    // absent.
                    if (CheckMotionConnection(InstrumentConfiguration.Motion_IP_Address, true, true) == NA)
                    {
                        throw new SonoLabException("Cannot find a motion controller board at the default IP of " + InstrumentConfiguration.Motion_IP_Address + ".");
                    }

                    _logger.Info("Checking if there is an motion board at the target IP address of " + newBoardIP);
                    // With foundInEmulation false an emulated motion controller returns NA, so the
                    // target address is treated as free.
                    if (CheckMotionConnection(newBoardIP, false, true) != NA)
                    {
                        StaticDialogBoxManager.ShowMessage("The motion controller board is already set to an IP address of " + newBoardIP);
                        return;
                    }

                    value = "OK" + Environment.NewLine;
                    _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(value);

                    try
                    {
                        value = "Assigning new IP Address " + newBoardIP + " to Motion Controller" + Environment.NewLine;
                        _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(value);
                        ChangeMotionIP(newBoardIP);
                        value = "Done" + Environment.NewLine;
                        _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(value);
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("Error changing default motion controller IP address to " + newBoardIP, ex);
                        throw;
                    }
                    break;

                case ChangeBoardIPType.RFID:

                    value = "Testing connection to RFID controller" + Environment.NewLine;
                    _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(value);
                    _logger.Info("Verifying that there is an instrument with the default RFID controller IP address connected at " + InstrumentConfiguration.RFID_IP_Address);

                    // NA here means CheckRFIDConnection caught an exception from CheckConnection
                    // at the default RFID address.
                    if (CheckRFIDConnection(InstrumentConfiguration.RFID_IP_Address) == NA)
                    {
                        throw new SonoLabException("Cannot find an RFID controller at the default IP of " + InstrumentConfiguration.RFID_IP_Address + ".");
                    }

                    _logger.Info("Checking if there is an RFID board at the target IP address of " + newBoardIP);
                    // Passing false as foundInEmulation makes the emulated path report the target
                    // as free, the same way as for the other two boards.
                    if (CheckRFIDConnection(newBoardIP, false) != NA)
                    {
                        StaticDialogBoxManager.ShowMessage("The RFID controller is already set to an IP address of " + newBoardIP);
                        return;
                    }

                    value = "OK" + Environment.NewLine;
                    _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(value);

                    try
                    {
                        value = "Assigning new IP Address " + newBoardIP + " to RFID Controller" + Environment.NewLine;
                        _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(value);
                        ChangeRFIDIP(newBoardIP);
                        value = "Done" + Environment.NewLine;
                        _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(value);
                    }
                    catch (System.Exception ex)
                    {
                        _logger.Error("Error changing default RFID controller IP address to " + newBoardIP, ex);
                        throw;
                    }
                    break;
            }
        }

        /// <summary>
        /// Connects with the controller's default connection, writes the new IP and a matching MAC,
        /// then waits, resets the board and disconnects. The board cannot be reached until it
        /// restarts, so on hardware the method sleeps 5 s before the reset and 10 s after it, then
        /// validates by probing newIP. In emulation both waits are zero and validation is skipped.
        /// </summary>
        private void ChangeAcousticIP(string newIP, bool usingDefaultIP = false)
        {
            string output = "Assigning IP Address to Acoustic Controller....";
            _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);

            _logger.Info("ChangeAcousticIP: Connecting to acoustic controller");
            _acoustic230Controller.ConnectToController(true);

            // The log reports the configured acoustic address as the old one, which is the default
            // during an add and the cluster address during a revert.
            _logger.Info($"ChangeAcousticIP: Changing acoustic controller from {InstrumentConfiguration.Acoustic_IP_Address} to {newIP}");
            _acoustic230Controller.SetIpAddress(newIP);
            // The MAC is written in the same session as the IP and before the reset, so both take
            // effect when the board restarts.
            ChangeAcousticMACAddress(newIP, usingDefaultIP);

            output = "OK" + Environment.NewLine;
            _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);

            if (!InstrumentConfiguration.Taldarix_EmulateAcousticController)
            {
                Thread.Sleep(DELAY_AFTER_CHANGING_ACOUSTIC_IP);
            }

            int seconds = 10;
            output = $"Restarting Acoustic Controller, this will take about {seconds} seconds....";
            if (InstrumentConfiguration.Taldarix_EmulateAcousticController)
            {
                seconds = 0;
                output = "Restarting Acoustic Controller....";
            }
            _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);
            _logger.Info("ChangeAcousticIP: " + output);
            _acoustic230Controller.SetSystemReset(true);
            _acoustic230Controller.Disconnect(true);

            // seconds is 10 on hardware and 0 in emulation, matching the published message.
            Thread.Sleep(seconds * 1000);
            //
            // Verify/validate new IP
            //
            output = "OK" + Environment.NewLine;
            _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);

            output = "Validating new IP address....";
            _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);

            _logger.Info("ChangeAcousticIP: Validating new IP address: " + newIP);
            // The probe uses the default foundInEmulation of true, so an emulated board is
            // accepted whenever the emulation list is empty or holds newIP.
            if (!InstrumentConfiguration.Taldarix_EmulateAcousticController && !PingInstrument(newIP))
            {
                throw new SonoLabException("Cannot connect to acoustic board at new IP address at " + newIP + ".");
            }

            output = "OK" + Environment.NewLine;
            _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);
        }

        private void ChangeAcousticMACAddress(string newIP, bool usingDefaultIP)
        {
            var mac = _acoustic230Controller.GetEnetMacAddr();
            if (usingDefaultIP)
            {
                _acoustic230Controller.SetEnetMacAddr(DEFAULT_MAC_ADDRESS);
                _logger.Info($"Changing Acoustic controller MAC Address from 0x{mac:x} to Default: 0x{DEFAULT_MAC_ADDRESS:x}");
            }
            else
            {
                var subNet = newIP.Split('.');
                uint lastPart = Convert.ToUInt32(subNet[3]);
                _acoustic230Controller.SetEnetMacAddr(DEFAULT_MAC_ADDRESS + lastPart);
                _logger.Info($"Changing Acoustic controller MAC Address from 0x{mac:x} to 0x{DEFAULT_MAC_ADDRESS + lastPart:x}");
            }
        }

        /// <summary>
        /// The new address is set over one connection and made permanent over a second one made at
        /// that new address. Reaching the board there doubles as the validation step.
        /// </summary>
        private void ChangeMotionIP(string newIP)
        {
            string output = "Assigning IP to Motion Controller....";
            _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);

            _logger.Info("ChangeMotionIP: Connecting to motion controller");
            // Connects at whatever Motion_IP_Address is configured at this moment: the default
            // during an add or ChangeBoardIP, and the cluster address during a revert.
            ConnectToMotionControllerWithoutInitialization();

            _logger.Info($"ChangeMotionIP: Changing motion controller IP address from {InstrumentConfiguration.Motion_IP_Address} to {newIP}");
            _motionController.AssignIP(newIP);

            _logger.Info("ChangeMotionIP: Disconnecting from motion controller");
            // The board drops off its old address once AssignIP takes effect, so the session is
            // closed and, on hardware, a 5 s wait follows before reconnecting.
            _motionController.Disconnect(true);

            output = "OK" + Environment.NewLine;
            _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);

            if (!InstrumentConfiguration.Taldarix_EmulateMotionController)
            {
                Thread.Sleep(DELAY_AFTER_CHANGING_MOTION_IP);
            }
            //
            // Verify/validate new IP, and burn it in
            //
            string originalIP = InstrumentConfiguration.Motion_IP_Address;
            // Motion_IP_Address is pointed at newIP only for the reconnect and is put back on both
            // the success and the failure path. Later code therefore sees the same configured
            // address it had before this call.
            try
            {
                output = "Connecting to the Motion Controller to validate and save \nthe new IP, this can take up to 1 minute....";
                _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);
                InstrumentConfiguration.Motion_IP_Address = newIP; // The motion controller's new IP is put in the inifile for the connect to find it.

                _logger.Info($"ChangeMotionIP: Connecting to the Motion Controller with new IP address={newIP}");
                ConnectToMotionControllerWithoutInitialization();

                _logger.Info("ChangeMotionIP: Burning changed IP address");
                // BurnParameters is sent only after the reconnect at the new address succeeds. On
                // hardware a second 5 s wait and ResetController(false) follow before the
                // disconnect.
                _motionController.BurnParameters();

                if (!InstrumentConfiguration.Taldarix_EmulateMotionController)
                {
                    Thread.Sleep(DELAY_AFTER_CHANGING_MOTION_IP);
                }
                _motionController.ResetController(false);

                _logger.Info("ChangeMotionIP: Disconnecting from motion controller");
                _motionController.Disconnect(true);

                output = "OK" + Environment.NewLine;
                _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);
                InstrumentConfiguration.Motion_IP_Address = originalIP; // restore our connection info
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to connect to the motion controller after changing its IP in order to burn the change.", ex);
                InstrumentConfiguration.Motion_IP_Address = originalIP; // restore our connection info
                throw;
            }
        }

        /// <summary>
        /// Sends the new address, restarts the bit converter, waits 7 s on hardware, then checks
        /// the new address through Retryer with 3 attempts 5000 ms apart. Every failing step is
        /// logged and rethrown unchanged, so ChangeBoardIP, AddInstrument and RevertInstrument
        /// receive the original exception.
        /// </summary>
        private void ChangeRFIDIP(string newIP)
        {
            string output = "Assigning IP to RFID Controller....";
            _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);
            try
            {
                _rfidHTTPComm.ChangeIPAddress(newIP);
            }
            catch (System.Exception ex)
            {
                _logger.Error("Unable to connect to the RFID Bit Converter to change its IP Address.", ex);
                throw;
            }

            // AFTER THE COMMUNICATOR IS TOLD TO CHANGE THE IP IT WILL NEED TO BE REBOOTED
            try
            {
                // The restart must come after ChangeIPAddress and before the connection check,
                // because the check targets newIP.
                _rfidHTTPComm.RestartBitConverter();
            }
            catch (System.Exception ex)
            {
                _logger.Error("Unable to restart the RFID Bit Converter.", ex);
                throw;
            }

            output = "OK" + Environment.NewLine;
            _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);
            //
            // Verify/validate new IP
            //
            output = "Validating new IP address....";
            _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);

            _logger.Info("ChangeRFIDIP: Validating new IP address: " + newIP);
            if (!InstrumentConfiguration.Taldarix_EmulateRFIDComm)
            {
                Thread.Sleep(DELAY_AFTER_CHANGING_RFID_IP); // if we don't wait long enough, then there is a chance we cannot find the Bit converter IP address
            }

            try
            {
                Retryer.DoWithRetries("_rfidHTTPComm.CheckConnection", () => _rfidHTTPComm.CheckConnection(newIP), 3, 5000);
            }
            catch (System.Exception ex)
            {
                _logger.Error("Cannot connect to RFID Bit Converter board at new IP address at " + newIP + ".", ex);
                throw;
            }

            output = "OK" + Environment.NewLine;
            _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);
        }

        #endregion

        #region Manage instruments in the cluster list - Old Version

        /// <summary>
        /// Create cluster instrument configuration files and folders for the specified instrument
        /// </summary>
        /// <param name="instrumentName"></param>
        private void AddFoldersAndConfig(string instrumentName)
        {
            // Creates per-instrument folders under history (with an Archive subfolder), logs,
            // diagnostics and board settings. It also creates a method-failure folder inside the
            // instrument's own log folder. The config file is created last, after the folders
            // exist.
            _logger.Info("Creating cluster instrument config files and folders for instrument [" + instrumentName + "]");

            // Create history folders for the instrument
            string historyFolder = Path.Combine(Standards.Instance.SonoLab10HistoryDirectory, instrumentName);
            FileSystemHelpers.EnsureFolder(historyFolder, false, _logger);
            FileSystemHelpers.EnsureFolder(Path.Combine(historyFolder, "Archive"), false, _logger);


            // Create log folders for the instrument
            string logsFolder = Path.Combine(Standards.Instance.SonoLab10LogsDirectory, instrumentName);
            FileSystemHelpers.EnsureFolder(logsFolder, false, _logger);
            // Create log folder for Method Failures
            string failureFolderName = new DirectoryInfo(Standards.Instance.SonoLab10MethodFailureLogsDirectory).Name;
            string instrumentLogFolder = Path.Combine(Standards.Instance.SonoLab10LogsDirectory, instrumentName);
            instrumentLogFolder = Path.Combine(instrumentLogFolder, failureFolderName);
            FileSystemHelpers.EnsureFolder(instrumentLogFolder, false, _logger);


            // Create error folders for the instrument
            string errorFolder = Path.Combine(Standards.Instance.SonoLab10DiagnosticsDirectory, instrumentName);
            FileSystemHelpers.EnsureFolder(errorFolder, false, _logger);

            // Create board settings folders for the instrument 
            string boardSettingsFolder = Path.Combine(Standards.Instance.SonoLab10BoardSettingsDirectory, instrumentName);
            FileSystemHelpers.EnsureFolder(boardSettingsFolder, false, _logger);

            // Create the config file for the instrument after the folders are made.
            Standards.Instance.CreateSonolabConfigFile(instrumentName);            
        }

        /// <summary>
        /// Rename a the iniFileConfig file for a cluster instrument
        /// </summary>
        /// <param name="oldInstrumentName"></param>
        /// <param name="newInstrumentName"></param>
        private void RenameInstrumentConfig(string oldInstrumentName, string newInstrumentName)
        {
            // The config file lives at SonoLab10Directory\<name>.config. A missing file is skipped
            // without a message, and File.Move throws if a file with the new name already exists.
            _logger.Info($"Renaming cluster instrument config file from [{oldInstrumentName}] to [{newInstrumentName}]");            

            string originalIniFile = Standards.Instance.SonoLab10Directory + @"\" + oldInstrumentName + ".config";
            string newIniFile = Standards.Instance.SonoLab10Directory + @"\" + newInstrumentName + ".config";
            if (File.Exists(originalIniFile))
            {
                File.Move(originalIniFile, newIniFile);
            }
        }

        /// <summary>
        /// Rename the folder for a cluster instrument (if the folders don't exist, it will CREATE them)
        /// </summary>
        /// <param name="oldInstrumentName"></param>
        /// <param name="newInstrumentName"></param>
        private void RenameInstrumentFolders(string oldInstrumentName, string newInstrumentName)
        {
            // Renames the same set of folders that AddFoldersAndConfig creates, from the old
            // instrument name to the new one. CleanupInstrumentFilesAndFolders also uses it to
            // move an instrument's folders to a removed name.
            _logger.Info($"Renaming cluster instrument config files and folders from [{oldInstrumentName}] to [{newInstrumentName}]");
            //
            // Rename history folders for the instrument
            //
            string originalFolder = Path.Combine(Standards.Instance.SonoLab10HistoryDirectory, oldInstrumentName);
            string newFolder = Path.Combine(Standards.Instance.SonoLab10HistoryDirectory, newInstrumentName);
            FileSystemHelpers.RenameFolder(originalFolder, newFolder, _logger);

            //
            // Rename log folders for the instrument
            //
            originalFolder = Path.Combine(Standards.Instance.SonoLab10LogsDirectory, oldInstrumentName);
            newFolder = Path.Combine(Standards.Instance.SonoLab10LogsDirectory, newInstrumentName);
            FileSystemHelpers.RenameFolder(originalFolder, newFolder, _logger);

            // Rename failure log folder for the instrument
            string failureFolderName = new DirectoryInfo(Standards.Instance.SonoLab10MethodFailureLogsDirectory).Name;
            originalFolder = Path.Combine(Standards.Instance.SonoLab10LogsDirectory, oldInstrumentName);
            originalFolder = Path.Combine(originalFolder, failureFolderName);
            newFolder = Path.Combine(Standards.Instance.SonoLab10LogsDirectory, newInstrumentName);
            newFolder = Path.Combine(newFolder, failureFolderName);
            FileSystemHelpers.RenameFolder(originalFolder, newFolder, _logger);
            
            //
            // Rename error folders for the instrument
            //
            originalFolder = Path.Combine(Standards.Instance.SonoLab10DiagnosticsDirectory, oldInstrumentName);
            newFolder = Path.Combine(Standards.Instance.SonoLab10DiagnosticsDirectory, newInstrumentName);
            FileSystemHelpers.RenameFolder(originalFolder, newFolder, _logger);

            //
            // Rename Board Settings folders for the instrument
            //
            originalFolder = Path.Combine(Standards.Instance.SonoLab10BoardSettingsDirectory, oldInstrumentName);
            newFolder = Path.Combine(Standards.Instance.SonoLab10BoardSettingsDirectory, newInstrumentName);
            FileSystemHelpers.RenameFolder(originalFolder, newFolder, _logger);
        }

        /// <summary>
        /// Move the cluster instrument configuration and folders to the removed directory
        /// </summary>
        /// <param name="instrumentName"></param>
        private void CleanupInstrumentFilesAndFolders(string instrumentName)
        {
            //
            // Remove config file for the instrument
            //
            string originalFile = Standards.Instance.SonoLab10Directory + @"\" + instrumentName + ".config";
            // The config file is deleted outright, and a missing one only produces a warning, so
            // removing an instrument whose config is already gone still goes on to the folders.
            if (File.Exists(originalFile))
            {
                File.Delete(originalFile);
            }
            else
            {
                _logger.Warn("RemoveFiles: " + originalFile + " was not found.");
            }

            //
            // Rename folders for the instrument
            //
            string removedInstrumentName = string.Format("{0}_REMOVED_{1:MM_dd_yyyy-HH-mm-ss}", instrumentName, DateTime.Now);
            // Folders are not deleted but renamed to "<name>_REMOVED_" plus the current
            // month_day_year-hour-minute-second. This keeps the data and frees the original name
            // for a new instrument; two removals of the same name within one second would produce
            // the same target name.
            RenameInstrumentFolders(instrumentName, removedInstrumentName);
        }

        /// <summary>
        /// Add an instrument to the cluster whose acoustic, motion and RFID boards are currently
        /// on the default IP addresses.
        /// </summary>
        /// <param name="instrumentName"></param>
        public void AddInstrument(string instrumentName, InstrumentType instrumentType)
        {
            // The reserved lists must be current before the GetNewIP and GetNewAPIPort calls
            // below, so the new addresses skip defaults, local adapters and instruments already in
            // the cluster.
            UpdateReservedIPAddressAndAPIPorts();

            var foundInstrument = _clusterRepository.FindInstrument(instrumentName);
            if (foundInstrument != null)
            {
                throw new Exception("Instrument name " + instrumentName + " already exists in the cluster.");
            }

            // The new instrument starts with empty addresses and port; each is filled in only as
            // its board is moved, and the object reaches the repository only at the end.
            ClusterInstrument newInstrument = new ClusterInstrument(instrumentName, "", "", "", "", InstrumentType.INVALID);
            newInstrument.InstrumentType = instrumentType;

            string output = "Testing connection to new instrument....";
            _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);
            _logger.Info("Verifying that there is an instrument with the default acoustic controller IP address connected at " + InstrumentConfiguration.Acoustic_IP_Address);

            // All three boards are expected to be on their defaults, but only the acoustic board
            // is probed before any change starts.
            if (!PingInstrument(InstrumentConfiguration.Acoustic_IP_Address))
            {
                throw new SonoLabException("Cannot find a new connected instrument.");
            }
            output = "OK" + Environment.NewLine + Environment.NewLine;
            _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);
            
            //
            // Assign new IP for acoustic
            //
            int subnetStartingIP = STARTING_SUBNET;

            try
            {
                // Example with nothing reserved in range: acoustic gets .30 and the counter
                // becomes 31, motion gets .31 and it becomes 32, RFID gets .32, and the port is
                // 8101. If .31 were reserved, motion would get .32 and RFID .33.
                string newAcousticIP = GetNewIP(IP_FORMAT, ref subnetStartingIP);
                newInstrument.AcousticController_IP = newAcousticIP;
                output = "Assigning new IP Address " + newAcousticIP + " to Acoustic Controller" + Environment.NewLine;
                _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);
                ChangeAcousticIP(newAcousticIP);
                output = "Done" + Environment.NewLine + Environment.NewLine;
                _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);

                // The chosen address is not in the reserved list, so the counter is stepped past
                // it before the motion search; otherwise GetNewIP would return the same address
                // again.
                subnetStartingIP++;

            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Error changing default acoustic controller IP address to {0}{1}", IP_FORMAT, subnetStartingIP), ex);
                throw;
            }

            //
            // Assign new IP for motion controller
            //
            try
            {
                string newMotionIP = GetNewIP(IP_FORMAT, ref subnetStartingIP);
                newInstrument.MotionController_IP = newMotionIP;
                output = "Assigning new IP Address " + newMotionIP + " to Motion Controller" + Environment.NewLine;
                _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);
                ChangeMotionIP(newMotionIP);

                subnetStartingIP++;

                output = "Done" + Environment.NewLine + Environment.NewLine;
                _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Error changing default motion controller IP address to {0}{1}", IP_FORMAT, subnetStartingIP), ex);
                throw;
            }
            
            //
            // Assign new IP for RFID controller
            //
            try
            {
                string RFIDIP = GetNewIP(IP_FORMAT, ref subnetStartingIP);
                newInstrument.RFIDController_IP = RFIDIP;
                output = "Assigning new IP Address " + RFIDIP + " to RFID Controller" + Environment.NewLine;
                _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);

                ChangeRFIDIP(RFIDIP);
                output = "Done" + Environment.NewLine + Environment.NewLine;
                _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Error changing default RFID controller IP address to {0}{1}", IP_FORMAT, subnetStartingIP), ex);
                throw;
            }

            //
            // Assign new API port
            //
            int newAPIPort = GetNewAPIPort();
            // The port is only recorded on the instrument object. Nothing is sent to a board or an
            // API server in this block.
            try
            {
                newInstrument.API_Port = newAPIPort.ToString();
                output = string.Format("Assigning new Port {0} to API Server....", newAPIPort);
                _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);

                output = "OK" + Environment.NewLine + "Done" + Environment.NewLine;
                _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Error changing default APIport to {0}", newAPIPort), ex);
                throw;
            }
            
            _logger.Info(output);
            
            // The repository is updated only after all three boards have been changed, so an
            // exception in any earlier step leaves the instrument unregistered and without
            // folders.
            _clusterRepository.AddInstrument(newInstrument);

            //
            // Create instrument folders
            //
            AddFoldersAndConfig(instrumentName);

            //
            // Show a modal warning for a few seconds to let the user know that the Ebox is about to reboot, and they will need to wait until it is back online
            //
            StaticDialogBoxManager.ShowTimedMessage("RESTARTING THE EBOX", 10);
        }

        /// <summary>
        /// Add an instrument to the cluster whose acoustic, motion and RFID boards are currently  
        /// on their discovered IP addresses and API port.
        /// </summary>
        /// <param name="clusterInstrument"></param>
        public void AddDiscoveredInstrument(ClusterInstrument clusterInstrument)
        {
            
            // Keeps the board addresses found by FindClusterInstruments and assigns only a new API
            // port. The reserved lists are rebuilt so the port skips those already in use. The
            // caller's object is changed in place and stored, and its Name must not already exist
            // in the cluster.
            UpdateReservedIPAddressAndAPIPorts();

            string instrumentName = clusterInstrument.Name;
            var foundInstrument = _clusterRepository.FindInstrument(instrumentName);
            if (foundInstrument != null)
            {
                throw new Exception("Instrument name " + clusterInstrument.Name + " already exists in the cluster.");
            }

            // Assign new API port
            int newAPIPort = GetNewAPIPort();
            clusterInstrument.API_Port = newAPIPort.ToString();

            _logger.Info($"Adding discovered instrument to cluster: Name={instrumentName}\tAcoustic IP={clusterInstrument.AcousticController_IP}\tMotion IP={clusterInstrument.MotionController_IP}\tRFID IP={clusterInstrument.RFIDController_IP}\tAPI Port={clusterInstrument.API_Port}");

            _clusterRepository.AddInstrument(clusterInstrument);

            //
            // Create instrument folders
            //
            AddFoldersAndConfig(instrumentName);
        }

        /// <summary>
        /// Remove an instrument from the cluster database and revert it's
        /// boards to their default IP addresses.
        /// </summary>
        /// <param name="instrumentName"></param>
        public void RemoveInstrument(string instrumentName)
        {
            // The revert runs first, so if the boards cannot be reached its exception stops the
            // removal before the repository entry, config file and folders are touched.
            _logger.Info("Removing instrument [" + instrumentName + "] from the cluster");
            //
            // Revert this instrument to cause the assigned IP addresses to be changed
            // back to the default addresses.
            //
            RevertInstrument(instrumentName);

            //
            // Remove instrument from the cluster
            //
            _clusterRepository.DeleteInstrument(instrumentName);

            //
            // Remove instrument folders
            //
            CleanupInstrumentFilesAndFolders(instrumentName);

        }

        /// <summary>
        /// This will revert all boards in a cluster instrument to the known default
        /// IP addresses.
        /// </summary>
        /// <param name="instrumentName"></param>
        public void RevertInstrument(string instrumentName)
        {
            // The lookup throws for an unknown name before any board or configuration is touched.
            ClusterInstrument clusterInstrument = _clusterRepository.FindInstrument(instrumentName);

            if (clusterInstrument == null)
            {
                throw new Exception($"Cannot Revert Instrument name {instrumentName}.\n\nInstrument name {instrumentName} cannot be found in the cluster.");
            }

            RevertInstrument(clusterInstrument);
        }

        /// <summary>
        /// This will revert all boards in a cluster instrument to the known default
        /// IP addresses.
        /// </summary>
        /// <param name="clusterInstrument"></param>
        public void RevertInstrument(ClusterInstrument clusterInstrument)
        {
            _logger.Info($"Reverting instrument IP addresses (name: {clusterInstrument.Name}, acoustic: {clusterInstrument.AcousticController_IP}, motion: {clusterInstrument.MotionController_IP}, RFID: {clusterInstrument.RFIDController_IP}) to default addresses");
            // In emulation the list is reset to just this instrument's acoustic address. The first
            // probe below then finds it, and the probe of the default address fails unless the two
            // addresses are equal.
            if (InstrumentConfiguration.Taldarix_EmulateAcousticController)
            {
                // Add the instrument to the list of subnets - when emulation is ON
                _foundSubnetsForEmulation.Clear();
                _foundSubnetsForEmulation.Add(clusterInstrument.AcousticController_IP);
            }

            //
            // Test connection and determine whether or not the instrument we need
            // to revert is currently connected to this computer.
            //
            string output = "Testing connection to instrument....";
            _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);

            _logger.Info("Testing connection to acoustic controller at " + clusterInstrument.AcousticController_IP);
            // foundInEmulation is default true and in this case we want to revert an emulated cluster instrument - we need true to continute with the reverting process.
            if (!PingInstrument(clusterInstrument.AcousticController_IP) )  
            {
                throw new SonoLabException("Cannot find a new connected instrument.");
            }
            
            _logger.Info("Verifying that there is not an instrument with the default acoustic controller IP address already connected at " + InstrumentConfiguration.Acoustic_IP_Address);
            // The revert needs the default acoustic address to be free, since the boards are about
            // to be moved onto it.
            if (PingInstrument(InstrumentConfiguration.Acoustic_IP_Address))
            {
                throw new SonoLabException("Cannot revert instrument to default IP addresses, when another instrument with the default IPs is already connected.");
            }

            output = "OK" + Environment.NewLine + Environment.NewLine;
            _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);
            
            //
            // Save current IP settings
            //
            string originalAcousticIP = InstrumentConfiguration.Acoustic_IP_Address;
            string originalMotionIP = InstrumentConfiguration.Motion_IP_Address;
            string originalRFIDIP = InstrumentConfiguration.RFID_IP_Address;

            //
            // Change IP settings for connections
            // (note: so we can connect to the instrument at the cluster IP
            //        address in order to change back to its default IP addresses)
            //
            InstrumentConfiguration.Acoustic_IP_Address = clusterInstrument.AcousticController_IP;
            // The default addresses saved above are the targets of the revert, while the
            // configuration now points at the cluster addresses so the Change*IP methods connect
            // to the boards where they are. Every exit from here on, including each catch, calls
            // RestoreDefaultIPs.
            InstrumentConfiguration.Motion_IP_Address = clusterInstrument.MotionController_IP;
            InstrumentConfiguration.RFID_IP_Address = clusterInstrument.RFIDController_IP;
            
            // Revert Acoustic IP
            try
            {

                output = "Assigning default IP Address " + originalAcousticIP + " to Acoustic Controller" + Environment.NewLine;
                _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);
                // Example: for boards at .30/.31/.32, ChangeAcousticIP connects with the
                // configured address now set to .30 and moves the board to the saved default
                // acoustic address.
                ChangeAcousticIP(originalAcousticIP);
                output = "Done" + Environment.NewLine + Environment.NewLine;
                _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);
            }
            catch (Exception ex)
            {
                RestoreDefaultIPs(originalAcousticIP, originalMotionIP, originalRFIDIP);
                _logger.Error("Error reverting acoustic controller IP to default " + originalAcousticIP, ex);
                throw;
            }

            // Revert Motion IP
            try
            {
                output = "Assigning default IP Address " + originalMotionIP + " to Motion Controller" + Environment.NewLine;
                _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);
                // ChangeMotionIP saves and restores Motion_IP_Address itself; the value it
                // restores is the cluster address set above, which RestoreDefaultIPs then
                // replaces.
                ChangeMotionIP(originalMotionIP);
                output = "Done" + Environment.NewLine + Environment.NewLine;
                _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);
            }
            catch (Exception ex)
            {
                RestoreDefaultIPs(originalAcousticIP, originalMotionIP, originalRFIDIP);
                _logger.Error("Error reverting motion controller IP to default " + originalMotionIP, ex);
                throw;
            }
            
            // Revert RFID controllers IP
            try
            {
                output = "Assigning default IP Address " + originalRFIDIP + " to RFID Controller" + Environment.NewLine;
                _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);
                ChangeRFIDIP(originalRFIDIP);
                output = "Done" + Environment.NewLine + Environment.NewLine;
                _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);
            }
            catch (System.Exception ex)
            {
                RestoreDefaultIPs(originalAcousticIP, originalMotionIP, originalRFIDIP);
                _logger.Error("Error reverting RFID controller IP to default " + originalRFIDIP, ex);
                throw;
            }
            
            // On success the configuration is also put back, so later connections again target the
            // default addresses.
            RestoreDefaultIPs(originalAcousticIP, originalMotionIP, originalRFIDIP);

            StaticDialogBoxManager.ShowTimedMessage("RESTARTING THE EBOX", 10);

            // The reverted boards now use the default addresses that an instrument being added is
            // expected to use, so this instrument has to be unplugged before anything else is
            // added or reverted.
            StaticDialogBoxManager.ShowMessage("Please unplug the instrument from the cluster before continuing to use any other instrument in the cluster", "Unplug Instrument", MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// Writes the three static connection addresses in one place so every exit path of
        /// RevertInstrument leaves the configuration the same way.
        /// </summary>
        private static void RestoreDefaultIPs(string defaultAcousticIP, string defaultMotionIP, string defaultRFIDIP)
        {
            InstrumentConfiguration.Acoustic_IP_Address = defaultAcousticIP;
            InstrumentConfiguration.Motion_IP_Address = defaultMotionIP;
            InstrumentConfiguration.RFID_IP_Address = defaultRFIDIP;
        }

        /// <summary>
        /// Rename an instrument in the cluster database and its corresponding folders
        /// </summary>
        /// <param name="oldInstrumentName"></param>
        /// <param name="newInstrumentName"></param>
        public void RenameInstrument(string oldInstrumentName, string newInstrumentName)
        {
            // The repository is renamed first; if that throws, no folder or config file has been
            // renamed.
            _clusterRepository.RenameInstrument(oldInstrumentName, newInstrumentName);
            RenameInstrumentFolders(oldInstrumentName, newInstrumentName);
            RenameInstrumentConfig(oldInstrumentName, newInstrumentName);
        }

        /// <summary>
        /// Turn instrument light on and off 5 times to identify it to the user
        /// </summary>
        /// <param name="acousticIP"></param>
        public void IdentifyInstrument(string acousticIP)
        {
            // Connects at the given address, switches the instrument light starting with on and
            // flips it every 500 ms, then disconnects. On any failure it disconnects and rethrows,
            // so the caller sees the error.
            try
            {
                _acoustic230Controller.ConnectToController(true, acousticIP);
                _logger.Info("Turning the instrument light at IP " + acousticIP + " on and off five times to identify the partiular instrument");
                bool ToggleLight = true;
                for (int i = 0; i <= 10; i++) {
                    _acoustic230Controller.SetLightControl(ToggleLight);
                    Thread.Sleep(500);
                    ToggleLight = !ToggleLight;
                }
                _acoustic230Controller.Disconnect(true);
            }
            catch (Exception ex)
            {
                _logger.Info("Cound not find an acoustic controller at IP " + acousticIP + ".  " + ex.Message);
                _acoustic230Controller.Disconnect(true);
                throw;
            }
        }

        /// <summary>
        /// Cancel scan for instruments by setting the _cancelScanForInstruments flag to true.
        /// The flag will be checked by FindClusterInstruments within the scanning loop 
        /// before looking for a new instrument on a different IP address.
        /// 
        /// Note: When a flag is gotten from page or another class, it is stored locally in the this 
        /// service class because of the fact that services are singletons. This is done to manage SonoLab code 
        /// standards.
        /// </summary>
        public void CancelFindInstruments()
        {
            // Only sets the flag. The running scan notices it before its next address, and the
            // next FindClusterInstruments call clears it again.
            _cancelScanForInstruments = true;
        }

        /// <summary>
        /// Returns an empty string when the controller cannot be reached; the failure is logged at
        /// Info level and not thrown, so a discovered instrument can carry an empty serial number.
        /// </summary>
        private string GetInstrumentSN(string ipAddress)
        {
            string SN = string.Empty;
            try
            {
                _acoustic230Controller.ConnectToController(true, ipAddress, true);
                SN = _acoustic230Controller.GetInstrumentSerialNumber();
                _acoustic230Controller.Disconnect(true);
            }
            catch (Exception ex)
            {
                _logger.Info("Cound not find an acoustic controller at IP " + ipAddress + ".  " + ex.Message);
                _acoustic230Controller.Disconnect(true);
            }
            return SN;
        }

        /// <summary>
        /// Scan all scan IP addresses (from 192.168.0.30 to 192.168.0.50) to find cluster
        /// instruments.
        /// </summary>
        /// <returns></returns>
        public List<ClusterInstrument> FindClusterInstruments()
        {
            //
            // Set-up for emulation mode ebox - NEEDS TO HAPPEN PRIOR TO TESTING FOR INSTRUMENTS.
            //
            if (InstrumentConfiguration.Taldarix_EmulateAcousticController)
            {
                // The emulation list must be filled before the first probe. With nothing reserved
                // the scan visits 30, 33, 36, 39, 42, 45 and 48, so the emulated acoustic
                // controller is found at .42 and .48.
                _foundSubnetsForEmulation.Clear();
                _foundSubnetsForEmulation.Add("192.168.0.42");
                _foundSubnetsForEmulation.Add("192.168.0.48");
            }

            // list that will get returned with the populated found cluster instruments
            List<ClusterInstrument> clusterInstruments = new List<ClusterInstrument>();

            //
            // Initialize logic to check each IP address
            //
            _cancelScanForInstruments = false;
            // Rebuilding the reserved lists makes GetNewIP skip local adapters and boards already
            // in the cluster, so registered instruments are not reported again.
            UpdateReservedIPAddressAndAPIPorts();

            int subnetStartingIP = STARTING_SUBNET;
            // The loop ends once the counter passes 50 after a step of 3: with nothing reserved it
            // probes up to .48 and stops at 51. An address above 50 picked by GetNewIP is still
            // probed in that pass.
            do
            {
                if (_cancelScanForInstruments)
                {
                    break;  // no need to do this if we are cancelling
                }

                // GetNewIP may move the counter forward, and the motion and RFID offsets are taken
                // from the moved counter. Example: with .30 reserved it probes .31, expects motion
                // at .32 and RFID at .33, and the next pass starts at 34.
                string newAcousticIP = GetNewIP(IP_FORMAT, ref subnetStartingIP);
                
                _logger.Info($"Scanning for an acoustic controller at IP {newAcousticIP}");
                string output = $"Testing connection to Acoustic Controller at {newAcousticIP}....";
                _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);

                if (PingInstrument(newAcousticIP))
                {
                    // found acoustic controller
                    output = "Found!" + Environment.NewLine +
                             "...Testing connection to Motion Controller..." + Environment.NewLine;
                    _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);

                    // We are expecting the motion controller to be +1 instead of +3 because the motion controller never has its IP changed (in the entire life of the new Ebox 3.0)
                    string motionIP = string.Format("{0}{1}", IP_FORMAT, (subnetStartingIP + 1));
                    // A missing motion or RFID board does not drop the instrument; the address is
                    // replaced by NA in the result.
                    motionIP = CheckMotionConnection(motionIP);

                    output = "...Testing connection to RFID Controller..." + Environment.NewLine;
                    _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);

                    // We are expecting the rfid controllers to be +2 from the starting when we click the button to find controllers
                    string rfidIP = string.Format("{0}{1}", IP_FORMAT, (subnetStartingIP + 2));
                    rfidIP = CheckRFIDConnection(rfidIP);

                    // Name "NA", an INVALID type and an empty port mark a discovered instrument
                    // that is not registered yet; AddDiscoveredInstrument later assigns its port.
                    ClusterInstrument clusterInstrument = new ClusterInstrument("NA", newAcousticIP, motionIP, rfidIP, "", InstrumentType.INVALID);
                    clusterInstrument.InstrumentSN = GetInstrumentSN(newAcousticIP);
                    clusterInstruments.Add(clusterInstrument);
                }
                else
                {
                    // Nothing answered at this acoustic address, so the progress line ends with NA
                    // and the scan moves three host numbers on.
                    output = NA + Environment.NewLine;
                    _eventAggregator.GetEvent<ClusterInstrumentMessageChanged>().Publish(output);
                }

                // continuing to iterate over the IPs from 30 to 50 -> jumping 3
                subnetStartingIP += 3;

            } while (subnetStartingIP <= ENDING_SUBNET);

            return clusterInstruments;
        }

        /// <summary>
        /// Points Motion_IP_Address at motionIP only for the connection attempt and restores it in
        /// the finally block, even when the connection throws. Any exception counts as not found.
        /// Returns the address or NA. With ping true only two attempts are made; otherwise up to
        /// 15, so an absent controller can hold up a scan for a long time.
        /// </summary>
        private string CheckMotionConnection(string motionIP, bool foundInEmulation = true, bool ping = false)
        {
            if (InstrumentConfiguration.Taldarix_EmulateMotionController)
                return foundInEmulation ? motionIP : NA;
            
            _logger.Info("Testing connection to motion controller at " + motionIP);
            bool foundInstrument;
            string orgMotionIP = InstrumentConfiguration.Motion_IP_Address;
            InstrumentConfiguration.Motion_IP_Address = motionIP;
            try
            {
                try
                {
                    // If something is out of whack here, it takes 60 seconds to not find a motion controller.
                    ConnectToMotionControllerWithoutInitialization(connectingForPing: ping);
                    foundInstrument = _motionController.Connected;
                    _motionController.Disconnect(true);
                    
                }
                catch (Exception)
                {
                    foundInstrument = false;
                }
            }
            finally
            {
                InstrumentConfiguration.Motion_IP_Address = orgMotionIP;
            }

            string foundStr = foundInstrument ? "found" : "not found";
            _logger.Info("Motion Controller " + foundStr + " at " + motionIP);
            return foundInstrument ? motionIP : NA;
        }

        private string CheckRFIDConnection(string rfidIP, bool foundInEmulation = true)
        {
            if (InstrumentConfiguration.Taldarix_EmulateMotionController)
                return foundInEmulation ? rfidIP : NA;

            try
            {
                _logger.Info("Testing connection to RFID Bit converter at " + rfidIP);
                // Success is judged only by CheckConnection returning without an exception; any
                // exception makes the method return NA.
                _rfidHTTPComm.CheckConnection(rfidIP);
                _logger.Info("RFID Bit converter found at " + rfidIP);
                return (rfidIP);
            }
            catch (Exception ex)
            {
                _logger.Info("Cound not find an RFID Bit converter at IP " + rfidIP + ".  " + ex.Message);
                return (NA);
            }
        }

        #endregion

        /// <summary>
        /// Send an API command to all instruments in a cluster to notify them that the schedule has changed.
        /// </summary>
        public void NotifyClusterScheduleChange()
        {
            // Create an APIClient to cycle through checking each instrument in the cluster
            CommandsObject commandsObject = new CommandsObject();
            // One API client is reused for every instrument: the address comes from
            // DiscoverRemoteAPI_IPAddress once and only the port changes per instrument.
            // RetryLevel.None makes an instance that is not running fail on its first request
            // instead of holding up the loop.
            commandsObject.IPAddress = _remoteApi.DiscoverRemoteAPI_IPAddress();
            commandsObject.RetryLevel = RetryLevel.None;

            var instrumentNames = _clusterRepository.ClusterInstruments.Select(instr => instr.Name);

            foreach (string instrumentName in instrumentNames)
            {
                // A name that cannot be found again throws and stops notification of the
                // instruments still left in the list.
                var clusterInstrument = _clusterRepository.FindInstrument(instrumentName);

                if (clusterInstrument == null)
                {
                    throw new Exception("Instrument name " + instrumentName + " cannot be found in the cluster.");
                }

                // Create connection to instrument at API port
                commandsObject.Port = (ushort)Convert.ToSingle(clusterInstrument.API_Port);
                Reply checkIfInstrumentExists = commandsObject.BasicRequest(RequestType.Connect);
                // An instance counts as reachable only when the reply exists, RequestResult is
                // true and StatusCode is Ok; other instruments are skipped without a message.
                bool foundInstrument = (checkIfInstrumentExists != null && checkIfInstrumentExists.RequestResult == true && checkIfInstrumentExists.StatusCode == StatusCode.Ok);

                if (foundInstrument)
                {
                    commandsObject.Execute(string.Format("{0}", ExecuteCommand.ScheduleUpdateNotification), null);
                    commandsObject.BasicRequest(RequestType.Disconnect);
                }
            }
        }

        /// <summary>
        /// Same loop as NotifyClusterScheduleChange, but it sends ToggleHandheldCapture with
        /// isCaptured as its text form, "True" or "False", and writes each instrument's elapsed
        /// time to Trace.
        /// </summary>
        public void NotifyHandheldCaptureChange(bool isCaptured)
        {
            // Create an APIClient to cycle through checking each instrument in the cluster
            CommandsObject commandsObject = new CommandsObject();
            commandsObject.IPAddress = _remoteApi.DiscoverRemoteAPI_IPAddress();
            commandsObject.RetryLevel = RetryLevel.None;
            var instrumentNames = _clusterRepository.ClusterInstruments.Select(instr => instr.Name);

            foreach (string instrumentName in instrumentNames)
            {
                DateTime startTime = DateTime.Now;
                ClusterInstrument clusterInstrument = _clusterRepository.FindInstrument(instrumentName);
                if (clusterInstrument == null)
                    throw new Exception("Instrument name " + instrumentName + " cannot be found in the cluster.");

                // Create connection to instrument at API port
                commandsObject.Port = (ushort)Convert.ToSingle(clusterInstrument.API_Port);
                Reply checkIfInstrumentExists = commandsObject.BasicRequest(RequestType.Connect);
                bool foundInstrument = (checkIfInstrumentExists != null && checkIfInstrumentExists.RequestResult == true && checkIfInstrumentExists.StatusCode == StatusCode.Ok);

                if (foundInstrument)
                {
                    commandsObject.Execute(string.Format("{0}", ExecuteCommand.ToggleHandheldCapture), isCaptured.ToString());
                    commandsObject.BasicRequest(RequestType.Disconnect);
                }
                System.Diagnostics.Trace.WriteLine(string.Format("Updating {0} took {1} milliseconds", instrumentName, DateTime.Now.Subtract(startTime).TotalMilliseconds));
            }
        }

        /// <summary>
        /// Check if an instrument is connected on this ebox at it's API IP address
        /// </summary>
        /// <param name="instrumentName"></param>
        /// <returns></returns>
        public bool IsInstrumentConnected(string instrumentName)
        {
            // An unknown name throws before any connection attempt.
            ClusterInstrument clusterInstrument = _clusterRepository.FindInstrument(instrumentName);
            if (clusterInstrument == null)
            {
                throw new Exception("Instrument name " + instrumentName + " cannot be found in the cluster.");
            }

            //If we are in emulation - the client needs to detect if sonolab is running differently than if we have a simple ebox.
            if (InstrumentConfiguration.User_EmulationMode)
            {
                // In emulation a running process for the instrument stands in for an API reply.
                var process = FindClusterInstrumentInstance(instrumentName, out bool isManField);
                return process != null;
            }

            // Create connection to instrument at API port
            var commandsObject = new CommandsObject();
            commandsObject.IPAddress = _remoteApi.DiscoverRemoteAPI_IPAddress();
            commandsObject.Port = (ushort)Convert.ToSingle(clusterInstrument.API_Port);
            commandsObject.RetryLevel = RetryLevel.None;
            // Uses the same three-part test as the notify methods, with a fresh client set to the
            // instrument's API port and no retries.
            Reply checkIfInstrumentExists = commandsObject.BasicRequest(RequestType.Connect);
            bool foundInstrument = (checkIfInstrumentExists != null 
                                    && checkIfInstrumentExists.RequestResult == true
                                    && checkIfInstrumentExists.StatusCode == StatusCode.Ok);

            // Disconnect is sent only after a successful connect, so the check leaves no API
            // session open.
            if (foundInstrument)
            {
                commandsObject.BasicRequest(RequestType.Disconnect);
            }
            return foundInstrument;
        }

        /// <summary>
        ///  Checks if any other instance of SonoLab is running, if so, switches to that process
        /// </summary>
        /// <param name="instrumentName"></param>
        public void RunSonoLab(string instrumentName, bool ManFieldMode = false)
        {
            // No running instance starts a new one. A request for ManField while a regular
            // instance runs, or the reverse, shows a message and starts nothing. A matching
            // instance that answers the API is brought to the front, and one that does not answer
            // gets a "not responding" message.
            var process = FindClusterInstrumentInstance(instrumentName, out bool isManField);
            if (process == null)
            {
                _logger.Info($"Starting new instance of SonoLab for {instrumentName}");
                StartNewInstance(instrumentName, ManFieldMode);
            }
            else if (ManFieldMode && !isManField)
                //Manfield modes are incompatible, we can open it only if there isn't an instance of non-standalone manfield opened and viceversa
                StaticDialogBoxManager.ShowMessage("An instance of SonoLab is already running for this instrument.\n\nClose it to launch ManField", "Cannot Start ManField", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            else if (!ManFieldMode & isManField)
                StaticDialogBoxManager.ShowMessage("An instance of Standalone ManField is already running for this instrument.\n\nClose it to launch SonoLab", "Cannot Start SonoLab", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            else if (IsInstrumentConnected(instrumentName))
            {
                // Only this branch needs process, which is known to be non-null here because the
                // first test ruled out null.
                _logger.Info($"Found instance of SonoLab for {instrumentName}, switching over to it. Process name: {process.ProcessName} Process id: {process.Id}");
                
                SystemHelpers.SwitchToProcess(process); 
            }
            
            else
            {
                string message = $"SonoLab is running for this instrument, but it is not responding" + Environment.NewLine +
                                 Environment.NewLine + ".Please close the instance of SonoLab for the " + instrumentName + " instrument and restart it from Cluster Manager.";
            
                _logger.Error(message);
                StaticDialogBoxManager.ShowMessage(message, "SonoLab is not responding", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

        }
            
        /// <summary>
        /// Launch SonoLab with the specified instance - if the user is logged in, include the user name
        /// </summary>
        /// <param name="instrumentName"></param>
        private void StartNewInstance(string instrumentName, bool ManFieldMode)
        {
            // Looks the instrument up again and shows a message instead of throwing when it is
            // missing.
            ClusterInstrument clusterInstrument = _clusterRepository.FindInstrument(instrumentName);
            if (clusterInstrument == null)
            {
                StaticDialogBoxManager.ShowMessage("Instrument " + instrumentName + " was not found in the cluster database", "Instrument not found", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            
            string clusterArguments = "\"" + CLUSTER_INSTRUMENT_ARG + instrumentName + "\"";   // quoted: an instrument or user name may hold spaces
            User user = _currentUserManager.CurrentUser;
            // Example: instrument "Lab 1" with user "Operator" in ManField and emulation mode
            // gives "INSTRUMENT:Lab 1" "USER:Operator" MANFIELD EMULATE.
            if (user != null && user.Username != DEFAULT_BUILTIN_USERNAME)
            {
                clusterArguments += " \"" + CLUSTER_USER_ARG + user.Username + "\"";
            }
            
            if (ManFieldMode)
            {
                clusterArguments += " " + MANFIELD_ARG;
            }

            if (InstrumentConfiguration.User_EmulationMode)
            {
                clusterArguments += " " + EMULATION_ARG;
            }

            // The executable is chosen by instrument type: LE220P uses the 10_0 path and R230 the
            // 10_1 path. Any other clusterable type gets "Unknown", which fails the Exists check
            // and leads to the exe-not-found message.
            if (clusterInstrument.InstrumentType.CanBeClustered())
            {
                string SonoLab_ExePath;
                if (clusterInstrument.InstrumentType == InstrumentType.LE220P)
                    SonoLab_ExePath = InstrumentConfiguration.Taldarix_SonoLab10_0_ExePath;
                else if (clusterInstrument.InstrumentType == InstrumentType.R230)
                    SonoLab_ExePath = InstrumentConfiguration.Taldarix_SonoLab10_1_ExePath;
                else 
                    SonoLab_ExePath = "Unknown";


                FileInfo exeLocation = new FileInfo(SonoLab_ExePath);
                if (exeLocation.Exists)
                {
                    ProcessStartInfo process = new ProcessStartInfo(exeLocation.FullName);
                    process.Arguments = clusterArguments;
                    // UseShellExecute false starts the executable directly with these arguments.
                    // The working directory is set to the executable's folder so relative paths
                    // resolve there.
                    process.UseShellExecute = false;
                    process.WorkingDirectory = exeLocation.DirectoryName;
            
                    Process p =  Process.Start(process);
                    _logger.Info($"Starting a new instance of SonoLab, Arguments = {clusterArguments}, exe location {exeLocation.DirectoryName}. Process name: {p.ProcessName} Process id: {p.Id}");
                }
                else
                {
                    string message = "Cannot locate SonoLab executable " + exeLocation.FullName;
                    _logger.Error(message);
                    StaticDialogBoxManager.ShowMessage(message, "SonoLab exe not found", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            else
            {
                string message = $"Instrument type {clusterInstrument.InstrumentType} cannot be run from a cluster.";
                _logger.Error(message);
                StaticDialogBoxManager.ShowMessage(message, "Bad instrument type", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// WMI supplies the command line of every process, and a join on process id keeps only
        /// processes whose names start with "SonoLab_10". A plain Contains narrows the set, then
        /// the regex checks that the name ends where the argument ends. It returns the first match,
        /// or null with isManField false when there is none.
        /// </summary>
        private Process FindClusterInstrumentInstance(string instrumentName, out bool isManField)
        {
            isManField = false;
            //Find all SonoLab_10* processes and their Command Line arguments
            var query = "SELECT ProcessId, CommandLine FROM Win32_Process";
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
            using (ManagementObjectCollection objects = searcher.Get())
            {
                var processObjects = Process.GetProcesses()
                    .Where(prcs => prcs.ProcessName.StartsWith("SonoLab_10"));

                var processAndArgsPairs = processObjects.Join(
                    objects.Cast<ManagementObject>(),
                    p => p.Id,
                    mo => (int)(uint)mo["ProcessId"],
                    (p, mo) => new { Process = p, CommandLine = (string)mo["CommandLine"] });


                var argSearchPattern = CLUSTER_INSTRUMENT_ARG + instrumentName;
                var matchingProcesses = processAndArgsPairs
                    .Where(item => item.CommandLine.Contains(argSearchPattern));


                // Regex.Escape makes the instrument name match literally. The name must be
                // followed by whitespace, a quote (as StartNewInstance writes it) or the end of
                // the line. For example, "INSTRUMENT:Lab1" passes the Contains check inside
                // "INSTRUMENT:Lab10" but fails here because the next character is '0'.
                var regex = new Regex("(" + CLUSTER_INSTRUMENT_ARG + Regex.Escape(instrumentName) + ")(\\s|\"|$)");
                foreach (var processAndCmdLine in matchingProcesses)
                {
                    Trace.WriteLine(processAndCmdLine.CommandLine);
                    //Ensure it surrounded by spaces or quotes or at the end of the string
                    if (regex.IsMatch(processAndCmdLine.CommandLine))
                    {
                        // isManField is true when the MANFIELD token appears anywhere in the
                        // matched command line.
                        isManField = processAndCmdLine.CommandLine.Contains(MANFIELD_ARG);
                        _logger.Info($"Found running SonoLab instance Process ID={processAndCmdLine.Process}, Command line={processAndCmdLine.CommandLine}");
                        return processAndCmdLine.Process;
                    }
                }
                _logger.Info($"There is no instance of SonoLab running for instrument={instrumentName}");
                return null;
            }
        }

        /// <summary>
        /// True only when FindSonoLabInstances reports more than one instance.
        /// </summary>
        public bool IsSonoLabRunning
        {
            get => SystemHelpers.FindSonoLabInstances().Count > 1;
        }
    }
}
