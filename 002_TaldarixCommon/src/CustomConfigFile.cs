/*
 * Wraps an XML settings file shaped as configuration/appSettings/add key value. When the path does
 * not exist yet, it writes an empty skeleton first, then loads the file into one XDocument kept
 * for the object's life. Every read and write goes through the first appSettings element found at
 * load time, and lookups match elements by their key attribute. Updates, deletes and indexer
 * writes save the whole document back to the same path. The static factory can hand out the
 * in-memory implementation instead.
 */
namespace Taldarix.Common
{
    using System;
    using System.Collections;
    using System.Linq;
    using System.Xml.Linq;
    using System.IO;

    using Taldarix.Common.Interfaces;

    /// <summary>
    /// Enumerating yields one ConfigSetting per well-formed add element; the enumerator is
    /// non-generic, so callers receive them as object.
    /// </summary>
    public class CustomConfigFile: ICustomConfigFile, IEnumerable
    {
        private const string CONFIGURATION_ELEMENT_NAME = "configuration";
        private const string APPSETTINGS_ELEMENT_NAME = "appSettings";

        private readonly XDocument _xDocument;
        private readonly XElement _appSettingsElement;
        /// <summary>
        /// Set only in the constructor; it is the save target, the file DeleteConfigFile removes,
        /// and the text returned by Description.
        /// </summary>
        private string _filePath;

        private readonly ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// Process-wide switch read on every CreateCustomConfigFile call, so changing it affects
        /// only objects created afterwards.
        /// </summary>
        public static bool UseInMemory { get; set; }

        public static ICustomConfigFile CreateCustomConfigFile(string filePath)
        {
            if (UseInMemory)
                return new InMemoryCustomConfigFile(filePath);
            return new CustomConfigFile(filePath);
        }

        /// <summary>
        /// Creates a new CustomConfigFile - if the file doesn't exist it gets created.
        /// </summary>
        /// <param name="filePath">Path to the config file - if file doesn't exist CreateConfigFile() is called to create it.</param>
        internal CustomConfigFile(string filePath)
        {
            // An empty path is rejected with the same ArgumentNullException as a null one.
            if(string.IsNullOrEmpty(filePath))
                throw new ArgumentNullException(nameof(filePath));

            var fileExists = File.Exists(filePath);

            try
            {
                // A missing file is written to disk as an empty skeleton first, so the load below
                // always reads a real file.
                if (!fileExists)
                {
                    CreateConfigFile(filePath);
                }

                _filePath = filePath;
                _xDocument = XDocument.Load(filePath);
                // First throws when the document has no appSettings element; the catch logs that
                // and rethrows, so no object is built. Descendants is searched, so appSettings
                // need not sit directly under the root.
                _appSettingsElement = _xDocument.Descendants().First(element => element.Name == APPSETTINGS_ELEMENT_NAME);
            }
            catch(Exception e)
            {
                _logger.Error("Exception while creating CustomConfigFile() filename: " + filePath, e);
                throw;
            }
        }

        public string Description => _filePath;

        public void SaveConfigFile()
        {
            try
            {
                _xDocument.Save(_filePath);
            }
            catch(Exception e)
            {
                _logger.Error("Exception in SaveConfigFile()", e);
                throw;
            }
        }
        /// <summary>
        /// Returns true only when the key was absent and a new add element was appended, and false
        /// when an existing value was overwritten. In both cases the file is saved exactly once,
        /// because AddSetting is told not to save on its own.
        /// </summary>
        public bool UpdateSetting(string settingName, string value)
        {
            if(settingName == null)
                throw new ArgumentNullException(nameof(settingName));

            if(value == null)
                throw new ArgumentNullException(nameof(value));

            bool result = false;

            try
            {
                XElement element = GetSettingElement(settingName);
                if(element == null)
                {
                    AddSetting(settingName, value, false);
                    result = true;
                }
                else
                {
                    // Assumes the matched element carries a value attribute; GetSettingElement
                    // checks only the key.
                    element.Attribute("value").Value = value;
                }

                SaveConfigFile();
                return result;
            }
            catch (Exception e)
            {
                _logger.Error("Exception setting " + settingName + " to " +  value, e);
                throw;
            }
        }

        /// <summary>
        /// Appends without looking for an existing key, so adding a name twice leaves two elements,
        /// and lookups then only ever see the first one.
        /// </summary>
        public void AddSetting(string newSettingName, string value, bool saveFile = true)
        {
            _appSettingsElement.Add(new XElement("add", new XAttribute("key", newSettingName),
                new XAttribute("value", value)));

            if (saveFile)
            {
                SaveConfigFile();
            }
        }

        /// <summary>
        /// Removes only the first element whose key matches and saves only when something was
        /// removed; an absent key returns false and leaves the file untouched.
        /// </summary>
        public bool DeleteSetting(string settingName)
        {
            bool result = false;
            XElement element = GetSettingElement(settingName);
            if(element != null)
            {
                element.Remove();
                SaveConfigFile();
                result = true;
            }

            return result;
        }

        public string GetSetting(string settingName)
        {
            XElement element = GetSettingElement(settingName);
            // Null means the key is absent, which GetConfigSettingSource in
            // InstrumentConfigurationManager uses to tell code values from file settings.
            if(element == null) return null;
            return element.Attribute("value").Value;
        }

        public string this[string settingName]
        {
            get => GetSetting(settingName);
            // The add-or-update result of UpdateSetting is discarded, and each assignment saves
            // the whole file.
            set => UpdateSetting(settingName, value);
        }

        public IEnumerator GetEnumerator()
        {
            // Runs lazily through yield, so the warnings below are logged while the caller
            // iterates, not when the enumerator is obtained.
            foreach(var settingElement in _appSettingsElement.Descendants())
            {
                var elementName = settingElement.Name.ToString();
                // Non-add elements, and add elements missing key or value, are skipped with a
                // warning rather than ending the enumeration.
                if(elementName != "add")
                {
                    _logger.Warn($"Config file element name must be 'add': {settingElement}");
                    continue;
                }

                var keyAttribute = settingElement.Attribute("key");
                var valueAttribute = settingElement.Attribute("value");
                if(keyAttribute == null || valueAttribute == null)
                {
                    _logger.Warn($"Config file element must have 'key' and 'value' attributes: {settingElement}");
                    continue;
                }

                var key = keyAttribute.Value;
                var value = valueAttribute.Value;

                yield return new ConfigSetting
                {
                    Key = key,
                    Value = value
                };
            }
        }

        private XElement GetSettingElement(string settingName)
        {
            // Searches every descendant of appSettings, not only add elements, comparing the key
            // exactly and case-sensitively.
            var element = _appSettingsElement.Descendants()
                .FirstOrDefault(candidate => candidate.Attribute("key") != null && candidate.Attribute("key").Value == settingName);

            return element;
        }

        private void CreateConfigFile(string filePath)
        {
            // Writes the minimal document the constructor needs: a configuration root holding one
            // empty appSettings element.
            var document = new XDocument();
            var configurationEle = new XElement(CONFIGURATION_ELEMENT_NAME);
            var appSettingsEle = new XElement(APPSETTINGS_ELEMENT_NAME);
            configurationEle.Add(appSettingsEle);
            document.Add(configurationEle);
            document.Save(filePath);
        }

        /// <summary>
        /// Delete the file this object was constructed from.
        /// </summary>
        public void DeleteConfigFile()
        {
            // Only the file goes away; the loaded document stays in memory, and a later save
            // writes it back to the same path.
            if(File.Exists(_filePath))
            {
                File.Delete(_filePath);
            }
        }
    }
}
