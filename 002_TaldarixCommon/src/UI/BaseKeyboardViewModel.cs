/*
 * Holds the editing state behind the on-screen keyboards: the real text (PlainText), the text
 * shown in the keyboard box (TextContents, one asterisk per character for passwords) and a caret
 * index into them. Key commands edit PlainText at MyCaretIndex and then refresh TextContents. The
 * TextContents setter checks the text against the edited field's parameter rules and publishes an
 * OnscreenKeyboardInputChanged event. HasErrors gates Done, which writes PlainText back into the
 * edited box, while Cancel restores the starting text; both close the numeric and alpha keyboard
 * dialogs. Shift and caps lock only change which label each key property returns.
 */
using System;
using System.Diagnostics;
using System.Windows;
using Prism.Commands;
using Prism.Events;

using Prism.Mvvm;
using Taldarix.Common.Interfaces;
using Taldarix.Common.Exceptions;


namespace Taldarix.Common.UI
{
    /// <summary>
    /// Derived keyboards must set _elementBeingEdited, the tag fields and _eventAggregator before
    /// assigning InitText, because masking, validation and event publishing all read them.
    /// </summary>
    public class BaseKeyboardViewModel : BindableBase
    {
        /// <summary>
        /// Stays null unless a derived class sets it, and while it is null
        /// AlertClientsOfKeyboardInputChange publishes nothing.
        /// </summary>
        protected IEventAggregator _eventAggregator;
        /// <summary>
        /// The box whose value is edited. Its runtime type, TouchablePasswordBox or
        /// TouchableTextBox, decides how Done and Cancel write back and whether validation runs.
        /// </summary>
        protected FrameworkElement _elementBeingEdited;
        /// <summary>
        /// Tag looked up for the edited field. When the field's view model does the validation,
        /// this tag's Name is passed to it; if the tag is null, null is passed on after a warning.
        /// </summary>
        protected ITagInformation _tagForElementBeingEdited;

        protected static ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// Starting text, restored by Cancel.
        /// </summary>
        protected string _initText = String.Empty;
        protected string _inputPrompt = "Label";
        protected bool _hasErrors = false;
        protected string _inputHint = String.Empty;
        protected bool _isInputHintVisible = false;
        /// <summary>
        /// The text the keyboard box shows, while _plainText holds the real text. They are equal
        /// for ordinary fields; for password fields this is a run of asterisks as long as the
        /// password.
        /// </summary>
        protected string _textContents = String.Empty;
        /// <summary>
        /// Tag name as written on the edited control, used for validation when the control's
        /// DataContext is not a ViewModelBase.
        /// </summary>
        protected string _nameOfAssociatedTag = String.Empty;
        /// <summary>
        /// Index into PlainText where the next character goes. Valid values run from 0 to
        /// PlainText.Length, since string.Insert and string.Remove throw outside that range.
        /// </summary>
        protected int _myCaretIndex = 0;
        protected bool _isShiftPressed = false;
        protected bool _isCapsLockOn = false;
        protected bool _isCtrlPressed = false;
        protected bool _isAltPressed = false;
        protected bool _isPasswordKeyboard = false;
        protected bool _isKbdPressed = false;
        protected bool _textBoxNeedsFocus = false;
        protected char _lastTypedChar = '\0';
        protected string _plainText = String.Empty;
        /// <summary>
        /// Control values that LastTypedChar maps to caret and edit commands.
        /// </summary>
        private static readonly char END_KEY = (char)21;
        private static readonly char HOME_KEY = (char)22;
        private static readonly char DELETE_KEY = (char)32;
        private static readonly char BACKSPACE_KEY = (char)2;



        /// <summary>
        /// Wires each command to its handler. Only Done has a can-execute check, and the HasErrors
        /// setter refreshes it.
        /// </summary>
        public BaseKeyboardViewModel()
        {
            CancelEditingCommand = new DelegateCommand(Exec_CancelEditingCommand);
            DoneEditingCommand = new DelegateCommand(Exec_DoneEditingCommand, CanExec_DoneEditingCommand);
            InsertCharCommand = new DelegateCommand<string>(Exec_InsertCharCommand);
            ArrowLeftCommand = new DelegateCommand(Exec_ArrowLeftCommand);
            ArrowRightCommand = new DelegateCommand(Exec_ArrowRightCommand);
            BackspaceCommand = new DelegateCommand(Exec_BackspaceCommand);
            DeleteCommand = new DelegateCommand(Exec_DeleteCommand);
            HomeCommand = new DelegateCommand(Exec_HomeCommand);
            EndCommand = new DelegateCommand(Exec_EndCommand);
            DebugCommand = new DelegateCommand(Exec_DebugCommand);
            IsPasswordKeyboard = _elementBeingEdited is TouchablePasswordBox;
        }

