/*
 * Code-behind for the water control dialog content, which only loads its markup and keeps no state
 * or handlers.
 */
namespace Taldarix.SonoLab.UI.Views
{
    using Taldarix.Common;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for WaterControlView.xaml
    /// </summary>
    public partial class WaterControlView : UserControlViewBase
    {
        public WaterControlView()
        {
            InitializeComponent();
        }
    }
}
