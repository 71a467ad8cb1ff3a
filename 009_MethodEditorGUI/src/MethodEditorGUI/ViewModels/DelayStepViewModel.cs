/*
 * Edits a single delay step and keeps its duration as trimmed text, which is validated on change.
 * The text is parsed to a number only when the runnable DelayStep is built. Both constructors set
 * Duration through its setter, formatted by the Duration tag, using either the tag default or an
 * existing step's value.
 */
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace MethodEditorGUI.ViewModels
{
    public class DelayStepViewModel : StepViewModel
    {

        private string _duration;

        public override string DisplayName { get => "Delay"; }

        [Parameter("Delay.Duration")]
        public string Duration
        {
            get => _duration;
            set
            {
                ExceptionHandler.ExecuteLogAndDisplayException(() =>
                {
                    // The value is trimmed first, and validation and ChangesMade happen only when
                    // SetProperty reports a change.
                    value = value.TrimIfNotNull();
                    if (SetProperty(ref _duration, value))
                    {
                        ValidateParameter(value);
                        ChangesMade = true;
                    }
                },
                _logger,
                "SonoLab Error",
                LogAction.Error);
            }
        }

        public DelayStepViewModel(CompositeStepViewModel parent) : base(parent)
        {
            ITagInformation tag = TagLookup.Singleton.GetTag(this, "Duration");
            // Because this goes through the setter, a new step starts with ChangesMade set
            // whenever the formatted default is not null.
            Duration = tag.FormatDecimal(tag.Default);
        }

        public DelayStepViewModel(DelayStep step, CompositeStepViewModel parent) : base(parent)
        {
            ITagInformation tag = TagLookup.Singleton.GetTag(this, "Duration");
            Duration = tag.FormatDecimal(step.Duration);
        }

        public override Step ConvertToStep()
        {
            // The Duration text is parsed here; text that does not parse gives 0.
            return new DelayStep(Duration.ToSingle(0f));
        }

        /// <summary>
        /// A delay may be placed in a process but is not required to be there.
        /// </summary>
        public override bool CanBeInProcess() => true;
        public override bool MustBeInProcess() => false;

        public override StepViewModel Copy()
        {
            // The copy gets the same parent but is not added to any list. The composite copy
            // methods insert it and set its Parent.
            DelayStepViewModel newStepViewModel = new DelayStepViewModel(Parent);
            newStepViewModel.Duration = Duration;
            return newStepViewModel;
        }
        
        private static readonly ILogger _logger = LoggerManager.GetLogger();
    }
}
