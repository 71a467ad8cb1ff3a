/*
 * Code-behind for the export wizard screen, whose layout comes entirely from its paired markup.
 */
using System.Windows.Controls;
using Taldarix.Common;

namespace Taldarix.SonoLab.UI.Utilities.ImportExportFiles
{
    /// <summary>
    /// Логика взаимодействия для ExportWizardView.xaml
    /// </summary>
    public partial class ExportWizardView : UserControlViewBase
    {
        public ExportWizardView()
        {
            // Builds the markup-defined content; anything touching named elements must follow this
            // call.
            InitializeComponent();
        }
    }
}
