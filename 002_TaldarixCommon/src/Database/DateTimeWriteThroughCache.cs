using System;

namespace Taldarix.Common.Database
{
    /// <summary>
    /// Represents an in-memory cache-wrapper around a DateTime? field
    /// that is backed-up to the database.
    /// </summary>
    public class DateTimeWriteThroughCache
    {
        /// <summary>
        /// DateTimes in ProtocolParameters.Database have to be able to represent
        /// DateTime.MaxValue, which is 9999, 12, 31--but in .NET 4.0 sqlite is limited to 
        /// 9999, 1, 1
        /// </summary>
        private static readonly DateTime MAX_VALUE = new DateTime(9999, 1, 1);

        private IKeyValueRepository _keyValueRepository;
        private DatabaseKey _key;
        private bool _initialized = false;
        private DateTime? _value = null;

        public DateTimeWriteThroughCache(IKeyValueRepository keyValueRepository, string key)
            : this(keyValueRepository, (DatabaseKey) Enum.Parse(typeof(DatabaseKey), key))
        {
        }

        public DateTimeWriteThroughCache(IKeyValueRepository keyValueRepository, DatabaseKey databaseKey)
        {
            _keyValueRepository = keyValueRepository;
            _key = databaseKey;
        }

        public DateTime? Value
        {
            get
            {
                if (!_initialized || !InstrumentConfiguration.Database_UseCache)
                {
                    // Query database
                    DateTime? dataValue = _keyValueRepository.GetDateTimeValue(_key);

                    // Convert 9999-1-1 back to DateTime.MaxValue
                    if (dataValue.HasValue && (dataValue.Value >= MAX_VALUE))
                    {
                        dataValue = DateTime.MaxValue;
                    }

                    _value = dataValue;

                    _initialized = true;
                }
                return _value;
            }
            set
            {
                if (value.HasValue)
                {
                    DateTime dataValue = value.Value;

                    // Clamp to 9999-1-1, the largest value sqlite can store
                    if (dataValue >= MAX_VALUE)
                    {
                        dataValue = MAX_VALUE;
                    }

                    _keyValueRepository.SetValue(_key, dataValue);                
                }
                else
                {
                    _keyValueRepository.DeleteKey(_key);
                }
                _value = value;
                _initialized = true;
            }
        }

        public void FlushCache()
        {
            _initialized = false;
        }
    }
}
