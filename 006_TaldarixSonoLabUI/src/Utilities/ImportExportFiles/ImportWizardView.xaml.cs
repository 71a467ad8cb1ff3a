/*
 * Code-behind for the wizard host view, whose constructor only loads its markup layout; it derives
 * from UserControlViewBase rather than a plain UserControl.
 */
using Taldarix.Common;
using Ookii.Dialogs.Wpf;
using System.Windows;
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.Utilities.ImportExportFiles
{
    /// <summary>
    /// Interaction logic for ImportWizardView.xaml
    /// </summary>
    public partial class ImportWizardView : UserControlViewBase
    {
        public ImportWizardView() => InitializeComponent();
    }
}
