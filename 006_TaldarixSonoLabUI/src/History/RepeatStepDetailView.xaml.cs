/*
 * User control that only loads its XAML layout when constructed; it holds no other logic.
 */
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.History
{
    public partial class RepeatStepDetailView : UserControl
    {
        public RepeatStepDetailView()
        {
            InitializeComponent();
        }
    }
}
