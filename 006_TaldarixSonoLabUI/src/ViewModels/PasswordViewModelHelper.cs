/*
 * Checks a candidate password against configured length limits and an allowed character set, and
 * shows the rules in a message box when it fails.
 */
using System;
using System.Linq;
using System.Windows;
using Taldarix.Common;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public static class PasswordViewModelHelper
    {
        /// <summary>
        /// Built once at type initialization from the configuration values, so the text shows the
        /// limits as they were then.
        /// </summary>
        private static readonly string PASSWORD_RULES_TEXT = $"Password must be between {InstrumentConfiguration.UserManagement_MinimumPasswordLength} and {InstrumentConfiguration.UserManagement_MaximumPasswordLength} characters,\n" +
                                                                 $"and can contain only letters, numbers, and these symbols: {InstrumentConfiguration.UserManagement_ValidPasswordSymbols}\n\n" +
                                                                 "Please choose a different password.";

        public static bool ValidatePassword(string password)
        {
            // Returns false after the message box call; callers learn nothing about which rule
            // failed.
            if (!IsValidPassword(password))
            {
                StaticDialogBoxManager.ShowMessage(PASSWORD_RULES_TEXT,
                                                                              "Invalid Password", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }

            return true;
        }

        private static bool IsValidPassword(string password)
        {
            // Both length limits are inclusive and every character must pass; password must not be
            // null, since Length is read directly.
            return password.Length >= InstrumentConfiguration.UserManagement_MinimumPasswordLength &&
                   password.Length <= InstrumentConfiguration.UserManagement_MaximumPasswordLength &&
                   password.All(ch => IsValidPasswordCharacter(ch));
        }

        private static bool IsValidPasswordCharacter(char ch)
        {
            // Char.IsLetterOrDigit accepts any Unicode letter or digit, not only ASCII; other
            // characters must appear in the configured symbol string.
            return (Char.IsLetterOrDigit(ch) || InstrumentConfiguration.UserManagement_ValidPasswordSymbols.Contains(ch));
        }
    }
}
