using System; //ArgumentNullException and Nullable
using System.Threading; //CancellationToken
using System.Threading.Tasks; //Task
using System.Text; // StringBuilder

using Prism.Events; //IEventAggregator

using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Database;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;

using Taldarix.SonoLab.Cluster; //IClusterManagement

using Unity;

namespace Taldarix.RFIDManager
{
 public class HandheldRFIDManager : IHandheldRFIDManager
 {
  public HandheldRFIDManager(IInstrumentStatus instrumentStatus, ICurrentMethodManager currentMethodManager, IKeyValueRepository keyValueRepository, IEventAggregator eventAggregator, ISystemFailuresInfo systemFailuresInfo, IUnityContainer container)
  {
   _instrumentStatus = instrumentStatus;
   _currentMethodManager = currentMethodManager;
   _eventAggregator = eventAggregator;
   _systemFailuresInfo = systemFailuresInfo;

   _keyValueRepository = keyValueRepository;
   _container = container;

   // Don't kill performance by resolving these on non-cluster instruments
   if (InstrumentConfiguration.ApplicationType.IsSonoLab() || InstrumentConfiguration.ApplicationType.IsClusterManager())
   {
    _clusterManagement = container.Resolve<IClusterManagement>();
    _clusterRepository = container.Resolve<IClusterRepository>();
   }
                      
   // Subscribed here to ensure they only get subscribed once
   _eventAggregator.GetEvent<CheckUseClusterSettings>().Subscribe(HandleCheckUseClusterSettings);
   _eventAggregator.GetEvent<HandheldRFIDCommandResultEvent>().Subscribe(HandleCommandResult);
   _eventAggregator.GetEvent<HandheldScanningStateChanged>().Subscribe(HandleScanningStateChanged);

   _isSupportedCache = new BoolWriteThroughCache(_keyValueRepository, DatabaseKey.HandheldRFIDIsSupported);
   _useHandheldCache = new BoolWriteThroughCache(_keyValueRepository, DatabaseKey.UseHandheldRFID);
   _capturedHandheldCache = new StringWriteThroughCache(_keyValueRepository, DatabaseKey.CapturedHandheldRFID);
   _lastPortUsedCache = new StringWriteThroughCache(keyValueRepository, DatabaseKey.HandheldRFID_SerialPort);
   
   LastPortUsed = _lastPortUsedCache.Value ?? string.Empty;

    if (IsSupported)
    {
      if (UsingHandheld && !IsSupported)
        UsingHandheld = false;

      if (InstrumentConfiguration.IsClusterInstrument)
      {
        var capturedHandheld = _capturedHandheldCache.Value;

        // If this is a cluster instrument, and the handheld is captured and it is captured by US, force an immediate release.
        if (capturedHandheld == InstrumentConfiguration.ClusterInstrumentName)
          PerformRelease();
        else
          HandheldRFID_Available = capturedHandheld == string.Empty;
      }

      ReifyHandheldDevice();
    }
    else
    {
      UsingHandheld = false;
      IsSupported = false;
    }
 }

 ~HandheldRFIDManager()
 {
  if (HandheldRFID_Captured == true)
  {
   PerformRelease();
  }
 }

 internal void ReifyHandheldDevice()
 {
   if (_handheldDevice != null)
    return;
    
   if (IsSupported)
   {
    if (_container.IsRegistered<IHandheldRFID>())
    {
     _logger.Info("Using IHandheldRFID registered in Unity");
     _handheldDevice = _container.Resolve<IHandheldRFID>();
    }                
    else if (InstrumentConfiguration.Taldarix_EmulateHandheldRFID)
    {
     _logger.Info("Using ProMagHandheldRFIDEmulator");
     _handheldDevice = new ProMagHandheldRFIDEmulator(_eventAggregator);
     
    }                
    else
    {
     _logger.Info("Using ProMagHandheldRFID");


     _handheldDevice = new ProMagHandheldRFID(_keyValueRepository, _eventAggregator);
    }                
   }
 }

 public async Task<IHandheldDiscoveryResult> TestForHandheld(string port = "")
 {
   LastHandheldDiscoveryResult = await HandheldRFID.TestForHandheldRFID(port);
   
   if(LastHandheldDiscoveryResult?.Outcome.DiscoverySucceeded() == true)
   {
    HandheldRFID_Detected = true;
    ValidatedCommPort = LastHandheldDiscoveryResult.TestedCommPort;

    try
    {
     bool initOK = await _handheldDevice.Init();
     if(initOK == true)
     {
       _logger.Info("Handheld RFID initialized.");
       _eventAggregator.GetEvent<StatusHandheldRFIDConnectedChanged>().Publish(true);
     }
    }
    catch(Exception)
    {
     // should never happen.  But if it does, then let's just reset state and not worry about it.
     HandheldRFID_Detected = false;
     ValidatedCommPort = string.Empty;
    }

   }
   else
   {
     HandheldRFID_Detected = false; // couldn't find it.

     ValidatedCommPort = string.Empty;


     // Switch "UsingHandheld" to be false since the device isn't plugged in.
     UsingHandheld = false;
   }
    return LastHandheldDiscoveryResult;
 }

