/*
 * Builds the state view from its markup through InitializeComponent, with no logic of its own.
 */
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for StateView.xaml
    /// </summary>
    public partial class StateView : UserControl
    {
        public StateView()
        {
            InitializeComponent();
        }
    }
}
