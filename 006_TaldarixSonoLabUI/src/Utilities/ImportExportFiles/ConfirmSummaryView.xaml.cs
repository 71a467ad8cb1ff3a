/*
 * Code-behind for a WPF user control built from its XAML layout.
 */
namespace Taldarix.SonoLab.UI.Utilities.ImportExportFiles {
    
    
    /// <summary>
    /// ConfirmSummaryView
    /// </summary>
    public partial class ConfirmSummaryView : System.Windows.Controls.UserControl {
        
        public ConfirmSummaryView() {
            // Loads the XAML markup and creates the declared child elements.
            InitializeComponent();
        }
    }
}
