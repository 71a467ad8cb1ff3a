/*
 * Code-behind for the drain bath step editor, which only loads its markup with no code logic.
 */
using Taldarix.Common;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for DrainBathView.xaml
    /// </summary>
    public partial class DrainBathView : UserControlViewBase
    {
        public DrainBathView()
        {
            InitializeComponent();
        }
    }
}
