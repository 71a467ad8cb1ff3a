/*
 * A plain UserControl for the homing dialog whose constructor only loads the markup, with no logic
 * in code.
 */
namespace Taldarix.SonoLab.UI.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for HomingDialogView.xaml
    /// </summary>
    public partial class HomingDialogView : UserControl
    {
        public HomingDialogView()
        {
            InitializeComponent();
        }
    }
}
