/*
 * Stores the instrument's weekly schedule and related flags and times in a key-value repository.
 * Each scalar setting is read and written through its own write-through cache, and a missing value
 * falls back to a default or to instrument configuration. The Schedule object is loaded lazily and
 * compared with a copy of the last saved version. Changes to ready and off settings can then be
 * detected when saving, and the matching last ready and off times are reset to DateTime.MinValue
 * so they are calculated again. Changing ScheduleIsEnabled or PeriodicFillIsEnabled publishes an
 * event on the event aggregator.
 */
using System;
using System.Linq;
using Taldarix.Common;
using Taldarix.Common.Database;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Prism.Events;

namespace Taldarix.SonoLab.Scheduler
{
  public class ScheduleRepository : IScheduleRepository
  {
    #region Member Variables

    private static readonly ILogger _logger = LoggerManager.GetLogger();

    private Cluster.IClusterRepository _clusterRepository;
    /// <summary>
    /// Null until the first Schedule read, and set back to null by ResetScheduleCaches.
    /// </summary>
    private Schedule _schedule;
    private IKeyValueRepository _keyValueRepository;
    private IEventAggregator _eventAggregator;

    private BoolWriteThroughCache _scheduleIsEnabledCache;
    private BoolWriteThroughCache _useCommonScheduleCache;
    private BoolWriteThroughCache _periodicFillIsEnabledCache;
    private TimeSpanWriteThroughCache _periodicFillIntervalCache;
    private DateTimeWriteThroughCache _lastScheduleReadyDateTimeCache;
    private DateTimeWriteThroughCache _lastScheduleOffDateTimeCache;
    private DateTimeWriteThroughCache _lastWaterLevelChangeDateTimeCache;

    /// <summary>
    /// A copy of the schedule as last loaded or saved, which SaveSchedule compares against today's
    /// setting. Null means no comparison is made.
    /// </summary>
    private Schedule _lastSavedSchedule;

    #endregion Member Variables

    #region Properties

    public Schedule Schedule
    {
      get
      {
        // The first read loads from the repository, or creates and saves a default schedule.
        if (_schedule == null)
        {
          LoadSchedule();
        }

        return _schedule;
      }
    }

    public bool UseCommonSchedule
    {
      get
      {
        // Reads as true when no value is stored.
        return _useCommonScheduleCache.Value ?? true;
      }
      set
      {
        if (UseCommonSchedule != value)
        {
          _logger.Info($"UseClusterSchedule changed from {UseCommonSchedule} to {value}");
          // The caches are reset before the new value is written, so the next Schedule read
          // reloads from the repository.
          ResetScheduleCaches();

          _useCommonScheduleCache.Value = value;
        }
      }
    }

    /// <summary>
    /// The flags are not flushed here. Only the schedule, its saved copy, the periodic-fill
    /// interval and the three stored times are flushed.
    /// </summary>
    public void ResetScheduleCaches()
    {
      _schedule = null;
      _lastSavedSchedule = null;
      _periodicFillIntervalCache.FlushCache();
      _lastScheduleReadyDateTimeCache.FlushCache();
      _lastScheduleOffDateTimeCache.FlushCache();
      _lastWaterLevelChangeDateTimeCache.FlushCache();
    }

    public bool ScheduleIsEnabled
    {
      get
      {
        return _scheduleIsEnabledCache.Value ?? false;
      }
      set
      {
        // Writes and publishes only on a real change, so setting the current value does nothing.
        if (ScheduleIsEnabled != value)
        {
          _logger.Info($"ScheduleIsEnabled changed from {ScheduleIsEnabled} to {value}");

          _scheduleIsEnabledCache.Value = value;
          _eventAggregator.GetEvent<ScheduleIsEnabledChanged>().Publish(value);
        }
      }
    }

    public DateTime LastScheduleReadyDateTime
    {
      get
      {
        // DateTime.MinValue stands for no stored time, and ClearLastTimes writes that value to
        // clear one.
        return _lastScheduleReadyDateTimeCache.Value ?? DateTime.MinValue;
      }
      set { _lastScheduleReadyDateTimeCache.Value = value; }
    }

    public DateTime LastScheduleOffDateTime
    {
      get
      {
        return _lastScheduleOffDateTimeCache.Value ?? DateTime.MinValue;
      }
      set { _lastScheduleOffDateTimeCache.Value = value; }
    }

    public bool PeriodicFillIsEnabled
    {
      get
      {
        bool? cachedValue = _periodicFillIsEnabledCache.Value;
        if (cachedValue != null)
        {
          return cachedValue.Value;
        }

        // With nothing stored, periodic fill is on only when it is on by default and auto-fill is
        // supported.
        return InstrumentConfiguration.Water_PeriodicFillDefaultIsEnabled && InstrumentConfiguration.Water_AutoFillIsSupported;
      }
      set
      {
        if (PeriodicFillIsEnabled != value)
        {
          _logger.Info($"PeriodicFillIsEnabled changed from {PeriodicFillIsEnabled} to {value}");

          _periodicFillIsEnabledCache.Value = value;
          _eventAggregator.GetEvent<PeriodicFillIsEnabledChanged>().Publish(value);
        }
      }
    }

