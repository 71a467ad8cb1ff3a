/*
 * Opens the dialog window for a wizard view model, finding the window class by a naming convention
 * and letting the user drag the window with the left mouse button.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Taldarix.Common.UI.Wizard
{
    public static class WizardManager
    {
        public static void ShowWizard(WizardViewModelBase viewModel, bool showModal = true)
        {
            if (viewModel == null) throw new ArgumentNullException("viewModel");

            // The view type must live in the view model's assembly; if the name lookup finds
            // nothing, windowType is null and CreateInstance throws.
            Type windowType = GetViewTypeFromViewModel(viewModel);

            UIHelpers.Invoke(() =>
            {
                DialogViewBase view = (DialogViewBase)Activator.CreateInstance(windowType);
                view.Background = Brushes.Transparent;
                view.DataContext = viewModel;
                view.ShownModal = showModal;
                view.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                view.MouseDown += Window_MouseDown;

                if (showModal)
                {
                    // ShowDialog blocks until the window closes; Show returns at once.
                    view.ShowDialog();
                }
                else
                {
                    view.Show();
                }
            });
        }

        private static Type GetViewTypeFromViewModel(ViewModelBase viewModel)
        {
            string viewModelName = viewModel.GetType().FullName;
            // Every ViewModel in the full name becomes View, so
            // App.ViewModels.SetupWizardViewModel maps to App.Views.SetupWizardView.
            string viewName = viewModelName.Replace("ViewModel", "View");
            return viewModel.GetType().Assembly.GetType(viewName);
        }

        private static void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                Window win = sender as Window;
                if (win != null)
                {
                    win.DragMove();
                }
            }
        }
    }
}
