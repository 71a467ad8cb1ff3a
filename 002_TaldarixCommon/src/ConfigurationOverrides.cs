/*
 * Reads setting overrides from XML config files and writes them onto the static properties of
 * InstrumentConfiguration, remembering which keys were set. LoadAllConfigurationOverrides applies
 * the main SonoLab10 file first, then either the per-instrument file (SonoLab on a cluster
 * instrument) or the cluster manager file, and User.config last, so a later file overwrites an
 * earlier one's values. LoadSettings converts each entry through ConfigFileHelper and returns a
 * list of problems instead of throwing. LoadConfigurationOverrides turns that list into one
 * warning dialog per file. IsOverridden then reports whether any file set a given property.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Xml;

using Taldarix.Common.Configuration;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
    public static class ConfigurationOverrides
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// As a bare file name, File.Exists resolves this against the current working directory; it
        /// is loaded last and is not logged when absent.
        /// </summary>
        private const string USER_CONFIG_FILENAME = "User.config";

        // a set of settings that have been overridden, to make it easy to check them.
        private static HashSet<string> _overrides = new HashSet<string>();

        public static void LoadAllConfigurationOverrides()
        {
            // Cleared first so a repeated load reports only keys set in this pass, though property
            // values assigned by an earlier pass stay as they were.
            _overrides.Clear();
            LoadConfigurationOverrides(Standards.Instance.SonoLab10ConfigFile, true);

            if (InstrumentConfiguration.ApplicationType.IsSonoLab() && InstrumentConfiguration.IsClusterInstrument)
            {
                string file = ComputeClusterInstrumentConfigFilename();

                // only SonoLab on cluster instruments can reference their config file
                // and thus we only log it missing if it's a cluster instrument
                LoadConfigurationOverrides(file, true);
            }
            else if (InstrumentConfiguration.ApplicationType.IsClusterManager())
            {
                LoadConfigurationOverrides(Standards.Instance.ClusterManagerConfigFile, true);
            }

            LoadConfigurationOverrides(USER_CONFIG_FILENAME, false);
        }

        public static string ComputeClusterInstrumentConfigFilename()
        {
            // A directory D and instrument name N give D\N.config.
            return Standards.Instance.SonoLab10Directory + @"\" + InstrumentConfiguration.ClusterInstrumentName +
              ".config";
        }

        /// <summary>
        /// Takes a lambda such as () =&gt; InstrumentConfiguration.SomeProperty and checks the
        /// member's name against the recorded keys. A key is recorded only when its value was
        /// converted and assigned, and the set compares case-sensitively with the key text as read
        /// from the file.
        /// </summary>
        public static bool IsOverridden(Expression<Func<object>> lambdaExpression)
        {
            MemberInfo mi = ReflectionHelpers.GetMemberInfoFromUnaryExpression(lambdaExpression);

            // A member of any other type is rejected with SonoLabInvalidStateException rather than
            // answered false.
            if (mi.DeclaringType != typeof(InstrumentConfiguration))
                throw new SonoLabInvalidStateException("Lambda expression must return a property of InstrumentConfiguration");

            return _overrides.Contains(mi.Name);
        }

        private static void LoadConfigurationOverrides(string filePath, bool logIfMissing)
        {
            // A missing file is not an error: the method returns without a dialog and logs only
            // when logIfMissing is set.
            if (! File.Exists(filePath))
            {
                if (logIfMissing)
                {
                    _logger.Info("Config file " + filePath);
                }
                return;
            }

            string shortFilename = Path.GetFileName(filePath);
            try
            {
                // get the instrument settings and apply them to static properties
                ICustomConfigFile configFile = CustomConfigFile.CreateCustomConfigFile(filePath);
                
                // LoadSettings returns per-setting failures as results. An exception reaching the
                // catch below comes from elsewhere, such as creating or enumerating the file or
                // showing the dialog, and settings already applied before it stay applied.
                List<SettingLoadResult> results = LoadSettings(configFile);
                
                // if anything with this setting was odd, pop up a message box
                if (results.Count > 0)
                {
                    string caption = shortFilename + " Settings";
                    // Results are grouped by outcome into tab-indented lists. Each non-empty list
                    // goes into the message under its own heading, in the order unrecognized,
                    // illegal value, other error, and the caption reads like "User.config
                    // Settings".
                    StringBuilder unrecognizedSettings = new StringBuilder();
                    StringBuilder illegalvalueSettings = new StringBuilder();
                    StringBuilder otherErrorSettings = new StringBuilder();
                    foreach (var result in results)
                    {
                        switch (result.Outcome)
                        {
                            case SettingLoadOutcome.UnrecognizedSetting:
                                unrecognizedSettings.AppendLine("\t" + result.SettingName);
                                break;
                            case SettingLoadOutcome.InvalidSettingValue:
                                // A current value longer than 12 characters is shown as the word
                                // default, so True appears as "(using True)" but a long list
                                // appears as "(using default)".
                                string defaultValue = result.DefaultValue.Length > 12 ? "default" : result.DefaultValue;
                                illegalvalueSettings.AppendLine("\t" + result.SettingName + " = " + result.SettingValue + "  (using " + defaultValue + ")");
                                break;
                            case SettingLoadOutcome.OtherError:
                                otherErrorSettings.AppendLine("\t" + result.SettingName + " = " + result.SettingValue);
                                break;
                        }
                    }
                    StringBuilder message = new StringBuilder();
                    if (unrecognizedSettings.Length > 0)
                    {
                        message.AppendLine("Unrecognized settings will be ignored");
                        message.Append(unrecognizedSettings.ToString());
                    }
                    if (illegalvalueSettings.Length > 0)
                    {
                        message.AppendLine("Illegal value for settings; using default setting value");
                        message.Append(illegalvalueSettings.ToString());
                    }
                    if (otherErrorSettings.Length > 0)
                    {
                        message.AppendLine("Other error with setting");
                        message.Append(otherErrorSettings.ToString());
                    }

                    //if this is MachineManager use WPF MessageBox else use LMessage/Dialog
                    if (InstrumentConfiguration.ApplicationType == ApplicationType.MachineManager)
                    {
                        MessageBox.Show(message.ToString(), caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    else
                    {
                        StaticDialogBoxManager.ShowMessage(message.ToString(), caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error("Failed to load config settings from " + shortFilename, e);

                // Only an XmlException's text reaches the user, as a Details paragraph; other
                // exception details go only to the log. This dialog uses StaticDialogBoxManager
                // even for MachineManager.
                string message = (e is XmlException) ? "Details: " + e.Message + "\n\n" : "";

                StaticDialogBoxManager.ShowMessage("Could not read settings from " + shortFilename + "\n\n" +
                    message +
                    "You can continue to use SonoLab: default values will be used",
                    "Error Reading Configuration File",
                MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private static List<SettingLoadResult> LoadSettings(ICustomConfigFile configFile)
        {
            // Declared outside the loop so the outer catch can put the key and value into its
            // message and result.
            string key      = string.Empty;
            string value    = string.Empty;
            List<SettingLoadResult> results = new List<SettingLoadResult>();

            // iterate through all the settings in the xml file
            _logger.Info("LoadSettings from " + configFile.Description);
            foreach (ConfigSetting item in configFile)
            {
                try
                {
                    // Null becomes an empty string, so log lines and results never carry null.
                    key = item.Key ?? "";
                    value = item.Value ?? "";

                    _logger.Info(key + " = " + value);
                   
                    // get the setting property, but bail if it doesn't exist
                    PropertyInfo piProperty = ConfigFileHelper.GetSettingPropertyInfo(key);
                    if (null == piProperty)
                    {
                        // An unknown key is reported with an empty default, since there is no
                        // property to read one from.
                        results.Add(new SettingLoadResult(SettingLoadOutcome.UnrecognizedSetting, key, value, ""));

                        _logger.Warn("Setting key " + key + "=" + value + " in file " + configFile.Description + " is not an instrument setting");
                        continue;
                    }

                    if (value != null)
                    {
                        try
                        {
                            object newValueObject;
                            // try to convert the value to its native type
                            if (ConfigFileHelper.ConvertSettingToValue(value, piProperty, out newValueObject))
                            {
                                // all set - set the value
                                piProperty.SetValue(null, newValueObject, null);
                                // Recorded only after SetValue succeeds, so a key is in the set
                                // only when its value was really assigned; the null target
                                // reflects that these settings are static properties.
                                _overrides.Add(key);
                            }
                            else
                            {
                                // if the value could not be converted, then there is an error in the 
                                // xml file.  Log this, but continue loading the settings anyway.
                                object defaultValue = piProperty.GetValue(null);
                                // The reported default is whatever the property holds now, which
                                // may already be a value from an earlier file rather than the
                                // built-in default.
                                results.Add(new SettingLoadResult(SettingLoadOutcome.InvalidSettingValue, key, value, defaultValue.ToString()));
                                _logger.Info("Ignoring configuration setting " + key);
                            }
                        }
                        catch (Exception e)
                        {
                            // if the value could not be converted, then there is an error in the 
                            // xml file.  Log this, but continue loading the settings anyway.
                            object defaultValue = piProperty.GetValue(null);
                            // An exception from conversion or from SetValue, for example a setter
                            // rejecting the value, is reported the same way as a failed
                            // conversion.
                            results.Add(new SettingLoadResult(SettingLoadOutcome.InvalidSettingValue, key, value, defaultValue.ToString()));
                            string message = "Unable to assign setting: [" + key + "] to the value: [" + value + "]";
                            _logger.Error(message + " from file " + configFile.Description, e);
                        }
                    }
                }
                catch (Exception e)
                {
                    string message = "Error when assigning setting: [" + key + "] to the value: [" + value + "]";
                    // Anything escaping the inner handling is recorded as OtherError with no
                    // default, and loading moves on to the next entry.
                    results.Add(new SettingLoadResult(SettingLoadOutcome.OtherError, key, value, ""));
                    _logger.Error(message + " from file " + configFile.Description, e);
                }
            }

            // An empty list means every entry was assigned; the caller shows a dialog only when
            // the list has entries.
            return results;
        }
    }
}
