using System.Windows.Controls;
using System.Windows.Input;

namespace MethodEditorGUI.Views.UserControls
{
    /// <summary>
    /// The grip of a step: a press on it starts dragging the step (MethodEditorUserControl).
    /// </summary>
    public class StepHandleView : Border
    {
        public StepHandleView()
        {
            Width = 16;
            Background = System.Windows.Media.Brushes.LightGray;
            Cursor = Cursors.SizeAll;
            Child = new TextBlock { Text = "\u2261", HorizontalAlignment = System.Windows.HorizontalAlignment.Center };
        }
    }
}
