/*
 * Builds the FirmwareTerminal220 view from its markup through InitializeComponent and adds no
 * logic of its own.
 */
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for FirmwareTerminal220View.xaml
    /// </summary>
    public partial class FirmwareTerminal220View : UserControl
    {
        public FirmwareTerminal220View()
        {
            InitializeComponent();
        }
    }
}
