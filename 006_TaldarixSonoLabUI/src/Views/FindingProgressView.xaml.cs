/*
 * Runs the instrument search as soon as the screen loads, outside the designer, and keeps the
 * output scroller pinned to the bottom while new content arrives. The two handlers share
 * _autoScroll: scrolls made by the user set it, and growth of the content reads it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Taldarix.SonoLab.UI.ViewModels;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for FindingProgressView.xaml
    /// </summary>
    public partial class FindingProgressView : UserControl
    {
        /// <summary>
        /// Starts true, so output is followed until the user scrolls away from the bottom.
        /// </summary>
        private bool _autoScroll = true;

        #region Constructors

        public FindingProgressView()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Event Handlers
        private void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // ContextIdle defers the search until loading and layout work has run; DataContext
                // must be a FindingProgressViewModel by then or the cast throws.
                this.Dispatcher.BeginInvoke(new Action(() => ((FindingProgressViewModel)this.DataContext).FindInstruments()), DispatcherPriority.ContextIdle);
            }
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.ExtentHeightChange == 0)
            {   // Content unchanged : user scroll event
                // Exact match, e.g. ScrollableHeight 300 and offset 300 turns auto-scroll back on;
                // offset 299 turns it off.
                if ((scroller.VerticalOffset == scroller.ScrollableHeight))
                {   // Scroll bar is in bottom
                    // Set auto-scroll mode on
                    _autoScroll = true;
                }
                else
                {   // Scroll bar isn't in bottom
                    // Set auto-scroll mode off
                    _autoScroll = false;
                }
            }

            // Content scroll event : auto-scroll eventually
            if (_autoScroll && e.ExtentHeightChange != 0)
            {   // Content changed and auto-scroll mode set
                // Autoscroll
                scroller.ScrollToVerticalOffset(scroller.ExtentHeight);
            }
        }
        #endregion
    }
}
