/*
 * Code-behind for the history screen, which only builds its XAML content and holds a logger.
 */
using System.Windows.Controls;
using Taldarix.Common.Interfaces;
using log4net;
using Taldarix.Common;
using Taldarix.SonoLab.UI.ViewModels;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for HistoryView.xaml
    /// </summary>
    public partial class HistoryView : UserControl
    {
        /// <summary>
        /// Shared by all instances and not used by the constructor.
        /// </summary>
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        public HistoryView()
        {
            InitializeComponent();
        }
    }
}
