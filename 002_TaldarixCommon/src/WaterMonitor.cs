/*
 * Watches the instrument's cooling water. A timer started in the constructor asks the instrument
 * to check the chiller while no method is executing, and publishes a critical coolant flow error
 * message when that check sets the critical chiller error. Water level readings are kept in a
 * rolling window while collection is allowed: acoustics connected, no critical error, no method
 * executing and water flow off. About every two seconds the window's standard deviation is logged.
 * Windows above the threshold are timestamped in a queue that decides the status's bad water level
 * sensor flag.
 */
using System;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Taldarix.Common.Interfaces;
using Taldarix.Common.Helpers;
using Taldarix.Common.Events;
using System.Diagnostics;
using Taldarix.Common;
using System.Collections.Generic;

namespace Taldarix.Common
{
	public class WaterMonitor : IWaterMonitor
	{
		private readonly ILogger _logger = LoggerManager.GetLogger("WaterMonitor");
		private IInstrument _instrument;
		private IInstrumentStatus _instrumentStatus;
		private IEventAggregator _eventAggregator;
		private ThreadTimer _statusTimer;

		/// <summary>
		/// Rolling window holding at most NUMBER_OF_LEVEL_SAMPLES readings, with the oldest dropped
		/// first when it is full.
		/// </summary>
		Queue<float> _waterLevelsWindow = new Queue<float>();
		/// <summary>
		/// Timestamps of windows whose spread exceeded the threshold, capped at
		/// MAX_NUM_OF_BAD_WATER_LEVEL_WINDOWS entries.
		/// </summary>
		Queue<DateTime> _badWaterLevelWindows = new Queue<DateTime>();
		MethodState _methodState = MethodState.Idle;
		WaterFlowState _waterFlowState = WaterFlowState.Unknown;
		bool _criticalError = false;
		bool _collectingWaterLevels = false;
		const int NUMBER_OF_LEVEL_SAMPLES = 15;
		const float BAD_STD_DIV_THRESHOLD = 6;
		const int MAX_NUM_OF_BAD_WATER_LEVEL_WINDOWS = 10;
		const int TIME_PERIOD_TO_TEST_FOR_BAD_WINDOWS = 300000;  // 5 mins
		const int WATER_LEVEL_SANITY_CHECK_INTERVAL_MS = 2000;
		private Stopwatch _stopWatch = new Stopwatch();

		public WaterMonitor(IInstrument instrument, IInstrumentStatus instrumentStatus, IEventAggregator eventAggregator)
		{
			_instrument = instrument;
			_instrumentStatus = instrumentStatus;
			_eventAggregator = eventAggregator;

			_eventAggregator.GetEvent<MethodStateChanged>().Subscribe(HandleMethodStateChanged);

			StartupMessageHelper.SetStartupMessage("Starting Water Status Monitor", _logger);

			// start a timer which will check errors on the chiller and publish to the UI when they occur
			_logger.Info("Starting Instrument Status Monitor Timer");
			// The configured interval is given for both of the timer's time arguments, and each
			// tick runs CheckChillerErrors.
			_statusTimer = new ThreadTimer(() => CheckChillerErrors(), InstrumentConfiguration.Instrument_WaterMonitorTimerInterval, InstrumentConfiguration.Instrument_WaterMonitorTimerInterval, "WaterMonitor");

			_statusTimer.Start();
		}

		private void CheckWaterLevelSanity()
		{
			string levels = string.Empty;
			// An empty window logs nothing and records no bad window.
			if (_waterLevelsWindow != null && _waterLevelsWindow.Count > 0)
			{
				foreach (float waterLevel in _waterLevelsWindow)
				{
					levels += $"{waterLevel:F2},";
				}

				float levelsStdDiv = _waterLevelsWindow.StandardDeviation();
				// Columns: method executing, in motion, acoustics on, standard deviation, bad
				// window count, then the window's levels.
				string logValues = $"{_methodState.IsExecuting()}, {_instrumentStatus.InMotion}, {_instrumentStatus.AcousticsOn}, {levelsStdDiv:F2}, {_badWaterLevelWindows.Count}, {levels}";

				if (levelsStdDiv > BAD_STD_DIV_THRESHOLD)
				{
					_logger.Warn(logValues);
					Trace.WriteLine("Found bad water level window" + Environment.NewLine + " " + logValues);
					AddBadWaterLevelWindow();
				}
				else
				{
					_logger.Info(logValues);
				}
			}
		}

