/*
 * Starts instrument removal once the screen loads, outside the designer, and keeps the progress
 * output scrolled to the bottom while it grows. _autoScroll links the handlers: scrolling by the
 * user sets it, and content growth only follows the output while it is true.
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
    /// Interaction logic for RemoveInstrumentView.xaml
    /// </summary>
    public partial class RemoveInstrumentView : UserControl
    {
        /// <summary>
        /// Initially true, so new output is followed until the user scrolls up.
        /// </summary>
        private bool _autoScroll = true;

        #region Constructors

        public RemoveInstrumentView()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Event Handlers
        private void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // Queued at ContextIdle so removal starts after loading and layout have settled; a
                // DataContext that is not a RemoveInstrumentViewModel makes the cast throw.
                this.Dispatcher.BeginInvoke(new Action(() => ((RemoveInstrumentViewModel)this.DataContext).RemoveInstrument()), DispatcherPriority.ContextIdle);
            }
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.ExtentHeightChange == 0)
            {   // Content unchanged : user scroll event
                // A nonzero ExtentHeightChange means content grew, so only changes with zero
                // extent change are counted as the user's own scrolling here.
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
