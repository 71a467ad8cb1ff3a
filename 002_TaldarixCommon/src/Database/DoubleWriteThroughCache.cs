/*
 * Mirrors one nullable double held in an IKeyValueRepository under a DatabaseKey. Reads go to the
 * repository when the copy is not yet loaded, after FlushCache has cleared the flag, or always
 * while InstrumentConfiguration.Database_UseCache is false. Writes go to the repository before the
 * copy changes, so a throwing SetValue leaves the old copy in place.
 */
using System;

namespace Taldarix.Common.Database
{
    /// <summary>
    /// Represents an in-memory cache-wrapper around a double? field
    /// that is backed-up to the database.
    /// </summary>
    public class DoubleWriteThroughCache
    {
        private IKeyValueRepository _keyValueRepository;
        private DatabaseKey _key;
        private bool _initialized = false;
        private double? _value = null;

        public DoubleWriteThroughCache(IKeyValueRepository keyValueRepository, string key)
            : this(keyValueRepository, (DatabaseKey) Enum.Parse(typeof(DatabaseKey), key))
        {
        }

        public DoubleWriteThroughCache(IKeyValueRepository keyValueRepository, DatabaseKey databaseKey)
        {
            _keyValueRepository = keyValueRepository;
            _key = databaseKey;
        }

        public double? Value
        {
            get
            {
                if (!_initialized || !InstrumentConfiguration.Database_UseCache)
                {
                    // Query database
                    _value = _keyValueRepository.GetDoubleValue(_key);
                   
                    _initialized = true;
                }
                return _value;
            }
            set
            {
                _keyValueRepository.SetValue(_key, value);
                _value = value;
                _initialized = true;
            }
        }

        public void FlushCache()
        {
            // Only the flag is cleared; the stale value stays in _value until the next read
            // replaces it.
            _initialized = false;
        }
    }
}
