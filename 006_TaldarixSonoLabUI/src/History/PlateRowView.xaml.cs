/*
 * Code-behind for one plate row view, used twelve times in PlateView; the constructor only loads
 * its XAML.
 */
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.History
{
    /// <summary>
    /// Interaction logic for PlateRowView.xaml
    /// </summary>
    public partial class PlateRowView : UserControl
    {
        #region Constructor
        public PlateRowView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
