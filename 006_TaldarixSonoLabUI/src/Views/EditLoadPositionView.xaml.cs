/*
 * Code-behind for the dialog that edits the load position; the markup binds everything to its view model.
 */
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for EditLoadPositionView.xaml
    /// </summary>
    public partial class EditLoadPositionView : UserControl
    {
        public EditLoadPositionView()
        {
            InitializeComponent();
        }
    }
}
