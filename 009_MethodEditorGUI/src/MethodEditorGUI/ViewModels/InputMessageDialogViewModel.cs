using Taldarix.Common;
using Prism.Commands;

namespace MethodEditorGUI.ViewModels
{
    /// <summary>
    /// A dialog that asks for one line of text (InputMessageDialogView). With a tag name the text is
    /// validated against that tag; Ok needs valid text, and non-empty text unless empty is allowed.
    /// Used by the prompt step and by SonoLab's parameter notes.
    /// </summary>
    public class InputMessageDialogViewModel : DialogViewModelBase
    {
        private readonly bool _allowEmpty;
        private readonly string _tagName;
        private readonly bool _validate;

        public string Title { get; private set; }

        public bool IsPassword { get; private set; }

        private string _message;
        public string Message
        {
            get { return _message; }
            set
            {
                SetProperty(ref _message, value);
                if (_validate)
                    ValidationError = ComputeParameterValidation(_tagName, value) != ParameterValidationResult.Success;
                OkCommand?.RaiseCanExecuteChanged();
            }
        }

        public DelegateCommand OkCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        public InputMessageDialogViewModel(string title, string message, bool allowEmpty = true, string tagName = null,
            bool validate = false, bool isPassword = false, int countdownTime = -1)
        {
            Title = title;
            _allowEmpty = allowEmpty;
            _tagName = tagName;
            _validate = validate && tagName != null;
            IsPassword = isPassword;
            CountdownSecondsRemaining = countdownTime;
            OkCommand = new DelegateCommand(Ok, CanOk);
            CancelCommand = new DelegateCommand(Cancel);
            Message = message ?? string.Empty;
        }

        private bool CanOk()
        {
            return !ValidationError && (_allowEmpty || !string.IsNullOrWhiteSpace(Message));
        }

        private void Ok()
        {
            DialogResult = true;
            RequestClose();
        }
    }
}
