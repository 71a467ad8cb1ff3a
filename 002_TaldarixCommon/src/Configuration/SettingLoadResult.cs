namespace Taldarix.Common.Configuration
{
    /// <summary>
    /// A setting from a config file that did not load as written, and what was used instead.
    /// </summary>
    public class SettingLoadResult
    {
        public SettingLoadResult(SettingLoadOutcome outcome, string settingName, string settingValue, string defaultValue)
        {
            Outcome = outcome;
            SettingName = settingName;
            SettingValue = settingValue;
            DefaultValue = defaultValue;
        }

        public SettingLoadOutcome Outcome { get; }
        public string SettingName { get; }
        public string SettingValue { get; }
        public string DefaultValue { get; }
    }
}
