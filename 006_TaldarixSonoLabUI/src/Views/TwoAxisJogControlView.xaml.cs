/*
 * Builds the two-axis jog control view from its markup through InitializeComponent and adds no
 * logic of its own.
 */
using System.Windows.Controls;
using System.Windows.Interop;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for TwoAxisJogControlView.xaml
    /// </summary>
    public partial class TwoAxisJogControlView : UserControl
    {

        public TwoAxisJogControlView()
        {
            InitializeComponent();
        }
    }
}
