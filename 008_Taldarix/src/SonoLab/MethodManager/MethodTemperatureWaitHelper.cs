using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using System;
using System.Diagnostics;

namespace Taldarix.SonoLab.MethodManager
{
  /// <summary>
  /// Like the name says, the primary purpose of this class is to help waiting for the method temperature.
  /// However, at some point, we realized we could take advantage of the fact that we're doing that to also
  /// check that the temperature is changing fast enough while we wait for it.  We expose temperature range in
  /// some methods, because it's really mostly used by the GUI to know if it should check that the temp is
  /// in range.  
  /// </summary>
  public class MethodTemperatureWaitHelper
  {
    // Outside the first check to determine what the change was by (one minute until we see temp rate starting to stabilize in an acrylic tube)
    private const double MINUTES_TO_IGNORE_FOR_FIRST_PROGRESS_CHECK = 1.0;

    // Multiply by this to convert ms to minutes
    private const double MINUTES_PER_MILLISECOND = 1.0/(60*1000);

    // Because Stopwatch works in milliseconds.  I guess TimeSpan does too.  Seems a weird choice,
    // but whatever ...
    private const int MILLISECONDS_PER_SECOND = 1000;


    private const float TEMPERATURE_TOLERANCE = 0.1F;

    private IInstrumentStatus _instrumentStatus;
    private ICurrentMethodManager _currentMethodManager;
    private IInstrument _instrument;
    private IMethod _method;
    private bool _useInitialTemperatureRange;
    private float _temperatureSetpoint;

    private float _lastProgressCheckTemperature;
    private Stopwatch _stopwatch;
    private long _nextProgressCheckMilliseconds;
    private long _lastProgressCheckMilliseconds;
    private int _progressCheckNumber;
    private bool _progressCheckTimeHasBeenExtended;
    private static readonly ILogger _logger = LoggerManager.GetLogger();

    public float MinTargetTemp
    {
      get
      {
        return _useInitialTemperatureRange
                 ? _method.TempSetpoint - InstrumentConfiguration.Method_InitialTemperatureTolerance - TEMPERATURE_TOLERANCE
                 : _method.MinTempResumeValue;
      }
    }

    public float MaxTargetTemp
    {
      get
      {
        return _useInitialTemperatureRange
                 ? _method.TempSetpoint + InstrumentConfiguration.Method_InitialTemperatureTolerance + TEMPERATURE_TOLERANCE
                 : _method.MaxTempResumeValue;
      }
    }

    public TimeSpan WaitTime
    {
      get { return _stopwatch.Elapsed; }
    }

    public MethodTemperatureWaitHelper(IInstrumentStatus instrumentStatus, ICurrentMethodManager currentMethodManager, IInstrument instrument) 
    {
      _instrumentStatus = instrumentStatus;
      _currentMethodManager = currentMethodManager;
      _instrument = instrument;
      _stopwatch = new Stopwatch();
    }

    public void Start(bool firstWaitForTempOfMethod, float temperatureSetpoint)
    {
      _method = _currentMethodManager.CurrentMethod;
      _useInitialTemperatureRange = firstWaitForTempOfMethod && InstrumentConfiguration.Instrument.GetWaterControlScheme().DirectlyControlsBathTemperature();
      _lastProgressCheckTemperature = _instrumentStatus.CurrentWaterTemp;
      _temperatureSetpoint = temperatureSetpoint;
      _stopwatch.Restart();
      _lastProgressCheckMilliseconds = 0;
      _nextProgressCheckMilliseconds = InstrumentConfiguration.Water_FirstTemperatureCheckInterval * MILLISECONDS_PER_SECOND;
      _progressCheckNumber = 0;
      _progressCheckTimeHasBeenExtended = false;
    }

