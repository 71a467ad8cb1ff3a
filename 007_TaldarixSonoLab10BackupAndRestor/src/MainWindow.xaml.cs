/*
 * Handles dragging the borderless title bar by hand and closes the window when its view model
 * asks. Setting the DataContext caches the view model and hooks its CloseRequested event to Close.
 * OnControlLoaded closes the application at once if any SonoLab instance is found. A mouse-down on
 * the title bar arms a drag, the next mouse move starts DragMove, and any mouse-up anywhere in the
 * window disarms it.
 */
using Taldarix.Common;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Taldarix.SonoLab10BackupAndRestore
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// True only between a title-bar mouse-down and the next title-bar move or window mouse-up,
        /// so plain mouse movement over the title bar never starts a drag.
        /// </summary>
        private bool _mouseDownInTitleBar;
        private MainWindowViewModel _viewModel;

        public MainWindow()
        {
            InitializeComponent();

            DataContextChanged += MainWindow_DataContextChanged;

            TitleBar.MouseDown += TitleBar_MouseDown;
            TitleBar.MouseMove += TitleBar_MouseMove;
            PreviewMouseUp += MainWindow_PreviewMouseUp;
        }

        /// <summary>
        /// The process check is skipped in the designer, so design-time rendering does not scan
        /// running processes or close anything.
        /// </summary>
        private void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                //backup and restore cannot run while SonoLab is running
                if(Taldarix.Common.SystemHelpers.FindSonoLabInstances().Count > 0)
                {
                    StaticDialogBoxManager.ShowMessage("Cannot Backup or Restore SonoLab while SonoLab or Cluster Manager are running", "Cannot Backup or Restore SonoLab");
                    ((MainWindowViewModel)DataContext).CloseApplication();
                }
            }
        }

        /// <summary>
        /// The cast throws if the DataContext is not a MainWindowViewModel, and each change adds
        /// one more CloseRequested handler.
        /// </summary>
        private void MainWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _viewModel = (MainWindowViewModel)DataContext;
            _viewModel.CloseRequested += (s, e2) => Close();
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (_mouseDownInTitleBar)
            {
                // The flag is cleared before DragMove so that move events raised during the drag
                // cannot start a second one.
                ClearMouseDown();

                DragMove();
            }
        }

        private void ClearMouseDown()
        {
            _mouseDownInTitleBar = false;
        }

        private void TitleBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _mouseDownInTitleBar = true;
        }

        /// <summary>
        /// This is a preview event on the whole window, so releasing the button outside the title
        /// bar still disarms the drag.
        /// </summary>
        private void MainWindow_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            ClearMouseDown();
        }
    }
}
