/*
 * Caches one nullable TimeSpan stored under a DatabaseKey in an IKeyValueRepository. Reads call
 * GetTimeSpanValue when the copy is unloaded, after FlushCache, or on every read while
 * InstrumentConfiguration.Database_UseCache is false.
 */
using System;

namespace Taldarix.Common.Database
{
    /// <summary>
    /// Represents an in-memory cache-wrapper around an TimeSpan? field
    /// that is backed-up to the database.
    /// </summary>
    public class TimeSpanWriteThroughCache
    {
        private IKeyValueRepository _keyValueRepository;
        private DatabaseKey _key;
        private bool _initialized = false;
        private TimeSpan? _value = null;

        public TimeSpanWriteThroughCache(IKeyValueRepository keyValueRepository, string key)
            : this(keyValueRepository, (DatabaseKey) Enum.Parse(typeof(DatabaseKey), key))
        {
        }

        public TimeSpanWriteThroughCache(IKeyValueRepository keyValueRepository, DatabaseKey databaseKey)
        {
            _keyValueRepository = keyValueRepository;
            _key = databaseKey;
        }

        public TimeSpan? Value
        {
            get
            {
                if (!_initialized || !InstrumentConfiguration.Database_UseCache)
                {
                    // Query database
                    _value = _keyValueRepository.GetTimeSpanValue(_key);

                    _initialized = true;
                }
                return _value;
            }
            set
            {
                // Null is not written as a value; the key is deleted instead. The copy becomes
                // null, so later reads with caching on return null without a query.
                if (value.HasValue)
                {
                    _keyValueRepository.SetValue(_key, value.Value);
                }
                else
                {
                    _keyValueRepository.DeleteKey(_key);
                }
                _value = value;
                _initialized = true;
            }
        }

        /// <summary>
        /// Clearing only the flag makes the next Value read reload from the repository.
        /// </summary>
        public void FlushCache()
        {
            _initialized = false;
        }
    }
}
