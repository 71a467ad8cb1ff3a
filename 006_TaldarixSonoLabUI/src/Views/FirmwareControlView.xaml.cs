/*
 * Code-behind for a user control stacking two TouchableTextBox inputs, with no logic of its own.
 */
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for FirmwareControlView.xaml
    /// </summary>
    public partial class FirmwareControlView : UserControl
    {
        public FirmwareControlView()
        {
            // Builds the markup and assigns the two named box fields before anything can use them.
            this.InitializeComponent();
        }
    }
}
