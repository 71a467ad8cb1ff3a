using Taldarix.Common;
using Prism.Commands;

namespace MethodEditorGUI.ViewModels
{
    /// <summary>
    /// The dither parameters dialog of a process step: the three dither radii, speed and pause duration
    /// as text, validated against their tags (the radii against the editor's current plate), and
    /// whether they apply to every process step of the method.
    /// </summary>
    public class DitherParametersViewModel : DialogViewModelBase
    {
        private readonly MethodEditorUserControlViewModel _methodEditorUserControlViewModel;

        public bool IsApplyToAllStepsVisible { get; private set; }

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

        private string _aRadius;
        [Parameter("Process.ADither")]
        public string ARadius
        {
            get { return _aRadius; }
            set { SetText(ref _aRadius, value); }
        }

        private string _bRadius;
        [Parameter("Process.BDither")]
        public string BRadius
        {
            get { return _bRadius; }
            set { SetText(ref _bRadius, value); }
        }

        private string _cRadius;
        [Parameter("Process.CDither")]
        public string CRadius
        {
            get { return _cRadius; }
            set { SetText(ref _cRadius, value); }
        }

        private string _speed;
        [Parameter("Process.Speed")]
        public string Speed
        {
            get { return _speed; }
            set { SetText(ref _speed, value); }
        }

        private string _pauseDuration;
        [Parameter("Process.PauseDuration")]
        public string PauseDuration
        {
            get { return _pauseDuration; }
            set { SetText(ref _pauseDuration, value); }
        }

        private bool _applyToAllSteps;
        public bool ApplyToAllSteps
        {
            get { return _applyToAllSteps; }
            set { SetProperty(ref _applyToAllSteps, value); ChangesMade = true; }
        }

        public DelegateCommand OkCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        public DitherParametersViewModel(MethodEditorUserControlViewModel methodEditorUserControlViewModel, bool isApplyToAllStepsVisible)
        {
            _methodEditorUserControlViewModel = methodEditorUserControlViewModel;
            IsApplyToAllStepsVisible = isApplyToAllStepsVisible;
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
            switch (tagName)
            {
                case "Process.ADither":
                case "Process.BDither":
                case "Process.CDither":
                    return ParameterValidation.ValidateDither(_methodEditorUserControlViewModel.CurrentHolder, value, tagName);
            }
            return base.ComputeParameterValidation(tagName, value);
        }

        private void Ok()
        {
            DialogResult = true;
            RequestClose();
        }
    }
}
