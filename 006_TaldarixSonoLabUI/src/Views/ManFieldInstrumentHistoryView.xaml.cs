/*
 * Code-behind for the instrument history screen; it only loads its XAML markup.
 */
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for ManFieldInstrumentHistoryView.xaml
    /// </summary>
    public partial class ManFieldInstrumentHistoryView : UserControl
    {
        public ManFieldInstrumentHistoryView()
        {
            this.InitializeComponent();
        }
    }
}
