/*
 * Code-behind for a UserControlViewBase view whose constructor only loads its XAML-defined header
 * grid.
 */
using Taldarix.Common;

namespace MethodEditorGUI.Views
{
    /// <summary>
    /// Interaction logic for PlatePositionSelectorView.xaml
    /// </summary>
    public partial class PlatePositionSelectorView : UserControlViewBase
    {
        public PlatePositionSelectorView()
        {
            InitializeComponent();
        }
    }
}
