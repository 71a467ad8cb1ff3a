using System.Windows;
using System.Windows.Controls;
using MethodEditorGUI.ViewModels;
using MethodEditorGUI.Views.UserControls;

namespace MethodEditorGUI.Views.EditorControls
{
    /// <summary>
    /// Holds the method's step list; its resources show each step view model as a StepView.
    /// </summary>
    public class MethodDefinitionStepsControl : ContentControl
    {
        public MethodDefinitionStepsControl()
        {
            var template = new DataTemplate(typeof(StepViewModel)) { VisualTree = new FrameworkElementFactory(typeof(StepView)) };
            Resources.Add(new DataTemplateKey(typeof(StepViewModel)), template);
        }
    }
}
