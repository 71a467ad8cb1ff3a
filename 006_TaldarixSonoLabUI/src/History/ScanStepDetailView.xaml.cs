/*
 * Code-behind for the scan step detail view; its constructor only loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.History
{
    /// <summary>
    /// Interaction logic for ScanStepDetailView.xaml
    /// </summary>
    public partial class ScanStepDetailView : UserControl
    {
        public ScanStepDetailView()
        {
            InitializeComponent();
        }
    }
}