        public string InitText
        {
            get
            {
                return _initText;
            }

            set
            {
                // Fills the backing fields of InitText, PlainText and TextContents directly, so
                // the starting text is neither validated nor published as an input change.
                SetProperty(ref _initText, value);
                SetProperty(ref _plainText, value);
                // The mask depends on IsPasswordKeyboard, so that flag must be set before InitText
                // is assigned.
                if (IsPasswordKeyboard)
                {
                    SetProperty(ref _textContents, new string('*', _initText.Length));
                }
                else
                {
                    SetProperty(ref _textContents, value);
                }

                // The caret starts after the last character, e.g. 3 for "abc".
                MyCaretIndex = InitText.Length;
            }
        }

        public string TextContents
        {
            get =>_textContents; 
            set
            {
                // Validation and publishing run on every set, even when the value is unchanged and
                // SetProperty raises no notification.
                SetProperty(ref _textContents, value);
                CheckInputForErrors(_textContents);
                AlertClientsOfKeyboardInputChange();
            }
        }

        public string PlainText
        {
            get => _plainText;
            set
            {
                SetProperty(ref _plainText, value);
                // For ordinary fields the shown text follows the real text, and the TextContents
                // setter then validates and publishes. Password fields skip this, so callers must
                // set the asterisk mask themselves.
                if (!IsPasswordKeyboard && String.Compare(_plainText, _textContents) != 0)
                {
                    TextContents = PlainText;
                }
            }
        }
         
      
        public string InputHint
        {
            get => _inputHint;
            set
            {
                SetProperty(ref _inputHint, value);
                // A null or empty hint hides the hint area.
                IsInputHintVisible = !String.IsNullOrEmpty(_inputHint);
            }
        }

        public bool IsInputHintVisible
        {
            get => _isInputHintVisible;
            set
            {
                SetProperty(ref _isInputHintVisible, value);
            }
        }


        public string InputPrompt
        {
            get => _inputPrompt;
            // Raises no change notification for this property or for IsInputPromptVisible, so a
            // view only sees the value present when it reads them. AlphaKeyboardViewModel sets it
            // in its constructor.
            protected set
            {
                _inputPrompt = value;
            }
        }

        public Visibility IsInputPromptVisible
        {
            // A null or empty prompt collapses the prompt label.
            get => String.IsNullOrEmpty(InputPrompt) ? Visibility.Collapsed : Visibility.Visible;
        }

        public bool IsPasswordKeyboard
        {
            get => _isPasswordKeyboard;
            set
            {
                SetProperty(ref _isPasswordKeyboard, value);
            }
        }

        public bool IsKbdPressed
        {
            get => _isKbdPressed;
            set
            {
                SetProperty(ref _isKbdPressed, value);
                // A keyboard press also asks for focus to go back to the text box, and clearing
                // the press clears that request.
                TextBoxNeedsFocus = value;
            }
        }

        public bool TextBoxNeedsFocus
        {
            get => _textBoxNeedsFocus;
            set
            {
                SetProperty(ref _textBoxNeedsFocus, value);
            }
        }


        public int MyCaretIndex
        {
            get => _myCaretIndex;
            set
            {
                // Equal values raise nothing. This is why Exec_DeleteCommand sets 0 before
                // restoring the index, to push a fresh notification.
                if (_myCaretIndex != value)
                {
                    SetProperty(ref _myCaretIndex, value);
                }
            }
        }

