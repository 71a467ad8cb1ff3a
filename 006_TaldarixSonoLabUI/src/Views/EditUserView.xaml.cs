/*
 * Keeps the selections of the two method lists mutually exclusive and passes selection changes and
 * double-clicks to the view model. The view model is cached from the data context, and the
 * handlers are wired each time the data context changes. Clearing one list from the other's
 * handler would raise its own selection event, so a shared flag suppresses that nested call.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Taldarix.SonoLab.UI.ViewModels;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for EditUserView.xaml
    /// </summary>
    public partial class EditUserView : UserControl
    {
        private EditUserViewModel _viewModel;

        public EditUserView()
        {
            InitializeComponent();

            DataContextChanged += EditUserView_DataContextChanged;
        }

        private void EditUserView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Stays null when the new data context is not an EditUserViewModel.
            _viewModel = DataContext as EditUserViewModel;

            // Handlers are removed before being added so repeated data context changes never
            // attach the same handler twice, which would run each action more than once per event.
            AvailableMethods.SelectionChanged -= AvailableMethods_SelectionChanged;
            AssignedMethods.SelectionChanged -= AssignedMethods_SelectionChanged;
            AvailableMethods.MouseDoubleClick -= AvailableMethods_MouseDoubleClick;
            AssignedMethods.MouseDoubleClick -= AssignedMethods_MouseDoubleClick;
            AvailableMethods.SelectionChanged += AvailableMethods_SelectionChanged;
            AssignedMethods.SelectionChanged += AssignedMethods_SelectionChanged;
            AvailableMethods.MouseDoubleClick += AvailableMethods_MouseDoubleClick;
            AssignedMethods.MouseDoubleClick += AssignedMethods_MouseDoubleClick;

            AllMethodsRadioButton.Checked -= AllMethodsRadioButton_Checked;
            AllMethodsRadioButton.Checked += AllMethodsRadioButton_Checked;
        }

        private void AllMethodsRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // The check on the checked state clears both lists, so no method selection stays in
            // effect.
            if (AllMethodsRadioButton.IsChecked == true)
            {
                AvailableMethods.UnselectAll();
                AssignedMethods.UnselectAll();
            }
        }

        private void AvailableMethods_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            _viewModel.AddMethods();
        }

        private void AssignedMethods_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            _viewModel.RemoveAssignedMethods();
        }

        /// <summary>
        /// Set while one list handler clears the other list. The nested SelectionChanged that
        /// UnselectAll raises then does nothing, so it neither clears the first list nor notifies
        /// the view model a second time.
        /// </summary>
        private bool _handlingSelectionChanged = false;

        private void AvailableMethods_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_handlingSelectionChanged)
            {
                _handlingSelectionChanged = true;
                // Clearing the other list keeps the selection in one list at a time; the view
                // model is notified once, after both lists are settled.
                AssignedMethods.UnselectAll();
                _viewModel.SelectionChanged();
                _handlingSelectionChanged = false;
            }
        }

        private void AssignedMethods_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_handlingSelectionChanged)
            {
                _handlingSelectionChanged = true;
                AvailableMethods.UnselectAll();
                _viewModel.SelectionChanged();
                _handlingSelectionChanged = false;
            }
        }
    }
}
