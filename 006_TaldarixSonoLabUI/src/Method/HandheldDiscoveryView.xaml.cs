/*
 * Code-behind for a WPF user control that only loads its layout from markup.
 */
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.Method
{
    /// <summary>
    /// Interaction logic for HandheldDiscoveryView.xaml
    /// </summary>
    public partial class HandheldDiscoveryView : UserControl
    {
        public HandheldDiscoveryView()
        {
            // InitializeComponent loads the XAML layout; without this call the control stays
            // empty.
            InitializeComponent();
        }
    }
}
