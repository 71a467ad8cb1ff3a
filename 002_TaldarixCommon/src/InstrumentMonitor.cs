/*
 * Samples the bath water level on a background timer and periodically logs the recent readings
 * with their variance, raising the log to a warning when the readings scatter too much. The
 * constructor builds the timer, and once StartInstrumentMonitoring is called the timer runs
 * RunMonitor every configured interval. Each run adds one sample, and every fifth run logs the
 * window. Samples are kept only while water comes from the supply tank or recirculates, so each
 * logged window covers one unbroken stretch of those states. The level and temperature events only
 * update private fields on the UI thread; the samples are read from the instrument status instead.
 */
using System.Collections.Generic;
using Taldarix.Common.Helpers;
using Taldarix.Common.Interfaces;
using Prism.Events;

namespace Taldarix.Common
{
    public class InstrumentMonitor : IInstrumentMonitor
    {
        /// <summary>
        /// Window size: once 100 samples are held, each new one pushes out the oldest.
        /// </summary>
        private const int NUMBER_OF_LEVEL_SAMPLES = 100;
        private const int NUMBER_OF_LEVEL_SAMPLES_TO_TEST = 20;
        /// <summary>
        /// A variance of exactly 3.5 still logs at Info; only values above it warn.
        /// </summary>
        private const float BAD_VARIANCE_THRESHOLD = 3.5f;

        private const int TIME_TO_RUN_CHECKS = 5; // checks are run after this number X of timer runs

        private readonly ILogger _logger = LoggerManager.GetLogger("HealthCheckMonitor");
        private int runMonitorRunCount = 0;
        private Queue<float> recentWaterLevels = new Queue<float>();
        private IInstrumentStatus _instrumentStatus;
        private IEventAggregator _eventAggregator;
        private IStateLock _stateLock;
        private ThreadTimer _monitorTimer;

        private float _waterLevel;
        private float _waterTemperature;

        private void CheckWaterLevelSanity()
        {
            var message = "Water levels:";
            if (recentWaterLevels != null && recentWaterLevels.Count > 0)
            {
                foreach (var waterLevel in recentWaterLevels)
                {
                    message += string.Format("{0:F3}|", waterLevel);
                }

                // For samples 10, 12 and 14 the message reads Water levels:10.000|12.000|14.000|
                // and is followed on a new line by the Var and StdDev values.
                float variance = StatisticsExtensionsMethods.Variance(recentWaterLevels);
                float stddev = StatisticsExtensionsMethods.StandardDeviation(recentWaterLevels);

                if (variance > BAD_VARIANCE_THRESHOLD)
                {
                    _logger.Warn($"WARNING {message}" + string.Format("{0}Var={1}, StdDev={2}", System.Environment.NewLine, variance, stddev));
                }
                else
                {
                    _logger.Info($"{message}" + string.Format("{0}Var={1}, StdDev={2}", System.Environment.NewLine, variance, stddev));

                }
            }
        }

        private void CollectWaterLevel()
        {
            // don't track level unless water flow is in specific modes
            if (_instrumentStatus.WaterFlowStatus == WaterFlowState.Filling ||
                _instrumentStatus.WaterFlowStatus == WaterFlowState.Circulating)
            {
                // With acoustics disconnected in these modes, the window is neither cleared nor
                // extended, so older samples stay until the flow state changes.
                if (_instrumentStatus.AcousticsConnected)
                {
                    if (recentWaterLevels.Count >= NUMBER_OF_LEVEL_SAMPLES)
                    {
                        recentWaterLevels.Dequeue();
                    }

                    recentWaterLevels.Enqueue(_instrumentStatus.CurrentWaterLevel);
                }
            }
            else
            {
                _logger.Debug($"Clearing samples when water flow state = {_instrumentStatus.WaterFlowStatus}");
                recentWaterLevels.Clear();
            }
        }
        private void RunMonitor()
        {
            CollectWaterLevel();

            runMonitorRunCount++;

            // Resetting the count after each check means every fifth run since start triggers one:
            // runs 5, 10, 15 and so on.
            if (runMonitorRunCount % TIME_TO_RUN_CHECKS == 0)
            {
                CheckWaterLevelSanity();
                runMonitorRunCount = 0;
            }
        }

        private void HandleWaterLevelChanged(float waterLevel)
        {
            _waterLevel = waterLevel;
        }

        private void HandleWaterTemperatureChanged(float waterTemperature)
        {
            _waterTemperature = waterTemperature;
        }

        public InstrumentMonitor(IInstrumentStatus instrumentStatus, IEventAggregator eventAggregator, IStateLock stateLock)
        {
            _instrumentStatus = instrumentStatus;
            _eventAggregator = eventAggregator;
            _stateLock = stateLock;

            _monitorTimer = new ThreadTimer(RunMonitor, InstrumentConfiguration.Instrument_WaterMonitorTimerInterval,
                InstrumentConfiguration.Instrument_WaterMonitorTimerInterval, "Instrument Monitor Thread");

            _eventAggregator.GetEvent<Events.StatusWaterTemperatureChanged>().Subscribe((x) => HandleWaterTemperatureChanged(x), ThreadOption.UIThread);
            _eventAggregator.GetEvent<Events.StatusWaterLevelChanged>().Subscribe((x) => HandleWaterLevelChanged(x), ThreadOption.UIThread);
        }

        public virtual void StartInstrumentMonitoring()
        {
            if (_monitorTimer == null)
            {
                _monitorTimer = new ThreadTimer(RunMonitor, InstrumentConfiguration.Instrument_WaterMonitorTimerInterval,
                    InstrumentConfiguration.Instrument_WaterMonitorTimerInterval, "Instrument Monitor Thread");
            }
            _monitorTimer.Start();
        }

        public virtual void StopInstrumentMonitoring()
        {
            _monitorTimer?.Stop();
            // Dropping the timer releases it; a later StartInstrumentMonitoring call builds a
            // new one.
            _monitorTimer = null;
        }
    }
}
