using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using MethodEditorGUI.Helpers;
using MethodEditorGUI.ViewModels;

namespace MethodEditorGUI.Views.UserControls
{
    /// <summary>
    /// Shows one step of the method: its parameters that its view model has (text boxes, validated by
    /// the view model) and its commands; a click selects it (IClickable).
    /// </summary>
    public partial class StepView : StepViewBase
    {
        private static readonly string[][] ParameterLabels =
        {
            new[] { "PIP", "PIP" }, new[] { "DF", "DF" }, new[] { "CPB", "CPB" }, new[] { "AIP", "AIP" },
            new[] { "Duration", "Duration" }, new[] { "IterationCount", "Iterations" }, new[] { "Speed", "Speed" },
            new[] { "Message", "Message" },
        };

        private static readonly string[][] CommandLabels =
        {
            new[] { "EditCommand", "Edit" }, new[] { "SelectPositionsCommand", "Positions" },
            new[] { "AllSamplesCommand", "All Samples" }, new[] { "AddChildCommand", "Add Step" },
        };

        public StepView()
        {
            InitializeComponent();
            DataContextChanged += (sender, e) => ShowStep(e.NewValue as StepViewModel);
        }

        private void ShowStep(StepViewModel stepViewModel)
        {
            InnerSteps.ItemsSource = (stepViewModel as CompositeStepViewModel)?.StepViewModels;
            Parameters.Children.Clear();
            if (stepViewModel == null) return;

            var type = stepViewModel.GetType();
            foreach (var parameter in ParameterLabels)
            {
                var property = type.GetProperty(parameter[0]);
                if (property == null) continue;
                Parameters.Children.Add(new TextBlock { Text = parameter[1], VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(6, 0, 2, 0) });
                var textBox = new TextBox { MinWidth = 50, IsReadOnly = !property.CanWrite };
                textBox.SetBinding(TextBox.TextProperty, new Binding(parameter[0]) { Mode = property.CanWrite ? BindingMode.TwoWay : BindingMode.OneWay });
                Parameters.Children.Add(textBox);
            }
            foreach (var command in CommandLabels)
            {
                if (type.GetProperty(command[0]) == null) continue;
                var button = new Button { Content = command[1], Margin = new Thickness(2, 0, 2, 0) };
                button.SetBinding(Button.CommandProperty, new Binding(command[0]));
                Parameters.Children.Add(button);
            }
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
