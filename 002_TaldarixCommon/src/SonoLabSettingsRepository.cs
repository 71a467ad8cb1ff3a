using System;
using System.Collections.Generic;
using Taldarix.Common.Database;
using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
    public class SonoLabSettingsRepository : ISonoLabSettingsRepository
    {
        // THE DEPENDENCIES ~n
        private readonly IKeyValueRepository _keyValueRepository;

        // THE DEFAULT-constants ~n
        private const int DEFAULT_ARCHIVE_REMINDER_PERIOD = 90;
        private const bool DEFAULT_LOGIN_REQUIRED = false;
        private const bool DEFAULT_SONOLAB_ENABLED = false;
        private const bool DEFAULT_MOVE_TO_LOAD_AT_METHOD_END = false;
        private const PowerDisplay DEFAULT_POWER_DISPLAY = PowerDisplay.MeasuredPower;

        // THE CACHING FIELDS ~n
        private readonly BoolWriteThroughCache _loginRequiredCache;
        private readonly IntWriteThroughCache _remindToArchiveEveryCache;
        private readonly DateTimeWriteThroughCache _nextReminderDueDateCache;
        private readonly BoolWriteThroughCache _sonoLabEnabledCache;
        private readonly BoolWriteThroughCache _moveToLoadAtMethodEndCache;
        private readonly EnumWriteThroughCache<PowerDisplay> _powerDisplayCache;
        private readonly EnumWriteThroughCache<StartupWaterBehaviorOption> _startupWaterBehaviorWriteThroughCache;

        //------------------------------------------------------------------------
        // Inits a new instance of the Taldarix.Common.SonoLabSettingsRepository
        // class.
        //
        // Args:
        //      keyValueRepository: keyValueRepository ~n
        //------------------------------------------------------------------------
        public SonoLabSettingsRepository(IKeyValueRepository keyValueRepository)
        {
            _keyValueRepository = keyValueRepository;

            _loginRequiredCache = new BoolWriteThroughCache(_keyValueRepository, DatabaseKey.LoginRequired);
            _remindToArchiveEveryCache = new IntWriteThroughCache(_keyValueRepository, DatabaseKey.RemindToArchiveEvery);
            _nextReminderDueDateCache = new DateTimeWriteThroughCache(_keyValueRepository, DatabaseKey.NextArchiveReminderDueDate);
            _sonoLabEnabledCache = new BoolWriteThroughCache(_keyValueRepository, DatabaseKey.SonoLabEnabled);
            _startupWaterBehaviorWriteThroughCache = new EnumWriteThroughCache<StartupWaterBehaviorOption>(_keyValueRepository, DatabaseKey.StartupWaterBehavior, StartupWaterBehaviorOption.ControlTemperature);
            _moveToLoadAtMethodEndCache = new BoolWriteThroughCache(_keyValueRepository, DatabaseKey.MoveToLoadAtMethodEnd);
            _powerDisplayCache = new EnumWriteThroughCache<PowerDisplay>(_keyValueRepository, DatabaseKey.PowerDisplay, DEFAULT_POWER_DISPLAY);
        }

        //------------------------------------------------------------------------
        // Ges or sets login required.
        // Backed by the cache above.
        //------------------------------------------------------------------------
        public bool LoginRequired
        {
            get => _loginRequiredCache.Value ?? DEFAULT_LOGIN_REQUIRED;
            set => _loginRequiredCache.Value = value;
        }

        //------------------------------------------------------------------------
        // Gets or sets remind to archive every.
        // Backed by the cache above.
        //------------------------------------------------------------------------
        public int RemindToArchiveEvery
        {
            get => _remindToArchiveEveryCache.Value ?? DEFAULT_ARCHIVE_REMINDER_PERIOD;
            set => _remindToArchiveEveryCache.Value = value;
        }

        //------------------------------------------------------------------------
        // Gets or sets the next reminder due date.
        // Backed by the cache above.
        //------------------------------------------------------------------------
        public DateTime NextReminderDueDate
        {
            get
            {
                // if not cached then calculate it based on the remind period ~n
                var dateTime = _nextReminderDueDateCache.Value;
                if (dateTime == null)
                {
                    dateTime = DateTime.Now.AddDays(RemindToArchiveEvery);
                    NextReminderDueDate = dateTime.Value;
                }

                return dateTime.Value;
            }

            set => _nextReminderDueDateCache.Value = value;
        }

        //------------------------------------------------------------------------
        // Gets or sets a value indicating whether sono lab enabled.
        // Backed by the cache above.
        //------------------------------------------------------------------------
        public bool SonoLabEnabled
        {
            get => _sonoLabEnabledCache.Value ?? DEFAULT_SONOLAB_ENABLED;
            set => _sonoLabEnabledCache.Value = value;
        }

        //------------------------------------------------------------------------
        // Gets or sets a value indicating whether move to load at method end.
        // Backed by the cache above.
        //------------------------------------------------------------------------
        public bool MoveToLoadAtMethodEnd
        {
            get => _moveToLoadAtMethodEndCache.Value ?? DEFAULT_MOVE_TO_LOAD_AT_METHOD_END;
            set => _moveToLoadAtMethodEndCache.Value = value;
        }

        //------------------------------------------------------------------------
        // Information describing the last board setting failures.
        // This is a big chunky value that only gets stored occasionally,
        // so it is read from and written to the repository directly, without caching.
        //------------------------------------------------------------------------
        public Dictionary<string, List<DateTime>> LastBoardSettingFailures
        {
            get
            {
                return _keyValueRepository.GetObjectValue<Dictionary<string, List<DateTime>>>(DatabaseKey.BoardSettingsFailures, out bool found);
            }

            set => _keyValueRepository.SetValue(DatabaseKey.BoardSettingsFailures, value);
        }

        //------------------------------------------------------------------------
        // Gets or sets the startup water behavior.
        // Backed by the cache above.
        //------------------------------------------------------------------------
        public StartupWaterBehaviorOption StartupWaterBehavior
        {
            get => _startupWaterBehaviorWriteThroughCache.Value;
            set
            {
                if (StartupWaterBehavior != value)
                {
                    _startupWaterBehaviorWriteThroughCache.Value = value;
                }
            }
        }

        //------------------------------------------------------------------------
        // Gets or sets the power in the UI
        // Backed by the cache above.
        //------------------------------------------------------------------------
        public PowerDisplay PowerDisplay
        {
            get => _powerDisplayCache.HasValue ? _powerDisplayCache.Value : DEFAULT_POWER_DISPLAY;
            set
            {
                if (PowerDisplay != value)
                {
                    _powerDisplayCache.Value = value;
                }
            }
        }
    }
}