    public TimeSpan PeriodicFillInterval
    {
      get
      {
        TimeSpan? cachedValue = _periodicFillIntervalCache.Value;
        if (cachedValue != null)
        {
          return cachedValue.Value;
        }

        return InstrumentConfiguration.Water_PeriodicFillDefaultInterval;
      }
      set
      {
        if (PeriodicFillInterval != value)
        {
          _logger.Info($"PeriodicFillInterval changed from {PeriodicFillInterval} to {value}");
          _periodicFillIntervalCache.Value = value;
        }
      }
    }

    public DateTime LastWaterLevelChangeDateTime
    {
      get
      {
        DateTime? cachedValue = _lastWaterLevelChangeDateTimeCache.Value;
        return cachedValue ?? DateTime.MinValue;
      }
      set
      {
        _lastWaterLevelChangeDateTimeCache.Value = value;
      }
    }

    #endregion Properties

    public ScheduleRepository(IKeyValueRepository keyValueRepository, IEventAggregator eventAggregator, Cluster.IClusterRepository clusterRepository)
    {
      _keyValueRepository = keyValueRepository;
      _eventAggregator = eventAggregator;
      _clusterRepository = clusterRepository;

      _useCommonScheduleCache = new BoolWriteThroughCache(_keyValueRepository, DatabaseKey.UseCommonSchedule);
      _scheduleIsEnabledCache = new BoolWriteThroughCache(_keyValueRepository, DatabaseKey.ScheduleIsEnabled);
      _periodicFillIsEnabledCache = new BoolWriteThroughCache(_keyValueRepository, DatabaseKey.PeriodicFillIsEnabled);
      _periodicFillIntervalCache = new TimeSpanWriteThroughCache(_keyValueRepository, DatabaseKey.PeriodicFillInterval);

      _lastScheduleOffDateTimeCache = new DateTimeWriteThroughCache(_keyValueRepository, DatabaseKey.LastScheduleOffDateTime);
      _lastScheduleReadyDateTimeCache = new DateTimeWriteThroughCache(_keyValueRepository, DatabaseKey.LastScheduleReadyDateTime);
      _lastWaterLevelChangeDateTimeCache = new DateTimeWriteThroughCache(_keyValueRepository, DatabaseKey.LastWaterLevelChangeDateTime);

      // Forces the flags off on instruments without the feature. Example: auto-fill is unsupported
      // and nothing is stored. The getter then returns false, the setter sees no change and
      // nothing is written. The setter writes and publishes only when true was stored earlier.
      if (!InstrumentConfiguration.Schedule_IsSupported)
      {
        ScheduleIsEnabled = false;
      }

      if (!InstrumentConfiguration.Water_AutoFillIsSupported)
      {
        PeriodicFillIsEnabled = false;
      }
    }

    /// <summary>
    /// _schedule must be set before this call, by reading Schedule or through
    /// CreateDefaultSchedule. The comparison runs before _lastSavedSchedule is replaced, so it sees
    /// the previous saved state.
    /// </summary>
    public void SaveSchedule()
    {
      ClearDatabaseDateTimesIfTodaysScheduleChanged();
      _keyValueRepository.SetValue(DatabaseKey.Schedule, _schedule);
      // Keeping a copy means later edits to _schedule do not change the saved baseline.
      _lastSavedSchedule = _schedule.Copy();
    }

    // If today's schedule was changed then clear the last schedule off and/or ready datetime. This is
    // so the new settings will be used instead of using the previous days times.
    private void ClearDatabaseDateTimesIfTodaysScheduleChanged()
    {
      if (_lastSavedSchedule == null)
      {
        return;
      }
      // SingleOrDefault throws InvalidOperationException if two settings share today's day. Today
      // comes from local time through DateTime.Now.
      ScheduleSetting currentScheduleSetting = _schedule.Settings.SingleOrDefault(setting => setting.DayOfTheWeek == DateTime.Now.DayOfWeek);
      ScheduleSetting lastSavedScheduleSetting = _lastSavedSchedule.Settings.SingleOrDefault(setting => setting.DayOfTheWeek == DateTime.Now.DayOfWeek);

      if (currentScheduleSetting != null && lastSavedScheduleSetting != null)
      {
        // On SonoLab the comparison is applied once and the method returns. Otherwise it is
        // applied once for each cluster instrument that uses the common schedule.
        if (InstrumentConfiguration.ApplicationType.IsSonoLab())
        {
          ClearLastTimes(currentScheduleSetting, lastSavedScheduleSetting);
          return;
        }

        InstrumentConfiguration.IsClusterInstrument = true;

        foreach (Cluster.ClusterInstrument item in _clusterRepository.ClusterInstruments)
        {
          // For each cluster instrument, the global instrument name is set and the
          // UseCommonSchedule cache is flushed. UseCommonSchedule is then read fresh while that
          // name is in effect.
          InstrumentConfiguration.ClusterInstrumentName = item.Name;
          _useCommonScheduleCache.FlushCache();

          if (UseCommonSchedule)
          {
            ClearLastTimes(currentScheduleSetting, lastSavedScheduleSetting);
          }
        }

        // The global cluster settings are restored and the cache is flushed again, so later reads
        // do not keep the last instrument's value.
        InstrumentConfiguration.IsClusterInstrument = false;
        InstrumentConfiguration.ClusterInstrumentName = string.Empty;
        _useCommonScheduleCache.FlushCache();
      }
    }

