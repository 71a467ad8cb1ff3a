/*
 * Code-behind for the plate view, whose XAML stacks twelve PlateRowView rows named Row1 to Row12,
 * with no logic here.
 */
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.History
{
    /// <summary>
    /// Interaction logic for PlateView.xaml
    /// </summary>
    public partial class PlateView : UserControl
    {
        #region Constructor
        public PlateView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
