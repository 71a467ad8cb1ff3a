/*
 * Base for touch text boxes. It keeps the ViewModelBase found in its DataContext, and when it
 * gains focus inside a visible window it registers itself as the element being edited and asks
 * that view model to prepare for editing.
 */
using System;

using System.Windows.Controls;
using System.Windows;
using Taldarix.Common.UI;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace Taldarix.Common.UI
{
    public class TouchableBoxBase : TextBox
    {
        protected ViewModelBase _viewModel = null;
        protected static ILogger _logger = LoggerManager.GetLogger();

        public TouchableBoxBase()
        {
            DataContextChanged += OnDataContextChanged;
        }
        
        private static void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TouchableBoxBase targetElement = (TouchableBoxBase)sender;
            // A new DataContext that is not a ViewModelBase leaves the previously cached view
            // model in place.
            if (e.NewValue is ViewModelBase currViewModel)
            {
                targetElement._viewModel = currViewModel;
            }
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);

            // Focus without a window, in a hidden window or without a view model only logs a
            // warning and starts no editing.
            Window parentWindow = Window.GetWindow(this);
            if (parentWindow == null)
            {
                _logger.Warn("TouchableBox.GotFocus: parent window is null");
                return;
            }

            if (parentWindow.Visibility != Visibility.Visible)
            {
                _logger.Warn("TouchableBox.GotFocus: parent window is not visible");
                return;
            }

            if (_viewModel == null)
            {
                _logger.Warn("TouchableBox.GotFocus: no view model assigned");
                return;
            }

            PrepareForEditing();
        }

        protected void PrepareForEditing()
        {
            // ElementBeingEdited is set first and the view model is called after it. Exceptions
            // are logged and shown rather than escaping the focus handler.
            try
            {
                ViewModelBase.ElementBeingEdited = this;
                _viewModel?.PrepareForEditing(false);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogAndDisplayException(ex, _logger, "Exception while invoking command to prepare for editing", LogAction.Error);
            }
        }
    }
}
