/*
 * Code-behind for the step confirming deletion of plate definitions; it holds no state or logic
 * and only loads its markup.
 */
using Taldarix.Common;
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.Utilities.ImportExportFiles
{
    /// <summary>
    /// Interaction logic for ConfirmPlateDefDeletionView.xaml
    /// </summary>
    public partial class ConfirmPlateDefDeletionView : UserControl
    {
        public ConfirmPlateDefDeletionView() => InitializeComponent();
    }
}
