/*
 * Holds an in-memory copy of one nullable int kept in an IKeyValueRepository under a DatabaseKey.
 * The getter calls GetIntValue on first use, after FlushCache, or on every read while
 * InstrumentConfiguration.Database_UseCache is false. The setter writes through to SetValue before
 * it updates the copy and marks it loaded.
 */
using System;

namespace Taldarix.Common.Database
{
    /// <summary>
    /// Represents an in-memory cache-wrapper around an integer field
    /// that is backed-up to the database.
    /// </summary>
    public class IntWriteThroughCache
    {
        private IKeyValueRepository _keyValueRepository;
        private DatabaseKey _key;
        private bool _initialized = false;
        private int? _value = null;

        public IntWriteThroughCache(IKeyValueRepository keyValueRepository, string key)
            : this(keyValueRepository, (DatabaseKey) Enum.Parse(typeof(DatabaseKey), key))
        {
        }

        public IntWriteThroughCache(IKeyValueRepository keyValueRepository, DatabaseKey databaseKey)
        {
            _keyValueRepository = keyValueRepository;
            _key = databaseKey;
        }

        public int? Value
        {
            get
            {
                // With caching on, a value loaded once is returned until FlushCache or the setter
                // changes it, even if the stored row changes elsewhere.
                if (!_initialized || !InstrumentConfiguration.Database_UseCache)
                {
                    // Query database
                    _value = _keyValueRepository.GetIntValue(_key);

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
