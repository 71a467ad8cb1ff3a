using Taldarix.Common.Configuration;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Taldarix.Common
{
    /// <summary>
    /// Implements the ICustomConfigFile that is simular in
    /// functionality to CustomConfigFile except that it
    /// just stores an in memory dictionary of the settings.
    /// </summary>
    public class InMemoryCustomConfigFile : ICustomConfigFile, IEnumerable
    {
        public string Description { get { return "InMemoryCustomConfigFile"; } }

        /// <summary>
        /// Indexer for accessing values of config file settings.
        /// </summary>
        /// <param name="settingName">name of the setting</param>
        /// <returns>the value of the setting</returns>
        public string this[string settingName]
        {
            get
            {
                return GetDictionary()[settingName];
            }
            set
            {
                GetDictionary()[settingName] = value;
            }
        }

        internal InMemoryCustomConfigFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                throw new ArgumentNullException("filePath");

            _filePath = filePath;

        }

        /// <summary>
        /// Adds a new setting to the config file.
        /// </summary>
        /// <param name="newSettingName">name of the setting to add</param>
        /// <param name="value">value of the new setting</param>
        /// <param name="saveFile">true to save the config file</param>
        public void AddSetting(string newSettingName, string value, bool saveFile = true)
        {
            // Validate
            Type type = typeof(InstrumentConfiguration);
            PropertyInfo propertyInfo = type.GetProperty(newSettingName);
            if (null == ConfigFileHelper.GetSettingPropertyInfo(newSettingName))
            {
                throw new Exception("Setting name not present in configFile");
            }

            // Convert to .NET type
            object obj;
            bool result = ConfigFileHelper.ConvertSettingToValue(value, propertyInfo, out obj);
            if (!result)
            {
                throw new Exception("Cannot convert setting to value");
            }

            // Add it!
            GetDictionary().Add(newSettingName, value);
        }

        /// <summary>
        /// Deletes the specified setting from the config file
        /// </summary>
        /// <param name="settingName">name of the setting to delete</param>
        /// <returns>true if the setting was deleted, false if not found</returns>
        public bool DeleteSetting(string settingName)
        {
            return GetDictionary().Remove(settingName);
        }

        /// <summary>
        /// Returns an enumerator to enumerate over the settings.
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetEnumerator()
        {
            foreach (KeyValuePair<string, string> pair in GetDictionary())
            {
                yield return new ConfigSetting() { Key = pair.Key, Value = pair.Value };
            }
        }

        /// <summary>
        /// Allows access to the value of a setting from the config file.
        /// </summary>
        /// <param name="settingName">Name of the setting</param>
        /// <returns>Value of the setting if found, otherwise null</returns>
        public string GetSetting(string settingName)
        {
            string value;
            return GetDictionary().TryGetValue(settingName, out value) ? value : null;
        }

        /// <summary>
        /// Saves the config file.
        /// </summary>
        public void SaveConfigFile()
        {
        }

        /// <summary>
        /// Deletes the current config file.
        /// </summary>
        public void DeleteConfigFile()
        {
            if (_dictionaryOfDictionaries.ContainsKey(_filePath))
            {
                _dictionaryOfDictionaries.Remove(_filePath);
            }
        }

        /// <summary>
        /// Updates the value of an existing setting
        /// </summary>
        /// <param name="settingName">name of the setting to update</param>
        /// <param name="value">new value for the setting</param>
        /// <returns>true if the setting did not previously exist and was added, otherwise false</returns>
        public bool UpdateSetting(string settingName, string value)
        {
            string oldValue = GetSetting(settingName);

            // Validate
            Type type = typeof(InstrumentConfiguration);
            PropertyInfo propertyInfo = type.GetProperty(settingName);
            if (null == ConfigFileHelper.GetSettingPropertyInfo(settingName))
            {
                throw new Exception("Setting name not present in configFile");
            }

            // Convert to .NET type
            object obj;
            bool result = ConfigFileHelper.ConvertSettingToValue(value, propertyInfo, out obj);
            if (!result)
            {
                throw new Exception("Cannot convert setting to value");
            }

            // Update it!
            GetDictionary()[settingName] = value;

            return (null == oldValue);
        }

        public static void Clear()
        {
            _dictionaryOfDictionaries.Clear();
        }

        private Dictionary<string, string> GetDictionary()
        {
            if (_dictionaryOfDictionaries.ContainsKey(_filePath))
                return _dictionaryOfDictionaries[_filePath];
            else
            {
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                _dictionaryOfDictionaries.Add(_filePath, dictionary);
                return dictionary;
            }
        }

        private static Dictionary<string, Dictionary<string, string>> _dictionaryOfDictionaries = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        // Members
        // ------------------------------------------------------------------------
        private string _filePath;
    }
}