  // Attempt to capture or release the handheld.  Capturing fails if unable to contact the scanner or if 
  // another cluster has already captured it.
  public async Task<CaptureReleaseOutcome> ToggleHandheldRFIDCapture(bool capture)
  {
   return capture ? await PerformCapture() : PerformRelease();
  }


  // This is overloaded in that if it can't capture the scanner, and the scanner isn't directly 
  // on this instrument, then we'll ping it again via the device.  This may be attempting 
  // to fix dropped serial cables.
  async Task<CaptureReleaseOutcome> PerformCapture()
  {

   // If there is a capture in place by a different cluster (not this one), unable to perform.
   if (!HandheldRFID_Available)
    return CaptureReleaseOutcome.NotAvailable;
      
   // This test for the device ensure that this system claims its captured the device so long as it's available
   if (String.IsNullOrEmpty(ValidatedCommPort))
   {
    // If the attempt to test the port after a release is just a measure to ensure that we can reset the comm port and correct
    // issues where the comm port wasn't set correctly (almost certainly caused by an issue with the scanner as opposed to
    // us forgetting to store this value, so.  This should never fail.  But if it does, and we
    // still don't have a valid comm port, we return that we couldn't capture the handheld.

    try
    {
     string comPort = (await TestForHandheld()).TestedCommPort;

          
     // If we were unable to test for the device, return that we could not acquire the handheld
     if (String.IsNullOrEmpty(ValidatedCommPort))
      return CaptureReleaseOutcome.FailedToCapture;
    }
    catch(Exception)
    {
     return CaptureReleaseOutcome.FailedToCapture;
    }
    
   }
   else
   {
    bool stillConnected = await HandheldRFID.TryPingHandheldDevice();
    if (!stillConnected)
    {
     ValidatedCommPort = String.Empty;
     HandheldRFID_Detected = false;
     return CaptureReleaseOutcome.FailedToCapture;
    }
   }

   _capturedHandheldCache.Value = InstrumentConfiguration.ClusterInstrumentName;
   HandheldRFID_Captured = true;
   return CaptureReleaseOutcome.Captured;
  }
      
  CaptureReleaseOutcome PerformRelease()
  {
    _capturedHandheldCache.Value = string.Empty;
    HandheldRFID_Captured = false;
    HandheldRFID_Available = true;

    return CaptureReleaseOutcome.Released;
  }

  private const int DEFAULT_EMULATED_CONSUMABLE_PARTNUMBER = 111111;

  private int CalcPartNumberToEmulate()
  {
    // if can't parse, we'll return this at the bottom
    if (!int.TryParse(InstrumentConfiguration.RFID_EmulatedConsumablePartNumber, out int retVal))
    {
      retVal = DEFAULT_EMULATED_CONSUMABLE_PARTNUMBER;
    }

    // if we have no method
    if (_currentMethodManager == null || _currentMethodManager.CurrentHolder == null)
      return retVal;

    var asPlate = _currentMethodManager.CurrentHolder as Plate;

    // if we have no currently selected plate
    if (asPlate == null)
      return retVal;

    // use the number of the selected plate
    return asPlate.ConsumablePartNumber;
  }

  public CheckUsageDelegate CheckConsumableUsage { get; set; }

