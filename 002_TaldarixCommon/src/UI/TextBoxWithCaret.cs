/*
 * Extends a WPF TextBox so that its caret position and the last key pressed can be bound as
 * dependency properties, and so that its text can be shown masked while the real characters stay
 * in a plain string and a SecureString. Keyboard input arrives through several hooks: the global
 * PreNotifyInput hook sees key-downs while this box has focus, the preview key handlers deal with
 * navigation and deletion, OnPreviewTextInput inserts typed text, and OnTextChanged replays edits
 * that the TextBox made directly to Text. _plainText holds the real text, and Text is either that
 * same string or a row of asterisks that may end in the last typed character. The _updatingDisplay
 * flag marks writes to Text made by the control itself, so that the input handlers skip them. A
 * DispatcherTimer masks the last visible character after a short delay, and TextContentsChanged
 * announces display changes, reporting asterisks instead of the real text while masked.
 */
#region

using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

#endregion

namespace Taldarix.Common.UI
{
    /// <summary>
    ///     This class was developed because the XamTextBox gives you no access to the
    ///     caret, something you need when running an on-screen keyboard in-process.
    ///     0         1         2
    ///     0123456789012345678901234567890
    ///
    ///     Text box has focus:
    ///     This       is        my       string     \n
    ///     0        10        20       30        40        50 
    ///     |         |          |          |
    ///     |         |          |          | CaretIndex=24
    ///     |         |          | SelectionStart=19
    ///     |         | SelectionLength=5
    /// </summary>
    public class TextBoxWithCaret : TextBox
    {
        #region ================ DependencyProperties

        /// <summary>
        /// Bindable mirror of CaretIndex, two-way by default, so a bound keyboard model can both
        /// read the caret and move it; the change callback pushes values that are in range back
        /// onto CaretIndex.
        /// </summary>
        public static readonly DependencyProperty MyCaretIndexProperty =
            DependencyProperty.Register("MyCaretIndex", typeof (int), typeof (TextBoxWithCaret),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    MyCaretIndexChanged));

        /// <summary>
        /// Switches masking mode: while true, the PlainText setter, text input and OnTextChanged
        /// keep the real characters in _plainText and the SecureString, and Text shows asterisks.
        /// </summary>
        public static readonly DependencyProperty IsTextObscuredProperty =
            DependencyProperty.Register("IsTextObscured", typeof (bool), typeof (TextBoxWithCaret),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    IsTextObscuredChanged));

        /// <summary>
        /// Read by PreNotifyInput: while true, Return key-downs are marked handled before they are
        /// routed.
        /// </summary>
        public static readonly DependencyProperty IsTextInvalidProperty =
            DependencyProperty.Register("IsTextInvalid", typeof (bool), typeof (TextBoxWithCaret),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    IsTextInvalidChanged));

        /// <summary>
        /// Setting this to false, either through the CLR setter or through the change callback
        /// (which assigns the CLR property), calls Focus on the box.
        /// </summary>
        public static readonly DependencyProperty FocusNeededProperty =
            DependencyProperty.Register("FocusNeeded", typeof (bool), typeof (TextBoxWithCaret),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    IsFocusNeededChanged));

        /// <summary>
        /// Changes to this dependency property only raise PasswordChanged, through
        /// OnPasswordChanged.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.Register("Password", typeof (string), typeof (TextBoxWithCaret),
                new UIPropertyMetadata(string.Empty, OnPasswordChanged));

        /// <summary>
        /// Backs the bindable side of PlainText; the CLR setter keeps the real text in _plainText
        /// and writes it back here through SetPlainText.
        /// </summary>
        public static readonly DependencyProperty PlainTextProperty =
            DependencyProperty.Register("PlainText", typeof (string), typeof (TextBoxWithCaret),
                new UIPropertyMetadata(string.Empty,
                    OnPlainTextChanged));

        /// <summary>
        /// Publishes the last key seen as a char, two-way by default and with no change callback;
        /// letters and digits come from CalcTypedChar, and other keys set fixed codes in the key
        /// handlers.
        /// </summary>
        public static readonly DependencyProperty TypedCharProperty =
    DependencyProperty.Register("TypedChar", typeof(char), typeof(TextBoxWithCaret), new FrameworkPropertyMetadata('\0', FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));  

        #endregion

        #region ================ member variables & constructor

        private static readonly ILogger _logger = LoggerManager.GetLogger();
        /// <summary>
        /// Milliseconds the last typed character stays visible before the mask timer replaces it
        /// with an asterisk.
        /// </summary>
        private const int DELAY_BEFORE_MASKING_PASSWORD_CHAR = 500;
        /// <summary>
        /// Restarted by every MaskAllButLastCharacter call; its tick masks the whole display once
        /// and then stops.
        /// </summary>
        private readonly DispatcherTimer _maskTimer;
        /// <summary>
        /// Real, unmasked text. While masked, Text shows only asterisks, so edits are applied here
        /// and Text is regenerated from this string.
        /// </summary>
        private string _plainText = string.Empty;
        private readonly string _password = string.Empty;  // i don't think this is used
        /// <summary>
        /// Copy of _plainText as a SecureString, rebuilt character by character whenever PlainText
        /// is set or OnTextChanged runs while masked.
        /// </summary>
        private SecureString _securePassword = new SecureString();
        /// <summary>
        /// True while the control writes Text itself; OnPreviewTextInput and OnTextChanged return
        /// early so masking writes are not taken as user edits. Every writer sets it in try and
        /// clears it in finally.
        /// </summary>
        private bool _updatingDisplay;

