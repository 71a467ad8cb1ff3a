/*
 * Keeps an in-memory copy of one nullable bool stored under a DatabaseKey in an
 * IKeyValueRepository. The getter loads it from the repository on the first read, after
 * FlushCache, or on every read while InstrumentConfiguration.Database_UseCache is false. The
 * setter writes the repository first and then updates the copy.
 */
using System;

namespace Taldarix.Common.Database
{
    /// <summary>
    /// Represents an in-memory cache-wrapper around a bool? field
    /// that is backed-up to the database.
    /// </summary>
    public class BoolWriteThroughCache
    {
        private IKeyValueRepository _keyValueRepository;
        private DatabaseKey _key;
        private bool _initialized = false;
        private bool? _value = null;

        /// <summary>
        /// The string is parsed by name into a DatabaseKey. A name that is not a member makes
        /// Enum.Parse throw, so the cache is never built.
        /// </summary>
        public BoolWriteThroughCache(IKeyValueRepository keyValueRepository, string key)
            : this(keyValueRepository, (DatabaseKey) Enum.Parse(typeof(DatabaseKey), key))
        {
        }

        public BoolWriteThroughCache(IKeyValueRepository keyValueRepository, DatabaseKey databaseKey)
        {
            _keyValueRepository = keyValueRepository;
            _key = databaseKey;
        }

        public bool? Value
        {
            get
            {
                if (!_initialized || !InstrumentConfiguration.Database_UseCache)
                {
                    // Query database
                    _value = _keyValueRepository.GetBoolValue(_key);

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
