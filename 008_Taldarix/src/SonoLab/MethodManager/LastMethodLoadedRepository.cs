/*
 * Stores the last loaded method name in a write-through cache over the key-value repository under
 * the LastMethodLoaded key, and exposes it through both repository interfaces.
 */
using System;

using Taldarix.Common;
using Taldarix.Common.Database;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.MethodManager
{
    public class LastMethodLoadedRepository : ILastMethodLoadedRepository, ILastMethodAccessedRepository
    {
        private StringWriteThroughCache _lastMethodLoadedCache;

        public string LastMethodAccessed
        {
            get => _lastMethodLoadedCache.Value;
            set
            {
                // Null or empty writes are ignored, so clearing the current method keeps the
                // previously stored name.
                if (!String.IsNullOrEmpty(value))
                {
                    _lastMethodLoadedCache.Value = value;
                }
            }
        }

        public LastMethodLoadedRepository(IKeyValueRepository keyValueRepository)
        {
            _lastMethodLoadedCache = new StringWriteThroughCache(keyValueRepository, DatabaseKey.LastMethodLoaded);
        }
    }
}
