/*
 * Builds the ManFieldDownholder view from its markup through InitializeComponent and adds no logic
 * of its own.
 */
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for ManFieldDownholderView.xaml
    /// </summary>
    public partial class ManFieldDownholderView : UserControl
    {
        public ManFieldDownholderView()
        {
            InitializeComponent();
        }
    }
}
