/*
 * Code-behind for the motion limits panel that only builds its XAML.
 */
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.Views
{
    public partial class LimitsView : UserControl
    {
        public LimitsView()
        {
            InitializeComponent();
        }
    }
}
