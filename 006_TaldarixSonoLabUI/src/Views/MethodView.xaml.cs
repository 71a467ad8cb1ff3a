/*
 * A plain UserControl for the method screen whose constructor only loads the markup, with no logic
 * in code.
 */
namespace Taldarix.SonoLab.UI.Views
{
    using System.Windows.Controls;
    using Taldarix.SonoLab.UI.ViewModels;

    /// <summary>
    /// Interaction logic for MethodView.xaml
    /// </summary>
    public partial class MethodView : UserControl
    {
        public MethodView()
        {
            InitializeComponent();
        }
    }
}
