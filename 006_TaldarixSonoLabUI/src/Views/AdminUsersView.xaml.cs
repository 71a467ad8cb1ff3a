/*
 * Code-behind that forwards data-grid selection changes and row double-clicks to the
 * AdminUsersViewModel held in DataContext.
 */
using Taldarix.SonoLab.UI.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Taldarix.SonoLab.UI.Views
{
    public partial class AdminUsersView : UserControl
    {
        private AdminUsersViewModel _viewModel;

        public AdminUsersView()
        {
            InitializeComponent();

            DataContextChanged += AdminUsersView_DataContextChanged;
        }

        private void AdminUsersView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The as-cast leaves _viewModel null when DataContext is not an AdminUsersViewModel.
            _viewModel = DataContext as AdminUsersViewModel;
        }

        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _viewModel.SelectionChanged();
        }

        private void Row_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click opens editing only when the view model allows it.
            if (_viewModel.CanEdit())
            {
                _viewModel.Edit();
            }
        }
    }
}
