namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// Keeps a backup of the instrument's board settings and checks the boards against it
    /// (Taldarix.Common.BoardSettingsValidation).
    /// </summary>
    public interface IBoardSettingsValidation
    {
        void LoadValidationFile();

        string GetBoardSetting(BoardSettingEnum setting, bool isFactorySetting = false);

        string GetFactoryTransducerSN();

        void SaveBoardSetting(BoardSettingEnum setting, string value, bool isFactorySetting = false);

        void SaveBoardSettingsToFile();

        bool FoundBackupBoardSettings();

        bool HasInstruments();

        bool SettingFailuresAreRepeating();

        void ClearBoardSettingFailures();

        bool ValidSerialNumber(string sn);

        void RestoreAllSettings();

        bool ValidateSettings();
    }
}
