/*
 * Builds a wizard screen control from its markup-defined layout and adds no behavior of its own.
 */
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.Utilities.ImportExportFiles
{
    public partial class SelectHistoryDateRangeView : UserControl
    {
        #region Constructors

        public SelectHistoryDateRangeView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
