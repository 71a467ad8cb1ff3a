/*
 * Sets up the alphanumeric keyboard for one edited box. It reads the box's current text and tag,
 * looks up the tag's hint and multi-line flag, and then hands the text to InitText. Multi-line
 * fields add line breaks with AddNewLineCommand and publish OnResizeAction. Through that action,
 * the view's size changes grow or shrink DialogHeight by the same amount.
 */
using System;
using System.Windows;
using Prism.Commands;
using Prism.Events;

using Prism.Mvvm;
using Unity;

namespace Taldarix.Common.UI
{
    public class AlphaKeyboardViewModel : BaseKeyboardViewModel
    {
        private Action<object> _onResizeAction;
        /// <summary>
        /// Starting dialog height; the resize handler adds the text area's height changes to it.
        /// </summary>
        private int _dialogHeight = 470;

        public bool IsMultiline { get; protected set; } = false;

        public AlphaKeyboardViewModel(string promptText, FrameworkElement elementBeingEdited)
        {
            IUnityContainer container = UnityContainerSingleton.Instance;
            // Resolving the aggregator here is what lets the base class publish input changes.
            _eventAggregator = container.Resolve<IEventAggregator>();

            _elementBeingEdited = elementBeingEdited;
            // Set before InitText, whose setter picks masked or plain display from this flag.
            IsPasswordKeyboard = _elementBeingEdited is TouchablePasswordBox;
            if (_elementBeingEdited is TouchablePasswordBox tpbElement)
            {
                // Password fields take their tag name but get no tag lookup, hint or multi-line
                // flag.
                _initText = tpbElement.Password;
                _nameOfAssociatedTag = Convert.ToString(tpbElement.Tag);
            }
            else if (_elementBeingEdited is TouchableTextBox ttbElement)
            {
                _initText = ttbElement.Text;

                if (ttbElement.Tag != null)
                {
                    _nameOfAssociatedTag = Convert.ToString(ttbElement.Tag);
                    _tagForElementBeingEdited = TagLookup.Singleton.GetTag(_nameOfAssociatedTag);
                    if (_tagForElementBeingEdited != null)
                    {
                        // The field's view model may word the hint itself; otherwise the tag's own
                        // hint is used.
                        if (ttbElement.DataContext is ViewModelBase viewModel)
                        {
                            InputHint = viewModel.ComputePromptMessage(_tagForElementBeingEdited);
                        }
                        else
                        {
                            InputHint = _tagForElementBeingEdited.InputHint;
                        }
                        IsMultiline = _tagForElementBeingEdited.MultiLine;
                    }
                }
            }
            AddNewLineCommand = new DelegateCommand(Exec_AddNewLineCommand);
            InputPrompt = promptText;
            // Assigned last so that the mode, tag and aggregator are all in place. The caret
            // starts at the end of the text.
            InitText = _initText;

            if (IsMultiline)
            {
                OnResizeAction = InputTextResizeHandler;
            }
        }

        private void InputTextResizeHandler(Object e)
        {
            // A null argument returns at the next check, and any other argument type throws
            // InvalidCastException.
            SizeChangedEventArgs args = (SizeChangedEventArgs)e;

            if (args == null)
                return;

            if (!args.HeightChanged)
                return;

            // Example: the text area grows from 40 to 60, so DialogHeight goes from 470 to 490.
            // Shrinking lowers it the same way.
            double heightDelta = (args.NewSize.Height - args.PreviousSize.Height);
            DialogHeight += Convert.ToInt32(heightDelta);
        }


        #region Input Key Processing methods

        public DelegateCommand AddNewLineCommand { get; private set; }

        private void Exec_AddNewLineCommand()
        {
            // At the end of the text the break is appended; anywhere else it is inserted at the
            // caret.
            if (MyCaretIndex == PlainText.Length)
            {
                PlainText = TextContents + Environment.NewLine;
            }
            else
            {
                PlainText = PlainText.Insert(MyCaretIndex, Environment.NewLine);
            }
            TextContents = PlainText;
            // Moves past both characters of Environment.NewLine, e.g. "ab" with caret 2 becomes
            // "ab\r\n" with caret 4.
            MyCaretIndex += 2;
        }

        #endregion

        public int DialogHeight
        {
            get => _dialogHeight;
            set
            {
                SetProperty(ref _dialogHeight, value);
            }
        }

        public Action<object> OnResizeAction
        {
            get => _onResizeAction;
            set
            {
                _onResizeAction = value;
                // Notifies bindings of the new handler. Only multi-line fields set one.
                RaisePropertyChanged("OnResizeAction");
            }
        }

    }
}
