/*
 * Code-behind for a UserControlViewBase view; the constructor only loads the XAML layout.
 */
using Taldarix.Common;

namespace MethodEditorGUI.Views
{
    /// <summary>
    /// Interaction logic for NewStepView.xaml
    /// </summary>
    public partial class NewStepView : UserControlViewBase
    {
        public NewStepView()
        {
            InitializeComponent();
        }
    }
}
