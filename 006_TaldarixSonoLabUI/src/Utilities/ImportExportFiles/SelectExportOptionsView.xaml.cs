/*
 * Code-behind for the export options step, with no state or logic of its own.
 */
using Taldarix.Common;
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.Utilities.ImportExportFiles
{
    /// <summary>
    /// Interaction logic for SelectExportOptionsView.xaml
    /// </summary>
    public partial class SelectExportOptionsView : UserControl
    {
        public SelectExportOptionsView()
        {
            // Builds the controls declared in the markup; without this call the view would render
            // empty.
            InitializeComponent();
        }
    }
}
