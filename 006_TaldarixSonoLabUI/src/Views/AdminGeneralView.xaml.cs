/*
 * Code-behind for the Admin tab's General page; the markup binds everything to its view model.
 */
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for AdminGeneralView.xaml
    /// </summary>
    public partial class AdminGeneralView : UserControl
    {
        public AdminGeneralView()
        {
            InitializeComponent();
        }
    }
}