#pragma warning disable 67
        /// <summary>
        /// Raised when the Password property is assigned, when the Password dependency property
        /// changes, and on Return while masked.
        /// </summary>
        public event RoutedEventHandler PasswordChanged;
#pragma warning restore 67
        /// <summary>
        /// Raised after the displayed content changes, carrying the current text (asterisks when
        /// masked) and whether Ctrl and Alt are held.
        /// </summary>
        public event OnScreenKeyboardStatusEvent TextContentsChanged;

        public TextBoxWithCaret()
        {
            // These instance handlers run in addition to the OnPreviewKeyDown, OnKeyDown and
            // OnTextChanged overrides further down.
            PreviewTextInput += OnPreviewTextInput;
            PreviewKeyDown += OnPreviewKeyDown;
            IsVisibleChanged += OnVisibilityChanged;

            //  Tell WPF to make our TextBox always swallow Ctrl+C, Ctrl+X, and Ctrl+V
            //  (We don't want people sticking passwords and user ids into the clipboard).
            CommandManager.AddPreviewExecutedHandler(this, PreviewExecutedHandler);
            // PreNotifyInput is hooked on the application-wide InputManager, so it is attached on
            // Loaded and detached on Unloaded; removing it before adding keeps a second Loaded
            // from subscribing twice.
            Loaded += (s, e) =>
            {
                InputManager.Current.PreNotifyInput -= PreNotifyInput;
                InputManager.Current.PreNotifyInput += PreNotifyInput;
            };
            Unloaded += (s, e) => InputManager.Current.PreNotifyInput -= PreNotifyInput;

            // A DispatcherTimer raises Tick on the dispatcher thread, so the tick handler can
            // write Text directly.
            _maskTimer = new DispatcherTimer
            {
                Interval = new TimeSpan(0, 0, 0, 0, DELAY_BEFORE_MASKING_PASSWORD_CHAR)
            };
            _maskTimer.Tick += (sender, args) => OnTimer_ObscureAllText();
        }

        /// <summary>
        /// Becoming visible moves keyboard focus to this box; becoming hidden does nothing.
        /// </summary>
        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var isVisible = (bool) e.NewValue;
            if (isVisible)
            {
                Focus();
            }
        }

        /// <summary>
        /// Detaches handlers only when CheckAccess reports that the current thread owns the
        /// control's dispatcher; otherwise nothing is removed.
        /// </summary>
        ~TextBoxWithCaret()
        {
            if (CheckAccess())
            {
                InputManager.Current.PreNotifyInput -= PreNotifyInput;
                PreviewTextInput -= OnPreviewTextInput;
                PreviewKeyDown -= OnPreviewKeyDown;
                IsVisibleChanged -= OnVisibilityChanged;
            }
        }

        #endregion

        #region ================ MyCaretIndex

        /// <summary>
        /// Sends keyboard diagnostics to Trace; callers replace real characters with asterisks
        /// before passing them in.
        /// </summary>
        private static void LogKeyboardMessage(string message)
        {
            Trace.WriteLine(message);
        }

        /// <summary>
        /// The value is always stored, but the real caret moves only when the value lies in
        /// 0..Text.Length; for Text "abc", 3 moves the caret, while 4 is stored and CaretIndex
        /// stays where it was.
        /// </summary>
        public int MyCaretIndex
        {
            get { return (int) GetValue(MyCaretIndexProperty); }
            set
            {
                SetValue(MyCaretIndexProperty, value);
                if ((value >= 0) && (value <= Text.Length))
                {
                    CaretIndex = value;
                }
            }
        }

        // Note this needs to be a static method. WPF is weird about properties.
        private static void MyCaretIndexChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // Also runs for changes that come through a binding, so a bound model moving
            // MyCaretIndex moves the caret under the same range check.
            if (obj is TextBox)
            {
                var tb = (TextBox) obj;
                var newCaretIndex = (int) e.NewValue;
                if ((newCaretIndex >= 0) && (newCaretIndex <= tb.Text.Length))
                {
                    tb.CaretIndex = newCaretIndex;
                }
            }
        }

        #endregion

        #region ================ IsTextObscured

        /// <summary>
        /// Static accessors let the value be read and set on any DependencyObject, in the style of
        /// an attached property.
        /// </summary>
        public static bool GetIsTextObscured(DependencyObject obj)
        {
            return (bool) obj.GetValue(IsTextObscuredProperty);
        }

        public static void SetIsTextObscured(DependencyObject obj, bool value)
        {
            obj.SetValue(IsTextObscuredProperty, value);
        }

        public bool IsTextObscured
        {
            get { return (bool) GetValue(IsTextObscuredProperty); }
            set { SetValue(IsTextObscuredProperty, value); }
        }

        // Note this needs to be a static method. WPF is weird about properties.
        private static void IsTextObscuredChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is TextBoxWithCaret)
            {
                var tb = (TextBoxWithCaret) obj;
                tb.IsTextObscured = (bool) e.NewValue;
            }
        }

        #endregion

        #region ================ IsTextInvalid

        public static bool GetIsTextInvalid(DependencyObject obj)
        {
            return (bool) obj.GetValue(IsTextInvalidProperty);
        }

        public static void SetIsTextInvalid(DependencyObject obj, bool value)
        {
            obj.SetValue(IsTextInvalidProperty, value);
        }

        // Note this needs to be a static method. WPF is weird about properties.
        private static void IsTextInvalidChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is TextBoxWithCaret)
            {
                var tb = (TextBoxWithCaret) obj;
                tb.IsTextInvalid = (bool) e.NewValue;
            }
        }

        public bool IsTextInvalid
        {
            get { return (bool) GetValue(IsTextInvalidProperty); }
            set { SetValue(IsTextInvalidProperty, value); }
        }

        #endregion

        #region ================ FocusNeeded

        public static bool GetFocusNeeded(DependencyObject obj)
        {
            return (bool) obj.GetValue(FocusNeededProperty);
        }

        public static void SetFocusNeeded(DependencyObject obj, bool value)
        {
            obj.SetValue(FocusNeededProperty, value);
        }

        // Note this needs to be a static method. WPF is weird about properties.
        private static void IsFocusNeededChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is TextBoxWithCaret)
            {
                var tb = (TextBoxWithCaret) obj;
                tb.FocusNeeded = (bool) e.NewValue;
            }
        }

        public bool FocusNeeded
        {
            get { return (bool) GetValue(FocusNeededProperty); }
            set
            {
                SetValue(FocusNeededProperty, value);
                if (!value)
                {
                    Focus();
                }
            }
        }

        #endregion

        #region ================ Password

        /// <summary>
        /// Raises PasswordChanged with this box as sender whenever the Password dependency property
        /// changes.
        /// </summary>
        private static void OnPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var passwordBox = d as TextBoxWithCaret;
            if (passwordBox != null)
            {
                if (passwordBox.PasswordChanged != null)
                {
                    passwordBox.PasswordChanged(passwordBox, new RoutedEventArgs());
                }
            }
        }

        /// <summary>
        /// The getter returns PlainText when the instrument's touch-screen flag is set; otherwise
        /// it copies the SecureString into an ordinary string. The setter does not use the assigned
        /// value, so assigning only raises PasswordChanged, which is how PlainText and
        /// OnTextChanged announce a new password.
        /// </summary>
        public string Password
        {
            get
            {
                if (InstrumentConfiguration.Instrument_IsTouchScreen)
                    return PlainText;
                else
                    return SecureStringToString(_securePassword);
            }
            set
            {
                if (PasswordChanged != null)
                {
                    PasswordChanged(this, new RoutedEventArgs());
                }
            }
        }
        #endregion

        #region ================ PlainText

        /// <summary>
        /// Routes changes made through a binding into the CLR setter, so the display and the
        /// SecureString are rebuilt; a null new value is ignored.
        /// </summary>
        private static void OnPlainTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var passwordBox = d as TextBoxWithCaret;
            if (passwordBox != null)
            {
                if (e.NewValue == null) return;
                passwordBox.PlainText = e.NewValue.ToString();
            }
        }

        public static string GetPlainText(DependencyObject obj)
        {
            return (string) obj.GetValue(PlainTextProperty);
        }

        public static void SetPlainText(DependencyObject obj, string value)
        {
            obj.SetValue(PlainTextProperty, value);
        }

        /// <summary>
        /// Stores the new real text, then either rebuilds the SecureString and redraws the mask, or
        /// copies the value into Text unmasked, and finally mirrors it into the dependency
        /// property.
        /// </summary>
        public string PlainText
        {
            get { return _plainText; }
            set
            {
                _plainText = value;
                ExceptionHandler.ExecuteAndLogException(() =>
                {
                    if (IsTextObscured)
                    {
                        _securePassword.Clear();
                        foreach (char c in _plainText)
                        {
                            _securePassword.AppendChar(c);
                        }
                        Password = _plainText;

                        // The new length is compared with the displayed length to pick a redraw:
                        // with Text "***", a new value "abcd" is longer and shows "***d" while the
                        // timer starts, "ab" is shorter and shows "**", and "xyz" shows "***".
                        bool textGotLonger = _plainText.Length > Text.Length;
                        bool textGotShorter = Text.Length > _plainText.Length;
                        if (textGotLonger)
                        {
                            MaskAllButLastCharacter();
                        }
                        else if (textGotShorter)
                        {
                            ShortenAndMaskDisplayText();
                        }
                        else
                        {
                            MaskAllDisplayText();
                        }

                    }
                    else
                    {
                        // Unmasked, Text becomes the value exactly; SetTextInTextBox skips the
                        // write when the two strings already compare equal.
                        SetTextInTextBox(value);
                    }

                    // When this setter was called directly, this triggers OnPlainTextChanged once,
                    // which runs the setter again with the same string; that second SetPlainText
                    // finds no change, so no further callback follows.
                    SetPlainText(this, _plainText);
                }, _logger, "Exception while setting PlainText");
            }
        }

        #endregion

        #region ================ OnPreviewKeyDown, etc.

        /// <summary>
        /// Maps letter keys and top-row digit keys to characters. isShift is true while either
        /// Shift key or the Caps Lock key reports down, and it also turns digits into the shifted
        /// symbols listed below. Any other key yields '\0', which callers read as no character.
        /// </summary>
        private char CalcTypedChar(Key k)
        {
            var isShift = (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                            || Keyboard.IsKeyDown(Key.Capital);
            switch (k)
            {
                case Key.A: return isShift ? 'A' : 'a';
                case Key.B: return isShift ? 'B' : 'b';
                case Key.C: return isShift ? 'C' : 'c';
                case Key.D: return isShift ? 'D' : 'd';
                case Key.E: return isShift ? 'E' : 'e';
                case Key.F: return isShift ? 'F' : 'f';
                case Key.G: return isShift ? 'G' : 'g';
                case Key.H: return isShift ? 'H' : 'h';
                case Key.I: return isShift ? 'I' : 'i';
                case Key.J: return isShift ? 'J' : 'j';
                case Key.K: return isShift ? 'K' : 'k';
                case Key.L: return isShift ? 'L' : 'l';
                case Key.M: return isShift ? 'M' : 'm';
                case Key.N: return isShift ? 'N' : 'n';
                case Key.O: return isShift ? 'O' : 'o';
                case Key.P: return isShift ? 'P' : 'p';
                case Key.Q: return isShift ? 'Q' : 'q';
                case Key.R: return isShift ? 'R' : 'r';
                case Key.S: return isShift ? 'S' : 's';
                case Key.T: return isShift ? 'T' : 't';
                case Key.U: return isShift ? 'U' : 'u';
                case Key.V: return isShift ? 'V' : 'v';
                case Key.W: return isShift ? 'W' : 'w';
                case Key.X: return isShift ? 'X' : 'x';
                case Key.Y: return isShift ? 'Y' : 'y';
                case Key.Z: return isShift ? 'Z' : 'z';

                case Key.D1: return isShift ? '!' : '1';
                case Key.D2: return isShift ? '@' : '2';
                case Key.D3: return isShift ? '#' : '3';
                case Key.D4: return isShift ? '$' : '4';
                case Key.D5: return isShift ? '%' : '5';
                case Key.D6: return isShift ? '^' : '6';
                case Key.D7: return isShift ? '&' : '7';
                case Key.D8: return isShift ? '*' : '8';
                case Key.D9: return isShift ? '(' : '9';
                case Key.D0: return isShift ? ')' : '0';
            }

            return '\0';
        }

        /// <summary>
        /// Backspace is consumed here before the base TextBox handles it and is reported through
        /// TypedChar as a fixed code; every other key goes to the base class.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            //  Key.Space is seemingly handled OK by OnPreviewTextInput
            //  Key.Delete is seemingly handled OK by OnPreviewTextInput
            if (e.Key == Key.Back)
            {
                e.Handled = true;
                TypedChar = '\u0002';
            }
            else
            {
                base.OnPreviewKeyDown(e);
            }
        }

        /// <summary>
        /// After base handling, a mapped letter or digit updates TypedChar; '\0' means the key is
        /// not mapped, and TypedChar keeps its previous value.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            var c = CalcTypedChar(e.Key);
            if (c != 0)
            {
                TypedChar = c;
            }
        }


        public static char GetTypedChar(DependencyObject textBox)
        {
            return (char)textBox.GetValue(TypedCharProperty);
        }

        public static void SetTypedChar(DependencyObject textBox, char value)
        {
            textBox.SetValue(TypedCharProperty, value);
        }
        public char TypedChar
        {
            get { return (char)GetValue(TypedCharProperty); }
            set
            {
                SetValue(TypedCharProperty, value);
            }
        }

        /// <summary>
        /// Clicking moves the caret inside the TextBox, so MyCaretIndex is synced to it after the
        /// press and again after the release.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            MyCaretIndex = CaretIndex;
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            MyCaretIndex = CaretIndex;
        }

        /// <summary>
        /// Marks copy, cut and paste as handled in the preview phase, so they never execute on this
        /// box.
        /// </summary>
        private static void PreviewExecutedHandler(object sender, ExecutedRoutedEventArgs executedRoutedEventArgs)
        {
            if (executedRoutedEventArgs.Command == ApplicationCommands.Copy
                || executedRoutedEventArgs.Command == ApplicationCommands.Cut
                || executedRoutedEventArgs.Command == ApplicationCommands.Paste)
            {
                executedRoutedEventArgs.Handled = true;
            }
        }

        /// <summary>
        /// Sees every key-down in the application before it is routed, and acts only when this box
        /// has keyboard focus and the key is in the list below.
        /// </summary>
        private void PreNotifyInput(object sender, NotifyInputEventArgs e)
        {
            if (e.StagingItem.Input.RoutedEvent != Keyboard.KeyDownEvent)
                return;

            if (!ReferenceEquals(Keyboard.FocusedElement, this))
                return;

            var keyEvent = e.StagingItem.Input as KeyEventArgs;
            if (keyEvent == null)
                return;

            //  Some keys need special handling because otherwise
            //  the focus can (silently) change to another control.
            if (keyEvent.Key != Key.Space
                && keyEvent.Key != Key.Return
                && keyEvent.Key != Key.Return
                && keyEvent.Key != Key.Home
                && keyEvent.Key != Key.End
                && keyEvent.Key != Key.Delete
                && keyEvent.Key != Key.Prior
                && keyEvent.Key != Key.Next
                && keyEvent.Key != Key.Insert)
            {
                return;
            }

            // Space is consumed and reported as ' '. Home and End are reported with fixed codes,
            // and Delete as ' ', but all three are still routed. Return is blocked only while
            // IsTextInvalid is true. Page Up, Page Down and Insert are always consumed.
            switch (keyEvent.Key)
            {
                case Key.Space:
                    keyEvent.Handled = true;
                    TypedChar = ' ';
                    break;
                case Key.Home:
                    TypedChar = '\u0016';
                    break;
                case Key.End:
                    TypedChar = '\u0015';
                    break;
                case Key.Delete:
                    TypedChar = ' ';
                    break;
                case Key.Return:
                    if (IsTextInvalid)
                    {
                        keyEvent.Handled = true;
                    }
                    break;
                case Key.Prior:
                case Key.Next:
                case Key.Insert:
                    keyEvent.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Typed text is written into _plainText instead of letting the TextBox insert it, and Text
        /// is then redrawn from it; the event is marked handled so the TextBox does not insert the
        /// text a second time.
        /// </summary>
        private void OnPreviewTextInput(object sender, TextCompositionEventArgs textCompositionEventArgs)
        {
            // Input that arrives while the control is writing Text itself is ignored and left
            // unhandled.
            if (_updatingDisplay) return;
            // The caret is saved before PlainText changes, because the new caret position is
            // computed from this saved value.
            var caretIndex = MyCaretIndex;

            ExceptionHandler.ExecuteAndLogException(() =>
            {
                if (IsTextObscured)
                {
                    LogKeyboardMessage("Appending " + new string('*', textCompositionEventArgs.Text.Length) + " to " + new string('*', _plainText.Length) + ".");
                    // While masked, text is always appended at the end whatever the caret
                    // position, and only the newly typed last character stays visible.
                    PlainText = _plainText + textCompositionEventArgs.Text;
                    MaskAllButLastCharacter();
                }
                else
                {
                    // Unmasked, text goes in at MyCaretIndex: "abd" with the caret at 2 and input
                    // "c" gives "abcd", and the caret then moves to 3.
                    if (MyCaretIndex == _plainText.Length)
                    {
                        PlainText = _plainText + textCompositionEventArgs.Text;
                    }
                    else
                    {
                        PlainText = _plainText.Insert(MyCaretIndex, textCompositionEventArgs.Text);
                    }
                    SetTextInTextBox(PlainText);
                }

                LogKeyboardMessage(string.Format("Changing MyCaretIndex from {0} to {1} + {2}",
                                                 MyCaretIndex, caretIndex,
                                                 textCompositionEventArgs.Text.Length));

                MyCaretIndex = caretIndex + textCompositionEventArgs.Text.Length;

            }, _logger, "Exception while previewing text input");

            textCompositionEventArgs.Handled = true;
        }

        /// <summary>
        /// Instance handler for navigation and editing keys, all applied to _plainText. The arrow
        /// keys move MyCaretIndex within 0.._plainText.Length and mark the key handled only when
        /// they actually move, so at either end the TextBox still receives the key.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs keyEventArgs)
        {
            // NOTE: F10 is sent when there's an issue with the keyboard; in this case the key pressed is held as a system key
            Key pressedKey = keyEventArgs.Key == Key.System ? keyEventArgs.SystemKey : keyEventArgs.Key;

            ExceptionHandler.ExecuteAndLogException(() =>
            {
                switch (pressedKey)
                {
                    case Key.Right:
                        if ((MyCaretIndex < _plainText.Length))
                        {
                            MyCaretIndex += 1;
                            keyEventArgs.Handled = true;
                        }
                        break;
                    case Key.Left:
                        if (MyCaretIndex > 0)
                        {
                            MyCaretIndex -= 1;
                            keyEventArgs.Handled = true;
                        }
                        break;
                    case Key.Back:
                    case Key.Delete:
                        // A selection is removed from the real text: "hello" with a selection
                        // starting at 1 and 3 long gives "ho", and the caret goes to 1.
                        if (SelectionLength > 0)
                        {
                            var start = SelectionStart;
                            PlainText = _plainText.Remove(start, SelectionLength);
                            CaretIndex = start;
                            MyCaretIndex = start;
                        }
                        else if ((pressedKey == Key.Delete) && (CaretIndex < Text.Length))
                        {
                            var idx = CaretIndex;
                            if (idx < _plainText.Length)
                            {
                                PlainText = _plainText.Remove(idx, 1);
                                if (IsTextObscured)
                                {
                                    MaskAllDisplayText();
                                }
                                else
                                {
                                    SetTextInTextBox(PlainText);
                                }
                            }
                            CaretIndex = idx;
                            MyCaretIndex = idx;
                        }
                        else if ((pressedKey == Key.Back) && (CaretIndex > 0))
                        {
                            var idx = CaretIndex;
                            if (idx <= _plainText.Length)
                            {
                                PlainText = _plainText.Remove(idx - 1, 1);
                                if (IsTextObscured)
                                {
                                    MaskAllDisplayText();
                                }
                                else
                                {
                                    SetTextInTextBox(PlainText);
                                }
                                idx--;
                            }
                            CaretIndex = idx;
                            MyCaretIndex = idx;
                        }
                        // Both keys are always marked handled, so the TextBox does not also delete
                        // from Text.
                        keyEventArgs.Handled = true;
                        break;
                    // Stops any pending mask tick and, when masked, raises PasswordChanged to
                    // announce the entered text.
                    case Key.Return:
                        _maskTimer.Stop();
                        if (IsTextObscured && (PasswordChanged != null))
                        {
                            PasswordChanged(this, new RoutedEventArgs());
                        }
                        break;
                    // Inserts the space into _plainText directly at CaretIndex, bypassing the
                    // PlainText setter, so no redraw, SecureString update or event happens here.
                    case Key.Space:
                        _plainText = _plainText.Insert(CaretIndex, " ");
                        break;
                }

            }, _logger, "Exception while previewing key down");
        }

        /// <summary>
        /// While masked, edits that the TextBox made to Text (not the control's own writes) are
        /// replayed onto _plainText by offset. For example, with Text "***" and real text "abc",
        /// typing x at offset 3 gives a change with added length 1, and the real text becomes
        /// "abcx". Unmasked edits are not copied back here.
        /// </summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (_updatingDisplay) return;
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                if (IsTextObscured)
                {
                    foreach (var change in e.Changes)
                    {
                        // The added characters are read from Text at the same offset, so they are
                        // whatever the TextBox inserted at that position.
                        _plainText = _plainText.Remove(change.Offset, change.RemovedLength)
                            .Insert(change.Offset, Text.Substring(change.Offset, change.AddedLength));
                    }
                    _securePassword.Clear();

                    foreach (char c in _plainText)
                    {
                        _securePassword.AppendChar(c);
                    }
                    // Assigning Password raises PasswordChanged; the value itself is not stored.
                    Password = SecureStringToString(_securePassword);

                    // if user added a character, do standard masking
                    bool addedChar = false;
                    foreach (var change in e.Changes)
                    {
                        if (change.AddedLength > 0)
                        {
                            addedChar = true;
                            break;
                        }
                    }
                    // If any change added characters, the last character is shown briefly; pure
                    // deletions mask everything at once.
                    if (addedChar)
                    {
                        MaskAllButLastCharacter();
                    }
                    else
                    {
                        MaskAllDisplayText();
                    }
                }
            }, _logger, "Exception while handling Text change");
        }

        #endregion

        #region ================ SECURE STRING SECTION

        /// <summary>
        /// Inserts text into the SecureString at MyCaretIndex, one character at a time, after
        /// removing any current selection; it does nothing unless masked.
        /// </summary>
        private void AddToSecureString(string text)
        {
            if (!IsTextObscured) return;
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                // First, do a remove
                if (SelectionLength > 0)
                {
                    RemoveFromSecureString(SelectionStart, SelectionLength);
                }

                // user either pasted text into textbox or dragged & dropped text into
                // textbox.  In both cases caret index is point where we want to insert
                // this new text...
                string txt = Text;
                int caretIndex = MyCaretIndex;
                foreach (char c in text)
                {
                    _securePassword.InsertAt(caretIndex, c);
                    caretIndex++;
                }
                Password = SecureStringToString(_securePassword);

            }, _logger, "Exception while adding to SecureString");
        }

        /// <summary>
        /// Removes up to numCharsToRemove characters at startIndex and stops early when the
        /// SecureString runs short: with length 5, a start of 3 and a count of 4, only 2 are
        /// removed. It then raises PasswordChanged and TextContentsChanged.
        /// </summary>
        private void RemoveFromSecureString(int startIndex, int numCharsToRemove)
        {
            if (!IsTextObscured) return;
            if (startIndex < 0) return;
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                for (int i = 0; i < numCharsToRemove; i++)
                {
                    if (_securePassword.Length > startIndex)
                    {
                        _securePassword.RemoveAt(startIndex);
                    }
                    else break;
                }
                Password = SecureStringToString(_securePassword);
                Fire_TextContentsChanged();

            }, _logger, "Exception while removing from SecureString");
        }

        /// <summary>
        /// Replaces every displayed character with '*', keeping the length, and puts back the saved
        /// caret position, which the Text assignment can move.
        /// </summary>
        private void MaskAllDisplayText()
        {
            var currentCaretIndex = CaretIndex;
            try
            {
                _updatingDisplay = true;
                Text = new string('*', Text.Length);
                CaretIndex = currentCaretIndex;

                Fire_TextContentsChanged();
            }
            finally
            {
                _updatingDisplay = false;
            }
        }

        /// <summary>
        /// Uses the length of _plainText rather than of Text, so after a deletion the display
        /// shrinks to match; the caret is not restored.
        /// </summary>
        private void ShortenAndMaskDisplayText()
        {
            try
            {
                _updatingDisplay = true;
                // Only works for this app because we assume the user can't
                // move the caret left or right.
                Text = new string('*', _plainText.Length);
                Fire_TextContentsChanged();
            }
            finally
            {
                _updatingDisplay = false;
            }
        }

        /// <summary>
        /// Writes Text only when string.Compare finds it different, and raises TextContentsChanged
        /// only when a write actually happens.
        /// </summary>
        private void SetTextInTextBox(string txt)
        {
            try
            {
                _updatingDisplay = true;
                if (string.Compare(Text, txt) != 0)
                {
                    Text = txt;

                    Fire_TextContentsChanged();
                }
            }
            finally
            {
                _updatingDisplay = false;
            }
        }

        /// <summary>
        /// Shows every real character but the last as '*': "secret" becomes "*****t". Restarting
        /// the timer makes the full delay count from this keystroke. Empty text returns before the
        /// timer is touched. No TextContentsChanged is raised here.
        /// </summary>
        private void MaskAllButLastCharacter()
        {
            if (_plainText.Length == 0) return;
            var builder = new StringBuilder();
            for (int i = 0; i < _plainText.Length - 1; i++)
            {
                builder.Append('*');
            }
            builder.Append(_plainText[_plainText.Length - 1]);

            _maskTimer.Stop();
            _maskTimer.Start();

            try
            {
                _updatingDisplay = true;
                Text = builder.ToString();
            }
            finally
            {
                _updatingDisplay = false;
            }
        }

        /// <summary>
        /// Stopping the timer inside the tick makes each restart produce exactly one masking pass.
        /// </summary>
        private void OnTimer_ObscureAllText()
        {
            if (_maskTimer != null)
            {
                _maskTimer.Stop();
                MaskAllDisplayText();
            }
        }

        /// <summary>
        /// Returns and replaces the internal SecureString instance itself, so later edits act on
        /// whatever instance was assigned.
        /// </summary>
        public SecureString SecurePassword
        {
            get { return _securePassword; }
            set { _securePassword = value; }
        }

        /// <summary>
        /// Clears only the SecureString; _plainText and Text keep their contents.
        /// </summary>
        public void ClearPassword()
        {
            SecurePassword.Clear();
        }

        /// <summary>
        /// Copies the SecureString into unmanaged Unicode memory, builds a managed string from it,
        /// and zeroes and frees that buffer in finally even if the conversion throws.
        /// </summary>
        private string SecureStringToString(SecureString value)
        {
            var valuePtr = IntPtr.Zero;
            try
            {
                valuePtr = Marshal.SecureStringToGlobalAllocUnicode(value);
                return Marshal.PtrToStringUni(valuePtr);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
            }
        }

        /// <summary>
        /// The event text is a row of asterisks as long as PlainText while masked, and the Ctrl and
        /// Alt flags are read at the moment the event is raised.
        /// </summary>
        protected void Fire_TextContentsChanged()
        {
            if (TextContentsChanged != null)
            {
                var txt = IsTextObscured
                              ? new string('*', PlainText.Length)
                              : PlainText;
                TextContentsChanged(this,
                                    new OnscreenKeyboardStatusEventArgs(txt,
                                                                    Keyboard.IsKeyDown(Key.LeftCtrl) ||
                                                                    Keyboard.IsKeyDown(Key.RightCtrl),
                                                                    Keyboard.IsKeyDown(Key.LeftAlt) ||
                                                                    Keyboard.IsKeyDown(Key.RightAlt)));
            }
        }

        /// <summary>
        /// Writes the field values to Trace; PlainText is shown as asterisks while masked, and
        /// Password is always shown as asterisks of its length.
        /// </summary>
        public void DumpTextFields()
        {
            Trace.WriteLine("\n===== TextBoxWithCaret =====");
            Trace.WriteLine("\tText=\t" + Text);
            Trace.WriteLine("\tPlainText=\t" + (IsTextObscured ? new string('*', PlainText.Length) : PlainText));
            Trace.WriteLine("\tPassword=\t" + new string('*', (Password ?? string.Empty).Length));
        }

        protected override void OnSelectionChanged(RoutedEventArgs e)
        {
            var caretIndex = CaretIndex;
            base.OnSelectionChanged(e);
        }

        #endregion
    }
}
