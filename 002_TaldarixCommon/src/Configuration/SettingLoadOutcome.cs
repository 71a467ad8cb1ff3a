/*
 * Result of loading a setting: success, or one of three failure kinds.
 */
namespace Taldarix.Common.Configuration;

public enum SettingLoadOutcome
{
    Success,
    UnrecognizedSetting,
    InvalidSettingValue,
    OtherError
}
