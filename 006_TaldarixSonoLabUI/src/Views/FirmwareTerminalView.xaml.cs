/*
 * Code-behind for a user control whose markup holds one text box, txtMessage, and adds no logic of
 * its own.
 */
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for FirmwareTerminalView.xaml
    /// </summary>
    public partial class FirmwareTerminalView : UserControl
    {
        public FirmwareTerminalView()
        {
            // Builds the markup and assigns txtMessage, so it must run before that field is used.
            this.InitializeComponent();
        }
    }
}
