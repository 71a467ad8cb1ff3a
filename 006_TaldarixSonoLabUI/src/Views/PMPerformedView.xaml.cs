/*
 * Code-behind for the PMPerformedView screen; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for PMPerformedView.xaml
    /// </summary>
    public partial class PMPerformedView : UserControl
    {
        public PMPerformedView()
        {
            this.InitializeComponent();
        }
    }
}
