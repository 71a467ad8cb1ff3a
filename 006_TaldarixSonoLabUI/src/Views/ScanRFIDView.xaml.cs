/*
 * Starts RFID scanning each time this control becomes visible, by asking its data context, a
 * ScanRFIDViewModel, to begin scanning.
 */
namespace Taldarix.SonoLab.UI.Views
{
    using Taldarix.Common;
    using System.Windows;

    /// <summary>
    /// Interaction logic for ScanRFIDView.xaml
    /// </summary>
    public partial class ScanRFIDView : UserControlViewBase
    {
        public ScanRFIDView()
        {
            InitializeComponent();
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue holds a boxed bool, and only a change to visible starts a scan; hiding does
            // nothing.
            if ((bool) e.NewValue)
            {
                // Queued on the dispatcher so it runs after this handler returns, and DataContext
                // must be a ScanRFIDViewModel by then.
                Dispatcher.BeginInvoke(
                    new System.Action(() => ((ViewModels.ScanRFIDViewModel) DataContext).BeginScanning()));
            }
        }
    }
}
