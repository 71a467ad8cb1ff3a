using System.Windows;

namespace Taldarix.SonoLab.ClusterManager
{
    /// <summary>
    /// Interaction logic for ClusterManagerWindow.xaml
    /// </summary>
    public partial class ClusterManagerWindow : Window
    {
        public ClusterManagerWindow()
        {
            InitializeComponent();
        }
    }
}
