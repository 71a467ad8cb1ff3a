/*
 * Hosts the cluster view and swallows repeated clicks that reach its mouse-button handler, so a
 * double click is acted on only once.
 */
using System.Windows;
using System.Windows.Controls;
using Taldarix.SonoLab.UI.ViewModels;
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using System.Windows.Input;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for ClusterView.xaml
    /// </summary>
    public partial class ClusterView : UserControl
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        public ClusterView()
        {
            InitializeComponent();
        }

        private void PreventDoubleClickLaunchingTwice(object sender, MouseButtonEventArgs e)
        {
            _logger.Info($"PreventDoubleClickLaunchingTwice invoked with ClickCount = {e.ClickCount}");
            // ClickCount is 1 for a single press and 2 or more for quick repeats; marking those
            // handled stops further routing to ordinary handlers.
            if (e.ClickCount >= 2)
            {
                e.Handled = true;
            }
            return;
        }
    }
}
