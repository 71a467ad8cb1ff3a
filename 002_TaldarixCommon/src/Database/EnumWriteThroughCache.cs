/*
 * Caches one enum value of type T, stored as text under a DatabaseKey and starting from a default
 * the caller gives. Reads reload the text when the copy is not loaded, after FlushCache, or on
 * every read while InstrumentConfiguration.Database_UseCache is false. Writes store
 * value.ToString(), and HasValue asks the repository directly without touching the cache.
 */
using Taldarix.Common.Exceptions;
using System;

namespace Taldarix.Common.Database
{
    /// <summary>
    /// Represents an in-memory cache-wrapper around an enum field
    /// that is backed-up to the database.
    /// </summary>
    public class EnumWriteThroughCache<T> where T : struct
    {
        private IKeyValueRepository _keyValueRepository;
        private DatabaseKey _key;
        private bool _initialized = false;
        private T _value;

        public EnumWriteThroughCache(IKeyValueRepository keyValueRepository, string key, T defaultValue)
            : this(keyValueRepository, (DatabaseKey) Enum.Parse(typeof(DatabaseKey), key), defaultValue)
        {
        }

        public EnumWriteThroughCache(IKeyValueRepository keyValueRepository, DatabaseKey databaseKey, T defaultValue)
        {
            _keyValueRepository = keyValueRepository;
            _key = databaseKey;
            _value = defaultValue;
        }

        public T Value
        {
            get
            {
                if (!_initialized || !InstrumentConfiguration.Database_UseCache)
                {
                    // Query database
                    string s = _keyValueRepository.GetValue(_key);

                    // Parse string
                    if (! string.IsNullOrEmpty(s))
                    {
                        // A null or empty stored string skips parsing, so the default or the last
                        // value is returned. A failed parse sets _value to default(T) and throws
                        // before _initialized is set, so the next read tries again.
                        if (! Enum.TryParse<T>(s, out _value))
                        {
                            throw new SonoLabEnumParseException(typeof(T), s);
                        }
                    }

                    _initialized = true;
                }
                return _value;
            }
            set
            {
                // ToString gives the member name, which the getter's Enum.TryParse turns back into
                // the same value.
                _keyValueRepository.SetValue(_key, value.ToString());
                _value = value;
                _initialized = true;
            }
        }

        public bool HasValue
        {
            get
            {
                return _keyValueRepository.KeyExists(_key);
            }
        }

        public void FlushCache()
        {
            _initialized = false;
        }
    }
}
