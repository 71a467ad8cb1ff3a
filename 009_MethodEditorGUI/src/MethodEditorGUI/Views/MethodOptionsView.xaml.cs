/*
 * Code-behind for the options view; its constructor only loads the markup.
 */
using Taldarix.Common;

namespace MethodEditorGUI.Views
{
    public partial class MethodOptionsView : UserControlViewBase
    {
        public MethodOptionsView()
        {
            InitializeComponent();
        }
    }
}
