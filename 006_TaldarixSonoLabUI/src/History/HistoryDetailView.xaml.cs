/*
 * Code-behind for the run detail screen. When the method tree's selection changes, it passes the
 * chosen HistoryMethodItem to the view model and refreshes its properties. When that item's step
 * is a whole Method, it also finds the ScrollViewer inside the step list box and scrolls it to the
 * top. The search walks the visual tree depth-first and logs failures as warnings instead of
 * throwing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.History;

namespace Taldarix.SonoLab.UI.History
{
    public partial class HistoryDetailView : UserControl
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        public HistoryDetailView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Depth-first search that returns the first element whose runtime type equals type
        /// exactly, so subclasses don't match; it returns null when nothing matches.
        /// </summary>
        private Visual GetDescendantByType(Visual element, Type type)
        {
            if (element == null)
                return null;
            if (element.GetType() == type)
                return element;

            Visual foundElement = null;
            try
            {
                var frameworkElement = element as FrameworkElement;
                if (frameworkElement != null)
                {
                    // Builds the control's template first, so a control that hasn't been rendered
                    // yet still exposes its template children, such as the list box's inner
                    // ScrollViewer.
                    frameworkElement.ApplyTemplate();
                }
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
                {
                    var visual = VisualTreeHelper.GetChild(element, i) as Visual;
                    // A child that isn't a Visual arrives as null and yields null, so the loop
                    // moves on to the next sibling.
                    foundElement = GetDescendantByType(visual, type);
                    if (foundElement != null)
                        break;
                }
            }
            catch (Exception ex)
            {
                // The search ends here and returns whatever was found before the exception.
                _logger.Warn("Exception occurred while looking for " + type.Name + " in HistoryDetailView:" + Environment.NewLine + ex.ToString());
            }
            return foundElement;            
        }

        public void MethodTree_SelectedItemChanged(Object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            //Handle only once.
            e.Handled = true;

            var treeView = sender as TreeView;
            if (treeView == null)
                return;

            // Other item types are logged and ignored, and the view model isn't told.
            var selectedItem = treeView.SelectedItem as HistoryMethodItem;
            if (selectedItem == null)
            {
                _logger.Warn("Method tree selected item is null");
                return;
            }

            var viewModel = this.DataContext as HistoryDetailViewModel;
            if (viewModel != null)
            {
                // The selection is recorded before RefreshProperties runs.
                viewModel.MethodTreeItemSelected(selectedItem);
                viewModel.RefreshProperties();
            }

            ExceptionHandler.ExecuteAndLogException(() =>
            {
                // Only whole-method entries reset the scroll position; selecting a single step
                // leaves it where it is.
                if (selectedItem.MethodStep is Common.Method)
                {
                    if (lbStepVMs != null)
                    {
                        var scrollViewer = GetDescendantByType(this.lbStepVMs, typeof(ScrollViewer));
                        if (scrollViewer is ScrollViewer)
                        {
                            (scrollViewer as ScrollViewer).ScrollToTop();
                        }
                    }
                }
            }, _logger, "Exception in MethodTree_SelectedItemChanged");
        }
    }
}
