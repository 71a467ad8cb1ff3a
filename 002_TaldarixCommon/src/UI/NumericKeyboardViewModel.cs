/*
 * Sets up the starting state of an on-screen numeric keypad from the element it edits. The
 * constructor resolves the shared event aggregator and stores the element. When that element is a
 * TouchableTextBox, it copies the box's text and looks up a setting by the box's Tag to choose an
 * input hint.
 */
using System;
using Prism.Events;
using Unity;
using Unity.Resolution;
using System.Windows;
using System.Windows.Controls;

namespace Taldarix.Common.UI
{
    #region Public Classes

    /// <summary>
    /// ViewModel for the numeric on screen keyboard
    /// </summary>
    public class NumericKeyboardViewModel : BaseKeyboardViewModel
    {
        #region Public Constructors

        /// <summary>
        /// Constructor for standard keyboard view model.
        /// This constructor will also connect the model back to the text box that is being edited.
        /// Connecting this model to the text box will allow changes from both sources to be changed
        /// when one of the two changes.
        /// </summary>
        /// <param name="promptText">The prompt or message that will be display above the text box to be edited.</param>
        /// <param name="elementBeingEdited">The textbox that is receiving input from this keyboard.</param>
        public NumericKeyboardViewModel(string promptText,
                                FrameworkElement elementBeingEdited)
        {
            // The container singleton must already have an IEventAggregator registered, because it
            // is resolved before anything else here.
            IUnityContainer container = UnityContainerSingleton.Instance;
            _eventAggregator = container.Resolve<IEventAggregator>();
            _elementBeingEdited = elementBeingEdited;

            // Connect to the calling element
            TouchableTextBox textBox = elementBeingEdited as TouchableTextBox;
            // For any other kind of element, no text or hint is taken from it, and _initText keeps
            // whatever value it already had.
            if (textBox != null)
            {
                // Initialize the text in the keyboard to the text of the text box being edited.
                _initText = textBox.Text;

                if (textBox.Tag != null)
                {
                    // Convert.ToString turns a non-string Tag into its string form, and that text
                    // is the name used for the lookup.
                    _nameOfAssociatedTag = System.Convert.ToString(textBox.Tag);

                    // If there is a tag on the textbox we are editing, try to find
                    // it using the tag value and tag lookup.
                    _tagForElementBeingEdited = TagLookup.Singleton.GetTag(_nameOfAssociatedTag);
                    // If the lookup finds no setting, InputHint is left unchanged.
                    if (_tagForElementBeingEdited != null)
                    {
                        if (textBox.DataContext is ViewModelBase viewModel)
                        {
                            // Compute the actual input hint that might have extra system information
                            this.InputHint = viewModel.ComputePromptMessage(_tagForElementBeingEdited);
                        }
                        else
                        {
                            // Without a ViewModelBase data context, the setting's own hint is used
                            // with no expansion.
                            this.InputHint = _tagForElementBeingEdited.InputHint;
                        }
                    }
                }
            }

            // The same starting text seeds all four values, so they start out equal.
            InitText = _initText;
            _inputPrompt = promptText;
            _textContents = _initText;
            _plainText = _initText;
        }
        #endregion Public Constructors
    }
    #endregion Public Classes
}
