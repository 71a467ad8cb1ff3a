using System.Windows.Controls;

namespace MethodEditorGUI.Views.UserControls
{
    /// <summary>
    /// Picks the method to edit and offers the editor's commands.
    /// </summary>
    public partial class MethodSelectorUserControl : UserControl
    {
        public MethodSelectorUserControl()
        {
            InitializeComponent();
        }
    }
}
