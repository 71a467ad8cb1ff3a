/*
 * Provides the letter keyboard window, which keeps its newest instance in a static field so that
 * static calls can close it and size the placement maths by it. A caller builds the dialog, asks
 * CalcPositionForKeyboard for a spot next to the element being edited, and applies that spot
 * through UpperLeft. A left-button press anywhere on the window drags it, and CloseKeyboard closes
 * the window and forgets it. Placement takes the element's corners in device pixels, keeps the
 * keyboard on the primary screen, then converts the result to logical units of the element's
 * window.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Control = System.Windows.Controls.Control;

namespace Taldarix.Common.UI
{
    /// <summary>
    ///   Interaction logic for AlphaKeyboardDialog.xaml
    /// </summary>
    public partial class AlphaKeyboardDialog
    {
        /// <summary>
        /// Holds the most recently constructed dialog; it is null before the first construction and
        /// after CloseKeyboard.
        /// </summary>
        private static AlphaKeyboardDialog _keyboardDialogSingleton;
        private static FrameworkElement _elementBeingEdited;

        private void Label_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            txtBeingEdited.DumpTextFields();
        }

        public AlphaKeyboardDialog()
        {
            // This is set before InitializeComponent, so each new dialog replaces any earlier
            // reference and CloseKeyboard reaches only the newest one.
            _keyboardDialogSingleton = this;
            InitializeComponent();
            MouseDown += Window_MouseDown;
            txtBeingEdited.SizeChanged += (sender, e) => (DataContext as AlphaKeyboardViewModel)?.OnResizeAction?.Invoke(e);
        }

        public static void CloseKeyboard()
        {
            if (_keyboardDialogSingleton != null)
            {
                // The reference is cleared after closing, so a second call, or a call with no
                // dialog open, does nothing.
                _keyboardDialogSingleton.Close();
                _keyboardDialogSingleton = null;
            }
        }

        private static void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, so presses of other buttons are ignored.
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
            // Left and Top are in logical units, the same units CalcPositionForKeyboard returns.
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
                // The Width and Height used below are read from the newest dialog, so a dialog
                // must be constructed before this call.
                var owningWindow = Window.GetWindow(elementBeingEdited);
                var upperLeftOfBeingEdited = new Point(0.0, 0.0);
                var lowerRightOfBeingEdited = new Point(0.0, 0.0);
                // If PointToScreen throws, both corners stay at (0,0), and the steps below then
                // place the keyboard as if the element sat in the top-left corner.
                try
                {
                    // Calculate position elements being edited in screen coordinates.
                    upperLeftOfBeingEdited = elementBeingEdited.PointToScreen(new Point(0.0, 0.0));
                    // Subtracting 1 picks the last pixel inside the element, so a 200-wide element
                    // starting at X 100 gives a right edge of 299.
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

                //Determine screen resolution
                // Screen and keyboard sizes are logical units, so they are turned into device
                // pixels to match the element's corners.
                var toDevice = PresentationSource.FromVisual(owningWindow).CompositionTarget.TransformToDevice;
                var screenSize = toDevice.Transform(new Point(SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight));
                var keyboardSize = toDevice.Transform(new Point(_keyboardDialogSingleton.Width, _keyboardDialogSingleton.Height));
                double screenWidth = screenSize.X;
                double screenHeight = screenSize.Y;

                // Make "standard" positioning calculations (keyboard to lower right of element.)
                var positionOnScreen = upperLeftOfBeingEdited;

                // Is element being edited on left or right side of screen?
                if (upperLeftOfBeingEdited.X < (screenWidth / 2))
                {
                    // On the left half, the keyboard's left edge lines up with the element's left
                    // edge and is pulled back if it would run past the screen's right edge.
                    positionOnScreen.X = upperLeftOfBeingEdited.X;
                    if ((positionOnScreen.X + keyboardSize.X) > screenWidth)
                    {
                        positionOnScreen.X = screenWidth - keyboardSize.X;
                    }
                }
                else
                {
                    // On the right half, the keyboard's right edge lines up with the element's
                    // right edge. For example, with a right edge at 1699 and a keyboard width of
                    // 800, X becomes 899, and it is raised to 0 if the result is negative.
                    positionOnScreen.X = lowerRightOfBeingEdited.X - keyboardSize.X;
                    if (positionOnScreen.X < 0)
                    {
                        positionOnScreen.X = 0;
                    }
                }

                // Is element being edited on top or bottom half of screen?
                if (upperLeftOfBeingEdited.Y < (screenHeight / 2))
                {
                    // On the top half, the keyboard goes just below the element and is moved up if
                    // its bottom would pass the screen's bottom.
                    positionOnScreen.Y = lowerRightOfBeingEdited.Y;
                    if ((positionOnScreen.Y + keyboardSize.Y) > screenHeight)
                    {
                        positionOnScreen.Y = screenHeight - keyboardSize.Y;
                    }
                }
                else
                {
                    // On the bottom half, the keyboard goes just above the element, with 0 as the
                    // lowest allowed Y.
                    positionOnScreen.Y = upperLeftOfBeingEdited.Y - keyboardSize.Y;
                    if (positionOnScreen.Y < 0)
                    {
                        positionOnScreen.Y = 0;
                    }
                }

                // convert pixels to logical screen coordinates
                var source = PresentationSource.FromVisual(owningWindow);
                // TransformFromDevice turns device pixels into logical units of the owning window;
                // at 150% scaling, a pixel X of 900 becomes 600.
                var positionOnLogical = source.CompositionTarget.TransformFromDevice.Transform(positionOnScreen);

                return positionOnLogical;
            }
        }

        private static Point CenterKeyboardOnScreen()
        {
            // Convert.ToInt32 rounds to the nearest whole unit; with a screen width of 1920 and a
            // dialog width of 800, X is (1920 - 800) / 2 = 560.
            var x = Convert.ToInt32((SystemParameters.PrimaryScreenWidth - _keyboardDialogSingleton.Width) / 2);
            var y = Convert.ToInt32((SystemParameters.PrimaryScreenHeight - _keyboardDialogSingleton.Height) / 2);
            return new Point(x, y);
        }
    }
}
