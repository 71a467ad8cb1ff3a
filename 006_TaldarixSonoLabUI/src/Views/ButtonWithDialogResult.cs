/*
 * Lets markup attach a nullable bool to a Button so that a click sets its window's DialogResult to
 * that value. The change callback hooks Click, and the handler reads the value back at click time
 * through GetDialogResult.
 */
namespace Taldarix.SonoLab.UI.Views
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Class to set the Dialog result on a button
    /// </summary>
    class ButtonWithDialogResult
    {
        public static readonly DependencyProperty DialogResultProperty = DependencyProperty.RegisterAttached("DialogResult",
                typeof(bool?), typeof(ButtonWithDialogResult), new UIPropertyMetadata(new PropertyChangedCallback((btn, e) =>
                {
                    var button = btn as System.Windows.Controls.Button;
                    // Using it on anything but a Button throws as soon as the value is set.
                    if (button == null)
                        throw new InvalidOperationException("Can only use ButtonHelper.DialogResult on a Button control");

                    button.Click += (o, e2) =>
                    {
                        // Window.GetWindow finds the enclosing window, and setting DialogResult on
                        // a window shown with ShowDialog closes it.
                        Window.GetWindow(button).DialogResult = GetDialogResult(button);
                    };
                })));
        public static bool? GetDialogResult(DependencyObject obj)
        {
            return (bool?)obj.GetValue(DialogResultProperty);
        }

        public static void SetDialogResult(DependencyObject obj, bool? value)
        {
            obj.SetValue(DialogResultProperty, value);
        }
    }
}
