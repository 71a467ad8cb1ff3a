/*
 * Lets Ctrl+Alt+H in a key-down handler flip the view model's DisplayableByDefaultOnly flag,
 * queuing the change on the dispatcher rather than applying it inside the key event.
 */
using Taldarix.SonoLab.UI.ViewModels;
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for ConfigSettingsView.xaml
    /// </summary>
    public partial class ConfigSettingsView : UserControl
    {
        public ConfigSettingsView()
        {
            InitializeComponent();
        }

        private void txtSearchText_EvaluateKeyDown(object sender, KeyEventArgs e)
        {
            // Both Alt and Control must be down; extra modifiers such as Shift still pass, because
            // only those two bits are compared.
            bool result = (Keyboard.Modifiers & (ModifierKeys.Alt | ModifierKeys.Control)) == (ModifierKeys.Alt | ModifierKeys.Control);
            if (result)
            {
                if (e.Key == Key.H)
                {
                    // The direct cast throws if DataContext holds another type, so the null check
                    // only covers an unset context.
                    ConfigSettingsViewModel vm = (ConfigSettingsViewModel)this.DataContext;
                    if (vm != null)
                    {
                        // ContextIdle runs the flip after pending input and rendering work, once
                        // this key event has finished.
                        Dispatcher.BeginInvoke(new Action(() => vm.DisplayableByDefaultOnly = !(vm.DisplayableByDefaultOnly)), System.Windows.Threading.DispatcherPriority.ContextIdle, null);
                    }
                }
            }
        }
    }
}
