/*
 * Constructs the file type screen control, whose only work is loading the layout its markup
 * defines.
 */
using System.Windows;
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.Utilities.ImportExportFiles
{
    public partial class SelectFileTypeView : UserControl
    {
        #region Constructors
        public SelectFileTypeView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
