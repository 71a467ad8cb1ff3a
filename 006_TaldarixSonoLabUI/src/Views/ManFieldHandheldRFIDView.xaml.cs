/*
 * When its load handler runs outside the designer, it asks the handheld RFID view model whether it
 * is the active control and, if so, queues that view model's ActivateTab on the dispatcher.
 * DataContext must already be a ManFieldHandheldRFIDViewModel at that point, or the cast throws.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Taldarix.SonoLab.UI.ViewModels;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for ManFieldHandheldRFIDView.xaml
    /// </summary>
    public partial class ManFieldHandheldRFIDView : UserControl
    {
        public ManFieldHandheldRFIDView()
        {
            InitializeComponent();
        }

        private void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            // don't do anything while in design mode
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            // Check if we are supposed to be active; if so, activate the tab
            if (((ManFieldHandheldRFIDViewModel)this.DataContext).ActiveControl)
            {
                // ContextIdle defers ActivateTab until pending layout and input work is done; the
                // cast is repeated inside the lambda, so it acts on whatever DataContext holds
                // when it runs.
                Dispatcher.BeginInvoke(new System.Action(() => ((ManFieldHandheldRFIDViewModel)this.DataContext).ActivateTab()), System.Windows.Threading.DispatcherPriority.ContextIdle, null);
            }
        }
    }
}
