/*
 * Builds the global instrument configuration in a fixed order and reports on it. SetConfiguration
 * resets InstrumentConfiguration to its defaults and applies per-instrument overrides. It then
 * snapshots every public static property into a default table, lets config file directives
 * override, notifies listeners and logs. Reflection over those same properties drives the rest:
 * logging, listing settings with their attribute metadata and config file source, reading and
 * writing a setting by name, and finding which settings differ from the snapshot. The non-default
 * list is cached until UpdateNonDefaultSettings rebuilds it.
 */
namespace Taldarix.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Taldarix.Common.Exceptions;
    using Taldarix.Common.Interfaces;
    using System.Reflection;

    using Prism.Events;
    using Unity;

    public static class InstrumentConfigurationManager
    {
        /// <summary>
        /// Text used for a null value, both when formatting settings and when deciding whether a
        /// setting with a null default has been set.
        /// </summary>
        public const string NULL_VALUE = "NULL";

        private static readonly ILogger _logger = LoggerManager.GetLogger();
        private static Dictionary<string, object> _defaultValues = new Dictionary<string, object>(); // holds the defaults captured by StoreDefaultSettings()

        /// <summary>
        /// Sets values for current product based on the given instrument type string.
        /// </summary>
        /// <param name="instrumentType">The instrument type to use to set configuration.</param>
        /// <param name="restoreEmulationMode">Bool value to restore explicit Emulation Mode.</param>
        /// <param name="restoreStandaloneManField">Bool value to preserve standalone ManField hardware simulator.</param>
        public static void SetConfiguration(InstrumentType instrumentType, bool restoreEmulationMode = false, bool restoreStandaloneManField = false)
        {
            // The current emulation flags are read before SetDefaultValues resets them, so the
            // standalone branch below can put them back.
            bool isAcousticControllerEmulated = InstrumentConfiguration.Taldarix_EmulateAcousticController;
            bool isMotionControllerEmulated = InstrumentConfiguration.Taldarix_EmulateMotionController;
            bool isRFIDProviderEmulated = InstrumentConfiguration.Taldarix_EmulateRFIDComm;
            bool isHandheldRFIDEmulated = InstrumentConfiguration.Taldarix_EmulateHandheldRFID;
            InstrumentConfiguration.SetDefaultValues();  // Sets default configuration.  Nothing instrument specific should be enabled in this method.

            SetInstrumentOverrides(instrumentType);  // Adds or override defaults with instrument specific configuration settings.

            StoreDefaultSettings();  // retain list of default values in case they are modified by user (other than saving them)
            ConfigurationOverrides.LoadAllConfigurationOverrides();  // Configuration file directives take precedence over the internal settings defined above

            InstrumentConfiguration.NotifyConfigFilesLoaded();  // inform dependents configuration has changed

            // Restore emulation modes.
            if (restoreStandaloneManField)
            {
                // Restoring runs after the defaults, instrument overrides and config file
                // overrides, so these values win over all three and are not part of the stored
                // default snapshot.
                InstrumentConfiguration.Taldarix_ManField_Standalone = true;
                InstrumentConfiguration.Taldarix_EmulateAcousticController = isAcousticControllerEmulated;
                InstrumentConfiguration.Taldarix_EmulateMotionController = isMotionControllerEmulated;
                InstrumentConfiguration.Taldarix_EmulateRFIDComm = isRFIDProviderEmulated;
                InstrumentConfiguration.Taldarix_EmulateHandheldRFID = isHandheldRFIDEmulated;
            }
            if (restoreEmulationMode)
            {
                InstrumentConfiguration.User_EmulationMode = true;
            }

            // Published only after the restored flags are in place, so subscribers see the final
            // values.
            UnityContainerSingleton.Instance.Resolve<IEventAggregator>().GetEvent<Events.ConfigurationChanged>().Publish();

            LogInstrumentConfiguration();
        }

        /// <summary>
        /// Applies the product-specific changes on top of the defaults, then records the requested
        /// type as the current instrument.
        /// </summary>
        private static void SetInstrumentOverrides(InstrumentType instrumentType)
        {
            switch(instrumentType)
            {
                case InstrumentType.INVALID :
                // INVALID and None apply no overrides, but the type is still stored as the
                // instrument after the switch.
                case InstrumentType.None :
                    break;
                case InstrumentType.R230 :
                    R230Configuration.SetInstrumentOverrides();
                    break;
                case InstrumentType.R230X:
                    R230XConfiguration.SetInstrumentOverrides();
                    break;
                case InstrumentType.ML230:
                    ML230Configuration.SetInstrumentOverrides();
                    break;
                case InstrumentType.LE220P:
                    LE220PlusConfiguration.SetInstrumentOverrides();
                    break;
                case InstrumentType.LE220PR:
                    LE220RPlusConfiguration.SetInstrumentOverrides();
                    break;
                case InstrumentType.LE220PRSC:
                    LE220PRSCConfiguration.SetInstrumentOverrides();
                    break;
                case InstrumentType.LE220PRSC_CT:
                    LE220PRSCConfiguration.SetInstrumentOverrides();
                    // This case reuses the LE220PRSC overrides; the type is assigned here and
                    // again after the switch, so it ends as LE220PRSC_CT.
                    InstrumentConfiguration.Instrument = InstrumentType.LE220PRSC_CT;
                    break;
                case InstrumentType.E220P:
                    E220PlusConfiguration.SetInstrumentOverrides();
                    break;
                case InstrumentType.E220PR:
                    E220RPlusConfiguration.SetInstrumentOverrides();
                    break;
                case InstrumentType.LE220PforSL8x:
                    LE220PForSL8xConfiguration.SetInstrumentOverrides();
                    break;
                case InstrumentType.E220X:
                    E220XConfiguration.SetInstrumentOverrides();
                    break;
                case InstrumentType.M230:
                    M230Configuration.SetInstrumentOverrides();
                    break;
                default:
                    // Any enum value not listed throws before Instrument is reassigned, although
                    // SetConfiguration has already reset the defaults by then.
                    throw new SonoLabException($"Could not set instrument configuration overrides: Unsupported InstrumentType: {instrumentType}");
            }

            InstrumentConfiguration.Instrument = instrumentType;
        }

        /// <summary>
        /// Formats a list for the configuration log: each item is appended with a trailing comma
        /// and space, and the last pair is cut off, so 1.5 and 2 become "(1.5, 2)". Null and empty
        /// lists give "(Empty list)", which also keeps Remove from running on a buffer holding only
        /// "(".
        /// </summary>
        private static string ListMembers(List<double> l)
        {
            if (l == null || l.Count == 0)
                return "(Empty list)";
            
            StringBuilder sb = new StringBuilder("(");
            foreach (double d in l)
            {
                sb.Append($"{d}, ");
            }
            sb.Remove(sb.Length - 2, 2);
            sb.Append(")");
            return sb.ToString();
        }

        /// <summary>
        /// Same formatting for integers; the overloads differ only in element type and are chosen
        /// by the casts in LogInstrumentConfiguration.
        /// </summary>
        private static string ListMembers(List<int> l)
        {
            if (l == null || l.Count == 0)
                return "(Empty list)";
            
            StringBuilder sb = new StringBuilder("(");
            foreach (int d in l)
            {
                sb.Append($"{d}, ");
            }
            sb.Remove(sb.Length - 2, 2);
            sb.Append(")");
            return sb.ToString();
        }

        private static string ListMembers(List<string> l)
        {
            if (l == null || l.Count == 0)
                return "(Empty list)";

            StringBuilder sb = new StringBuilder("(");
            foreach (var d in l)
            {
                sb.Append($"{d}, ");
            }
            sb.Remove(sb.Length - 2, 2);
            sb.Append(")");
            return sb.ToString();
        }

        /// <summary>
        /// Each item's text comes from Coordinate's own ToString via the interpolation.
        /// </summary>
        private static string ListMembers(List<Coordinate> l)
        {
            if (l == null || l.Count == 0)
                return "(Empty list)";

            StringBuilder sb = new StringBuilder("(");
            foreach (var d in l)
            {
                sb.Append($"{d}, ");
            }
            sb.Remove(sb.Length - 2, 2);
            sb.Append(")");
            return sb.ToString();
        }

        private static string ListMembers(List<PlateSize> l)
        {
            if (l == null || l.Count == 0)
                return "(Empty list)";

            StringBuilder sb = new StringBuilder("(");
            foreach (var d in l)
            {
                sb.Append($"{d}, ");
            }
            sb.Remove(sb.Length - 2, 2);
            sb.Append(")");
            return sb.ToString();
        }


        public static void LogInstrumentConfiguration()
        {
            // Logging is skipped entirely unless the Taldarix_LogConfiguration setting is on.
            if (!InstrumentConfiguration.Taldarix_LogConfiguration) return;

            List<string> log = new List<string>();
            // Static and Public select the class-level public properties; the list is read again
            // on each call rather than cached.
            BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.GetProperty;
            PropertyInfo[] properties = typeof(InstrumentConfiguration).GetProperties(flags);
            try
            {
                foreach (PropertyInfo property in properties)
                {
                    var obj = property.GetValue(null);

                    if (obj == null)
                    {
                        // The name is left-aligned in a 40-character column so the values line up
                        // in the log.
                        log.Add($"{property.Name,-40} = \tNULL");
                        continue;
                    }
                        

                    // Only these five list types are expanded item by item; anything else,
                    // including lists of other element types, falls through to ToString at the
                    // end.
                    if (obj is List<int>)
                    {
                        log.Add($"{property.Name,-40} = \t{ListMembers((List<int>)obj)}");
                        continue;
                    }

                    if (obj is List<double>)
                    {
                        log.Add($"{property.Name,-40} = \t{ListMembers((List<double>)obj)}");
                        continue;
                    }

                    if (obj is List<PlateSize>)
                    {
                        log.Add($"{property.Name,-40} = \t{ListMembers((List<PlateSize>)obj)}");
                        continue;
                    }

                    if (obj is List<Coordinate>)
                    {
                        log.Add($"{property.Name,-40} = \t{ListMembers((List<Coordinate>)obj)}");
                        continue;
                    }

                    if (obj is List<string>)
                    {
                        log.Add($"{property.Name,-40} = \t{ListMembers((List<string>)obj)}");
                        continue;
                    }

                    log.Add($"{property.Name,-40} = \t{obj.ToString()}");
                }
            }
            catch (Exception) { }

            // Every line starts with the property name, so sorting the lines orders the log by
            // name.
            log.Sort();
            foreach(var s in log)
            {
                _logger.Info(s);
            }
        }

        /// <summary>
        /// Gets the config settings matching the search text, optionally limited to those set in the config file,
        /// those displayable by default and those that differ from their stored default.
        /// </summary>
        /// <returns>A list of config settings info, or an empty list if the settings could not be read.</returns>
        public static IEnumerable<ConfigSettingInfo> GetConfigurationSettings(string searchText, bool configFileOnly = true, bool displayableOnly = true, bool nonDefaultValueOnly = false)
        {
            var configSettings = new List<ConfigSettingInfo>();

            try
            {
                // With UseInMemory off, a missing file is created empty by this call; the file is
                // only consulted to tell which names it sets.
                var applicationConfig = CustomConfigFile.CreateCustomConfigFile(Standards.Instance.SonoLab10ConfigFile);

                BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.GetProperty;
                PropertyInfo[] properties = typeof(InstrumentConfiguration).GetProperties(flags);

                // A null or empty searchText keeps every property; otherwise it matches any part
                // of the name, ignoring case, so "emul" finds Taldarix_EmulateRFIDComm. The query
                // is lazy, so values and file lookups happen when it is enumerated below, still
                // inside the try.
                var query = properties.Where(propertyInfo => string.IsNullOrEmpty(searchText) || propertyInfo.Name.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) != -1)
                        .Select(propertyInfo => new ConfigSettingInfo(
                            propertyInfo.Name,
                            GetValueText(propertyInfo.GetValue(null)),
                            GetDescription(propertyInfo),
                            GetIsDisplayableByDefault(propertyInfo),
                            GetHasMeaningfulDefault(propertyInfo),
                            GetRequiresRestart(propertyInfo),
                            GetAllowEdit(propertyInfo),
                            GetConfigSettingSource(applicationConfig, propertyInfo.Name)))
                .OrderBy(configSettingInfo => configSettingInfo.Name);

                // Source is ConfigFile exactly when the file has a key equal to the property name.
                var configSettingFileOnly = configFileOnly ? query.Where(configSettingInfo => configSettingInfo.Source == ConfigSettingSource.ConfigFile) : query;

                // we gotta know what the default values are at the start
                List<ConfigSettingInfo> configNonDefaults = new List<ConfigSettingInfo>();
                if (nonDefaultValueOnly)
                {
                    foreach (var v in configSettingFileOnly)
                    {
                        if (!v.HasMeaningfulDefault) continue;  // exclude settings which might be set but do not have a meaningful default

                        // The baseline is the snapshot taken by StoreDefaultSettings before config
                        // file overrides were applied, not the current file contents.
                        object configDefaultValue = RetrieveDefaultSetting(v.Name);
                        if (configDefaultValue == null)
                        {
                            // if the config setting always initializes to NULL
                            // and the v.Value has been set to someting it is not the default value, e.g. add it for display
                            if (!string.IsNullOrEmpty(v.Value.ToString()) && v.Value.ToString() != NULL_VALUE)  // catch basic types, too
                            {
                                configNonDefaults.Add(v); // a setting of null does not equal a default value set
                            }
                        }
                        else
                        {
                            // Both sides are compared as formatted text. A double default of 2.0
                            // formats as "2" and matches a current text of "2", while a current
                            // 2.5 would be listed.
                            if (GetValueText(configDefaultValue) != v.Value.ToString())
                            {
                                configNonDefaults.Add(v); // a non-null setting is different from the default
                            }
                        }
                    }
                }
                else
                {
                    // Without the default filter, every setting that passed the source filter is
                    // kept.
                    configNonDefaults = configSettingFileOnly.ToList();
                }

                // The displayable filter runs last, after the default comparison.
                return displayableOnly ? configNonDefaults.Where(configSettingInfo => configSettingInfo.IsDisplayableByDefault) : configNonDefaults;
            }
            catch (Exception) { }

            return configSettings;
        }

        public static object GetConfigSettingValue(string name)
        {
            // Looks the property up by its exact, case-sensitive name; an unknown name throws
            // instead of returning null.
            PropertyInfo property = typeof(InstrumentConfiguration).GetProperty(name);

            if (property == null) throw new SonoLabException("Unknown config setting value: " + name);

            return property.GetValue(null);
        }

        public static void SetConfigSettingValue(string name, object value)
        {
            PropertyInfo property = typeof(InstrumentConfiguration).GetProperty(name);

            if (property == null) throw new SonoLabException("Unknown config setting value: " + name);

            // Reflection does not convert the value, so it must already have the property's type;
            // for example, a string for a bool property throws an ArgumentException.
            property.SetValue(null, value);
        }

        public static string GetValueText(object value)
        {
            // Null is shown as NULL, which GetConfigurationSettings also treats as an unset value.
            if (value == null) return NULL_VALUE;

            // round floats and doubles to 6 decimal places
            if (value is float)
            {
                var floatValue = (float) value;
                // The format also drops trailing zeros, so 0.1234567 becomes 0.123457 and 3.0
                // becomes 3.
                return floatValue.ToString("0.######");
            }

            if (value is double)
            {
                var doubleValue = (double) value;
                return doubleValue.ToString("0.######");
            }

            // take care of the common string and value types - the typeswitch below takes care of capturing all special types 
            if (value is string || value is ValueType || value is Coordinate) return value.ToString();

            switch (value)
            {
                // Coordinate lists are joined with " | " instead of a comma, and both specific
                // list types are matched before the general IEnumerable cases.
                case List<Coordinate> coordinateList:
                    return string.Join(" | ", coordinateList);

                case List<PlateSize> plateSizeList:
                    return string.Join(", ", plateSizeList);

                case IEnumerable<double> doubles:
                    return string.Join(", ", doubles);

                case IEnumerable<string> strings:
                    return string.Join(", ", strings);

                case IEnumerable<int> intList:
                    return string.Join(", ", intList);
            }

            // Any other type falls back to its own ToString.
            return value.ToString();
        }

        private static bool GetIsDisplayableByDefault(PropertyInfo propertyInfo)
        {
            // A missing attribute means displayable. The helpers below follow the same pattern:
            // editable and with a meaningful default unless marked otherwise, while a restart is
            // required only when the attribute says so.
            if (propertyInfo == null) return true;

            var attribute = (DisplayableByDefaultAttribute)propertyInfo.GetCustomAttributes(typeof(DisplayableByDefaultAttribute), false).FirstOrDefault();
            return attribute == null || attribute.IsDisplayableByDefault;
        }

        private static bool GetRequiresRestart(PropertyInfo propertyInfo)
        {
            if (propertyInfo == null) return false;

            var attribute = (RequiresRestartAttribute)propertyInfo.GetCustomAttributes(typeof(RequiresRestartAttribute), false).FirstOrDefault();
            return attribute != null && attribute.ChangeRequiresRestart;
        }

        private static bool GetAllowEdit(PropertyInfo propertyInfo)
        {
            if (propertyInfo == null) return true;

            var attribute = (System.ComponentModel.DataAnnotations.EditableAttribute)propertyInfo.GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.EditableAttribute), false).FirstOrDefault();
            return attribute == null || attribute.AllowEdit;
        }

        private static bool GetHasMeaningfulDefault(PropertyInfo propertyInfo)
        {
            if (propertyInfo == null) return true;

            var attribute = (MeaningfulDefaultAttribute)propertyInfo.GetCustomAttributes(typeof(MeaningfulDefaultAttribute), false).FirstOrDefault();
            return attribute == null || attribute.HasMeaningfulDefault;
        }

        private static string GetDescription(PropertyInfo propertyInfo)
        {
            // A missing DescriptionAttribute yields a fixed placeholder text rather than null.
            if (propertyInfo == null) return "No description provided for this setting";

            var attribute = (System.ComponentModel.DescriptionAttribute)propertyInfo.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false).FirstOrDefault();
            return attribute == null ? "No description provided for this setting" : attribute.Description;

        }

        private static ConfigSettingSource GetConfigSettingSource(ICustomConfigFile configFile, string settingName)
        {
            // A key present in the file makes the source ConfigFile even when its value equals the
            // code value.
            return configFile.GetSetting(settingName) == null ? ConfigSettingSource.Code : ConfigSettingSource.ConfigFile;
        }

        // Get the names and values out of the configuration so you can store the bools and apply the different sets of
        // defaults (instrument, factory, configuration file)
        // Documentation supports enumeration order but does not guarantee it, so use a named dictionary for safety
        private static void StoreDefaultSettings()
        {
            // Called after instrument overrides but before config file overrides. Existing names
            // are overwritten, so each SetConfiguration call replaces the previous snapshot.
            BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.GetProperty;
            PropertyInfo[] properties = typeof(InstrumentConfiguration).GetProperties(flags);

            foreach (PropertyInfo property in properties)
            {
                string name = property.Name;
                object value = property.GetValue(null);
                if (_defaultValues.ContainsKey(name))
                    _defaultValues[name] = value;
                else
                    _defaultValues.Add(name, value);
            }
        }


        public static object RetrieveDefaultSetting(string name)
        {
            // The name must be a public static property of InstrumentConfiguration or this throws.
            // A valid name returns null both when its default was null and when no snapshot has
            // been taken yet.
            BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.GetProperty;
            PropertyInfo[] properties = typeof(InstrumentConfiguration).GetProperties(flags);

            if (!properties.Any(s => s.Name == name))
                throw new InvalidOperationException("Property " + name + " is not a valid configuration setting.");

            object value;
            _defaultValues.TryGetValue(name, out value);
            return value;
        }

        /// <summary>
        /// Cached result of UpdateNonDefaultSettings; it stays null until the first call to either
        /// method.
        /// </summary>
        private static Dictionary<string, string> _nonDefaultSettings;
        public static Dictionary<string, string> GetNonDefaultSettings()
        {
            // Built on first use and then reused, so later changes show up only after
            // UpdateNonDefaultSettings is called again.
            if (_nonDefaultSettings == null)
            {
                UpdateNonDefaultSettings();
            }

            return _nonDefaultSettings;
        }
        public static void UpdateNonDefaultSettings()  // just the settings that differ from the defaults set on startup by SetConfiguration()
        {
            _nonDefaultSettings = new Dictionary<string, string>();
            // Asks for settings present in the config file whose values differ from the stored
            // defaults, ignoring the displayable flag; the empty search text lets every property
            // through.
            var cl = GetConfigurationSettings("", true, false, true).ToList();
            if(cl != null)
            foreach (var v in cl)
            {
                _nonDefaultSettings.Add(v.Name, v.Value.ToString());
            }
        }
    }
}
