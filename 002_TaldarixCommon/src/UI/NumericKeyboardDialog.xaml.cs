/*
 * Provides the number keyboard window and follows the same placement rules as the letter keyboard.
 * A static field tracks the newest instance, and a caller positions the window through
 * CalcPositionForKeyboard and then UpperLeft. The window can be dragged with the left button and
 * is closed through CloseKeyboard. The element's corners are measured in device pixels, kept
 * within the primary screen, and returned in logical units of the element's window.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Taldarix.Common.UI
{
    /// <summary>
    ///   Interaction logic for NumericKeyboardDialog.xaml
    /// </summary>
    public partial class NumericKeyboardDialog
    {
        /// <summary>
        /// Points to the newest dialog; it is null until one is built and again after
        /// CloseKeyboard.
        /// </summary>
        private static NumericKeyboardDialog _keyboardDialogSingleton;
        private static FrameworkElement _elementBeingEdited;

        private void Label_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            txtBeingEdited.DumpTextFields();
        }

        public NumericKeyboardDialog()
        {
            // Assigned before InitializeComponent runs, so a later dialog replaces this reference
            // and only the latest one can be closed statically.
            _keyboardDialogSingleton = this;
            InitializeComponent();
            MouseDown += Window_MouseDown;
        }

        public static void CloseKeyboard()
        {
            if (_keyboardDialogSingleton != null)
            {
                _keyboardDialogSingleton.Close();
                // Clearing the reference makes repeated calls harmless no-ops.
                _keyboardDialogSingleton = null;
            }
        }

        private static void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the left button starts a drag, because DragMove requires it to be held.
            if (e.ChangedButton == MouseButton.Left)
            {
                if (sender is Window window)
                {
                    window.DragMove();
                }
            }
        }

        public Point UpperLeft
        {
            // Both coordinates are logical units, matching the point returned by
            // CalcPositionForKeyboard.
            get { return new Point(Left, Top); }
            set
            {
                Left = value.X;
                Top = value.Y;
            }
        }

        /// <summary>
        ///   Determines best position for keyboard window, relative to given element
        /// </summary>
        public static Point CalcPositionForKeyboard(FrameworkElement elementBeingEdited)
        {
            _elementBeingEdited = elementBeingEdited;

            // Make sure there is a presentation source available.
            if (PresentationSource.FromVisual(elementBeingEdited) == null)
                return CenterKeyboardOnScreen();
            else
            {
                // Width and Height below come from the newest dialog, so one must already exist
                // when this runs.
                var owningWindow = Window.GetWindow(elementBeingEdited);
                var upperLeftOfBeingEdited = new Point(0.0, 0.0);
                var lowerRightOfBeingEdited = new Point(0.0, 0.0);
                // When PointToScreen fails, the corners remain (0,0), so placement proceeds as if
                // the element were at the top-left corner.
                try
                {
                    // Calculate position elements being edited in screen coordinates.
                    upperLeftOfBeingEdited = elementBeingEdited.PointToScreen(new Point(0.0, 0.0));
                    // The -1 addresses the element's last pixel; a 50-high element at Y 400 yields
                    // a bottom edge of 449.
                    lowerRightOfBeingEdited = elementBeingEdited.PointToScreen(new Point(elementBeingEdited.ActualWidth - 1.0, elementBeingEdited.ActualHeight - 1.0));
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.ToString());
                    if (PresentationSource.FromVisual(elementBeingEdited) == null)
                    {
                        Trace.WriteLine("no PresentationSource");
                    }
                }

                // convert pixels to logical screen coordinates
                // Converts from device pixels to the owning window's logical units, so at 125%
                // scaling a pixel Y of 500 becomes 400.
                var source = PresentationSource.FromVisual(owningWindow);
                var fromDevice = source.CompositionTarget.TransformFromDevice;
                upperLeftOfBeingEdited = fromDevice.Transform(upperLeftOfBeingEdited);
                lowerRightOfBeingEdited = fromDevice.Transform(lowerRightOfBeingEdited);

                //Determine screen resolution
                double screenWidth = SystemParameters.PrimaryScreenWidth;
                double screenHeight = SystemParameters.PrimaryScreenHeight;

                // Make "standard" positioning calculations (keyboard to lower right of element.)
                var positionOnScreen = upperLeftOfBeingEdited;

                // Is element being edited on left or right side of screen?
                if (upperLeftOfBeingEdited.X < (screenWidth / 2))
                {
                    // When the element starts on the left half, the keyboard shares its left edge
                    // and is shifted left if it would overflow the screen.
                    positionOnScreen.X = upperLeftOfBeingEdited.X;
                    if ((positionOnScreen.X + _keyboardDialogSingleton.Width) > screenWidth)
                    {
                        positionOnScreen.X = screenWidth - _keyboardDialogSingleton.Width;
                    }
                }
                else
                {
                    // When the element starts on the right half, the keyboard shares its right
                    // edge, with a floor of 0.
                    positionOnScreen.X = lowerRightOfBeingEdited.X - _keyboardDialogSingleton.Width;
                    if (positionOnScreen.X < 0)
                    {
                        positionOnScreen.X = 0;
                    }
                }

                // Is element being edited on top or bottom half of screen?
                if (upperLeftOfBeingEdited.Y < (screenHeight / 2))
                {
                    // For an element on the top half, the keyboard sits below it. For example, a
                    // bottom edge of 449 on a 1080-high screen with a 700-high keyboard gives
                    // 1149, which is above 1080, so Y becomes 380.
                    positionOnScreen.Y = lowerRightOfBeingEdited.Y;
                    if ((positionOnScreen.Y + _keyboardDialogSingleton.Height) > screenHeight)
                    {
                        positionOnScreen.Y = screenHeight - _keyboardDialogSingleton.Height;
                    }
                }
                else
                {
                    // For an element on the bottom half, the keyboard sits above it, never going
                    // below 0.
                    positionOnScreen.Y = upperLeftOfBeingEdited.Y - _keyboardDialogSingleton.Height;
                    if (positionOnScreen.Y < 0)
                    {
                        positionOnScreen.Y = 0;
                    }
                }

                // The corners were converted to the owning window's logical units above, so the
                // position is already logical.
                return positionOnScreen;
            }
        }

        private static Point CenterKeyboardOnScreen()
        {
            // The result is rounded to whole units by Convert.ToInt32; on a 1080-high screen with
            // a 400-high dialog, Y is 340.
            var x = Convert.ToInt32((SystemParameters.PrimaryScreenWidth - _keyboardDialogSingleton.Width) / 2);
            var y = Convert.ToInt32((SystemParameters.PrimaryScreenHeight - _keyboardDialogSingleton.Height) / 2);
            return new Point(x, y);
        }
    }
}
