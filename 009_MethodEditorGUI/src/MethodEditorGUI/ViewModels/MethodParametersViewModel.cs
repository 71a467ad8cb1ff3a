using Taldarix.Common;
using Prism.Commands;

namespace MethodEditorGUI.ViewModels
{
    /// <summary>
    /// The method parameters dialog: degas, creation notes and water adjustment of the edited method.
    /// Any change enables Ok, which closes with a true DialogResult.
    /// </summary>
    public class MethodParametersViewModel : DialogViewModelBase
    {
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

        private bool _runDegas;
        public bool RunDegas
        {
            get { return _runDegas; }
            set { SetProperty(ref _runDegas, value); ChangesMade = true; }
        }

        private string _creationNotes;
        public string CreationNotes
        {
            get { return _creationNotes; }
            set { SetProperty(ref _creationNotes, value); ChangesMade = true; }
        }

        private bool _adjustWaterDuringMethod;
        public bool AdjustWaterDuringMethod
        {
            get { return _adjustWaterDuringMethod; }
            set { SetProperty(ref _adjustWaterDuringMethod, value); ChangesMade = true; }
        }

        private float _minWaterAdjustmentInterval;
        [Parameter("Method.MinWaterAdjustmentInterval")]
        public float MinWaterAdjustmentInterval
        {
            get { return _minWaterAdjustmentInterval; }
            set { SetProperty(ref _minWaterAdjustmentInterval, value); ValidateParameter(value); ChangesMade = true; }
        }

        private float _waterAdjustmentLevelThreshold;
        [Parameter("Method.WaterAdjustmentLevelThreshold")]
        public float WaterAdjustmentLevelThreshold
        {
            get { return _waterAdjustmentLevelThreshold; }
            set { SetProperty(ref _waterAdjustmentLevelThreshold, value); ValidateParameter(value); ChangesMade = true; }
        }

        public DelegateCommand OkCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        public MethodParametersViewModel()
        {
            OkCommand = new DelegateCommand(Ok, () => ChangesMade && !HasErrors);
            CancelCommand = new DelegateCommand(Cancel);
        }

        private void Ok()
        {
            DialogResult = true;
            RequestClose();
        }
    }
}