  public async Task<IRFIDScanResult> ScanTag(CancellationToken token, HolderPosition position, bool logAtInfoLevel = true)
  {
   // To aid in testing / debugging, allow getting a number out of scanning
   if (_handheldDevice is IHandheldRFID_Emulator)
   {
    (_handheldDevice as IHandheldRFID_Emulator).PartNumber = CalcPartNumberToEmulate();
   }
   
   var scanResult = await HandheldRFID.ScanTag(token, logAtInfoLevel);

   if (scanResult.Outcome == ScanOutcome.Cancelled || token.IsCancellationRequested)
   {
     _logger.Info("ScanTag: CANCELLED_SCAN");
     return CANCELLED_SCAN;
   }
   else if (scanResult.Outcome == ScanOutcome.NotConnected)
   {
    UsingHandheld = false;
    HandheldRFID_Detected = false;
    return NOT_CONNECTED;
   }
   else if (scanResult.Outcome == ScanOutcome.InvalidCryptoHash)
   {
    _systemFailuresInfo.AddRFIDError(SystemFailureErrorCodes.RFID_BadCryptoHash, "The cryptohash on the tag was not valid");
    return scanResult;
   }
   else if (scanResult.Outcome != ScanOutcome.Success
            && scanResult.Outcome != ScanOutcome.UsageLimitExceeded
            && scanResult.Outcome != ScanOutcome.PlateExpired
            && scanResult.Outcome != ScanOutcome.PlateNotProgrammed)
   {
    return FAILED_SCAN;
   }
   
   await HandheldRFID.TrySoundBeeper(1);
   
   if (scanResult.Outcome == ScanOutcome.PlateNotProgrammed)
    return new RFIDScanResult(HandheldRFID.CurrentTag, ScanOutcome.PlateNotProgrammed);
   
   try
   {
    CheckConsumableUsage?.Invoke(scanResult.Tag.TagID, position);
   }
   catch (SonoLabConsumableUsageLimitExceeded e)
   {
    return new RFIDScanResult(scanResult.Tag, ScanOutcome.UsageLimitExceeded, e.Message);
   }
   catch (Exception e)
   {
    _logger.Warn("Exception handling RFIDTagScanned event", e);
    return new RFIDScanResult(HandheldRFID.CurrentTag, ScanOutcome.ScanFailure);
   }
   
   var delayBetweenScans = (_handheldDevice is IHandheldRFID_Emulator) ? InstrumentConfiguration.Taldarix_DelayBetweenEmulatedHandheldScans : InstrumentConfiguration.Taldarix_DelayBetweenHandheldScans;
   
   if(delayBetweenScans > 0)
    await Task.Delay(delayBetweenScans);

   if (scanResult.Outcome == ScanOutcome.UsageLimitExceeded)
    return scanResult;

   if (HandheldRFID.CurrentTag.IsProgrammed())
   {
    if (HandheldRFID.CurrentTag.IsPlateExpired())
     return new RFIDScanResult(HandheldRFID.CurrentTag, ScanOutcome.PlateExpired);
    else
     return new RFIDScanResult(HandheldRFID.CurrentTag, ScanOutcome.Success);
   }
   return new RFIDScanResult(HandheldRFID.CurrentTag, ScanOutcome.PlateNotProgrammed);
  }
  
  public bool IsSupported
  {
   get
   {
    return _isSupportedCache.Value ?? false;
   }
   set
   {
    if (_isSupportedCache.Value == value)
     return;

    var firstTimeSupported = !IsSupported && value;

    _isSupportedCache.Value = value;

    if (!value && UsingHandheld)
     UsingHandheld = false;

    System.Threading.Tasks.Task.Run( () => _eventAggregator.GetEvent<HandheldRFIDIsSupportedChanged>().Publish(value) ); 
    
    if (firstTimeSupported)
    {
     _eventAggregator.GetEvent<StatusHandheldRFIDConnectedChanged>().Publish(false);
    }
    else
    {
     // Disconnect from scanner.  
     _handheldDevice?.Disconnect();
     HandheldRFID_Detected = false;
    }
   }
  }
  
  public bool UsingHandheld
  {
   get
   {
    return _useHandheldCache.Value ?? false;
   }
   set
   {
     if(value == true && IsSupported == false)
      throw new SonoLabException("Attempt to set UsingHandheld to true while IsSupported is false");

     if (UsingHandheld != value)
     {
      _useHandheldCache.Value = value;

      _eventAggregator.GetEvent<UseHandheldRFIDSelectionChanged>().Publish(value);
     }
   }
  }

 private IHandheldRFID _handheldDevice;
  
 public IHandheldRFID HandheldRFID
 {
  get
  {
   if (_handheldDevice == null)
   {
    ReifyHandheldDevice();
   }
   return _handheldDevice;
  }
 }

 private string _validatedCommPort = string.Empty;
 private string ValidatedCommPort
 {
  get
  {
   return _validatedCommPort;
  }
  set
  {
   if(_validatedCommPort != value)
   {
    _validatedCommPort = value;
   }  
  }
 }

  public bool HandheldRFID_IsInitializing
  {
   get
   {
    return (_handheldDevice != null) ? _handheldDevice.IsInitializing : false;
   }
  }

  private bool _handheldRFID_Detected = false;
  public bool HandheldRFID_Detected
  {
   get
   {
    return this._handheldDevice != null && _handheldRFID_Detected;
   }
   private set
   {
    if(_handheldRFID_Detected != value)
    {
     _logger.Info($"HandheldRFID_Detected changing from {_handheldRFID_Detected} to {value}");
    }

    _handheldRFID_Detected = value;
    _eventAggregator.GetEvent<StatusHandheldRFIDConnectedChanged>().Publish(value);
   }
  }
  
