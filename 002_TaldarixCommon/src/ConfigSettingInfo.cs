/*
 * Describes one configuration setting for display: its name, value, description, source, and flags
 * for display, meaningful default, restart on change and editing. Everything is fixed by the
 * constructor, except that subclasses can set the value. The Value getter turns a list of
 * PlateSize into one comma-separated string, so callers see text instead of the list; any other
 * value is returned unchanged.
 */
using System.Collections.Generic;
using System.Text;

using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
    public class ConfigSettingInfo
    {
        /// <summary>
        /// Defaults for the constructor's optional parameters: a setting built with only a name and
        /// a value is displayable, has a meaningful default, needs no restart and can be edited.
        /// </summary>
        public const bool DEFAULT_DISPLAYABLE_BY_DEFAULT = true;
        public const bool DEFAULT_HAS_MEANINGFUL_DEFAULT = true;
        public const bool DEFAULT_REQUIRES_RESTART = false;
        public const bool DEFAULT_IS_EDITABLE = true;
        public const string DEFAULT_DESCRIPTION = "No description provided for this setting";

        protected object _value = null;

        public ConfigSettingInfo(string name, object value, string description = DEFAULT_DESCRIPTION, bool isDisplayable = DEFAULT_DISPLAYABLE_BY_DEFAULT, 
    bool hasMeaningfulDefault = DEFAULT_HAS_MEANINGFUL_DEFAULT, bool requiresRestart = DEFAULT_REQUIRES_RESTART, 
    bool allowEdit = DEFAULT_IS_EDITABLE, ConfigSettingSource source = ConfigSettingSource.Unknown)
        {
            Name = name;
            Description = description;
            Value = value;
            IsDisplayableByDefault = isDisplayable;
            HasMeaningfulDefault = hasMeaningfulDefault;
            ChangeRequiresRestart = requiresRestart;
            AllowEdit = allowEdit;
            Source = source;
        }

        public string Name { get; private set; }

        // can be overridden for lists of values eg PlateSize
        public virtual object Value
        {
            get
            {
                if(_value is List<PlateSize>)
                {
                    List<PlateSize> list = _value as List<PlateSize>;
                    if (list == null)
                        return "<null> sizes";
                    
                    // Each size is appended with a trailing comma and space, and the last two
                    // characters are then cut off, so sizes A and B give "A, B"; an empty list
                    // gives an empty string.
                    StringBuilder sb = new StringBuilder();
                    foreach (PlateSize ps in list)
                    {
                        sb.Append(string.Format("{0}, ", ps));

                    }
                    if (sb.Length == 0)
                        return string.Empty;
                    return sb.ToString().Substring(0, sb.Length - 2);
                }
                return _value;
            }
            protected set
            {
                _value = value;
            }
        }

        public string Description { get; private set; }

        public ConfigSettingSource Source { get; private set; }

        public bool IsDisplayableByDefault { get; private set; }

        public bool HasMeaningfulDefault { get; private set; }

        public bool ChangeRequiresRestart { get; private set; }

        public bool AllowEdit { get; private set; }

        public override string ToString()
        {
            return string.Format("Name={0}, Value={1}", Name, Value);
        }
    }
}