        /// <summary>
        /// Only TouchableTextBox fields are validated. Any other element type, or a null element
        /// (which logs a warning), leaves HasErrors as it was.
        /// </summary>
        public void CheckInputForErrors(string currText)
        {
            if (_elementBeingEdited == null)
            {
                _logger.Warn("CheckInputForErrors: _elementBeingEdited == null");
                return;
            }

            if (_elementBeingEdited is TouchableTextBox)
            {
                ParameterValidationResult result;
                // A ViewModelBase DataContext does its own validation by tag name, so that field's
                // own rules apply. Otherwise the static ParameterValidation rules are looked up by
                // the tag name string.
                if (_elementBeingEdited.DataContext is ViewModelBase viewModel)
                {
                    if (_tagForElementBeingEdited == null)
                    {
                        _logger.Warn("CheckInputForErrors: _tagForElementBeingEdited == null");
                    }
                    result = viewModel.ComputeParameterValidation(_tagForElementBeingEdited?.Name, currText);
                }
                else
                {
                    if (_nameOfAssociatedTag == null)
                    {
                        _logger.Warn("CheckInputForErrors: _nameOfAssociatedTag == null");
                    }
                    result = ParameterValidation.Validate(_nameOfAssociatedTag, currText);
                }
                // Any result other than OK counts as an error and disables Done.
                HasErrors = (result != ParameterValidationResult.Success);
            }
        }

        public bool HasErrors
        {
            get => _hasErrors;
            set
            {
                SetProperty(ref _hasErrors, value);
                // Makes the Done button query CanExec_DoneEditingCommand again, so it greys out as
                // soon as the text turns invalid.
                DoneEditingCommand.RaiseCanExecuteChanged();
            }
        }

        public char LastTypedChar
        {
            get => _lastTypedChar;
            set
            {
                SetProperty(ref _lastTypedChar, value);
                // The branches are tested in order and the first match wins. A character that
                // matches none of them is only stored.
                if (_lastTypedChar == ' ')
                {
                    Exec_InsertCharCommand(" ");
                }
                else if (_lastTypedChar == HOME_KEY)
                {
                    Exec_HomeCommand();
                }
                else if (_lastTypedChar == END_KEY)
                {
                    Exec_EndCommand();
                }
                else if (_lastTypedChar == DELETE_KEY)
                {
                    Exec_DeleteCommand();
                }
                else if (_lastTypedChar == BACKSPACE_KEY)
                {
                    Exec_BackspaceCommand();
                }
            }
        }
                
        #region Input Key Processing methods

        public DelegateCommand DoneEditingCommand { get; private set; }

        /// <summary>
        /// Writes the typed text back only for the two box types. Any other element is left
        /// untouched, but the keyboards still close.
        /// </summary>
        private void Exec_DoneEditingCommand()
        {
            if (_elementBeingEdited is TouchablePasswordBox tpbElement)
            {
                // The password box keeps the real text in Password and shows asterisks of the same
                // length in Text, e.g. "abc" becomes "***" with caret 3.
                tpbElement.Password = PlainText;
                tpbElement.Text = new string('*', PlainText.Length);
                tpbElement.CaretIndex = tpbElement.Text.Length;
            }
            else if (_elementBeingEdited is TouchableTextBox ttbElement)
            {
                ttbElement.Text = PlainText;
                // Formatting may change the text's length, so the caret is set afterwards to land
                // at the end of the formatted value.
                ttbElement.FormatParameter();
                ttbElement.CaretIndex = ttbElement.Text.Length;
            }
            // Both close calls are made, which covers whichever keyboard dialog is open.
            NumericKeyboardDialog.CloseKeyboard();
            AlphaKeyboardDialog.CloseKeyboard();
        }

        private bool CanExec_DoneEditingCommand()
        {
            return !HasErrors;
        }

        public DelegateCommand CancelEditingCommand { get; private set; }

        /// <summary>
        /// Restores the value captured when the keyboard opened. The text box's caret is not moved.
        /// </summary>
        private void Exec_CancelEditingCommand()
        {
            if (_elementBeingEdited is TouchablePasswordBox tpbElement)
            {
                tpbElement.Password = _initText;
                tpbElement.Text = new string('*', _initText.Length);
                tpbElement.CaretIndex = tpbElement.Text.Length;
            }
            else if (_elementBeingEdited is TouchableTextBox ttbElement)
            {
                ttbElement.Text = _initText;
            }
            NumericKeyboardDialog.CloseKeyboard();
            AlphaKeyboardDialog.CloseKeyboard();
        }

        public DelegateCommand<string> InsertCharCommand { get; private set; }

