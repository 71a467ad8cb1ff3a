using System.Windows.Controls;

namespace MethodEditorGUI.Views.UserControls
{
    /// <summary>
    /// Picks a plate definition.
    /// </summary>
    public partial class PlateDefinitionSelectorUserControl : UserControl
    {
        public PlateDefinitionSelectorUserControl()
        {
            InitializeComponent();
        }
    }
}
