/*
 * Keeps the cluster's instrument list and a cluster-mode flag in a key-value store. The list is
 * read from the store only on the first read of ClusterInstruments and then kept in memory. Every
 * change writes the whole list back through SaveCluster, which rejects the save if two names match
 * ignoring case. Add, delete and rename change the in-memory list, save it, and publish
 * ClusterInstrumentsChanged through the event aggregator. Delete and rename also pass the names to
 * the store's own DeleteInstrument or RenameInstrument. The mode flag goes through a
 * BoolWriteThroughCache bound to the ClusterModeOn key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Prism.Events;

using Taldarix.Common.Database;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Events;

namespace Taldarix.SonoLab.Cluster
{
    public class ClusterRepository : IClusterRepository
    {
        #region Private Fields

        private static readonly Taldarix.Common.Interfaces.ILogger _logger = Taldarix.Common.LoggerManager.GetLogger();

        private IKeyValueRepository _keyValueRepository;
        private IEventAggregator _eventAggregator;
        private BoolWriteThroughCache _clusterModeOnCache;

        private DatabaseKey _clusterInstrumentsDBKey;
        /// <summary>
        /// Null means the list has not been loaded yet; the ClusterInstruments getter uses that to
        /// decide when to load.
        /// </summary>
        private List<ClusterInstrument> _clusterInstruments;

        #endregion // Private Fields

        #region IClusterRepository Implementation

        public ClusterRepository(IKeyValueRepository keyValueRepository, IEventAggregator eventAggregator)
        {
            _keyValueRepository = keyValueRepository;
            _eventAggregator = eventAggregator;
            _clusterInstrumentsDBKey = DatabaseKey.ClusterInstruments;
            _clusterModeOnCache = new BoolWriteThroughCache(_keyValueRepository, DatabaseKey.ClusterModeOn);
        }

        public List<ClusterInstrument> ClusterInstruments
        {
            get
            {
                // The first read loads the list, so later reads return the same list object and
                // its changes are not saved until SaveCluster runs.
                if (_clusterInstruments == null)
                {
                    LoadCluster();
                }

                return _clusterInstruments;
            }
            set
            {
                // Assigning null is ignored, leaving both memory and store unchanged. If
                // SaveCluster throws, the field already holds the new list.
                if (value != null)
                {
                    _clusterInstruments = value;
                    SaveCluster();
                }
            }
        }

        public bool ClusterModeOn
        {
            // A store with no value yet gives null from the cache, which reads as false.
            get => _clusterModeOnCache.Value ?? default(bool);
            set
            {
                // The log line and the cache write happen only on a real change, so setting true
                // twice writes once.
                if (ClusterModeOn != value)
                {
                    _logger.Info($"ClusterModeOn changed from {ClusterModeOn} to {value}");
                    _clusterModeOnCache.Value = value;
                }
            }
        }

        public void SaveCluster()
        {
            // Reads the field directly, so the list must already be loaded or assigned. Names
            // group case-insensitively and the key is the first name seen; with "Pump" and "pump"
            // the message lists "Pump" and nothing is stored.
            string[] duplicates = _clusterInstruments.GroupBy(u => u.Name, StringComparer.OrdinalIgnoreCase)
                                                     .Where(g => g.Count() > 1)
                                                     .Select(g => g.Key)
                                                     .ToArray();

            if (duplicates.Length > 0)
            {
                throw new SonoLabException($"Cannot save list of cluster instruments when duplicate instrument names exist: {string.Join(", ", duplicates)}");
            }

            _keyValueRepository.SetValue(_clusterInstrumentsDBKey, _clusterInstruments);
        }

        public void LoadCluster()
        {
            bool found;
            // A missing key gives found false, and the list becomes an empty list instead of
            // keeping the returned value.
            _clusterInstruments = _keyValueRepository.GetObjectValue<List<ClusterInstrument>>(_clusterInstrumentsDBKey, out found);

            if (!found)
            {
                // Create a default value for the key.
                _clusterInstruments = new List<ClusterInstrument>();
            }
        }

        public void AddInstrument(ClusterInstrument instrument)
        {
            // The getter loads the list if needed; assigning the field back through the setter
            // then runs SaveCluster and its duplicate check.
            ClusterInstruments.Add(instrument);
            try
            {
                ClusterInstruments = _clusterInstruments;
            }
            catch
            {
                // The new instrument was appended last, so removing the last element undoes the
                // add in memory before the error is rethrown and no event is published.
                _clusterInstruments.RemoveAt(_clusterInstruments.Count - 1);
                throw;
            }
            _eventAggregator.GetEvent<ClusterInstrumentsChanged>().Publish();
        }

        public void DeleteInstrument(string instrumentName)
        {
            _logger.Info("Deleting cluster instrument [" + instrumentName + "] from the database");

            // The lookup ignores case; an unknown name throws before the list or the store
            // changes.
            ClusterInstrument instrument = FindInstrument(instrumentName);

            if (instrument != null)
            {
                ClusterInstruments.Remove(instrument);
            }
            else
            {
                string msg;
                msg = "Instrument name " + instrumentName + " cannot be found in the cluster.";
                throw new Exception(msg);
            }

            // The list is saved first, then the store's DeleteInstrument runs with the name as
            // given, then subscribers are notified.
            SaveCluster();

            _keyValueRepository.DeleteInstrument(instrumentName);

            _eventAggregator.GetEvent<ClusterInstrumentsChanged>().Publish();
        }

        public void RenameInstrument(string oldInstrumentName, string newInstrumentName)
        {
            _logger.Info("Renaming cluster instrument in database from [" + oldInstrumentName + "] to [" + newInstrumentName + "]");

            //Check for duplicates of the new instrument name (Errors must never be silent):
            if (FindInstrument(newInstrumentName) != null)
            {
                string msg;
                msg = "Instrument name " + newInstrumentName + " already exists in the cluster..";
                throw new Exception(msg);
            }

            //Do not proceed if the instrument being renamed does not exist in the cluster table:
            ClusterInstrument instrument = FindInstrument(oldInstrumentName);

            if (instrument == null)
            {
                string msg;
                msg = "Instrument name " + oldInstrumentName + " cannot be found in the cluster.";
                throw new Exception(msg);
            }

            //Update the cluster table's instrument that is to be renamed:
            ClusterInstruments.Remove(instrument);
            SaveCluster();
            _logger.Info("RenameInstrument: Removed the old instrument (" + oldInstrumentName + ") from the repository");

            // The name changes on the same object after it left the list, so SaveCluster's
            // duplicate check sees the new name only once.
            instrument.Name = newInstrumentName;
            AddInstrument(instrument);
            _logger.Info("RenameInstrument: Added the modifed instrument (" + newInstrumentName + ") to the repository");

            //Update the instrument name for each corresponding database table having database keys that end with the associated instrument name:
            _keyValueRepository.RenameInstrument(oldInstrumentName, newInstrumentName);

            _eventAggregator.GetEvent<ClusterInstrumentsChanged>().Publish();
        }

        public ClusterInstrument FindInstrument(string instrumentName)
        {
            // SingleOrDefault throws if two names match ignoring case. Saves through SaveCluster
            // never store such pairs.
            return ClusterInstruments.SingleOrDefault(ci => ci.Name.Equals(instrumentName, StringComparison.OrdinalIgnoreCase));
        }

        #endregion // IClusterRepository Implementation
    }
}
