/*
 * Classifies MessageBoxButton sets: OK and OKCancel count as OK-style, YesNo and YesNoCancel as
 * Yes-style, and any other set is neither.
 */
using System.Windows;

namespace Taldarix.Common
{
    public static class MessageBoxButtonExtensionMethods
    {
        public static bool IsOKButton(this MessageBoxButton button) => button == MessageBoxButton.OK || button == MessageBoxButton.OKCancel;
        public static bool IsYesButton(this MessageBoxButton button) => button == MessageBoxButton.YesNo || button == MessageBoxButton.YesNoCancel;
    }
}