        /// <summary>
        /// Inserts at the caret and moves the caret one place right, e.g. "ab" with caret 1 and "x"
        /// gives "axb" with caret 2.
        /// </summary>
        private void Exec_InsertCharCommand(string charToInsert)
        {
            PlainText = PlainText.Insert(MyCaretIndex, charToInsert.ToString());
            // Password fields show one asterisk per character and ordinary fields show the real
            // text. Either way, the TextContents set here reruns validation and publishing.
            if (IsPasswordKeyboard)
            {
                TextContents = new string('*', PlainText.Length);
            }
            else
            {
                TextContents = PlainText;
            }
            MyCaretIndex += 1;
            // Shift applies to one character only and drops after it, while caps lock stays on.
            if (IsShiftPressed)
            {
                IsShiftPressed = false;
                ToggleCaseDisplayedOnButtons();
            }
        }

        public DelegateCommand HomeCommand { get; private set; }

        private void Exec_HomeCommand()
        {
            MyCaretIndex = 0;
        }

        public DelegateCommand EndCommand { get; private set; }

        private void Exec_EndCommand()
        {
            MyCaretIndex = PlainText.Length;
        }

        public DelegateCommand BackspaceCommand { get; }

        private void Exec_BackspaceCommand()
        {
            // Nothing sits before caret 0.
            if (MyCaretIndex == 0) return;
            bool endsWithCRLF = TextContents.Substring(0, MyCaretIndex).EndsWith(Environment.NewLine);
            int removeCnt = endsWithCRLF ? 2 : 1;
            if (IsPasswordKeyboard)
            {
                PlainText = PlainText.Remove(MyCaretIndex - 1, 1);
                TextContents = new string('*', PlainText.Length);
            }
            else
            {
                TextContents = TextContents.Remove(MyCaretIndex - removeCnt, removeCnt);
                // Keeps PlainText equal to the edited TextContents for ordinary fields.
                PlainText = TextContents;
            }
            MyCaretIndex -= removeCnt;
        }

        public DelegateCommand DeleteCommand { get; }

        private void Exec_DeleteCommand()
        {
            // Nothing sits after a caret at the end of the text.
            if (MyCaretIndex >= PlainText.Length) return;

            // The caret stays where it was, and the character after it is removed.
            int currCaretIndex = MyCaretIndex;
            if (IsPasswordKeyboard)
            {
                PlainText = PlainText.Remove(MyCaretIndex, 1);
                TextContents = new string('*', PlainText.Length);
            }
            else
            {
                TextContents = TextContents.Remove(MyCaretIndex, 1);
                PlainText = TextContents;
            }
            // Setting 0 and then the saved index makes the setter see two changes, so bound views
            // receive the caret position again. When the saved index is 0, neither write raises
            // anything.
            MyCaretIndex = 0;
            MyCaretIndex = currCaretIndex;
        }

        public DelegateCommand DebugCommand { get; }

        private void Exec_DebugCommand()
        {
            // Writes the text, mode and caret to the Trace listeners.
            Trace.WriteLine("\n===== ViewModel =====");
            Trace.WriteLine("\tTextContents =\t" + TextContents);
            Trace.WriteLine("\tPlainText =\t" + PlainText);
            Trace.WriteLine($"\tIsPasswordKeyboard =\t{IsPasswordKeyboard}");
            Trace.WriteLine($"\tMyCaretIndex =\t{MyCaretIndex}");
        }

        public DelegateCommand ArrowRightCommand { get; }

        private void Exec_ArrowRightCommand()
        {
            // Stops at the end of the shown text.
            if (MyCaretIndex < TextContents.Length)
            {
                MyCaretIndex += 1;
            }
        }

        public DelegateCommand ArrowLeftCommand { get; }

        private void Exec_ArrowLeftCommand()
        {
            // Stops at the start of the text.
            if (MyCaretIndex > 0)
            {
                MyCaretIndex -= 1;
            }
        }

        public bool IsShiftPressed
        {
            get => _isShiftPressed;
            set
            {
                SetProperty(ref _isShiftPressed, value);
                // Every set refreshes the key labels, even when the value is unchanged.
                ToggleCaseDisplayedOnButtons();
            }
        }

        public bool IsCapsLockOn
        {
            get => _isCapsLockOn;
            set
            {
                // Turning caps lock on refreshes the labels directly. Turning it off clears shift,
                // and the IsShiftPressed setter refreshes them even if shift was already off.
                if (_isCapsLockOn != value)
                {
                    SetProperty(ref _isCapsLockOn, value);
                    if (_isCapsLockOn)
                    {
                        ToggleCaseDisplayedOnButtons();
                    }
                    else
                    {
                        IsShiftPressed = false;
                    }
                }
            }
        }

