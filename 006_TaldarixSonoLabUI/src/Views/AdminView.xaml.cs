/*
 * Code-behind for the Admin tab: its General and Users pages; the markup binds everything to its view model.
 */
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for AdminView.xaml
    /// </summary>
    public partial class AdminView : UserControl
    {
        public AdminView()
        {
            InitializeComponent();
        }
    }
}
