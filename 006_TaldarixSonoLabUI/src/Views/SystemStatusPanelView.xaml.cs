/*
 * A plain UserControl for the system status panel whose constructor only loads the markup, with no
 * logic in code.
 */
namespace Taldarix.SonoLab.UI.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SystemStatusPanelView.xaml
    /// </summary>
    public partial class SystemStatusPanelView : UserControl
    {
        public SystemStatusPanelView()
        {
            InitializeComponent();
        }
    }
}
