/*
 * Code-behind for the treatment step detail view; its constructor only loads the XAML-defined
 * layout.
 */
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.History
{
    /// <summary>
    /// Interaction logic for TreatmentStepDetailView.xaml
    /// </summary>
    public partial class TreatmentStepDetailView : UserControl
    {
        public TreatmentStepDetailView()
        {
            InitializeComponent();
        }
    }
}
