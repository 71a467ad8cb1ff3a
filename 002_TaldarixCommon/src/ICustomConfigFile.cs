/*
 * Named string settings in one file, enumerable and indexed by setting name. AddSetting saves the
 * file unless saveFile is false, while update and delete report success as bool.
 */
using System.Collections;

namespace Taldarix.Common
{
    public interface ICustomConfigFile : IEnumerable
    {
        string Description { get; }

        string this[string settingName] { get; set; }

        string GetSetting(string settingName);
        void AddSetting(string newSettingName, string value, bool saveFile = true);
        bool UpdateSetting(string settingName, string value);
        bool DeleteSetting(string settingName);

        void SaveConfigFile();
        void DeleteConfigFile();
    }
}
