/*
 * Code-behind for the SetNextPMDateView screen; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for SetNextPMDateView.xaml
    /// </summary>
    public partial class SetNextPMDateView : UserControl
    {
        public SetNextPMDateView()
        {
            this.InitializeComponent();
        }
    }
}
