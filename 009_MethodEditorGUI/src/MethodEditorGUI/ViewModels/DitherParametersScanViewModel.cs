using Taldarix.Common;
using Prism.Commands;

namespace MethodEditorGUI.ViewModels
{
    /// <summary>
    /// The dither dialog of a scan step: B dither radius (validated against the editor's current plate)
    /// and speed as text, bidirectional scanning (offered only inside a repeat step), and whether they
    /// apply to every scan step of the method.
    /// </summary>
    public class DitherParametersScanViewModel : DialogViewModelBase
    {
        private readonly MethodEditorUserControlViewModel _methodEditorUserControlViewModel;

        private bool _changesMade;
        public bool ChangesMade
        {
            get { return _changesMade; }
            set
            {
                _changesMade = value;
                OkCommand.RaiseCanExecuteChanged();
            }
        }

        private string _bRadius;
        [Parameter("Scan.BDitherRadius")]
        public string BRadius
        {
            get { return _bRadius; }
            set { SetText(ref _bRadius, value); }
        }

        private string _speed;
        [Parameter("Scan.DitherSpeed")]
        public string Speed
        {
            get { return _speed; }
            set { SetText(ref _speed, value); }
        }

        private bool _isBidirectional;
        public bool IsBidirectional
        {
            get { return _isBidirectional; }
            set { SetProperty(ref _isBidirectional, value); ChangesMade = true; }
        }

        public bool IsBidirectionalEnabled { get; set; }

        private bool _applyToAllSteps;
        public bool ApplyToAllSteps
        {
            get { return _applyToAllSteps; }
            set { SetProperty(ref _applyToAllSteps, value); ChangesMade = true; }
        }

        public DelegateCommand OkCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        public DitherParametersScanViewModel(MethodEditorUserControlViewModel methodEditorUserControlViewModel)
        {
            _methodEditorUserControlViewModel = methodEditorUserControlViewModel;
            OkCommand = new DelegateCommand(Ok, () => ChangesMade && !HasErrors);
            CancelCommand = new DelegateCommand(Cancel);
        }

        private void SetText(ref string field, string value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            value = value.TrimIfNotNull();
            if (SetProperty(ref field, value, propertyName))
            {
                ValidateParameter(value, propertyName);
                ChangesMade = true;
            }
        }

        public override ParameterValidationResult ComputeParameterValidation(string tagName, object value)
        {
            if (tagName == "Scan.BDitherRadius")
                return ParameterValidation.ValidateDither(_methodEditorUserControlViewModel.CurrentHolder, value, tagName);
            return base.ComputeParameterValidation(tagName, value);
        }

        private void Ok()
        {
            DialogResult = true;
            RequestClose();
        }
    }
}