  public bool HandheldRFID_Connected
  {
   get
   {
    return _handheldDevice?.Connected ?? false;
   }
  }
  
  #region CALLED BY LEGACY CODE WHERE PREVIOUSLY STATIC, EACH INSTRUMENT HAS A HANDHELD RFID
  
  readonly IInstrumentStatus _instrumentStatus;
  readonly ICurrentMethodManager _currentMethodManager;
  readonly IEventAggregator _eventAggregator;
  readonly ISystemFailuresInfo _systemFailuresInfo;

  readonly IUnityContainer _container;
  
  #endregion
  
  #region LEGACY EVENT HANDLERS
  
  private void HandleCheckUseClusterSettings(CheckUseClusterSettingsArg arg)
  {
   if (InstrumentConfiguration.ApplicationType.IsSonoLab() && InstrumentConfiguration.IsClusterInstrument)
   {
    switch (arg.DatabaseKey)
    {
     case DatabaseKey.HandheldRFIDIsSupported:
     case DatabaseKey.UseHandheldRFID:
       arg.ClusterInstrumentName = InstrumentConfiguration.ClusterInstrumentName;
       break;
    }
   }
  }
   
  private void HandleCommandResult(bool connected)
  {
   _logger.Info($"HandleCommandResult({connected})");
     
   if(connected == false)
    HandheldRFID_DiscoveryAttempted = false;
     
   _eventAggregator.GetEvent<StatusHandheldRFIDConnectedChanged>().Publish(connected);
  }
  
  public HandheldScanningState State { get; private set; }

  private void HandleScanningStateChanged(HandheldScanningState state)
  {
   State = state;
  }
  
  #endregion
  
  #region LEGACY CAPTURE/AVAILABILITY
  
  readonly IClusterManagement _clusterManagement;
  readonly IClusterRepository _clusterRepository;

  private readonly StringWriteThroughCache _capturedHandheldCache;
  
  bool _handheldRFID_Captured = false;
  public bool HandheldRFID_Captured
  {
   get
   {
    return this._handheldRFID_Captured;
   }
   set
   {
    if (value || _handheldRFID_Captured)
    {
     _handheldRFID_Captured = value;

     _clusterManagement.NotifyHandheldCaptureChange(value);
    }
   }
  }

  bool _handheldRFID_Available = true; // wheter or not it's available to try to capture.
  public bool HandheldRFID_Available // Available to try to attempt to capture the handheld scanner
  {
   get
   {
    return this._handheldRFID_Available;
   }
   set
   {
    if (_handheldRFID_Available != value)
    {
     _handheldRFID_Available = value;

     _eventAggregator.GetEvent<HandheldRFIDAvailableChanged>().Publish(value);
    }
   }
  }
  #endregion
  
  public bool HandheldRFID_DiscoveryAttempted { get; private set; } = false;
  
  // Get a summary of all the serial ports.
  internal string CurrentSystemSerialPorts(string[] currPorts)
  {
   if (currPorts.Length == 0)
    return "No serial ports detected";

   var sb = new StringBuilder();
   foreach (var port in currPorts)
   {
    sb.Append(port + " ");
   }

   return sb.ToString().Trim();
  }
  
  public string LastPortUsed { get; private set; }
  public bool FailedCommOnLastPortUsed { get; private set; }

  private readonly StringWriteThroughCache _lastPortUsedCache;

  readonly IKeyValueRepository _keyValueRepository;

  private readonly BoolWriteThroughCache _isSupportedCache;
  private readonly BoolWriteThroughCache _useHandheldCache;
  
  private IHandheldDiscoveryResult _handheldDiscoveryResult = new HandheldDiscoveryResult(HandheldDiscoveryOutcome.Undetermined, string.Empty);
  public IHandheldDiscoveryResult LastHandheldDiscoveryResult
  {
   get => _handheldDiscoveryResult;
   set
   {
    _handheldDiscoveryResult = value;
   }
  }

  public bool LastCommandSucceeded => _handheldDevice != null && _handheldDevice.LastCommandSucceeded;
  
  private static readonly RFIDScanResult FAILED_SCAN = new RFIDScanResult(null, ScanOutcome.ScanFailure);
  private static readonly RFIDScanResult CANCELLED_SCAN = new RFIDScanResult(null, ScanOutcome.Cancelled);
  private static readonly RFIDScanResult NOT_CONNECTED = new RFIDScanResult(null, ScanOutcome.NotConnected);

  private static readonly ILogger _logger = LoggerManager.GetLogger();
 }
}
