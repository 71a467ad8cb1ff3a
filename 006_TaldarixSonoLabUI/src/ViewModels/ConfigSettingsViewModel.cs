/*
 * Lets an engineering screen view instrument configuration settings and change them, either for
 * the current session only or also in a custom config file. ConfigSettingsViewModel gets a
 * filtered list of settings from InstrumentConfigurationManager. When one is selected, it passes
 * it to a single SelectedSettingValue that holds the edit text. That object checks the text
 * against the type of the InstrumentConfiguration property with the same name, found by
 * reflection. Each time the binding reads the IDataErrorInfo indexer, validation runs and a
 * callback lets the view model refresh its error text and command states. Applying parses the
 * text, writes it through reflection, then searches again and reselects the setting by name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;

namespace Taldarix.SonoLab.UI.ViewModels
{
    /// <summary>
    /// Signature of the callback SelectedSettingValue raises after each validation pass.
    /// </summary>
    public delegate void SettingEditedEvent(object sender, EventArgs args);
    /// <summary>
    /// Holds the text being edited for one setting and validates it through IDataErrorInfo. The
    /// same instance is reused for every selection; only its SettingInfo is swapped.
    /// </summary>
    public class SelectedSettingValue : BindableBase, IDataErrorInfo
    {
        private ConfigSettingInfo _settingInfo;
        /// <summary>
        /// True only while the value is being reloaded from the setting. The Value setter uses it
        /// to decide whether to raise PropertyChanged.
        /// </summary>
        private bool _vmChangingValue = false;
        private string _value = string.Empty;

        /// <summary>
        /// The handler is attached before the initial value is loaded. A null settingInfo is
        /// allowed and leaves the text empty until SettingInfo is assigned.
        /// </summary>
        public SelectedSettingValue(ConfigSettingInfo settingInfo, SettingEditedEvent handler)
        {
            _settingInfo = settingInfo;
            SettingEdited += handler;

            if (settingInfo != null)
            {
                ChangeSelectedSettingValue(_settingInfo.Value.ToString());
            }
        }

        /// <summary>
        /// Loads a value programmatically so the Value setter raises PropertyChanged and the view
        /// shows it. The finally block resets the flag even if a change handler throws, so later
        /// edits from the view are not treated as programmatic.
        /// </summary>
        private void ChangeSelectedSettingValue(string newValue)
        {
            _vmChangingValue = true;
            try
            {
                Value = newValue;
            }
            finally
            {
                _vmChangingValue = false;
            }
        }

        /// <summary>
        /// Called by the binding engine for validation. The column name is ignored, because the
        /// single Value is the only thing checked. Each read revalidates, stores the result in
        /// ErrorMessage, and notifies the owner so it can refresh command states.
        /// </summary>
        public string this[string c]
        {
            get
            {
                ErrorMessage = CheckForValidationError();
                SettingEdited?.Invoke(this, EventArgs.Empty);
                return ErrorMessage;
            }
        }

        /// <summary>
        /// Returns an empty string when the text is acceptable for the target property type,
        /// otherwise a message. The type-specific checks run in order and the first match decides.
        /// </summary>
        public string CheckForValidationError()
        {
            if (_settingInfo == null)
                return string.Empty;

            // The setting is matched to an InstrumentConfiguration property purely by its Name.
            PropertyInfo propInfo = typeof(InstrumentConfiguration).GetProperty(_settingInfo.Name);
            Type propType = propInfo.PropertyType;

            // this attribute controls what's editable through the config settings UI
            System.ComponentModel.DataAnnotations.EditableAttribute editableAttribute = (System.ComponentModel.DataAnnotations.EditableAttribute)
                propInfo.GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.EditableAttribute), false).FirstOrDefault();

            // if there is no attribute, the setting is assumed to be editable
            bool isEditable = editableAttribute == null || editableAttribute.AllowEdit;
            // A property marked as not editable reports an error whatever the text is.
            if (!isEditable)
            {
                return _settingInfo.Name + " is not editable";
            }

            // Enum.IsDefined with a string matches member names exactly, case included, so "fast"
            // fails where "Fast" passes.
            if (propType.IsEnum)
            {
                if (Enum.IsDefined(propType, _value.Trim()))
                {
                    return string.Empty;
                }
                else
                {
                    return string.Format("Invalid {0} value", propType);
                }
            }

            // "NULL" and empty text are accepted and mean no coordinate. Anything else must parse
            // after trimming.
            if (propType == typeof(Coordinate))
            {
                return (_value != "NULL" && (!string.IsNullOrEmpty(_value)) && !Coordinate.TryParse(_value.Trim(), out Coordinate _)) ? "Invalid Coordinate value" : string.Empty;
            }
            // Coordinates are separated by '|'; for example, "a|b" is checked as the two pieces
            // "a" and "b", and the first bad piece is named in the message.
            if (propType == typeof(List<Coordinate>))
            {
                if (_value == "NULL" || string.IsNullOrEmpty(_value)) return string.Empty;

                string[] pieces = _value.Split('|');
                foreach (var piece in pieces)
                {
                    if (!Coordinate.TryParse(piece.Trim(), out Coordinate _))
                        return "Invalid Coordinate value: " + piece;
                }

                return string.Empty;
            }

            // TimeSpan.TryParse accepts forms such as "01:30" (1 h 30 min) and "01:30:15".
            if (propType == typeof(TimeSpan))
            {
                return TimeSpan.TryParse(_value.Trim(), out TimeSpan _) ? string.Empty : "Invalid TimeSpan value. Format of input should be hh:mm:ss, or hh:mm.";
            }

            // Comma-separated numbers such as "1.5,2,3". Any piece that double.Parse rejects
            // throws, and the catch turns that into the message.
            if (propType == typeof(List<double>))
            {
                if (_value == "NULL" || string.IsNullOrEmpty(_value.Trim())) return string.Empty;

                try
                {
                    List<double> _ = new List<double>(_value.Trim().Split(',').Select(s => double.Parse(s)));
                    return string.Empty;
                }
                catch (Exception)
                {
                    return "All values in the list must be doubles";
                }
            }

            if (propType == typeof(List<int>))
            {
                if (_value == "NULL" || string.IsNullOrEmpty(_value.Trim())) return string.Empty;

                try
                {
                    List<int> _ = new List<int>(_value.Trim().Split(',').Select(s => int.Parse(s)));
                    return string.Empty;
                }
                catch (Exception)
                {
                    return "All values in the list must be integers";
                }
            }

            // Any comma-split text is a valid string list, so this branch only returns an error if
            // construction itself throws.
            if (propType == typeof(List<string>))
            {
                if (string.IsNullOrEmpty(_value.Trim())) return string.Empty;

                try
                {
                    List<string> _ = new List<string>(_value.Trim().Split(','));
                    return string.Empty;
                }
                catch (Exception)
                {
                    return "All values in the list must be strings";
                }
            }

            // Lists of this type cannot be edited as text.
            if (propType == typeof(List<PlateSize>))
            {
                return "PlateSize list is not editable";
            }

            // fall through - this leverages many builtin types which supporting parsing via a string, and handles eg. DateTimeOffset
            try
            {
                // Falls back to Convert.ChangeType, which covers types parseable from a string,
                // such as int, bool and double. Only cast and format failures are turned into a
                // message here.
                object _ = Convert.ChangeType(_value.Trim(), propType);
                return string.Empty;
            }
            catch (Exception ex) when (ex is InvalidCastException || ex is FormatException)
            {
                return string.Format("Invalid value for {0}: {1} required", _settingInfo.Name, propType);
            }
        }

        /// <summary>
        /// No object-level error is reported; validation happens through the indexer only.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// A change coming from the view (flag false) just stores the text without raising
        /// PropertyChanged. A programmatic reload raises it so the editor refreshes.
        /// </summary>
        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                if (_vmChangingValue)
                    SetProperty(ref _value, value);
                else
                {
                    _value = value;
                }
            }
        }

        /// <summary>
        /// Assigning a setting reloads the edit text from the setting's current value. Assigning
        /// null keeps the previous text.
        /// </summary>
        public ConfigSettingInfo SettingInfo
        {
            get { return _settingInfo; }
            set
            {
                _settingInfo = value;
                if (_settingInfo != null)
                {
                    ChangeSelectedSettingValue(_settingInfo.Value.ToString());
                }
            }
        }

        /// <summary>
        /// Result of the most recent indexer read; stays null until validation has run once.
        /// </summary>
        public string ErrorMessage { get; private set; }

        /// <summary>
        /// Private so that only the handler passed to the constructor is ever attached.
        /// </summary>
        private event SettingEditedEvent SettingEdited;

        /// <summary>
        /// Uses the same EditableAttribute rule as validation: no attribute means editable. With no
        /// setting selected, editing is not possible.
        /// </summary>
        public bool CanEdit
        {
            get
            {
                if (_settingInfo == null) 
                    return false;

                PropertyInfo propInfo = typeof(InstrumentConfiguration).GetProperty(_settingInfo.Name);

                // this attribute controls what's editable through the config settings UI
                System.ComponentModel.DataAnnotations.EditableAttribute editableAttribute = (System.ComponentModel.DataAnnotations.EditableAttribute)
                    propInfo.GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.EditableAttribute), false).FirstOrDefault();

                // if there is no attribute, the setting is assumed to be editable
                return editableAttribute == null || editableAttribute.AllowEdit;
            }
        }

        private static readonly ILogger _logger = LoggerManager.GetLogger();
    }

    /// <summary>
    /// Drives the configuration settings screen: search and filter options, selection, choice of
    /// editor, and the apply, save, add and delete commands.
    /// </summary>
    public class ConfigSettingsViewModel : ViewModelBase
    {
        private const string DEFAULT_SEARCH_PROMPT = "Search";
        /// <summary>
        /// The trailing asterisk shows that the search covers all settings, not only those
        /// displayable by default.
        /// </summary>
        private const string SEARCH_PROMPT_ALL_SETTINGS = "Search*";

        private const string CONFIG_SETTINGS_LOGGER = "ConfigSettingsLog";

        /// <summary>
        /// Apply changes the live value only. Settings that need a restart cannot be applied this
        /// way, so they get the second tooltip.
        /// </summary>
        private const string DEFAULT_APPLY_TOOLTIP = "Change the value of this setting only for the current SonoLab session";
        private const string REQUIRES_RESTART_TOOLTIP = "This setting is only applied at the start of a SonoLab session";

        private static ILogger _configSettingsLog = LoggerManager.GetLogger(CONFIG_SETTINGS_LOGGER);

        /// <summary>
        /// Replaced on each search with a new list from InstrumentConfigurationManager.
        /// </summary>
        private List<ConfigSettingInfo> _settings;
        /// <summary>
        /// Single editor object, shared by every selection.
        /// </summary>
        private SelectedSettingValue _settingBeingEdited;

        private string _errorMessage;
        private readonly ILogger _logger = LoggerManager.GetLogger();

        private bool _displayableByDefaultOnly = true;
        private bool _configFileOnly = true;
        private string _searchPrompt = DEFAULT_SEARCH_PROMPT;
        private ConfigSettingInfo _selectedSetting = null;

        private string _pickedValue = string.Empty;
        private List<string> _pickableValues = new List<string>();
        private bool _selectSettingUsesStringEditor = true;
        private bool _selectedSettingHasPickableValues = false;

        private bool _settingsAreFiltered = false;

        /// <summary>
        /// The editor object is created first because SelectedSetting and the command handlers use
        /// it. The initial search runs before the commands exist; that works because PerformSearch
        /// touches none of them.
        /// </summary>
        public ConfigSettingsViewModel()
        {
            _settingBeingEdited = new SelectedSettingValue(null, new SettingEditedEvent(HandleSettingHasBeenEdited));

            PerformSearch();

            SearchCommand = new DelegateCommand(Exec_SearchCommand);
            ClearSearchCommand = new DelegateCommand(Exec_ClearSearchCommand);

            ApplyCommand = new DelegateCommand(Exec_ApplyCommand, CanExec_ApplyCommand);
            ApplyAndSaveCommand = new DelegateCommand(Exec_ApplyAndSaveCommand, CanExec_ApplyAndSaveCommand);

            DeleteSettingCommand = new DelegateCommand(Exec_DeleteSettingCommand, CanExec_DeleteSettingCommand);
            AddSettingCommand = new DelegateCommand(Exec_AddSettingCommand, CanExec_AddSettingCommand);
        }

        public string SearchText { get; set; }

        /// <summary>
        /// Changing this filter is logged as a UI command and triggers a new search. Setting the
        /// same value again does nothing.
        /// </summary>
        public bool ConfigFileOnly
        {
            get
            {
                return _configFileOnly;
            }
            set
            {
                if (_configFileOnly != value)
                {
                    UILogger.LogCommand(UICommand.Engineering_DisplaySettingsFromConfigFile);

                    SetProperty(ref _configFileOnly, value);
                    PerformSearch();
                }
            }
        }

        public bool DisplayableByDefaultOnly
        {
            get
            {
                return _displayableByDefaultOnly;
            }
            set
            {
                if (_displayableByDefaultOnly != value)
                {
                    _displayableByDefaultOnly = value;
                    // The prompt shows whether the search covers all settings.
                    SearchPrompt = _displayableByDefaultOnly ? DEFAULT_SEARCH_PROMPT : SEARCH_PROMPT_ALL_SETTINGS;
                    PerformSearch();
                }
            }
        }

        public FontStyle EditSettingFontStyle
        {
            get
            {
                return (SelectedSetting == null) ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal;
            }
        }

        public string SearchPrompt
        {
            get
            {
                return _searchPrompt;
            }
            set
            {
                SetProperty(ref _searchPrompt, value);
            }
        }

        public List<ConfigSettingInfo> Settings
        {
            get
            {
                return _settings;
            }
        }


        /// <summary>
        /// A new selection reloads the editor text, picks the editor kind, and notifies every
        /// property and command that depends on the selection. The list is rebuilt on each search,
        /// so reselecting by name yields a different instance and also runs this.
        /// </summary>
        public ConfigSettingInfo SelectedSetting
        {
            get
            {
                return _selectedSetting;
            }
            set
            {
                if (_selectedSetting != value)
                {
                    _logger.Debug("Selected setting is " + (value?.Name ?? "null"));
                    _selectedSetting = value;
                    // Assigning SettingInfo reloads the edit text from the setting's current
                    // value, discarding any unapplied edit.
                    _settingBeingEdited.SettingInfo = _selectedSetting;

                    // Must run after the editor object has the new setting, because it reads the
                    // same setting to choose the editor.
                    ShowAppropriateEditor();

                    ApplyCommand.RaiseCanExecuteChanged();
                    ApplyAndSaveCommand.RaiseCanExecuteChanged();

                    RaisePropertyChanged("SelectedSetting");
                    RaisePropertyChanged("SelectedSettingIsEditable");
                    RaisePropertyChanged("EditSettingFontStyle");
                    RaisePropertyChanged("ApplyButtonTooltip");
                    RaisePropertyChanged("IsRestartWarningVisible");
                    AddSettingCommand.RaiseCanExecuteChanged();
                    DeleteSettingCommand.RaiseCanExecuteChanged();
                    ApplyCommand.RaiseCanExecuteChanged();
                    ApplyAndSaveCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// True only when a setting is selected and its property is not marked as not editable.
        /// </summary>
        public bool SelectedSettingIsEditable
        {
            get { return _settingBeingEdited?.CanEdit ?? false; }
        }

        /// <summary>
        /// Returns the choices for a picker: enum member names in the order Enum.GetValues returns
        /// them, or "True" and "False" for bool. Any other type gives an empty list.
        /// </summary>
        private List<string> CalcPickableValues(PropertyInfo propInfo)
        {
            List<string> retval = new List<string>();

            Type propType = propInfo.PropertyType;

            if (propType.IsEnum)
            {
                foreach (var val in Enum.GetValues(propType))
                {
                    retval.Add(val.ToString());
                }
            }
            else if (propType == typeof(bool))
            {
                // These strings match bool.ToString(), so the current value is found among the
                // choices.
                retval.Add("True");
                retval.Add("False");
            }

            return retval;
        }

        /// <summary>
        /// Enums and bools get a picker. Everything else, and the no-selection state, gets the
        /// free-text editor.
        /// </summary>
        private void ShowAppropriateEditor()
        {
            if (_selectedSetting == null)
            {
                SelectedSettingHasPickableValues = false;
                SelectSettingUsesStringEditor = true;
            }
            else
            {
                PropertyInfo propInfo = typeof(InstrumentConfiguration).GetProperty(_selectedSetting.Name);
                Type propType = propInfo.PropertyType;

                bool usePickers = propType.IsEnum || propType == typeof(bool);
                if (usePickers)
                {
                    PickableValues = CalcPickableValues(propInfo);
                    // The setting is written with a null target in ApplyNewValue, so these are
                    // static properties, for which reflection ignores the object passed here.
                    // Setting PickedValue also copies the current value into the editor text.
                    PickedValue = propInfo.GetValue(_selectedSetting.Name).ToString();
                }

                SelectedSettingHasPickableValues = usePickers;
                SelectSettingUsesStringEditor = !usePickers;
            }
        }

        /// <summary>
        /// A picker choice is copied straight into the editor text. That path does not raise
        /// PropertyChanged for Value, so the text editor does not refresh from it.
        /// </summary>
        public string PickedValue
        {
            get { return _pickedValue; }
            set
            {
                SetProperty(ref _pickedValue, value);
                _settingBeingEdited.Value = value;
                ApplyCommand.RaiseCanExecuteChanged();
                ApplyAndSaveCommand.RaiseCanExecuteChanged();
            }
        }

        public List<string> PickableValues
        {
            get { return _pickableValues; }
            set { SetProperty(ref _pickableValues, value); }
        }

        public bool SelectSettingUsesStringEditor
        {
            get { return _selectSettingUsesStringEditor; }
            set { SetProperty(ref _selectSettingUsesStringEditor, value); }
        }

        public bool SelectedSettingHasPickableValues
        {
            get { return _selectedSettingHasPickableValues; }
            set { SetProperty(ref _selectedSettingHasPickableValues, value);} 
        }

        public SelectedSettingValue SelectedSettingValue
        {
            get { return _settingBeingEdited; }
        }

        /// <summary>
        /// Runs after each validation read in SelectedSettingValue. It keeps the Apply commands and
        /// the error text in step with the latest edit.
        /// </summary>
        private void HandleSettingHasBeenEdited(object _1, EventArgs _2)
        {
            ApplyCommand.RaiseCanExecuteChanged();
            ApplyAndSaveCommand.RaiseCanExecuteChanged();

            ErrorMessage = string.IsNullOrEmpty(_settingBeingEdited.ErrorMessage) ? string.Empty : _settingBeingEdited.ErrorMessage;
            if (!string.IsNullOrEmpty(ErrorMessage))
            {
                _logger.Info("HandleSettingHasBeenEdited: err msg = " + _settingBeingEdited.ErrorMessage);
            }
        }

        /// <summary>
        /// Selects the setting with this name in the freshly searched list. If the current filters
        /// exclude it, the selection becomes null.
        /// </summary>
        private void ReselectSetting(string settingName)
        {
            SelectedSetting = Settings.Find(setting => setting.Name == settingName);
        }

        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                SetProperty(ref _errorMessage, value);
            }
        }

        /// <summary>
        /// Falls back to the default tooltip when nothing is selected.
        /// </summary>
        public string ApplyButtonTooltip
        {
            get
            {
                if (SelectedSetting == null)
                    return DEFAULT_APPLY_TOOLTIP;

                if (_settingBeingEdited.SettingInfo.ChangeRequiresRestart)
                    return REQUIRES_RESTART_TOOLTIP;

                return DEFAULT_APPLY_TOOLTIP;
            }
        }

        /// <summary>
        /// Hidden instead of collapsed when there is no restart requirement.
        /// </summary>
        public Visibility IsRestartWarningVisible
        {
            get
            {
                if (SelectedSetting == null)
                    return System.Windows.Visibility.Hidden;

                if (_settingBeingEdited.SettingInfo.ChangeRequiresRestart)
                    return System.Windows.Visibility.Visible;

                return System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Tells the view whether the list is narrowed by search text or by the config-file-only
        /// option.
        /// </summary>
        public bool SettingsAreFiltered
        {
            get
            {
                return _settingsAreFiltered;
            }
            set
            {
                SetProperty(ref _settingsAreFiltered, value);
            }
        }

        #region SearchCommand

        public DelegateCommand SearchCommand { get; private set; }

        /// <summary>
        /// Searches with the current text and filter options. If the call throws, the exception is
        /// logged and the previous list stays in place.
        /// </summary>
        private void PerformSearch()
        {
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                _settings = InstrumentConfigurationManager.GetConfigurationSettings(SearchText,
                                                                                 ConfigFileOnly,
                                                                                 DisplayableByDefaultOnly,
                                                                                       false).ToList();

                SettingsAreFiltered = !string.IsNullOrEmpty(SearchText) || ConfigFileOnly;
                RaisePropertyChanged("Settings");
            }, _logger);
        }

        /// <summary>
        /// A search from the box always covers all settings, not only config-file ones. If
        /// ConfigFileOnly was true, its setter already searches, so two searches run.
        /// </summary>
        private void Exec_SearchCommand()
        {
            UILogger.LogCommand(UICommand.Engineering_SearchForSetting);

            ConfigFileOnly = false;
            PerformSearch();
        }
        #endregion

        #region ClearSearchCommand

        public DelegateCommand ClearSearchCommand { get; private set; }

        private void Exec_ClearSearchCommand()
        {
            UILogger.LogCommand(UICommand.Engineering_ClearSettingFilter);

            // SearchText is a plain auto-property, so the change must be raised by hand for the
            // text box to clear.
            SearchText = string.Empty;
            RaisePropertyChanged("SearchText");
            ConfigFileOnly = false;
            PerformSearch();
        }
        #endregion

        #region ApplyCommand

        public DelegateCommand ApplyCommand { get; private set; }

        private void Exec_ApplyCommand()
        {
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                ApplyNewValue(false);
            }, _logger);
        }

        /// <summary>
        /// Parses the edit text into the property's type and writes it through reflection. It logs
        /// the old and new values and, when save is true, also writes the text into the custom
        /// config file. Parse exceptions are not caught here; the calling command's wrapper logs
        /// them and nothing is set.
        /// </summary>
        private void ApplyNewValue(bool save)
        {
            string settingName = _settingBeingEdited.SettingInfo.Name;
            PropertyInfo propInfo = typeof(InstrumentConfiguration).GetProperty(settingName);
            

            // Trimmed once here. This trimmed text is also what gets saved to the config file.
            string rawSettingValue = _settingBeingEdited.Value.Trim();

            // The property is read with this view model as target. For the static configuration
            // properties that target is ignored.
            var oldValueText = InstrumentConfigurationManager.GetValueText(propInfo.GetValue(this));

            // Cleared only for an unparseable TimeSpan. In that case nothing is set or saved, but
            // the search and reselect at the end still run.
            bool doSet = true;
            object parsedSettingValue;
            if (propInfo.PropertyType == typeof(TimeSpan))
            {
                TimeSpan value = TimeSpan.Zero;
                if (TimeSpan.TryParse(rawSettingValue, out value))
                {
                    parsedSettingValue = value;
                }
                else
                {
                    doSet = false;
                    parsedSettingValue = null;
                    _logger.Warn("Ignoring invalid TimeSpan " + rawSettingValue);
                }
            }
            else if (propInfo.PropertyType == typeof(List<double>))
            {
                // Empty text yields an empty list. Otherwise a piece such as "x" in "1,x" throws
                // from double.Parse.
                if (string.IsNullOrEmpty(rawSettingValue))
                {
                    parsedSettingValue = new List<double>();
                }
                else
                {
                    parsedSettingValue = new List<double>(rawSettingValue.Split(',').Select(s => double.Parse(s)));
                }
            }
            else if (propInfo.PropertyType == typeof(List<int>))
            {
                if (string.IsNullOrEmpty(rawSettingValue))
                {
                    parsedSettingValue = new List<int>();
                }
                else
                {
                    parsedSettingValue = new List<int>(rawSettingValue.Split(',').Select(s => int.Parse(s)));
                }
            }
            else if (propInfo.PropertyType == typeof(List<string>))
            {
                if (string.IsNullOrEmpty(rawSettingValue))
                {
                    parsedSettingValue = new List<string>();
                }
                else
                {
                    // Unlike the other lists, string items are trimmed, so "a, b" becomes "a" and
                    // "b".
                    parsedSettingValue = new List<string>(rawSettingValue.Split(',').Select(s => s.Trim()));
                }
            }
            else if (propInfo.PropertyType == typeof(List<Coordinate>))
            {
                if (string.IsNullOrEmpty(rawSettingValue))
                {
                    parsedSettingValue = new List<Coordinate>();
                }
                else
                {
                    // Pieces that do not parse are dropped with a warning and the rest are kept.
                    // For example, "good|bad" stores a one-element list.
                    string[] pieces = rawSettingValue.Split('|');
                    List<Coordinate> coordinateList = new List<Coordinate>();
                    parsedSettingValue = coordinateList;

                    foreach (var piece in pieces)
                    {
                        if (Coordinate.TryParse(piece))
                        {
                            coordinateList.Add(new Coordinate(piece));
                        }
                        else
                        {
                            _logger.Warn("Ignoring invalid coordinate " + piece);
                        }

                    }
                }
            }
            else if (propInfo.PropertyType == typeof(Coordinate))
            {
                // Both empty and unparseable text leave parsedSettingValue null with doSet still
                // true, so the coordinate setting is set to null.
                if (string.IsNullOrEmpty(rawSettingValue))
                {
                    parsedSettingValue = null;
                }
                else
                {
                    if (Coordinate.TryParse(rawSettingValue, out Coordinate value))
                    {
                        parsedSettingValue = value;
                    }
                    else
                    {
                        parsedSettingValue = null;
                        _logger.Warn($"Ignoring invalid coordinate {rawSettingValue}");
                    }
                }

            }
            else if (propInfo.PropertyType.IsEnum)
            {
                // Enum.Parse here is case-sensitive and throws on an unknown name.
                parsedSettingValue = Enum.Parse(propInfo.PropertyType, rawSettingValue);
            }
            else
            {
                // Convert.ChangeType with no format provider parses using the current culture.
                parsedSettingValue = Convert.ChangeType(rawSettingValue, propInfo.PropertyType);
            }

            if (doSet)
            {
                // A null target is used, so the property is set statically on
                // InstrumentConfiguration.
                propInfo.SetValue(null, parsedSettingValue);

                UICommand loggingUICommand = save ? UICommand.Engineering_ApplyAndSaveChangedSetting : UICommand.Engineering_ApplyChangedSetting;
                UILogger.LogDictionary(loggingUICommand, new Dictionary<string, object>()
                {
                    { "SettingName",        settingName },
                    { "OldValue",           oldValueText },
                    { "NewValue",           InstrumentConfigurationManager.GetValueText(parsedSettingValue) }
                });

				_configSettingsLog.Info($"Configuration Setting \"{settingName}\" has been changed from [{oldValueText}] to [{InstrumentConfigurationManager.GetValueText(parsedSettingValue)}]");

                // The config file gets the raw trimmed text, not the parsed value. It is added if
                // missing and updated otherwise.
                if (save)
                {
                    var customConfigFile = CustomConfigFile.CreateCustomConfigFile(Standards.Instance.SonoLab10ConfigFile);
                    string settingKeyEntry = _settingBeingEdited.SettingInfo.Name;
                    string settingValueEntry = rawSettingValue;
                    if (customConfigFile.GetSetting(settingKeyEntry) == null)
                    {
                        customConfigFile.AddSetting(settingKeyEntry, settingValueEntry, true);
                    }
                    else
                    {
                        customConfigFile.UpdateSetting(settingKeyEntry, settingValueEntry);
                    }

                    // After the file changes, non-default settings are refreshed and
                    // ConfigFileSettingsChanged is published so other listeners can react.
                    InstrumentConfigurationManager.UpdateNonDefaultSettings();
                    _eventAggregator.GetEvent<ConfigFileSettingsChanged>().Publish();
                }
            }

            // Reloads the list so the edited setting shows its new value. Reselecting by name then
            // reloads the editor text from that value.
            PerformSearch();
            ReselectSetting(settingName);
        }

        /// <summary>
        /// Apply is enabled only for an editable, valid, changed value of a setting that does not
        /// need a restart.
        /// </summary>
        private bool CanExec_ApplyCommand()
        {
            if (SelectedSetting == null)
                return false;

            if (!_settingBeingEdited.CanEdit)
                return false;

            // A restart-required setting can only be saved, never applied for the session alone.
            if (_settingBeingEdited.SettingInfo.ChangeRequiresRestart)
                return false;

            if (!string.IsNullOrEmpty(_settingBeingEdited.ErrorMessage))
                return false;

            // Compares the setting's current text with the trimmed edit. For example, value 5 and
            // text " 5 " are equal, so Apply stays disabled. The comparison is case-sensitive.
            return string.Compare(SelectedSetting.Value.ToString(), _settingBeingEdited.Value.Trim()) != 0;
        }
        #endregion

        #region ApplyAndSaveCommand

        public DelegateCommand ApplyAndSaveCommand { get; private set; }

        /// <summary>
        /// Same as Apply but also saves to the config file. Exceptions are routed through the
        /// handler with LogAction.Warn.
        /// </summary>
        private void Exec_ApplyAndSaveCommand()
        {
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                ApplyNewValue(true);
            }, _logger, null, LogAction.Warn);
        }

        /// <summary>
        /// Same rules as Apply, without the restart check, because a saved value takes effect at
        /// the next start.
        /// </summary>
        private bool CanExec_ApplyAndSaveCommand()
        {
            if (SelectedSetting == null)
                return false;

            if (!_settingBeingEdited.CanEdit)
                return false;

            if (!string.IsNullOrEmpty(_settingBeingEdited.ErrorMessage))
                return false;

            return string.Compare(SelectedSetting.Value.ToString(), _settingBeingEdited.Value.Trim()) != 0;
        }
        #endregion


        #region DeleteSettingCommand

        public DelegateCommand DeleteSettingCommand { get; private set; }

        /// <summary>
        /// Removes the setting from the custom config file if it is there, refreshes non-default
        /// settings and notifies listeners. It then searches again and reselects the setting. This
        /// code does not reset the value of the setting for the current session.
        /// </summary>
        private void Exec_DeleteSettingCommand()
        {
            UILogger.LogCommand(UICommand.Engineering_DeleteSettingFromConfigFile);

            ExceptionHandler.ExecuteAndLogException(() =>
            {

                string settingName = _settingBeingEdited.SettingInfo.Name;


                var customConfigFile = CustomConfigFile.CreateCustomConfigFile(Standards.Instance.SonoLab10ConfigFile);
                if (customConfigFile.GetSetting(_settingBeingEdited.SettingInfo.Name) != null)
                {
                    customConfigFile.DeleteSetting(_settingBeingEdited.SettingInfo.Name);
                }
                InstrumentConfigurationManager.UpdateNonDefaultSettings();
                _eventAggregator.GetEvent<ConfigFileSettingsChanged>().Publish();

                PerformSearch();
                ReselectSetting(settingName);
            }, _logger);
        }

        /// <summary>
        /// Enabled only for a setting whose current source is the config file.
        /// </summary>
        private bool CanExec_DeleteSettingCommand()
        {
            if (_selectedSetting == null)
                return false;

            return _selectedSetting.Source == ConfigSettingSource.ConfigFile;
        }
        #endregion

        #region AddSettingCommand

        public DelegateCommand AddSettingCommand { get; private set; }

        /// <summary>
        /// Writes the current edit text into the custom config file without changing the value for
        /// the current session. An existing entry is left untouched.
        /// </summary>
        private void Exec_AddSettingCommand()
        {
            UILogger.LogCommand(UICommand.Engineering_AddSettingToConfigFile);
            
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                string settingName = _settingBeingEdited.SettingInfo.Name;

                var customConfigFile = CustomConfigFile.CreateCustomConfigFile(Standards.Instance.SonoLab10ConfigFile);
                // This check stops a duplicate entry from being added.
                if (customConfigFile.GetSetting(_settingBeingEdited.SettingInfo.Name) == null)
                {
                    customConfigFile.AddSetting(_settingBeingEdited.SettingInfo.Name, _settingBeingEdited.Value.Trim(), true);
                }
                InstrumentConfigurationManager.UpdateNonDefaultSettings();
                _eventAggregator.GetEvent<ConfigFileSettingsChanged>().Publish();

                PerformSearch();
                ReselectSetting(settingName);
            }, _logger);
        }

        /// <summary>
        /// Enabled for any selected setting whose source is not the config file.
        /// </summary>
        private bool CanExec_AddSettingCommand()
        {
            if (_selectedSetting == null)
                return false;

            return _selectedSetting.Source != ConfigSettingSource.ConfigFile;
        }
        #endregion

        #region IPageViewModel members
        /// <summary>
        /// Nothing is refreshed when the tab is activated; the list stays as the last search left
        /// it.
        /// </summary>
        public void ActivateTab()
        {
        }
        #endregion
    }
}
