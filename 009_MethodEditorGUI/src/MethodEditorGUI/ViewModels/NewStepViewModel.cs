using Taldarix.Common;
using Prism.Commands;

namespace MethodEditorGUI.ViewModels
{
    /// <summary>
    /// The new-step dialog: offers the step types its caller makes visible; choosing one publishes
    /// Events.AddStep with the step's type name (ProcessStep, RepeatStep, ...), which the editor adds
    /// under its ParentStepVM, and closes the dialog.
    /// </summary>
    public class NewStepViewModel : DialogViewModelBase
    {
        public bool IsProcessVisible { get; set; }
        public bool IsTreatmentVisible { get; set; }
        public bool IsRepeatVisible { get; set; }
        public bool IsScanVisible { get; set; }
        public bool IsDelayVisible { get; set; }
        public bool IsPromptVisible { get; set; }

        public DelegateCommand<string> AddStepCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        public NewStepViewModel()
        {
            AddStepCommand = new DelegateCommand<string>(AddStep);
            CancelCommand = new DelegateCommand(Cancel);
        }

        private void AddStep(string stepType)
        {
            _eventAggregator.GetEvent<Events.AddStep>().Publish(stepType);
            DialogResult = true;
            RequestClose();
        }
    }
}
