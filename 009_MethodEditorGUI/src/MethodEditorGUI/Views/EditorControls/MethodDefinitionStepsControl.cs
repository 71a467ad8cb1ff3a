using System.Windows.Controls;

namespace MethodEditorGUI.Views.EditorControls
{
    /// <summary>
    /// Holds the method's step list; its resources show each step view model as a StepView.
    /// </summary>
    public partial class MethodDefinitionStepsControl : ContentControl
    {
        public MethodDefinitionStepsControl()
        {
            InitializeComponent();
        }
    }
}