    private void ClearLastTimes(ScheduleSetting currentScheduleSetting, ScheduleSetting lastSavedScheduleSetting)
    {
      // Ready equality also covers MethodName and EnablePeriodicFill, so changing either of them
      // clears the last ready time as well.
      if (!currentScheduleSetting.ReadyEquals(lastSavedScheduleSetting))
      {
        LastScheduleReadyDateTime = DateTime.MinValue;
      }

      if (!currentScheduleSetting.OffEquals(lastSavedScheduleSetting))
      {
        LastScheduleOffDateTime = DateTime.MinValue;
      }
    }

    private void LoadSchedule()
    {
      // The copy is taken after a default is created, so the baseline always matches the schedule
      // just loaded or created.
      _schedule = _keyValueRepository.GetObjectValue<Schedule>(DatabaseKey.Schedule, out bool found);
      if (!found)
      {
        CreateDefaultSchedule();
      }

      _lastSavedSchedule = _schedule.Copy();
    }

    private void CreateDefaultSchedule()
    {
      // Each default day has ready at 08:00 and off at 18:00, with both disabled and no method.
      TimeSpan readyTimeOffset = new TimeSpan(8, 0, 0);
      TimeSpan offTimeOffset = new TimeSpan(18, 0, 0);
      // Settings are indexed by (int)DayOfWeek, where Sunday is 0 and Saturday is 6, and each
      // entry's DayOfTheWeek matches its index.
      _schedule = new Schedule()
      {
        Settings = new ScheduleSetting[7]
      };

      _schedule.Settings[(int)DayOfWeek.Sunday] = new ScheduleSetting()
      {
        DayOfTheWeek = DayOfWeek.Sunday,
        MethodName = string.Empty,
        OffEnabled = false,
        ReadyEnabled = false,
        OffTime = offTimeOffset,
        ReadyTime = readyTimeOffset
      };

      _schedule.Settings[(int)DayOfWeek.Monday] = new ScheduleSetting()
      {
        DayOfTheWeek = DayOfWeek.Monday,
        MethodName = string.Empty,
        OffEnabled = false,
        ReadyEnabled = false,
        OffTime = offTimeOffset,
        ReadyTime = readyTimeOffset
      };

      _schedule.Settings[(int)DayOfWeek.Tuesday] = new ScheduleSetting()
      {
        DayOfTheWeek = DayOfWeek.Tuesday,
        MethodName = string.Empty,
        OffEnabled = false,
        ReadyEnabled = false,
        OffTime = offTimeOffset,
        ReadyTime = readyTimeOffset
      };

      _schedule.Settings[(int)DayOfWeek.Wednesday] = new ScheduleSetting()
      {
        DayOfTheWeek = DayOfWeek.Wednesday,
        MethodName = string.Empty,
        OffEnabled = false,
        ReadyEnabled = false,
        OffTime = offTimeOffset,
        ReadyTime = readyTimeOffset
      };

      _schedule.Settings[(int)DayOfWeek.Thursday] = new ScheduleSetting()
      {
        DayOfTheWeek = DayOfWeek.Thursday,
        MethodName = string.Empty,
        OffEnabled = false,
        ReadyEnabled = false,
        OffTime = offTimeOffset,
        ReadyTime = readyTimeOffset
      };

      _schedule.Settings[(int)DayOfWeek.Friday] = new ScheduleSetting()
      {
        DayOfTheWeek = DayOfWeek.Friday,
        MethodName = string.Empty,
        OffEnabled = false,
        ReadyEnabled = false,
        OffTime = offTimeOffset,
        ReadyTime = readyTimeOffset
      };

      _schedule.Settings[(int)DayOfWeek.Saturday] = new ScheduleSetting()
      {
        DayOfTheWeek = DayOfWeek.Saturday,
        MethodName = string.Empty,
        OffEnabled = false,
        ReadyEnabled = false,
        OffTime = offTimeOffset,
        ReadyTime = readyTimeOffset
      };

      // _lastSavedSchedule is still null at this point, so saving skips the today-changed check.
      SaveSchedule();
    }
  }
}