        public bool IsCtrlPressed
        {
            get => _isCtrlPressed;
            set
            {
                SetProperty(ref _isCtrlPressed, value);
                // Modifier changes are published together with the current text, so subscribers
                // see the key state.
                AlertClientsOfKeyboardInputChange();
            }
        }

        public bool IsAltPressed
        {
            get => _isAltPressed;
            set
            {
                SetProperty(ref _isAltPressed, value);
                AlertClientsOfKeyboardInputChange();
            }
        }

        /// <summary>
        /// Raises a change for every key label property so the bound buttons read their getters
        /// again. A label property whose name is missing here keeps its old caption after shift or
        /// caps lock changes.
        /// </summary>
        private void ToggleCaseDisplayedOnButtons()
        {
            RaisePropertyChanged("One_Key_Contents");
            RaisePropertyChanged("Two_Key_Contents");
            RaisePropertyChanged("Three_Key_Contents");
            RaisePropertyChanged("Four_Key_Contents");
            RaisePropertyChanged("Five_Key_Contents");
            RaisePropertyChanged("Six_Key_Contents");
            RaisePropertyChanged("Seven_Key_Contents");
            RaisePropertyChanged("Eight_Key_Contents");
            RaisePropertyChanged("Nine_Key_Contents");
            RaisePropertyChanged("Zero_Key_Contents");
            RaisePropertyChanged("Underscore_Key_Contents");
            RaisePropertyChanged("Q_Key_Contents");
            RaisePropertyChanged("W_Key_Contents");
            RaisePropertyChanged("E_Key_Contents");
            RaisePropertyChanged("R_Key_Contents");
            RaisePropertyChanged("T_Key_Contents");
            RaisePropertyChanged("Y_Key_Contents");
            RaisePropertyChanged("U_Key_Contents");
            RaisePropertyChanged("I_Key_Contents");
            RaisePropertyChanged("O_Key_Contents");
            RaisePropertyChanged("P_Key_Contents");
            RaisePropertyChanged("OpenBrace_Key_Contents");
            RaisePropertyChanged("CloseBrace_Key_Contents");
            RaisePropertyChanged("QuestionMark_Key_Contents");
            RaisePropertyChanged("A_Key_Contents");
            RaisePropertyChanged("S_Key_Contents");
            RaisePropertyChanged("D_Key_Contents");
            RaisePropertyChanged("F_Key_Contents");
            RaisePropertyChanged("G_Key_Contents");
            RaisePropertyChanged("H_Key_Contents");
            RaisePropertyChanged("J_Key_Contents");
            RaisePropertyChanged("K_Key_Contents");
            RaisePropertyChanged("L_Key_Contents");
            RaisePropertyChanged("Z_Key_Contents");
            RaisePropertyChanged("X_Key_Contents");
            RaisePropertyChanged("C_Key_Contents");
            RaisePropertyChanged("V_Key_Contents");
            RaisePropertyChanged("B_Key_Contents");
            RaisePropertyChanged("N_Key_Contents");
            RaisePropertyChanged("M_Key_Contents");
            RaisePropertyChanged("Comma_Key_Contents");
            RaisePropertyChanged("Period_Key_Contents");
        }


        /// <summary>
        /// Either shift or caps lock selects the upper set of labels for every key below.
        /// </summary>
        private bool IsUpperCaseKeyboard => _isShiftPressed || _isCapsLockOn;

