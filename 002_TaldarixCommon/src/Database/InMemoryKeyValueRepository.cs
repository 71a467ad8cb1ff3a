/*
 * Keeps key/value settings in memory, split between one global dictionary and one dictionary per
 * instrument name. Each key is stored under its DatabaseKey enum name. GetInstrumentNameFromKey
 * picks the scope: an empty or null instrument selects the global dictionary, and anything else
 * selects that instrument's dictionary, which SetValue creates on first write.
 */
using Taldarix.Common.Exceptions;
using System;
using System.Collections.Generic;

namespace Taldarix.Common.Database
{
    public class InMemoryKeyValueRepository : KeyValueRepository
    {
        private Dictionary<string, string> _keyValueDictionary = new Dictionary<string, string>();
        /// <summary>
        /// Maps an instrument name to its own key/value dictionary. Entries are added by SetValue
        /// or moved by RenameInstrument.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> _instrumentKeyValueDictionary = new Dictionary<string, Dictionary<string, string>>();
        public override bool KeyExists(DatabaseKey dbKey)
        {
            string key = Enum.GetName(typeof(DatabaseKey), dbKey);
            string instrument = GetInstrumentNameFromKey(dbKey);
            if (string.IsNullOrEmpty(instrument))
            {
                return _keyValueDictionary.ContainsKey(key);
            }
            Dictionary<string, string> dict;
            if (_instrumentKeyValueDictionary.TryGetValue(instrument, out dict))
                return dict.ContainsKey(key);
            return false;
        }

        /// <summary>
        /// Returns null both for a missing key and for an instrument that has no dictionary yet.
        /// </summary>
        public override string GetValue(DatabaseKey dbKey)
        {
            string key = Enum.GetName(typeof(DatabaseKey), dbKey);
            string instrument = GetInstrumentNameFromKey(dbKey);
            if (string.IsNullOrEmpty(instrument))
            {
                return _keyValueDictionary.ContainsKey(key) ? _keyValueDictionary[key] : null;
            }
            Dictionary<string, string> dict;
            if (_instrumentKeyValueDictionary.TryGetValue(instrument, out dict))
                return dict.ContainsKey(key) ? dict[key] : null;
            return null; // no instrument found?
        }

        /// <summary>
        /// Null values are refused, so a null from GetValue always means the key is absent.
        /// </summary>
        public override void SetValue(DatabaseKey dbKey, string value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value), "Value cannot be null; use DeleteKey instead");
            Dictionary<string, string> dict = _keyValueDictionary;
            string key = Enum.GetName(typeof(DatabaseKey), dbKey);
            string instrument = GetInstrumentNameFromKey(dbKey);
            if (!string.IsNullOrEmpty(instrument))
            {
                if (!_instrumentKeyValueDictionary.TryGetValue(instrument, out dict))
                {
                    dict = new Dictionary<string, string>();
                    _instrumentKeyValueDictionary[instrument] = dict;
                }
            }
            dict[key] = value;
        }

        /// <summary>
        /// Returns true only when a key was actually removed.
        /// </summary>
        public override bool DeleteKey(DatabaseKey dbKey)
        {
            Dictionary<string, string> dict = _keyValueDictionary;
            string key = Enum.GetName(typeof(DatabaseKey), dbKey);
            string instrument = GetInstrumentNameFromKey(dbKey);
            if (!string.IsNullOrEmpty(instrument))
            {
                if (!_instrumentKeyValueDictionary.TryGetValue(instrument, out dict))
                    return false;
            }
            bool existed = dict.ContainsKey(key);
            if (existed)
            {
                dict.Remove(key);
            }
            return existed;
        }

        /// <summary>
        /// Moves all keys to the new name and returns how many the old instrument had. If the
        /// target exists, the two merge and the old values win: old {A,B} into new {B,C} gives
        /// {A,B,C}, with B taken from old, and returns 2. A missing old name returns 0.
        /// </summary>
        public override int RenameInstrument(string oldInstrumentName, string newInstrumentName)
        {
            Dictionary<string, string> dict;
            if (!_instrumentKeyValueDictionary.TryGetValue(oldInstrumentName, out dict))
                return 0;
            if (oldInstrumentName == newInstrumentName)
                return dict.Count;
            Dictionary<string, string> target;
            if (_instrumentKeyValueDictionary.TryGetValue(newInstrumentName, out target))
            {
                foreach (KeyValuePair<string, string> kv in dict)
                    target[kv.Key] = kv.Value;
            }
            else
            {
                // With no target, the same dictionary object is re-keyed, so dict.Count below
                // still counts the moved keys.
                _instrumentKeyValueDictionary[newInstrumentName] = dict;
            }
            _instrumentKeyValueDictionary.Remove(oldInstrumentName);
            return dict.Count;
        }

        /// <summary>
        /// Drops every key of the instrument at once and returns how many there were, or 0 if it
        /// had no dictionary.
        /// </summary>
        public override int DeleteInstrument(string instrumentName)
        {
            Dictionary<string, string> dict;
            if (!_instrumentKeyValueDictionary.TryGetValue(instrumentName, out dict))
                return 0;
            _instrumentKeyValueDictionary.Remove(instrumentName);
            return dict.Count;
        }
    }
}