		private void AddBadWaterLevelWindow()
		{
			// Counted before the enqueue, so the first ten bad windows always leave the flag
			// false, with elapsedTime 0.
			int numBadLevelWindows = _badWaterLevelWindows.Count;
			DateTime nowTime = DateTime.Now;
			double elapsedTime = 0;

			// if we have reached the max num of windows allowed remove one, just keep
			// track of the latest or longest window
			if (numBadLevelWindows >= MAX_NUM_OF_BAD_WATER_LEVEL_WINDOWS)
			{
				_badWaterLevelWindows.Dequeue();
				// Measured from the oldest timestamp still kept after the drop. Example: with ten
				// stored, the eleventh bad window drops the first and compares now with the
				// second; a gap of at least 300000 ms sets the flag true, otherwise false.
				elapsedTime = (nowTime - _badWaterLevelWindows.Peek()).TotalMilliseconds;
			}

			_badWaterLevelWindows.Enqueue(nowTime);

			// check if we have reached the max and if the window that we have seen the max number in is greater than the expected number of seconds
			if (numBadLevelWindows >= MAX_NUM_OF_BAD_WATER_LEVEL_WINDOWS && elapsedTime >= TIME_PERIOD_TO_TEST_FOR_BAD_WINDOWS)
			{
				Trace.WriteLine($"BadWaterLevelSensor = TRUE because Number of bad level windows = {numBadLevelWindows} found in {elapsedTime}ms");
				_instrumentStatus.BadWaterLevelSensor = true;
			}
			else
			{
				Trace.WriteLine($"BadWaterLevelSensor = FALSE because Number of bad level windows = {numBadLevelWindows} found in {elapsedTime}ms");
				_instrumentStatus.BadWaterLevelSensor = false;
			}
		}

		private void HandleWaterLevelChanged(float waterLevel)
		{
			if (_collectingWaterLevels)
			{
				// The stopwatch is only stopped, not reset, while collection is off, so time
				// already counted carries into the next collecting period.
				if(!_stopWatch.IsRunning)
				{
					_stopWatch.Start();
				}

				if (_waterLevelsWindow.Count >= NUMBER_OF_LEVEL_SAMPLES)
				{
					_waterLevelsWindow.Dequeue();
				}

				_waterLevelsWindow.Enqueue(waterLevel);

				// A check runs on the first reading that arrives after more than 2000 ms, and then
				// the stopwatch restarts from zero.
				if (_stopWatch.ElapsedMilliseconds > WATER_LEVEL_SANITY_CHECK_INTERVAL_MS)
				{
					CheckWaterLevelSanity();
					_stopWatch.Restart();
				}
			}
			else
			{
				if(_stopWatch.IsRunning)
				{
					_stopWatch.Stop();
				}
			}
		}

		private void HandleWaterFlowStatusChanged(WaterFlowState waterFlowState)
		{
			// States for which IsRequestedState returns true are ignored; only the others update
			// the stored state and the collection decision.
			if (waterFlowState.IsRequestedState() == false)
			{
				_waterFlowState = waterFlowState;
				_collectingWaterLevels = NeedCollectWaterLevels();
			}
		}

		private void HandleMethodStateChanged(MethodState methodState)
		{
			// The value is only stored here; the flow-state and critical-error handlers recompute
			// the collection decision from it.
			_methodState = methodState;
		}

		private void HandleCriticalErrorChanged(bool criticalError)
		{
			_criticalError = criticalError;
			_collectingWaterLevels = NeedCollectWaterLevels();
		}

		private bool NeedCollectWaterLevels()
		{
			// The conditions are checked in this order and the first failing one is logged; only
			// the water-flow branch also clears the collected samples.
			if (_instrumentStatus.AcousticsConnected == false)
			{
				_logger.Info("Stopping water level logging: Acoustics not connected");
				return false;
			}
			else if (_criticalError == true)
			{
				_logger.Info("Stopping water level logging: Critical Error");
				return false;
			}
			else if (_methodState.IsExecuting() == true)
			{
				_logger.Info("Stopping water level logging: Method is running");
				return false;
			}
			else if (_waterFlowState != WaterFlowState.Off)
			{
				_logger.Info($"Stopping water level logging: water flow state = {_instrumentStatus.WaterFlowStatus}, water samples cleared");
				_waterLevelsWindow.Clear();
				return false;
			}

			return true;
		}

		private void CheckChillerErrors()
		{
			// This is skipped while a method executes or while a critical chiller error is already
			// set. As a result, the message is published only when a check here turns the flag
			// true.
			if(_methodState.IsntExecuting() && _instrumentStatus.CriticalChillerError == false)
			{
				_instrument.CheckChillerErrors();

				if (_instrumentStatus.CriticalChillerError)
				{
					string message = _instrument.CreateCriticalErrorMessage("");
					_eventAggregator.GetEvent<StatusCriticalCoolantFlowError>().Publish(message);
				}
			}
		}
	}
}
