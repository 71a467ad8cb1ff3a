/*
 * Code-behind for a UserControlViewBase view; the constructor only loads the XAML layout.
 */
using Taldarix.Common;

namespace MethodEditorGUI.Views
{
    /// <summary>
    /// Interaction logic for WellOrderView.xaml
    /// </summary>
    public partial class WellOrderView : UserControlViewBase
    {
        public WellOrderView()
        {
            InitializeComponent();
        }
    }
}
