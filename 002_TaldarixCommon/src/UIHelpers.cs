/*
 * Static helpers for WPF views: keyboard checks for change tracking, filters that reject
 * non-numeric typing, clamping and decimal rounding, a stacked cursor, and moving work onto the UI
 * thread. The static constructor checks whether the process is a unit-test host. If it is, Invoke
 * and InvokeAsync run work on a UITestThread created on first use instead of the dispatcher, and
 * ShowUI starts false. The cursor stack and current cursor are only touched inside Invoke, so they
 * stay on one thread. Each cursor change is published through the Prism event aggregator rather
 * than applied here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Taldarix.Common.Interfaces;
using Prism.Events;
using Unity;
namespace Taldarix.Common
{
    public static class UIHelpers
    {
        public static bool IsTestApplication { get; private set; }
        public static bool ShowUI { get; set; }
        private static readonly ILogger _logger;
        /// <summary>
        /// Keys that move or modify without editing text; MarkTextChangedOnKeyUp treats every key
        /// not in this list as an edit.
        /// </summary>
        private static readonly Key[] _ignoreKeys;
        /// <summary>
        /// Joined with _ignoreKeys by IsNonVisibleKey; Left and Right appear in both lists without
        /// affecting the result. Prior and Next are the Page Up and Page Down keys.
        /// </summary>
        private static readonly Key[] _otherNonvisibleKeys;
        private static readonly System.Windows.Input.Cursor DEFAULT_CURSOR;
        private static System.Windows.Input.Cursor _currentCursor;
        private static Stack<Cursor> _cursorStack;
        static UIHelpers()
        {
            _logger = LoggerManager.GetLogger();
            _ignoreKeys = new Key[] {
                Key.Left,
                Key.Right,
                Key.Tab,
                Key.LeftShift,
                Key.RightShift,
                Key.LeftAlt,
                Key.RightAlt,
                Key.LeftCtrl,
                Key.RightCtrl,
                Key.System,  // Alt
                Key.Return,
                Key.Capital, // Caps Lock
                Key.CapsLock
            };
            _otherNonvisibleKeys = new Key[] {
                Key.Back,
                Key.Delete,
                Key.Up,
                Key.Down,
                Key.Left,
                Key.Right,
                Key.Prior,
                Key.Next,
                Key.Insert,
                Key.Home,
                Key.End
            };
            DEFAULT_CURSOR = Cursors.Arrow;
            _currentCursor = DEFAULT_CURSOR;
            _cursorStack = new Stack<Cursor>();
            _lockObj = new object();
            // Runs once, when the class is first used, and only sees assemblies already loaded
            // into the AppDomain at that moment.
            IsTestApplication = AppDomain.CurrentDomain.GetAssemblies().Any(a => a.FullName.StartsWith("Microsoft.VisualStudio.TestPlatform.TestFramework"));
            ShowUI = !IsTestApplication;
        }

        private static bool IsDigit(Key key)
        {
            return key >= Key.D0 && key <= Key.D9 || key >= Key.NumPad0 && key <= Key.NumPad9;
        }

        private static bool IsPeriod(Key key)
        {
            return key == Key.OemPeriod;
        }
        private static bool IsBackOrDelete(Key key)
        {
            return key == Key.Back || key == Key.Delete;
        }

        public static bool IsShift(Key key)
        {
            return key == Key.LeftShift || key == Key.RightShift;
        }

        public static bool IsIgnoreKey(Key key) => _ignoreKeys.Contains(key);
        public static bool IsNonVisibleKey(Key key) => IsIgnoreKey(key) || _otherNonvisibleKeys.Contains(key);
        public static bool IsShiftKeyDown() => Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

        /// <summary>
        /// Any key outside _ignoreKeys, Back and Delete included, marks a data context that
        /// implements IChangesMade as changed; other data contexts are ignored, and the flag is
        /// only ever set to true here.
        /// </summary>
        public static void MarkTextChangedOnKeyUp(object dataContext, KeyEventArgs e)
        {

            if (!IsIgnoreKey(e.Key))
            {
                IChangesMade viewModel = dataContext as IChangesMade;
                if (viewModel != null)
                {
                    viewModel.ChangesMade = true;
                }
            }
        }

        /// <summary>
        /// One character that is not a digit, '.' or '-' marks the event handled, which drops the
        /// whole input; each character is checked on its own, not its position.
        /// </summary>
        public static void AllowDecimalOnlyPreviewTextInput(System.Windows.Input.TextCompositionEventArgs e)
        {
            String text = e.Text;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if ((c < '0' || c > '9') && c != '.' && c != '-')
                {
                    e.Handled = true;
                    break;
                }
            }
        }
        public static void AllowIntegerOnlyPreviewTextInput(System.Windows.Input.TextCompositionEventArgs e)
        {
            String text = e.Text;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c < '0' || c > '9')
                {
                    e.Handled = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Out-of-range values are clamped and returned without rounding; only in-range values are
        /// rounded. For example (12.34, 0, 10, 1) gives 10, while (3.14159, 0, 10, 2) gives 3.14.
        /// </summary>
        public static float CoerceFloat(float value, float minValue, float maxValue, int numberOfDecimalPlaces = 1)
        {
            if (value > maxValue)
            {
                value = maxValue;
            }
            else if (value < minValue)
            {
                value = minValue;
            }
            else
            {
                value = RoundFloat(value, numberOfDecimalPlaces);
            }
            return value;
        }

        public static double CoerceDouble(double value, double minValue, double maxValue, int numberOfDecimalPlaces = 1)
        {
            if (value > maxValue)
            {
                value = maxValue;
            }
            else if (value < minValue)
            {
                value = minValue;
            }
            else
            {
                value = RoundDouble(value, numberOfDecimalPlaces);
            }
            return value;
        }

        /// <summary>
        /// If minValue exceeds maxValue, the max check is applied first: with min 5 and max 3, an
        /// input of 4 gives 3 and an input of 1 gives 5.
        /// </summary>
        public static uint CoerceUint(uint value, uint minValue, uint maxValue)
        {
            if (value > maxValue)
            {
                value = maxValue;
            }
            else if (value < minValue)
            {
                value = minValue;
            }
            return value;
        }

        /// <summary>
        /// Rounds through decimal with halves going away from zero, e.g. 2.25 to one place gives
        /// 2.3. Convert.ToDecimal throws OverflowException for NaN, infinity or values too large
        /// for decimal, and Math.Round rejects more than 28 places.
        /// </summary>
        public static float RoundFloat(float input, int numberOfDecimalPlaces)
        {
            return (float)Math.Round(Convert.ToDecimal(input), numberOfDecimalPlaces, MidpointRounding.AwayFromZero);
        }

        public static double RoundDouble(double input, int numberOfDecimalPlaces)
        {
            return (double)Math.Round(Convert.ToDecimal(input), numberOfDecimalPlaces, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// A null cursor falls back to the arrow. The finally block restores the cursor even when
        /// the action throws, so pushes and pops stay paired and nested calls unwind in order,
        /// arrow to wait and back to arrow.
        /// </summary>
        public static void UseCursor(Action action, Cursor cursor)
        {
            cursor = cursor == null ? DEFAULT_CURSOR : cursor;
            try
            {
                ChangeCursor(cursor);
                action.Invoke();
            }
            finally
            {
                RestoreCursor();
            }
        }

        public static void UseWaitCursor(Action action)
        {
            UseCursor(action, Cursors.Wait);
        }

        public static void UseDefaultCursor(Action action)
        {
            UseCursor(action, DEFAULT_CURSOR);
        }

        public static void ChangeCursor(Cursor cursor)
        {
            cursor = cursor == null ? DEFAULT_CURSOR : cursor;
            Invoke(() =>
            {
                // Saves the cursor in effect so RestoreCursor can return to it; each ChangeCursor
                // needs exactly one matching RestoreCursor.
                _cursorStack.Push(_currentCursor);
                SetCursor(cursor);
            });
        }

        public static void RestoreCursor()
        {
            Invoke(() =>
            {
                // An empty stack, after a restore with no matching change, gives the default arrow
                // instead of throwing.
                Cursor cursor = _cursorStack.Count == 0 ? DEFAULT_CURSOR : _cursorStack.Pop();
                SetCursor(cursor);
            });
        }

        /// <summary>
        /// Publishes the cursor's ToString text on CursorChanged ("Arrow" for null) for subscribers
        /// to apply; _currentCursor is updated only when a container is available to publish
        /// through.
        /// </summary>
        private static void SetCursor(Cursor cursor)
        {
            var container = UnityContainerSingleton.Instance;
            if (container != null)
            {
                var ea = container.Resolve<IEventAggregator>();
                ea.GetEvent<Events.CursorChanged>().Publish(cursor == null ? "Arrow" : cursor.ToString());
                _currentCursor = cursor;
            }
        }

        /// <summary>
        /// Runs the action synchronously, on the test thread in test hosts and on the application
        /// dispatcher otherwise; called from the UI thread it runs at once, and with no
        /// Application.Current it is silently skipped. InvokeAsync follows the same routing but
        /// only queues the action.
        /// </summary>
        public static void Invoke(Action action)
        {
            if (UIHelpers.IsTestApplication)
            {
                EnsureUITestThread();
                _uiTestThread.Invoke(action);
            }
            else
            {
                Application.Current?.Dispatcher?.Invoke(action);
            }
        }

        public static void InvokeAsync(Action action)
        {
            if (UIHelpers.IsTestApplication)
            {
                EnsureUITestThread();
                _uiTestThread.InvokeAsync(action);
            }
            else
            {
                Application.Current?.Dispatcher?.InvokeAsync(action);
            }
        }

        private static UITestThread _uiTestThread;
        private static object _lockObj;

        /// <summary>
        /// Expects the test thread to exist already, created through Invoke, InvokeAsync or
        /// EnsureUITestThread.
        /// </summary>
        public static void StopTestThreadWhenEmpty()
        {
            _uiTestThread.StopTestThreadWhenEmpty();
        }

        public static void EnsureUITestThread()
        {
            lock (_lockObj)
            {
                if (_uiTestThread == null)
                {
                    _uiTestThread = new UITestThread();
                }
            }
        }


        /// <summary>
        /// Returns whether point1 is within a certain distance ("near") of point2.
        /// </summary>
        public static bool IsNear(System.Windows.Point point1, System.Windows.Point point2, double near)
        {

            double diffX = point1.X - point2.X;
            double diffY = point1.Y - point2.Y;
            // The comparison is strict, so points exactly near apart count as not near: (0,0) and
            // (3,4) with near 5 are 5 apart and give false.
            return (Math.Sqrt(diffX * diffX + diffY * diffY) < near);

        }

        /// <summary>
        /// Searches depth-first and returns the first element whose runtime type equals type
        /// exactly, so derived types do not match. ApplyTemplate runs first, so template parts are
        /// in the visual tree before the children are counted.
        /// </summary>
        private static Visual GetDescendantByType(Visual element, Type type)
        {
            if (element == null)
            {
                return null;
            }

            if (element.GetType() == type)
            {
                return element;
            }

            if (element is FrameworkElement)
            {
                (element as FrameworkElement).ApplyTemplate();
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var visual = VisualTreeHelper.GetChild(element, i) as Visual;
                Visual foundElement = GetDescendantByType(visual, type);
                if (foundElement != null)
                {
                    return foundElement;
                }
            }

            return null;
        }

        /// <summary>
        /// Compares by reference with Application.Current.Windows on the application's dispatcher,
        /// in test hosts too, and reports false with no current application; a closed window has
        /// left that collection.
        /// </summary>
        public static bool IsWindowOpen(Window window)
        {
            bool isOpen = false;
            Application.Current?.Dispatcher?.Invoke(() => 
            {
                foreach (var w in Application.Current.Windows)
                {
                    if (w == window)
                        isOpen = true;
                }
            });

            return isOpen;
        }
    }
}
