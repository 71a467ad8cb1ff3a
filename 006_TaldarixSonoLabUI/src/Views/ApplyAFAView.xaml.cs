/*
 * Builds the ApplyAFA view from its markup through InitializeComponent and adds no logic of its
 * own.
 */
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for ApplyAFAView.xaml
    /// </summary>
    public partial class ApplyAFAView : UserControl
    {
        public ApplyAFAView()
        {
            InitializeComponent();
        }
    }
}
