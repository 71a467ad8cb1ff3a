/*
 * Code-behind for the run history list; the constructor only loads the grid defined in XAML.
 */
using System.Windows.Controls;
using Taldarix.Common;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.UI.History
{
    public partial class HistoryListView : UserControl
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        public HistoryListView()
        {
            InitializeComponent();
        }
    }
}
