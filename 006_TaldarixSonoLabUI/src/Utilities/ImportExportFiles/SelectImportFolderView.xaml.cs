/*
 * Constructs the import folder screen by loading the layout its markup defines; no other logic
 * runs here.
 */
using System.Windows;
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.Utilities.ImportExportFiles
{
    public partial class SelectImportFolderView : UserControl
    {
        #region Constructors

        public SelectImportFolderView()
        {
            InitializeComponent();
        }

        #endregion Constructors
    }
}
