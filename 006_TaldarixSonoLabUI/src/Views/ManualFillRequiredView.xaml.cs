/*
 * A plain UserControl for the manual fill prompt whose constructor only loads the markup, with no
 * logic in code.
 */
namespace Taldarix.SonoLab.UI.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ManualFillRequiredView.xaml
    /// </summary>
    public partial class ManualFillRequiredView : UserControl
    {
        public ManualFillRequiredView()
        {
            InitializeComponent();
        }
    }
}
