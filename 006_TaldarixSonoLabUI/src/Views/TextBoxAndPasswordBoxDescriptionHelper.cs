/*
 * Links a hint TextBlock to a text box or password box, so the hint shows only while the box is
 * empty. Each method hooks four events on the given control. A visible key press hides the hint at
 * once. Key release, focus loss and text change each recompute visibility from the current
 * content. Call each method once per control, since every call attaches another set of handlers.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Taldarix.Common;
using Taldarix.Common.UI;

namespace Taldarix.SonoLab.UI.Views
{
    public static class TextBoxAndPasswordBoxDescriptionHelper
    {
        public static void CreateUsernameEventHandlers(TouchableTextBox textBox, TextBlock description)
        {
            textBox.PreviewKeyDown += (sender, e) =>
            {
                // Hides the hint on key down, before the character reaches the box. Keys that
                // UIHelpers.IsNonVisibleKey reports leave the hint as it is.
                if (UIHelpers.IsNonVisibleKey(e.Key) == false)
                {
                    description.Visibility = System.Windows.Visibility.Collapsed;
                }
            };

            // KeyUp, LostFocus and TextChanged all recompute visibility from the text. Deleting
            // back to empty, or clearing the text in code, therefore brings the hint back, which
            // the key-down handler alone never would.
            textBox.KeyUp += (sender, e) =>
            {
                description.Visibility = string.IsNullOrEmpty(textBox.Text) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            };

            textBox.LostFocus += (sender, e) =>
            {
                description.Visibility = string.IsNullOrEmpty(textBox.Text) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            };

            textBox.TextChanged += (sender, e) =>
            {
                description.Visibility = string.IsNullOrEmpty(textBox.Text) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            };
        }

        public static void CreatePasswordEventHandlers(Taldarix.Common.UI.TouchablePasswordBox passwordBox, TextBlock description)
        {
            // The box is cleared before any handler is attached, so none of the handlers below
            // reacts to this clearing.
            passwordBox.ClearSecurePassword();

            passwordBox.PreviewKeyDown += (sender, e) =>
            {
                if (UIHelpers.IsNonVisibleKey(e.Key) == false)
                {
                    description.Visibility = System.Windows.Visibility.Collapsed;
                }
            };

            passwordBox.KeyUp += (sender, e) =>
            {
                // Same rules as the text box version, reading Password in place of Text.
                description.Visibility = string.IsNullOrEmpty(passwordBox.Password) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            };

            passwordBox.LostFocus += (sender, e) =>
            {
                description.Visibility = string.IsNullOrEmpty(passwordBox.Password) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            };

            passwordBox.TextChanged += (sender, e) =>
            {
                description.Visibility = string.IsNullOrEmpty(passwordBox.Password) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            };
        }
    }
}
