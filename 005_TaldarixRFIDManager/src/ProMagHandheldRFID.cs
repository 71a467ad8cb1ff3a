using Taldarix.Common;
using Taldarix.Common.Database;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Taldarix.RFIDManager.Handheld;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Taldarix.RFIDManager
{

    public class ProMagHandheldRFID : IHandheldRFID
    {
        private const int NUM_TIMES_TO_BEEP = 3;
        private static readonly int MAX_WAIT_FOR_HANDHELD_REPLY = 10000; // Millseconds (not anything to do with seconds)
        private static int MIN_MS_BETWEEN_DISCOVERY_ATTEMPTS = 10000; // IN MILLISECONDS
        private static readonly string NOT_CONNECTED = "Not Connected";
        private static readonly string NOT_RESPONDING = "Not Responding";
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        private Taldarix.Common.ThreadsafePort _serialPort;
        private StringWriteThroughCache _lastPortUsedCache;
        private IEventAggregator _eventAggregator;
        private static bool IS_INITIALIZING = true;
        private static bool DONE_INITIALIZING = false;
        private static bool _discoveryInProgress = false;
        private bool _powerUpSoundEnabled = true;
        private bool _connected = false;
        private bool _lastCommandSucceeded = false;
        private Stopwatch _forceDelayBetweenDiscoveryAttempts = new Stopwatch();
        private List<HandheldPortTestInfo> _portTestInfo = new List<HandheldPortTestInfo>();

        /// <summary>
        /// Lock held while checking and claiming the discovery process, so that
        /// tasks calling DiscoverHandheldRFID() wait until the prior task(s) are done.
        /// </summary>
        private object _lockDuringDiscovery = new object();


        public string FirmwareVersion { get; private set; } = "Unknown";
        public string CurrentTagID { get; private set; } = "UID";
        public IRFIDTag CurrentTag { get; private set; } = null;
        public bool AutoPollingEnabled { get; private set; } = false;


        public ProMagHandheldRFID(IKeyValueRepository keyValueRepository, IEventAggregator eventAggregator)
        {
            _lastPortUsedCache = new StringWriteThroughCache(keyValueRepository, DatabaseKey.HandheldRFID_SerialPort);
            _eventAggregator = eventAggregator;
        }


        /// <summary>
        /// Determines which ports to test for handheld presence when a power-up 
        /// or recovery event requires a handheld search...but limited to the 
        /// ports currently present on the system.
        /// 
        /// The problem:  Queries to different ports attempting to discover the
        /// handheld could cause odd disturbances to other devices.  The DLP-2232PB's
        /// Port A communicates with either the Ethernet module (Muirfield firmware before
        /// v.1.09.10) or the Pump/Tray boards communicate (all versions).  We want to time
        /// the search to minimize the risk of interfering with those devices.
        /// 
        /// The goal here is that the LastPortUsed port will be used to try to re-establish
        /// connection if it does not currently match one of the ports currently detected 
        /// as present on the system.  If it is still present it already was not contacted,
        /// so there's no need to try it.  If it is not longer system ports, we try it first 
        /// since reconnection is needed.
        /// 
        /// We also know which ports are in use--which have a ThreadsafePort currently open for 
        /// the port.  Those do not need to be tested, as it should definitely not be the handheld.
        /// </summary>
        /// <param name="portTestInfo"></param>
        /// <param name="currentPorts"></param>
        /// <returns></returns>
        private List<string> DeterminePortsToTest(List<HandheldPortTestInfo> portTestInfo, string[] currentPorts)
        {  
            StringBuilder sb = new StringBuilder();

            if ((currentPorts == null) || (currentPorts.Count() == 0))
            {
                sb.Append("(none)");
            }
            else
            {
                foreach (string port in currentPorts)
                {
                    sb.Append($"{port} ");
                }
            }

            _logger.Info($"DeterminePortsToTest: currentPorts={sb.ToString().TrimEnd()}");


            // Next, create a new list for untested ports in ascending order.  Since we
            // have eliminated duplicates, this will include a maximum of PortCount,
            // the fewest ports ever needing testing except for no ports needing tests
            // at all.

            List<string> portsToTest = new List<string>();

            int maxNumberOfDuplicatePortsToAdd = currentPorts.Length;

            // Include HandheldPortTestInfo for ports which have been tested, sorted
            // ascending by the number of tests performed
            portTestInfo.Sort();
            foreach (HandheldPortTestInfo pti in portTestInfo)
            {

                if (currentPorts.Contains(pti.PortName)) portsToTest.Add(pti.PortName);
                
                if (portsToTest.Count >= maxNumberOfDuplicatePortsToAdd)
                {
                    // Added the maximum possible without stomping in a position past the end of the list... 
                    break;
                }
            }

            sb.Clear();

            if ( portsToTest.Count == 0 )
            {
                sb.Append("(none)");
            }
            else
            {
                foreach (string port in portsToTest)
                {
                    sb.Append($"{port} ");
                }
            }

            _logger.Info($"DeterminePortsToTest: portsToTest={sb.ToString().TrimEnd()}");

            // Return the list of ports which we believe are yet to be tested
            return portsToTest;
        }

        /// <summary>
        /// Forces a wait for a minimum of some delay (MIN_MS_BETWEEN_DISCOVERY_ATTEMPTS) between
        /// attempting discovery of ProMag handheld RFID scanners.  If the Stopwatch is not currently
        /// running then no initial delay is required, otherwise some delay may apply.
        /// </summary>
        /// <returns></returns>
        private async Task ForceDelayBetweenDiscoveryAttempts()
        {
            if (_forceDelayBetweenDiscoveryAttempts.IsRunning)
            {
                long msSinceLastDiscovery = _forceDelayBetweenDiscoveryAttempts.ElapsedMilliseconds;

                // We could probe for interfering ports more quickly in some cases:
                //    1. If there are no handheld instances currently open, then
                //       there is no need to allow disturbance minimal timing requirements
                //       between port discovery probing.
                // 
                //    2. If no ports have ProMag instances present, then we may not need
                //       to perform as long a delay as would be needed if a ProMag instance 
                //       were present.
                //
                // In the case where discovery has been attempted within MIN_MS_BETWEEN_DISCOVERY_ATTEMPTS,
                // then we will simply wait when needed, get lucky if a probe-able port's device has
                // already been used, but otherwise conform to the minimal delay times.

                if (msSinceLastDiscovery < MIN_MS_BETWEEN_DISCOVERY_ATTEMPTS)
                {
                    long msToWait = MIN_MS_BETWEEN_DISCOVERY_ATTEMPTS - msSinceLastDiscovery;
                    _logger.Info($"Too soon since last HH discovery, waiting {msToWait} milliseconds...");
                    await Task.Delay(TimeSpan.FromMilliseconds(msToWait));
                    _logger.Info("... done waiting for HH discovery");
                }
                else
                {
                    _logger.Info($"Last HH discovery occurred {msSinceLastDiscovery} ms ago");
                }
            }
            else
            {
                _logger.Info($"Initial attempt at HH discovery, no need to wait");
            }

            _forceDelayBetweenDiscoveryAttempts.Restart();
        }

        
        /// <summary>
        /// Converts current port names to the internally used HandheldPortTestInfo
        /// objects whenever new ports are detected.  This may require recreating the
        /// class instances after a USB detach.
        /// </summary>
        /// <param name="currentPorts"></param>
        private void SyncCurrentPortsIntoTestInfo(string[] currentPorts)
        {
            // Synchronize what we know about each port with the current system port inventory...

            foreach (string sp in currentPorts)
            {
                HandheldPortTestInfo testInfo = _portTestInfo.Find(x => string.Compare(x.PortName, sp) == 0);
                if (testInfo != null)
                {
                    continue;
                }

                testInfo = new HandheldPortTestInfo(sp);
                _portTestInfo.Add(testInfo);

                if (PortManager.PortInUse[sp])
                {
                    // Serial port is already open, presumably it is
                    // showing as present because we have tested, but
                    // do not count it against the testable ports since
                    // we will never need to talk to it
                    testInfo.NumTimesTested = int.MaxValue;
                    continue;
                }
            }
        }


        /// <summary>
        /// Tells whether any of the ports in the passed array are untested
        /// </summary>
        /// <param name="currentPorts"></param>
        /// <returns></returns>
        private bool AnyPortsUntested(string[] currentPorts) {
            foreach (HandheldPortTestInfo info in _portTestInfo)
            {
                if (!currentPorts.Contains(info.PortName)) continue;

                // Found one we expect and is untested...
                if (info.NumTimesTested == 0) return true;                
            }

            return false;       // Otherwise, all must have been tested
        }


        public async Task<IHandheldDiscoveryResult> TestForHandheldRFID(string port)
        {
            _logger.Info($"TestForHandheldRFID: _discoveryInProgress={_discoveryInProgress}");

            // Do we even have serial ports in the system?
            string[] portList = PortManager.SystemPorts;
            if (portList.Length == 0)
            {
                _logger.Info("No serial ports detected - no handheld discovered");
                LastPortUsed = string.Empty;
                return new HandheldDiscoveryResult(HandheldDiscoveryOutcome.NoPortsDetected, LastPortUsed);
            }

            string portToTest = (string.IsNullOrEmpty(port) ? LastPortUsed : port);

            // Do we have the HandheldRFID_SerialPort setting in the database?
            if (string.IsNullOrEmpty(portToTest))
            {
                _logger.Info($"HandheldRFID_SerialPort setting not present in database");
                Connected = false;
                return new HandheldDiscoveryResult(HandheldDiscoveryOutcome.NoDeviceDetected, portToTest);
            }

            // Does the HandheldRFID_SerialPort setting in the database list an
            // actual current system port?
            if (!portList.Contains(portToTest))
            {
                _logger.Info($"HandheldRFID_SerialPort setting in database specifies an invalid port: {portToTest}");
                LastPortUsed = string.Empty;
                Connected = false;
                return new HandheldDiscoveryResult(HandheldDiscoveryOutcome.InvalidPortSpecified, portToTest);
            }

            // Does the HandheldRFID_SerialPort setting in the database list a port which is
            // closed at the moment?
            if (PortManager.PortInUse[portToTest])
            {
                _logger.Info($"HandheldRFID_SerialPort setting in database specifies a port already in use: {portToTest}");
                LastPortUsed = string.Empty;
                Connected = false;
                return new HandheldDiscoveryResult(HandheldDiscoveryOutcome.PortInUse, portToTest);
            }

            // Warm-up is needed for the handheld to operate, send the event that triggers display
            // of the warning and then release it to do the slow RFID stuff
            Task waitForTask = Task.Run(() => {
                _eventAggregator.GetEvent<HandheldRFIDInitializing>().Publish(IS_INITIALIZING);
            });
            waitForTask.Wait();

            CancellationTokenSource cancellationSrc = new CancellationTokenSource();

            // The port passed is the one explicitly configured for use.  If it is not empty, 
            // try it...
            try
            {
                if (!String.IsNullOrEmpty(portToTest))
                {
                    if (await TryConnect(portToTest, cancellationSrc.Token))
                    {
                        LastCommandSucceeded = true;
                        Connected = true;
                        LastPortUsed = portToTest;
                        IsInitializing = false;
                        return new HandheldDiscoveryResult(HandheldDiscoveryOutcome.Connected, LastPortUsed);
                    }

                    // Didn't get anywhere with it...
                    LastPortUsed = string.Empty;
                    PortManager.PortInUse[LastPortUsed] = false;
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Exception while testing port {port} for handheld", ex);
            }
            finally
            {
                cancellationSrc.Dispose();

                // Notify subscribers that RFID test is complete
                _eventAggregator.GetEvent<HandheldRFIDInitializing>().Publish(DONE_INITIALIZING);
            }

            return new HandheldDiscoveryResult(HandheldDiscoveryOutcome.NoDeviceDetected, port);
        }


        /// <summary>
        /// Detects plugging and unplugging of USB to serial port (virtual COM port) adapter.  When 
        /// successful, will open COM port and update RFIDManager to use the port and perform other
        /// initialization needed to use the handheld RFID device.  Cycles through the available comm
        /// ports:
        /// 
        ///     1. The port saved in the database which was the very last successfully to the handheld
        ///     
        ///     2. The remaining ports, ordered from the port least used to most used
        ///     
        /// When the port is currently in use, simply skips to the next COM port.
        /// </summary>
        /// <returns></returns>
        public async Task<IHandheldDiscoveryResult> DiscoverHandheldRFID()
        {
            _logger.Info($"DiscoverHandheldRFID: _discoveryInProgress={_discoveryInProgress}");

            string[] portList = PortManager.SystemPorts;
            if (portList.Length == 0)
            {
                _logger.Info("No serial ports detected - no handheld discovered");
                LastCommandSucceeded = false;
                return new HandheldDiscoveryResult(HandheldDiscoveryOutcome.NoPortsDetected, string.Empty);
            }


            // Create a task to wait for any other tasks currently performing discovery.  Stall on this
            // as necessary to ensure one and only one active handheld discovery process
            Task waitForPrevDiscoveryToComplete = Task.Run(async () => {
                while (IsInitializing)
                {
                    await Task.Delay(100);
                }
            });

            lock (_lockDuringDiscovery)
            {
                if (IsInitializing)
                {
                    waitForPrevDiscoveryToComplete.Wait();
                    _logger.Info("Previous discovery has completed");
                }
                // There was no discovery in-progress, or any in-progress discovery has completed.
                // Ensure that we hold off other validity checks with the lock
                IsInitializing = true;
            }

            // Warm-up is needed for the handheld to operate, send the event that triggers display
            // of the warning and then release it to do the slow RFID stuff
            Task waitForTask = Task.Run(() => {
                _eventAggregator.GetEvent<HandheldRFIDInitializing>().Publish(IS_INITIALIZING);
            });
            waitForTask.Wait();

            
            // Expand our knowledge of ports discovered by this and previous executions...
            SyncCurrentPortsIntoTestInfo(portList);

            
            // Guarantees that some time, none too long, has elapsed between attempts to discover
            // instances of ProMag handheld scanners...
            await ForceDelayBetweenDiscoveryAttempts();

            // Will delay no later than possible to remain balanced with the desire to minimize    
            // interference with DLP-2232PB devices when in the unpreferred comm port is allowed to
            // be powered on at the same time as the DLP-2232PB devices.  Should allow application     
            // to probe all ports at startup without disturbances...

            // Ensure an up-to-date list of comm ports is maintained, then build a list of comm ports
            // to test.  In general, we try LastPortUsed first:
            //
            //    1. On the very first execution of the service, there will be no LastPortUsed 
            //       setting in the database, so DeterminePortsToTest gives a naive guess
            //       as to the order we should attempt to find the device.
            // 
            //    2. On subsequent attempts, we first try and reestablish connection to the LastPortUsed
            //       setting in the database...
            // 
            //    3. ...but WAIT!  We want to minimize the chance of impacting DLP-2232PB's when open
            //       and connected, so we want to re-establish connection via the LastPortUsed if there 
            //       are other untried ports present on the system.  So in the event that there are 
            //       untested new ports, we build a new list of ports to test which minimizes the
            //       likelihood of an attempt to open the port that the handheld is connected to...

            List<string> portsToTest = DeterminePortsToTest(_portTestInfo, portList);

            // Try last port used.
            CancellationTokenSource cancellationSrc = new CancellationTokenSource();
            try
            {
                if (!String.IsNullOrEmpty(LastPortUsed) && portList.Contains(LastPortUsed))
                {
                    if (await TryConnect(LastPortUsed, cancellationSrc.Token))
                    {
                        LastCommandSucceeded = true;

                        await Task.Run(()=>
                        {
                            IsInitializing = false;
                            _eventAggregator.GetEvent<HandheldRFIDInitializing>().Publish(DONE_INITIALIZING);
                        });
                        return new HandheldDiscoveryResult(HandheldDiscoveryOutcome.Connected, LastPortUsed);
                    }

                    // Nope, didn't find it...so release this least-desirable possibility...
                    PortManager.PortInUse[LastPortUsed] = false;
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Exception while testing last port used for handheld", ex);
            }


            StringBuilder sb = new StringBuilder();
            foreach (string port in portsToTest)
            {
                sb.Append($"{port} ");
            }
            _logger.Info($"Searching COM ports ({sb.ToString().TrimEnd()}) for handheld RFID scanner...");

            // The last port tested was not it...so try the remaining ports until successful,
            // in the order remaining from the list created by DeterminePortsToTest():

            try {
                // Since the set of ports is dynamic, iterate over separate collections previously
                // created...
                foreach (string port in portsToTest)
                {
                    if (port == LastPortUsed)
                    {
                        continue;
                    }


                    if (await TryConnect(port, cancellationSrc.Token))
                    {
                        ProMagDirectCommandBase.InitialConnectionEstablished = true;

                        try {
                            _logger.Info($"...DiscoverHandheldRFID() returning {port}");
                            // Yay!  We are done!
                            LastPortUsed = port;
                        }
                        catch (Exception ex)
                        {
                            _logger.Error($"Exception while updating handheld RFID configuration:" +
                                $"{Environment.NewLine}{ex.ToString()}", ex);
                        }

                        return new HandheldDiscoveryResult(HandheldDiscoveryOutcome.Connected, LastPortUsed);
                    }

                    // Failed, track the number of times attempts today...
                    HandheldPortTestInfo testInfo = _portTestInfo.Find(x => (string.Compare(x.PortName, port) == 0));
                    if (testInfo != null)
                    {
                        testInfo.NumTimesTested = (testInfo.NumTimesTested + 1);
                    }
                }
            }
            finally {
                await Task.Run(()=>{
                    IsInitializing = false;
                    _eventAggregator.GetEvent<HandheldRFIDInitializing>().Publish(DONE_INITIALIZING);
                });
            }

            _logger.Info("...DiscoverHandheldRFID() failed to find handheld RFID scanner");
            return new HandheldDiscoveryResult(HandheldDiscoveryOutcome.NoDeviceDetected, string.Empty);
        }


        /// <summary>
        /// Opens serial port connection to handheld device using documented communication protocol, executes
        /// a sequence to determine whether device is actually present and responsive, and if so remembers the
        /// port as the one used for the handheld and closes it again.
        /// </summary>
        /// <param name="port">Name of the serial port to attempt connection to</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>True when the handheld responded on the specified port</returns>
        private async Task<bool> TryConnect(string port, CancellationToken token)
        {
            // Find our handheld...

            _logger.Info($"TryConnect on {port}");
            if (String.IsNullOrEmpty(port)) return false;

            // Not all ports returned at startup will act as serial communications ports...some
            // are required to be left alone when using the GAO device...
            if (!PortManager.IsValidPort(port)) return false;

            // We know certain about some ports being in use...ensure we do not disturb...
            if (PortManager.PortInUse[port])
            {
                _logger.Info($"Not trying to detect handheld on {port}; PortInUse");
                return false;
            }


            // Create Threadsafe Serial Port;

            ThreadsafePort sp = new ThreadsafePort(port)
            {
                BaudRate = 19200, ReadTimeout = MAX_WAIT_FOR_HANDHELD_REPLY
            };

            try
            {
                _logger.Info($"Opening {sp.PortName}, to test for handheld RFID presence...");

                // When connecting to a handheld, we may get an exception when opening the port after logging in
                // to a TS session and discovery has been performed in a previous TS session...
                sp.Open();        // Throws Exception if error
                if (!sp.IsOpen) return false;

                ProMagDirectCommandBase.Port = sp;
            }
            catch (UnauthorizedAccessException) {
                _logger.Info($"{sp.PortName} is in use by another application");
                return false;
            }
            catch (System.IO.IOException ex) {
                _logger.Info($"{sp.PortName} could not be opened: {ex.Message}");
                return false;
            }


            // ...try an isolated command to see if the other party is really the handheld device...

            bool deviceHasResponded = false;

            if (await TrySelectProtocol())
            {
                deviceHasResponded = await TryReadFirmwareVersion();
            }

            if (deviceHasResponded) {
                _serialPort = sp;  // Save for further serial IO with device

                // Need to remember the last port which was used since the one to use
                // is saved in the database and we want to attempt to reestablish aferward.
                _lastPortUsedCache.Value = sp.PortName;
                // We are outahere!  Be sure no other application opens immediately after
                // closure...
                if (sp.IsOpen) sp.Close();
                Connected = true;   // Provides info event telling apps where we connected
                return true;
            }

            if (sp.IsOpen) sp.Close();
            return false;
        }


        public void Disconnect()
        {
            _logger.Info($"Disconnecting handheld serial port");
            if (_serialPort != null)
            {
                _logger.Info($"SerialPort = {_serialPort.PortName}; IsOpen = {_serialPort.IsOpen}");
                if (_serialPort.IsOpen)
                {
                    _serialPort.Close();
                }

                // Remember that we contacted this port, free it for other use...
                PortManager.PortInUse[_serialPort.PortName] = false;
                _serialPort = null;

                ProMagDirectCommandBase.InitialConnectionEstablished = false;
            }
        }


        /// <summary>
        /// Performs a complete set of initialization functions using the documented
        /// API commands.  Should be called only after the port has been identified.
        /// </summary>
        /// <returns></returns>
        public async Task<bool> Init()
        {
            if (_serialPort == null) return false;

            // We know the handheld is responding to queries as the port was located
            // prior.  Establish 'quiet' mode where reporting events to us doesn't
            // occur as we discover tags near it...

            bool toggleAutoPollingSucceeded = await TryToggleAutoPolling(false);
            bool beeperSounded = await TrySoundBeeper(NUM_TIMES_TO_BEEP);
            await TryGetMachineID();

            return (toggleAutoPollingSucceeded && beeperSounded);
        }




        /// <summary>
        /// Checks whether the value returned by a method to send a command to the handheld indicates a change in
        /// connection.  If so, updates the Connected flags and publishes the corresponding status and/or result
        /// events...
        /// </summary>
        /// <param name="outcome"></param>
        private void CheckIfResultIndicatesChangeInConnection(HandheldSendOutcome outcome)
        {
            if (outcome.IndicatesNoConnection())
            {
                Connected = false;
                // Publish the general result event immediately this is discovered...
                _eventAggregator.GetEvent<HandheldRFIDCommandResultEvent>().Publish(false);
            }
            else if (outcome.IndicatesStillConnected())
            {
                Connected = true;
                // Publish the general result event immediately this is discovered...
                _eventAggregator.GetEvent<HandheldRFIDCommandResultEvent>().Publish(true);
            }
        }


        /// <summary>
        /// Can do a lighter-weight check to see whether the ProMag handheld remains operative.
        /// Uses the least destructive command possible to send an/or confirm an uninterrupted connection with the handheld.
        /// If caller attempts to call while another send is in progress, will return False.
        /// </summary>
        /// <returns>True if the handheld remains responsive, False if disconnected or busy.</returns>
        public async Task<bool> TryPingHandheldDevice()
        {
            if (_serialPort == null)
            {
                string comPort = (await DiscoverHandheldRFID()).TestedCommPort;
                return await Task.FromResult(!String.IsNullOrEmpty(comPort));
            }

            bool stillConnected = false;
            stillConnected = await TryReadFirmwareVersion();      // Check only whether we still have successful communications.
            if (!stillConnected)
            {
                // Cleanup after disconnection...
                if (_serialPort.IsOpen)
                {
                    _serialPort.Close();
                }
                PortManager.PortInUse[_serialPort.PortName] = false;
                _serialPort = null;

                ProMagDirectCommandBase.InitialConnectionEstablished = false;
            }

            return stillConnected;
        }


        /// <summary>
        /// Publishes the firmware version to the application as an info message
        /// </summary>
        public async Task<bool> TryReadFirmwareVersion()
        {
            CancellationTokenSource src = new CancellationTokenSource();
            try
            {
                GetFirmwareVersionDirectCommand gfv = new GetFirmwareVersionDirectCommand();
                HandheldSendOutcome result = await gfv.SendCommand(src.Token);

                switch (result)
                {
                    case HandheldSendOutcome.Success:
                        FirmwareVersion = gfv.Version;
                        LastCommandSucceeded = true;

                        _logger.Info("Handheld firmware version retrieved: " + FirmwareVersion);
                        return true;

                    case HandheldSendOutcome.PartialResult:
                    {
                        _logger.Info("Received an incomplete response for request for firmware version.");
                        break;
                    }

                    case HandheldSendOutcome.Timeout:
                    case HandheldSendOutcome.Failure:
                    {
                        LastCommandSucceeded = false;
                        if (_serialPort != null)
                        {
                            _logger.Info($"Handheld RFID not responding on port " + _serialPort.PortName + " to request for firmware version.");
                        }
                        break;
                    }
                }     // switch (result)
            }
            catch (Exception ex)
            {
                _logger.Error($"Exception while trying to retrieve handheld RFID firmware version:" +
                    $"{Environment.NewLine}{ex}", ex);
            }
            finally
            {
                src.Dispose();
            }

            return false;
        }


        /// <summary>
        /// Performs commands and evaluates response(s) to determine whether the port in use is the handheld device...
        /// </summary>
        /// <returns>True when the device at the port selected the ISO-15693 protocol</returns>
        public async Task<bool> TrySelectProtocol()
        {
            // Attempt to select protocol to determine if the response is as expected, indicating the device at the port is indeed
            // the expected handheld.
            CancellationTokenSource src = new CancellationTokenSource();
            try
            {
                SelectProtocolDirectCommand protocolCommand = new SelectProtocolDirectCommand();
                HandheldSendOutcome result = await protocolCommand.SendCommand(src.Token);

                switch (result)
                {
                    // The ProMag situation has been improved by changes to both PM 2.6.0 and 
                    // 3.7.0 (Muirfield) - we no longer check the DSFID, suspecting it is not always at the default
                    // value when we report success after an RF command...therefore an exception in the 
                    // RFID-related code did not then guess that protocol was not selected on this port...
                    case HandheldSendOutcome.Success:
                    {
                        // See Release Notes for PM.2.5.9 and this Release Notes section, ProMag 13.56MHz 
                        // Smart Label Handheld RFID Reader Column
                        _logger.Info($"ISO-15693 protocol selected on handheld.");
                        return true;
                    }
                    
                    case HandheldSendOutcome.PartialResult:
                    {
                        _logger.Info("Received an incomplete response for request to select protocol.");
                        break;
                    }
                    case HandheldSendOutcome.InvalidData:
                    {
                        _logger.Info("Replies not recognizable as a valid handheld response.");
                        Connected = false;
                        break;
                    }

                    case HandheldSendOutcome.Timeout:
                    {
                        if (_serialPort != null)
                        {
                            _logger.Info($"Handheld RFID not responding on port " + _serialPort.PortName +
                                $" to request to select protocol");
                        }
                        break;
                    }

                }     // switch (result)
            }
            catch (Exception ex)
            {
                _logger.Error($"Exception while trying to open serial port {_serialPort?.PortName} " +
                    $"connection to handheld RFID:{Environment.NewLine}{ex}", ex);
            }
            finally
            {
                src.Dispose();
            }

            return false;
        }


        /// <summary>
        /// Publishes the Machine ID found in the handheld device.
        /// </summary>
        public async Task<bool> TryGetMachineID()
        {
            CancellationTokenSource src = new CancellationTokenSource();
            try
            {
                GetMachineIdDirectCommand gcmd = new GetMachineIdDirectCommand();
                HandheldSendOutcome result = await gcmd.SendCommand(src.Token);

                switch (result)
                {
                    case HandheldSendOutcome.Success:
                    {
                        _logger.Info($"Handheld machine ID retrieved: {gcmd.ID}");
                        return true;
                    }

                    case HandheldSendOutcome.PartialResult:
                    {
                        _logger.Info("Received an incomplete response for request for handheld machine ID.");
                        break;
                    }

                    case HandheldSendOutcome.Timeout:
                    {
                        if (_serialPort != null)
                        {
                            _logger.Info($"Handheld RFID not responding on port {_serialPort.PortName} to request for handheld machine ID.");
                        }
                        break;
                    }
               }     // switch (result)
           }
           catch (Exception ex)
           {
                _logger.Error($"Exception while trying to retrieve handheld RFID firmware version:" +
                    $"{Environment.NewLine}{ex}", ex);
           }
           finally
           {
               src.Dispose();
           }

           return false;
        }


        public async Task<bool> TryToggleAutoPolling(bool doPoll = false)
        {
            CancellationTokenSource src = new CancellationTokenSource();
            try
            {
                ToggleAutoPollingDirectCommand tcmd = new ToggleAutoPollingDirectCommand(doPoll);
                HandheldSendOutcome outcome = await tcmd.SendCommand(src.Token);

                switch (outcome)
                {
                    case HandheldSendOutcome.Success:
                    {
                        AutoPollingEnabled = doPoll;
                        string disableOrEnable = (doPoll ? "enabled" : "disabled");
                        _logger.Info($"Handheld RFID auto-polling has been {disableOrEnable}.");
                        return true;
                    }

                    case HandheldSendOutcome.PartialResult:
                    {
                        string disablingOrEnabling = (doPoll ? "enabling" : "disabling");
                        _logger.Info($"Received an incomplete response while {disablingOrEnabling} auto-polling.");
                        break;
                    }

                    case HandheldSendOutcome.Timeout:
                    {
                        if (_serialPort != null)
                        {
                            string disableOrEnable = (doPoll ? "enable" : "disable");
                            _logger.Info($"Handheld RFID not responding on port {_serialPort.PortName} to request to {disableOrEnable} auto-polling.");
                        }
                        break;
                    }
               }     // switch (result)

               CheckIfResultIndicatesChangeInConnection(outcome);
           }
           catch (Exception ex)
           {
                _logger.Error($"Exception while trying to disable auto-polling on handheld RFID:" +
                    $"{Environment.NewLine}{ex}", ex);
           }
           finally
           {
               src.Dispose();
           }
           return false;
        }


        /// <summary>
        /// Obtains the tag's UID and sets the CurrentTagID property...
        /// </summary>
        /// <param name="token">Token for cancellation of the request to send the command</param>
        /// <returns></returns>
        public async Task<HandheldSendOutcome> TryReadTagID(CancellationToken token, bool logAtInfoLevel = true)
        {
            // In case the most recently attempted command was not successful...
            CurrentTagID = string.Empty;

            try
            {
                GetUidDirectCommand uidCommand = new GetUidDirectCommand();
                HandheldSendOutcome outcome = await uidCommand.SendCommand(token);

                if (token.IsCancellationRequested)
                {
                    _logger.Info("TryReadTagID: SendResult.Cancelled");
                    return HandheldSendOutcome.Cancelled;               // Caller may no longer be interested in the result
                }

                switch (outcome)
                {
                    case HandheldSendOutcome.Success:
                    {
                        CurrentTagID = uidCommand.UID;

                        _logger.Info($"Handheld read UID: {CurrentTagID}\tresult = {outcome}");
                        break;
                    }
                    case HandheldSendOutcome.PartialResult:
                    {
                        _logger.Info("Received an incomplete response for request for UID.");
                        break;
                    }
                    case HandheldSendOutcome.Timeout:
                    {
                        if (_serialPort != null)
                        {
                            _logger.Info($"Handheld RFID not responding on port " + _serialPort.PortName + " to request for UID.");
                            Disconnect();
                        }
                        break;
                    }

                    case HandheldSendOutcome.NoComPort:
                    {
                        if (_serialPort != null)
                        {
                            _logger.Info($"Serial port {_serialPort.PortName} for handheld RFID no longer present. The handheld appears to have been disconnected.");
                            Disconnect();
                        }
                        break;
                    }

                }     // switch (result)

                CheckIfResultIndicatesChangeInConnection(outcome);

                return outcome;
            }            
            catch (Exception ex)
            {
                _logger.Error($"Exception while trying to read UID with handheld RFID:" +
                    $"{Environment.NewLine}{ex}", ex);
            }

            return HandheldSendOutcome.Failure;
        }


      
        /// <summary>
        /// Reads a tag's data and if successful sets the Data property in the page at this address...
        /// </summary>
        /// <param name="token">Token for cancellation of the request</param>
        /// <returns></returns>
        public async Task<HandheldSendOutcome> TryReadTagData(CancellationToken token, bool logAtInfoLevel = true)
        {
            // Remove any tag data from consideration...
            CurrentTag = null;

            try
            {
                ReadMultipleBlocksDirectCommand tagCommand = new ReadMultipleBlocksDirectCommand(20);
                HandheldSendOutcome outcome = await tagCommand.SendCommand(token);

                // Return *and ignore* the result if the caller no longer cares to continue,
                // note that we must return SendResult.Cancelled to prevent other code from
                // trying to handle the results of our reading for chamber presence...this 
                // command could take awhile to complete in some situations...
                if (token.IsCancellationRequested) return HandheldSendOutcome.Cancelled;

                switch (outcome)
                {

                    case HandheldSendOutcome.Success:
                    {
                        CurrentTag = new RFIDTag(tagCommand.TagData);

                        _logger.Debug($"Handheld read tag data: {CurrentTagID}\tresult={outcome}");
                        return HandheldSendOutcome.Success;
                    }
                    case HandheldSendOutcome.PartialResult:
                    {
                        _logger.Info("Received an incomplete response for request for tag data.");
                        break;
                    }
                    case HandheldSendOutcome.Timeout:
                    {
                        if (_serialPort != null)
                        {
                            _logger.Info($"Handheld RFID not responding on port " + _serialPort.PortName + " to request for tag data.");
                            Disconnect();
                        }
                        break;
                    }

                }     // switch (result)

                CheckIfResultIndicatesChangeInConnection(outcome);
            }
            catch (Exception ex)
            {
                _logger.Error($"Exception while trying to read tag data with handheld RFID:" +
                    $"{Environment.NewLine}{ex}", ex);
            }

            return HandheldSendOutcome.Failure;
        }


        public async Task<bool> TrySoundBeeper(int numBeeps)
        {
            CancellationTokenSource src = new CancellationTokenSource();
            try
            {
                // One beep lets us know everything initialized well...
                // Beeps remind users to turn to the app for RFID results.
                SetBuzzerControlDirectCommand bzrCommand = new SetBuzzerControlDirectCommand(numBeeps);
                HandheldSendOutcome outcome = await bzrCommand.SendCommand(src.Token);

                switch (outcome)
                {
                    case HandheldSendOutcome.Success:
                    {
                        _logger.Info($"Handheld beeper sounded {numBeeps} time(s).");
                        return true;
                    }
                    case HandheldSendOutcome.PartialResult:
                    {
                        _logger.Info("Received an incomplete response whiile trying to sound handheld RFID device beeper.");
                        break;
                    }
                    case HandheldSendOutcome.Timeout:
                    {
                        if (_serialPort != null)
                        {
                            _logger.Info($"Handheld RFID not responding on port " + _serialPort.PortName + " to request to sound beeper.");
                        }
                        break;
                    }

                }     // switch (result)

                CheckIfResultIndicatesChangeInConnection(outcome);
            }
            catch (Exception ex)
            {
                _logger.Error($"Exception while trying to read tag data with handheld RFID:" +
                    $"{Environment.NewLine}{ex}", ex);
            }
            finally
            {
                src.Dispose();
            }
            return false;
        }


        /// <summary>
        /// Attempts to read ID and then Tag Data from the RFID tag
        /// </summary>
        /// <param name="token">Token for cancellation of the scan for a tag...</param>
        /// <returns>Container of the tag data or failure to produce tag data...</returns>
        public async Task<IRFIDScanResult> ScanTag(CancellationToken token, bool logAtInfoLevel = true)
        {
            try
            {
                HandheldSendOutcome readIdResult = await TryReadTagID(token, logAtInfoLevel);

                if (token.IsCancellationRequested)
                {
                    _logger.Info("ScanTag: ScanOutcome.Cancelled");
                    return new RFIDScanResult(null, ScanOutcome.Cancelled, "");
                }

                if (readIdResult == HandheldSendOutcome.Timeout ||
                    readIdResult == HandheldSendOutcome.NoComPort ||
                    readIdResult == HandheldSendOutcome.NoComPort)
                {
                    // Should help the chamber monitor self-heal...we need this, at least one
                    // other app needs it too?  Didn't always reconnect otherwise...
                    Connected = false;

                    return new RFIDScanResult(null, ScanOutcome.NotConnected, "");
                }

                if (readIdResult != HandheldSendOutcome.Success)        // Some exception or abort condition...
                    return new RFIDScanResult(null, ScanOutcome.ScanFailure, "");


                _logger.Info("ScanTag: ID read, now trying for the tag...");
                HandheldSendOutcome readTagResult = await TryReadTagData(token, logAtInfoLevel);

                if (token.IsCancellationRequested) return new RFIDScanResult(null, ScanOutcome.Cancelled, "");
                if (readTagResult == HandheldSendOutcome.Timeout)
                {
                    return new RFIDScanResult(null, ScanOutcome.NotConnected, "");
                }


                if (readTagResult != HandheldSendOutcome.Success)       // Some exception or abort condition...
                    return new RFIDScanResult(null, ScanOutcome.ScanFailure, "");

                _logger.Info("ScanTag: tag data read...");

                // Using the last know UID from a command known to succeed...
                CurrentTag.TagID = CurrentTagID;

                if (CurrentTag.IsProgrammed()) {
                    if (CurrentTag.IsPlateExpired()) {
                        return new RFIDScanResult(CurrentTag, ScanOutcome.PlateExpired);
                    } else if (CurrentTag.IsDataValid()) {
                        return new RFIDScanResult(CurrentTag, ScanOutcome.Success);
                    } else {
                        return new RFIDScanResult(null, ScanOutcome.InvalidCryptoHash);
                    }
                } else {
                    return new RFIDScanResult(null, ScanOutcome.PlateNotProgrammed);
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Exception while trying to read tag and ID with handheld RFID:" +
                    $"{Environment.NewLine}{ex}", ex);
                return new RFIDScanResult(null, ScanOutcome.ScanFailure);
            }
        }


        public bool Connected
        {
            get => _connected;
            private set
            {
                bool publish = (_connected != value);
                _connected = value;
                _logger.Info($"ProMagHandheldRFID.Connected changed to {_connected}");
                if (!_connected)
                {
                    LastCommandSucceeded = false;
                }
                // Was causing excess event publications...
                if (publish)
                {
                    _eventAggregator.GetEvent<StatusHandheldRFIDConnectedChanged>().Publish(value);
                }
            }
        }


        public string ConnectingTo
        {
            get
            {
                if (_serialPort == null) return NOT_CONNECTED;
                else if (LastCommandSucceeded) return _serialPort.PortName;
                else return NOT_RESPONDING;
            }
        }


        public string DeviceModel
        {
            get => "GAO ProMag 13.56 MHz Smart Label Handheld RFID Reader";
        }

        public Boolean PowerUpSoundEnabled
        {
            get => _powerUpSoundEnabled;
            private set
            {
                _powerUpSoundEnabled = value;
            }
        }

        public bool LastCommandSucceeded
        {
            get => _lastCommandSucceeded;
            private set
            {
                _lastCommandSucceeded = value;
                if (!_lastCommandSucceeded)
                {
                    // If the last command failed, publish the event to enable lockout of scanning...
                    // LastCommandSucceeded of true means the event is just noise...
                    _eventAggregator.GetEvent<HandheldRFIDCommandResultEvent>().Publish(LastCommandSucceeded);
                }
            }
        }


        /// <summary>
        /// Gets or sets the last port used from our persistent database, easy
        /// to call.
        /// </summary>
        internal string LastPortUsed
        {
            get 
            {
                return _lastPortUsedCache.Value ?? string.Empty;
            }

            set
            {
                if ( string.IsNullOrEmpty(value) )
                {
                    string previousPortName = (_lastPortUsedCache.Value ?? string.Empty);

                    if (!string.IsNullOrEmpty(previousPortName))
                    {
                        // Remove any forggotten close operation that set as opened...
                        PortManager.PortInUse[previousPortName] = false;
                    }
                }
                else
                {
                    PortManager.PortInUse[value] = true;
                }
                    
                _lastPortUsedCache.Value = value;
            }
        }


        public bool IsInitializing
        {
            get => _discoveryInProgress;
            private set
            {
                if (_discoveryInProgress != value)
                {
                    _logger.Info($"Changing _discoveryInProgress from {_discoveryInProgress} to {value}");
                }
                _discoveryInProgress = value;
            }
        }
    }
}
