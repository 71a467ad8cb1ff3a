/*
 * Code-behind for the cluster manager utilities menu; it derives from UserControlViewBase and only
 * loads its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using Taldarix.Common;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for ClusterManagerUtilitiesMenuView.xaml
    /// </summary>
    public partial class ClusterManagerUtilitiesMenuView : UserControlViewBase
    {
        public ClusterManagerUtilitiesMenuView()
        {
            this.InitializeComponent();
        }
    }
}
