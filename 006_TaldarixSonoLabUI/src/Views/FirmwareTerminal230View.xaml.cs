/*
 * Builds the FirmwareTerminal230 view from its markup through InitializeComponent and adds no
 * logic of its own.
 */
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for FirmwareTerminal230View.xaml
    /// </summary>
    public partial class FirmwareTerminal230View : UserControl
    {
        public FirmwareTerminal230View()
        {
            InitializeComponent();
        }
    }
}
