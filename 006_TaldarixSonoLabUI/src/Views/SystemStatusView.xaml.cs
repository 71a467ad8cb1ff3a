/*
 * Code-behind for the system status dialog content, which only loads its markup and keeps no state
 * or handlers.
 */
namespace Taldarix.SonoLab.UI.Views
{
    using Taldarix.Common;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SystemStatusView.xaml
    /// </summary>
    public partial class SystemStatusView : UserControlViewBase
    {
        public SystemStatusView()
        {
            InitializeComponent();
        }
    }
}
