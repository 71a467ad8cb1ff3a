/*
 * Wraps one string stored under a DatabaseKey in an IKeyValueRepository with an in-memory copy
 * that is filled on demand. Reads call GetValue when the copy is unloaded, after FlushCache, or
 * every time while InstrumentConfiguration.Database_UseCache is false. Writes call SetValue first
 * and then update the copy.
 */
using System;

namespace Taldarix.Common.Database
{
    /// <summary>
    /// Represents an in-memory cache-wrapper around a string field
    /// that is backed-up to the database.
    /// </summary>
    public class StringWriteThroughCache
    {
        private IKeyValueRepository _keyValueRepository;
        private DatabaseKey _key;
        private bool _initialized = false;
        private string _value = null;

        public StringWriteThroughCache(IKeyValueRepository keyValueRepository, string key)
            : this(keyValueRepository, (DatabaseKey) Enum.Parse(typeof(DatabaseKey), key))
        {
        }

        public StringWriteThroughCache(IKeyValueRepository keyValueRepository, DatabaseKey databaseKey)
        {
            _keyValueRepository = keyValueRepository;
            _key = databaseKey;
        }

        public string Value
        {
            get
            {
                // A null from the repository is cached like any other value, so with caching on a
                // missing key is not queried again until FlushCache.
                if (!_initialized || !InstrumentConfiguration.Database_UseCache)
                {
                    // Query database
                    _value = _keyValueRepository.GetValue(_key);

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
            _initialized = false;
        }
    }
}
