/*
 * Provides an attached IsFocused property that gives an element keyboard focus whenever the value
 * changes to true, so bound data can move focus. Setting it false does nothing. The callback fires
 * only on a change, so the value must go false and then true again to refocus.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Controls.Primitives;

namespace Taldarix.SonoLab.UI.Views
{
    public static class FocusExtension
    {



        public static bool GetIsFocused(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsFocusedProperty);
        }

        public static void SetIsFocused(DependencyObject obj, bool value)
        {
            obj.SetValue(IsFocusedProperty, value);
        }

        private static void OnIsFocusedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast throws for targets that are not UIElements, so attach the property only to
            // UIElements.
            var uie = (UIElement)d;
            if ((bool)e.NewValue)
            {
                uie.Focus(); // Don't care about false values.
                System.Windows.Input.Keyboard.Focus(uie);
            }
        }

        /// <summary>
        /// The default of false means the first set to true counts as a change and triggers focus.
        /// </summary>
        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.RegisterAttached("IsFocused", typeof(bool), typeof(FocusExtension), new UIPropertyMetadata(false, OnIsFocusedPropertyChanged));
    }
}
