/*
 * Stores the last viewed method name in a write-through cache over the key-value repository under
 * the LastMethodViewed key.
 */
using Taldarix.Common.Database;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.MethodManager
{
    public class LastMethodViewedRepository : ILastMethodViewedRepository, ILastMethodAccessedRepository
    {
        private StringWriteThroughCache _lastMethodViewedCache;
        public string LastMethodAccessed
        {
            get => _lastMethodViewedCache.Value;
            // Unlike LastMethodLoadedRepository, this setter passes null and empty values straight
            // to the cache.
            set => _lastMethodViewedCache.Value = value;
        }

        public LastMethodViewedRepository(IKeyValueRepository keyValueRepository)
        {
            _lastMethodViewedCache = new StringWriteThroughCache(keyValueRepository, DatabaseKey.LastMethodViewed);
        }
    }
}
