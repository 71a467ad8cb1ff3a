/*
 * Runs the main window's custom title bar and window behaviour. A press on the title bar records a
 * flag and a time, a following move with the left button still down starts a drag if that is
 * allowed, and a mouse-up anywhere in the window clears the press. The view model's close,
 * minimize and maximize requests are wired when the DataContext is set, and closing is vetoed or
 * completed through the same view model. Ctrl+T flips the visibility of every tab.
 */
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Taldarix.SonoLab.UI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly ILogger _logger = Common.LoggerManager.GetLogger();
        private MainWindowViewModel _viewModel;

        private const double TITLE_BAR_LONG_PRESS_MINIMUM_DURATION = 2.0;
        private bool _mouseDownInTitleBar;
        private DateTime _mouseDownInTitleBarTime;

        public MainWindow()
        {
            InitializeComponent();
            
            // Overrides ToolTipService.ShowOnDisabled for the Control type as a whole, so tooltips
            // show on disabled controls across the whole application, not only in this window.
            ToolTipService.ShowOnDisabledProperty.OverrideMetadata(typeof(Control), new FrameworkPropertyMetadata(true));

            DataContextChanged += MainWindow_DataContextChanged;

            TitleBar.MouseDown += TitleBar_MouseDown;
            TitleBar.MouseMove += TitleBar_MouseMove;
            // Hooked on the window rather than the title bar, so a release anywhere ends the
            // pending press.
            PreviewMouseUp += MainWindow_PreviewMouseUp; 
        }

        private void MainWindow_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            ExceptionHandler.ExecuteAndLogException(ClearMouseDown, _logger, null, LogAction.None, false);
        }

        private void ClearMouseDown()
        {
            _mouseDownInTitleBar = false;
            // DateTime.MaxValue makes the elapsed time in MouseButtonLongPressed negative, so a
            // cleared press never counts as long.
            _mouseDownInTitleBarTime = DateTime.MaxValue;
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            ExceptionHandler.ExecuteAndLogException(
                () =>
                    {
                        if (this._mouseDownInTitleBar && e.LeftButton == MouseButtonState.Pressed)
                        {
                            // On a non-touch screen the window always drags. On a touch screen a
                            // normal window drags at once, but a maximized window moves only when
                            // the press has lasted over two seconds or Shift is held.
                            if (!Common.InstrumentConfiguration.Instrument_IsTouchScreen || 
                                (Common.InstrumentConfiguration.Instrument_IsTouchScreen && (this.WindowState == System.Windows.WindowState.Normal || this.MouseButtonLongPressed() || Common.UIHelpers.IsShiftKeyDown())))
                            {
                                // Clearing the press first means later move events do not start a
                                // second drag from the same press.
                                this.ClearMouseDown();
                                this.DoDragMove(e);
                            }
                        }
                    },
                this._logger,
                null,
                LogAction.None,
                false);
        }

        private bool MouseButtonLongPressed()
        {
            // True when the seconds since the title bar press exceed the minimum. A press held 2.5
            // seconds gives 2.5, which counts as long; exactly 2.0 does not.
            return (DateTime.Now - this._mouseDownInTitleBarTime).TotalSeconds > TITLE_BAR_LONG_PRESS_MINIMUM_DURATION;
        }

        /// <summary>
        /// Drags the selected object by a specified mouse event
        /// </summary>
        /// <param name="e">Mouse Events</param>
        private void DoDragMove(MouseEventArgs e)
        {
            // Dragging a maximized window first restores it and places it at the top of the
            // screen. pos is relative to the window and is read before restoring. When pos lies
            // right of the restored bounds, for example Left 200, Width 800 and pos.X 1500, Left
            // becomes 1500 - 800 + 100 = 800, so the pointer sits 100 units inside the right edge.
            // A point left of Left puts the pointer 100 units inside the left edge.
            if (WindowState == System.Windows.WindowState.Maximized)
            {
                Point pos = e.MouseDevice.GetPosition(null);
                WindowState = System.Windows.WindowState.Normal;
                this.Top = 0;
                if (pos.X < this.Left)
                {
                    this.Left = pos.X - 100;
                }
                else if (pos.X > this.Left + this.Width)
                {
                    this.Left = pos.X - this.Width + 100;
                }
            }
            // DragMove requires the left button to be down, and this method is reached only from a
            // move with the left button pressed.
            DragMove();
        }

        private void TitleBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                // A double click toggles maximize only on non-touch screens. On a touch screen
                // every press, including a double tap, just arms a drag.
                if (e.ClickCount > 1 && !Common.InstrumentConfiguration.Instrument_IsTouchScreen)
                {
                    ToggleBetweenMaximizedAndNormal();
                }
                else
                {
                    this._mouseDownInTitleBar = true;
                    this._mouseDownInTitleBarTime = DateTime.Now;
                }
            }, this._logger, null, LogAction.None, false);
        }

        private void ToggleBetweenMaximizedAndNormal()
        {
            WindowState = (WindowState == System.Windows.WindowState.Maximized ? System.Windows.WindowState.Normal : System.Windows.WindowState.Maximized);
        }

        private void MainWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Assumes the DataContext is a MainWindowViewModel, and the cast fails for any other
            // type.
            _viewModel = (MainWindowViewModel)this.DataContext;
            _viewModel.CloseRequested += (s, e2) => Close();
            _viewModel.MinimizeRequested += (s, e2) => WindowState = System.Windows.WindowState.Minimized;
            // MaximizeRequested toggles the state, so a second request restores the window to
            // normal size.
            _viewModel.MaximizeRequested += (s, e2) => ToggleBetweenMaximizedAndNormal();
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            ExceptionHandler.ExecuteAndLogException(() =>
                {
                    // Modifiers must equal Control exactly, so Ctrl+Shift+T does nothing. Each tab
                    // is flipped on its own: a visible tab collapses and a hidden or collapsed one
                    // becomes visible, which swaps the set of shown tabs.
                    if (e.Key == Key.T && e.KeyboardDevice.Modifiers == ModifierKeys.Control)
                    {
                        foreach (TabItem tab in MainTabControl.Items)
                        {
                            if (tab.Visibility == Visibility.Visible)
                                tab.Visibility = Visibility.Collapsed;
                            else
                                tab.Visibility = Visibility.Visible;
                        }
                    }
                },
                this._logger,
                null,
                LogAction.None,
                false);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // The view model's answer overwrites whatever base handlers put in e.Cancel. A true
            // answer keeps the window open.
            e.Cancel = _viewModel.CancelShutdown();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Runs only after the window has actually closed, which means CancelShutdown returned
            // false.
            _viewModel.Shutdown();
        }
    }
}
