/*
 * A plain UserControl for untreated positions whose constructor only loads the markup, with no
 * logic in code.
 */
namespace Taldarix.SonoLab.UI.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for UntreatedPositionsView.xaml
    /// </summary>
    public partial class UntreatedPositionsView : UserControl
    {
        public UntreatedPositionsView()
        {
            InitializeComponent();
        }
    }
}
