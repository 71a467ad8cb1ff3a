/*
 * Base user control that, when its DataContext becomes a UserControlViewModelBase, subscribes to
 * BringIntoViewRequested and calls BringIntoView through the UI dispatcher, so the view model can
 * scroll its view into sight without holding a reference to it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Taldarix.Common
{
    public class UserControlViewBase : UserControl
    {
        public UserControlViewBase()
        {
            DataContextChanged += Window_DataContextChanged;
        }

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldViewModel = e.OldValue as UserControlViewModelBase;
            if (oldViewModel != null)
            {
                oldViewModel.BringIntoViewRequested -= ViewModel_BringIntoViewRequested;
            }
            var viewModel = DataContext as UserControlViewModelBase;
            if (viewModel != null)
            {
                viewModel.BringIntoViewRequested -= ViewModel_BringIntoViewRequested;
                viewModel.BringIntoViewRequested += ViewModel_BringIntoViewRequested;
            }
        }

        private void ViewModel_BringIntoViewRequested(object sender2, EventArgs e2)
        {
            UIHelpers.InvokeAsync(BringIntoView);
        }
    }
}