        public string One_Key_Contents { get => IsUpperCaseKeyboard ? "!" : "1"; }
        public string Two_Key_Contents { get => IsUpperCaseKeyboard ? "@" : "2"; }
        public string Three_Key_Contents { get => IsUpperCaseKeyboard ? "#" : "3"; }
        public string Four_Key_Contents { get => IsUpperCaseKeyboard ? "$" : "4"; }
        public string Five_Key_Contents { get => IsUpperCaseKeyboard ? "%" : "5"; }
        public string Six_Key_Contents { get => IsUpperCaseKeyboard ? "^" : "6"; }
        public string Seven_Key_Contents { get => IsUpperCaseKeyboard ? "&" : "7"; }
        public string Eight_Key_Contents { get => IsUpperCaseKeyboard ? "*" : "8"; }
        public string Nine_Key_Contents { get => IsUpperCaseKeyboard ? "(" : "9"; }
        public string Zero_Key_Contents { get => IsUpperCaseKeyboard ? ")" : "0"; }
        public string Underscore_Key_Contents { get => IsUpperCaseKeyboard ? "-" : "_"; }
        /*- - - - - - - - - - - - -*/
        public string Q_Key_Contents { get => IsUpperCaseKeyboard ? "Q" : "q"; }
        public string W_Key_Contents { get => IsUpperCaseKeyboard ? "W" : "w"; }
        public string E_Key_Contents { get => IsUpperCaseKeyboard ? "E" : "e"; }
        public string R_Key_Contents { get => IsUpperCaseKeyboard ? "R" : "r"; }
        public string T_Key_Contents { get => IsUpperCaseKeyboard ? "T" : "t"; }
        public string Y_Key_Contents { get => IsUpperCaseKeyboard ? "Y" : "y"; }
        public string U_Key_Contents { get => IsUpperCaseKeyboard ? "U" : "u"; }
        public string I_Key_Contents { get => IsUpperCaseKeyboard ? "I" : "i"; }
        public string O_Key_Contents { get => IsUpperCaseKeyboard ? "O" : "o"; }
        public string P_Key_Contents { get => IsUpperCaseKeyboard ? "P" : "p"; }
        public string OpenBrace_Key_Contents { get => IsUpperCaseKeyboard ? "{" : "["; }
        public string CloseBrace_Key_Contents { get => IsUpperCaseKeyboard ? "}" : "]"; }
        public string QuestionMark_Key_Contents { get => IsUpperCaseKeyboard ? "/" : "?"; }
        /*- - - - - - - - - - - - -*/
        public string Comma_Key_Contents { get => IsUpperCaseKeyboard ? "<" : ","; }
        public string Period_Key_Contents { get => IsUpperCaseKeyboard ? ">" : "."; }
        public string A_Key_Contents { get => IsUpperCaseKeyboard ? "A" : "a"; }
        public string S_Key_Contents { get => IsUpperCaseKeyboard ? "S" : "s"; }
        public string D_Key_Contents { get => IsUpperCaseKeyboard ? "D" : "d"; }
        public string F_Key_Contents { get => IsUpperCaseKeyboard ? "F" : "f"; }
        public string G_Key_Contents { get => IsUpperCaseKeyboard ? "G" : "g"; }
        public string H_Key_Contents { get => IsUpperCaseKeyboard ? "H" : "h"; }
        public string J_Key_Contents { get => IsUpperCaseKeyboard ? "J" : "j"; }
        public string K_Key_Contents { get => IsUpperCaseKeyboard ? "K" : "k"; }
        public string L_Key_Contents { get => IsUpperCaseKeyboard ? "L" : "l"; }
        /*- - - - - - - - - - - - -*/
        public string Z_Key_Contents { get => IsUpperCaseKeyboard ? "Z" : "z"; }
        public string X_Key_Contents { get => IsUpperCaseKeyboard ? "X" : "x"; }
        public string C_Key_Contents { get => IsUpperCaseKeyboard ? "C" : "c"; }
        public string V_Key_Contents { get => IsUpperCaseKeyboard ? "V" : "v"; }
        public string B_Key_Contents { get => IsUpperCaseKeyboard ? "B" : "b"; }
        public string N_Key_Contents { get => IsUpperCaseKeyboard ? "N" : "n"; }
        public string M_Key_Contents { get => IsUpperCaseKeyboard ? "M" : "m"; }

        #endregion


        /// <summary>
        /// Publishes TextContents together with the Ctrl and Alt states, so subscribers to a
        /// password field receive asterisks rather than the password. Nothing is sent while
        /// _eventAggregator is null.
        /// </summary>
        private void AlertClientsOfKeyboardInputChange()
        {
            if (_eventAggregator != null)
            {
                OnscreenKeyboardStatusEventArgs eventArgs = new OnscreenKeyboardStatusEventArgs(TextContents, IsCtrlPressed, IsAltPressed);
                _eventAggregator.GetEvent<Events.OnscreenKeyboardInputChanged>().Publish(eventArgs);
            }
        }

    }
}
