/*
 * Builds the history load progress view from its markup through InitializeComponent, adding no
 * logic of its own.
 */
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for HistoryLoadProgressView.xaml
    /// </summary>
    public partial class HistoryLoadProgressView : UserControl
    {
        public HistoryLoadProgressView()
        {
            InitializeComponent();
        }
    }
}
