/*
 * Base window for dialogs: when its DataContext becomes an IDialogViewModel, it subscribes to
 * CloseRequested and closes itself through the UI dispatcher. ShownModal is set by whoever shows
 * the window, and for non-modal windows Owner is cleared before closing.
 */
using Taldarix.Common.Interfaces;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Taldarix.Common
{
    public class DialogViewBase : Window
    {
        public bool ShownModal { get; set; }

        public DialogViewBase()
        {
            DataContextChanged += Window_DataContextChanged;
        }

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = DataContext as IDialogViewModel;
            if (viewModel != null)
            {
                viewModel.CloseRequested += (object sender2, EventArgs e2) =>
                {
                    if (!ShownModal)
                        Owner = null;

                    UIHelpers.InvokeAsync(() => Close());
                };
            }

        }
    }
}
