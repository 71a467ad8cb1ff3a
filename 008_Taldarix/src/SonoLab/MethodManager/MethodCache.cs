/*
 * Caches parsed methods by file path, with letter case ignored, and keeps the file's last write
 * time with each entry. TryGetCachedMethod returns a cached method only while three things hold:
 * the file still exists, its write time is unchanged, and the method is in the current instrument
 * family. Otherwise it drops the entry and returns false. Add records a method together with the
 * file's write time at that moment.
 */
using Taldarix.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Taldarix.SonoLab.MethodManager
{
    public class MethodCache
    {
        Dictionary<string, MethodCacheItem> _dictionary =  new Dictionary<string, MethodCacheItem>(StringComparer.OrdinalIgnoreCase);

        public bool TryGetCachedMethod(string methodPath, out IMethod method)
        {
            method = null;
            // A path whose file is gone loses its entry, so a method for a deleted file is never
            // returned.
            if (!File.Exists(methodPath))
            {
                Remove(methodPath);
                return false; //file should have existed, but didn't. just return false and load from file.
            }
            else if (_dictionary.TryGetValue(methodPath, out MethodCacheItem item))
            {
                // The times are compared for equality, not order, so any change to the write time
                // makes the entry stale, even a change to an earlier time. The entry is also
                // dropped when the method's instrument family no longer matches.
                DateTime writeTime = File.GetLastWriteTime(methodPath);
                if (item.WriteTime == writeTime && item.Method.IsInCurrentInstrumentFamily())
                {
                    method = item.Method;
                    return true;
                }
                else
                {
                    Remove(methodPath);
                    return false;
                }
            }
            return false;
        }

        public void Add(string methodPath, IMethod method)
        {
            var item = new MethodCacheItem
            {
                Path = methodPath,
                Method = method,
                WriteTime = File.GetLastWriteTime(methodPath)
            };
            // Adding a path that is already cached replaces its entry.
            _dictionary[methodPath] = item;
        }
        public bool Remove(string methodPath)
        {
            return _dictionary.Remove(methodPath);            
        }
        public void Clear()
        {
            _dictionary.Clear();
        }

        private class MethodCacheItem
        {
            public string Path { get; set; }

            public DateTime WriteTime { get; set; }

            public Common.Interfaces.IMethod Method { get; set; }
        }
    }
}