    public bool IsTemperatureInRange()
    {
      bool result = false;

      var temperatureInRanges = TemperatureInRange();
      if (temperatureInRanges.Target)
      {
        _stopwatch.Stop();
        result = true;
      }
      else if (_stopwatch.ElapsedMilliseconds > _nextProgressCheckMilliseconds)
      {
        // Temperature IS within the method range, but not within the target range.
        // We will keep running.
        if (temperatureInRanges.Method)
        {
          if (_progressCheckTimeHasBeenExtended)
          {
            // We've already waited for the target temp enough, so stop, but go ahead and proceed with the method.
            _stopwatch.Stop();
            result = true;
            _logger.Info("Temperature is within method range but not within target range and we've already waited extra time: proceed with method");
          }
          else
          {
            // Wait to see if it comes within the target range
            _progressCheckTimeHasBeenExtended = true;
            _nextProgressCheckMilliseconds += InstrumentConfiguration.Water_SubsequentTemperatureCheckInterval * MILLISECONDS_PER_SECOND;
            _logger.Info($"Temperature is within method range but not within target range: waiting {_nextProgressCheckMilliseconds} ms to see if it comes within target range");
          }
        }
        else
        {
          // Check that the temperature is changing fast enough.  Only do so from then on after the first temperature check
          _progressCheckNumber++;
          _nextProgressCheckMilliseconds += InstrumentConfiguration.Water_SubsequentTemperatureCheckInterval * MILLISECONDS_PER_SECOND;
          if (!TemperatureIsChangingFastEnough())
          {
            _stopwatch.Stop();
            var currentWaterTemp = _instrumentStatus.CurrentWaterTemp;
            var tempString = currentWaterTemp < 0 ? "N/A" : $"{currentWaterTemp:F4}";
            throw new SonoLabMethodTemperatureTimeoutException($"Current temp={tempString}, Temp Setpoint={_temperatureSetpoint:F2}, Elapsed time={_stopwatch.Elapsed.TotalMinutes:F2} minutes, Range={MinTargetTemp} to {MaxTargetTemp}");
          }

          _instrument.TempSetpoint = _method.TempSetpoint;
        }
      }

      return result;
    }

    private bool TemperatureIsChangingFastEnough()
    {
      // Update instrument status
      _instrumentStatus.CurrentWaterTemp = _instrument.CurrentTemp;

      float currentTemperature = _instrumentStatus.CurrentWaterTemp;
      double elapsedMinutes = ((_stopwatch.ElapsedMilliseconds - _lastProgressCheckMilliseconds) * MINUTES_PER_MILLISECOND) - (_progressCheckNumber == 1 ? MINUTES_TO_IGNORE_FOR_FIRST_PROGRESS_CHECK : 0);

      if (elapsedMinutes == 0)
        throw new SonoLabInvalidStateException("elapsedMinutes is zero");

      double rateOfChange = (currentTemperature - _lastProgressCheckTemperature) / elapsedMinutes;
      _lastProgressCheckMilliseconds = _stopwatch.ElapsedMilliseconds;
      _lastProgressCheckTemperature = currentTemperature;
      _logger.Info($"Checking temperature change progress, rate={rateOfChange:F4} degrees/minute, current temperature={currentTemperature}, min rate={InstrumentConfiguration.Water_MinimumTemperatureChangeRate:F4}");
      if (InstrumentConfiguration.Water_MinimumTemperatureChangeRate <= 0)
        return true;

      return Math.Abs(rateOfChange) >= InstrumentConfiguration.Water_MinimumTemperatureChangeRate;
    }

    private (bool Target, bool Method) TemperatureInRange()
    {
      // If we're in a mode where we never care about the temperature, we always return true 
      if (_instrumentStatus.OverrideTemp)
        return (true, true);

      float currentTemperature = _instrumentStatus.CurrentWaterTemp;
      bool inTargetRange = currentTemperature >= MinTargetTemp - TEMPERATURE_TOLERANCE && currentTemperature <= MaxTargetTemp + TEMPERATURE_TOLERANCE;
      bool inMethodRange = currentTemperature >= _method.MinRunningTemp - TEMPERATURE_TOLERANCE && currentTemperature <= _method.MaxRunningTemp + TEMPERATURE_TOLERANCE;

      return (inTargetRange, inMethodRange);
    }
  }
}
