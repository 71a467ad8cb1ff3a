/*
 * Base for step views that gives access to the view model held in DataContext.
 */
using System.Windows.Controls;
using MethodEditorGUI.ViewModels;


namespace MethodEditorGUI.Views.UserControls
{
    /// <summary>
    /// This class just creates an accessor to the view model.
    /// </summary>
    public abstract class StepViewBase : UserControl
    {
        public StepViewModel GetViewModel()
        {
            // Returns null when DataContext is unset or is not a StepViewModel.
            return DataContext as StepViewModel;
        }
    }
}
