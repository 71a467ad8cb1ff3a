/*
 * Keeps deserialized plates keyed by file path, compared case-insensitively. An entry counts as
 * valid only while the file's last write time matches the time recorded when the plate was added.
 */
using Taldarix.Common;
using System;
using System.Collections.Generic;
using System.IO;

namespace Taldarix.SonoLab.MethodManager
{
	// Caches plate definitions; if no cached plate definition
	// is available, the plate is deserialized from file.

	public class PlateCache
    {
        Dictionary<string, PlateCacheItem> _dictionary = new Dictionary<string, PlateCacheItem>(StringComparer.OrdinalIgnoreCase);

        private class PlateCacheItem
        {
            public string Path { get; set; }
            public DateTime WriteTime { get; set; }
            public Plate Plate { get; set; }
        }

        public bool TryGetCachedPlate(string platePath, out Plate plate)
        {
            plate = null;
            PlateCacheItem plateCacheItem;
            // On a miss, the plate output stays null.
            if (!_dictionary.TryGetValue(platePath, out plateCacheItem))
                return false;

            DateTime dateTime = File.GetLastWriteTime(platePath);
            // Any change in write time, earlier or later, makes the entry stale. It is removed so
            // the caller reloads the plate and adds it again.
            if (plateCacheItem.WriteTime == dateTime)
            {
                plate = plateCacheItem.Plate;
                return true;
            }

            Remove(platePath);
            return false;
        }

        public void Add(string platePath, Plate plate)
        {
            PlateCacheItem plateCacheItem = new PlateCacheItem()
            {
                Path = platePath,
                Plate = plate,
                WriteTime = File.GetLastWriteTime(platePath)
            };
            // Indexer assignment replaces an existing entry for the same path instead of throwing.
            _dictionary[platePath] = plateCacheItem;
        }

        public bool Remove(string platePath)
        {
            return _dictionary.Remove(platePath);
        }

        public void Clear()
        {
            _dictionary.Clear();
        }
    }
}
