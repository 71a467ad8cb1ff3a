/*
 * Builds the diagnostics collection view from its markup through InitializeComponent and adds no
 * logic of its own.
 */
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for CollectDiagnosticsView.xaml
    /// </summary>
    public partial class CollectDiagnosticsView : UserControl
    {
        public CollectDiagnosticsView()
        {
            InitializeComponent();
        }
    }
}
