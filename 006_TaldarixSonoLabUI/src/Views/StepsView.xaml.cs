/*
 * A plain UserControl for the list of method steps whose constructor only loads the markup, with
 * no logic in code.
 */
namespace Taldarix.SonoLab.UI.Views
{
    using Taldarix.Common;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for StepsView.xaml
    /// </summary>
    public partial class StepsView : UserControl
    {
        public StepsView()
        {
            InitializeComponent();
        }
    }
}
