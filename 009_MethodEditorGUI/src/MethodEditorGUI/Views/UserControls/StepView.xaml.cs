using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MethodEditorGUI.Helpers;
using MethodEditorGUI.ViewModels;

namespace MethodEditorGUI.Views.UserControls
{
    /// <summary>
    /// Shows one step of the method; a click selects it (IClickable).
    /// </summary>
    public partial class StepView : StepViewBase
    {
        public StepView()
        {
            InitializeComponent();
            DataContextChanged += (sender, e) =>
                InnerSteps.ItemsSource = (e.NewValue as CompositeStepViewModel)?.StepViewModels;
        }

        private void StepBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (GetViewModel() is IClickable clickable)
            {
                clickable.Click();
                e.Handled = true;
            }
        }
    }
}
