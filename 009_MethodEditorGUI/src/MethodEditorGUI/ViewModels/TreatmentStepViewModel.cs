/*
 * Backs a timed treatment step: a duration together with the AFA parameters inherited from
 * AFAStepViewModel, converted to and from a TreatmentStep. The constructors that load a saved step
 * or copy another step subscribe to property changes on both the step and its parent. A change on
 * either one then marks the editor as changed, except for properties that only affect the UI.
 * Whether the step must sit inside a process step depends on the instrument configuration.
 */
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab;

namespace MethodEditorGUI.ViewModels
{
    public class TreatmentStepViewModel : AFAStepViewModel
    {
        public override string DisplayName { get { return "Treatment"; } }

        [Parameter("Treatment.Duration")]
        public string Duration
        {
            get { return _duration; }
            set
            {
                ExceptionHandler.ExecuteLogAndDisplayException(() =>
                {
                    value = value.TrimIfNotNull();
                    // Trims the text first. Validation and the change flag run only when the
                    // trimmed value differs from the stored one.
                    if (SetProperty(ref _duration, value))
                    {
                        ValidateParameter(value, "Duration");
                        ChangesMade = true;
                    }
                }, _logger);
            }
        }

        public TreatmentStepViewModel(CompositeStepViewModel parent)
            : base(parent)
        {
        }

        public TreatmentStepViewModel(TreatmentStep step, CompositeStepViewModel parent)
            : base(parent)
        {
            Duration = TagLookup.Singleton.GetTag(this, "Duration").FormatDecimal(step.Duration);
            CPB = step.CPB.ToString();
            DF = step.DF.ToString();
            PIP = TagLookup.Singleton.GetTag(this, "PIP").FormatDecimal(step.PIP);
            AIP = TagLookup.Singleton.GetTag(this, "AIP").FormatDecimal(step.AIP);

            this.PropertyChanged += TreatmentStepViewModel_PropertyChanged;
            // Listens to the parent too, so edits on the enclosing composite also mark the method
            // as changed.
            Parent.PropertyChanged += TreatmentStepViewModel_PropertyChanged;
        }

        // Takes a treatment step and the new TSVM's Parent seperately, as it sometimes needs to be different, like when copying.
        public TreatmentStepViewModel(TreatmentStepViewModel originalTreatment, CompositeStepViewModel parent)
            : base(parent)
        {
            Duration = originalTreatment.Duration;
            CPB = originalTreatment.CPB;
            DF = originalTreatment.DF;
            PIP = originalTreatment.PIP;
            AIP = originalTreatment.AIP;

            this.PropertyChanged += TreatmentStepViewModel_PropertyChanged;
            Parent.PropertyChanged += TreatmentStepViewModel_PropertyChanged;
        }

        public override Step ConvertToStep()
        {
            // The constructor order is PIP, DF, CPB, then duration. Each text field falls back to
            // 0 when it cannot be parsed.
            return new TreatmentStep(
                PIP.ToSingle(0.0f),
                DF.ToUInt32(0),
                CPB.ToUInt32(0),
                Duration.ToSingle(0.0f));
        }

        public override StepViewModel Copy()
        {
            TreatmentStepViewModel result = new TreatmentStepViewModel(Parent);
            result.Duration = Duration;
            result.PIP = PIP;
            result.DF = DF;
            result.CPB = CPB;
            result.AIP = AIP;

            return result;
        }

        public override bool CanBeInProcess()
        {
            return true;
        }

        public override bool MustBeInProcess()
        {
            // Steps are required to sit inside a process only on instruments that support process
            // steps.
            return InstrumentConfiguration.Instrument.CanHaveProcessSteps();
        }

        #region PRIVATE HELPER METHODS
        void TreatmentStepViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var notSettableFromModel = (e.PropertyName == "IsSelected" || e.PropertyName == "PromptMessage" || e.PropertyName == "Cursor");
            if (!notSettableFromModel)
                StepViewModelPropertyChanged();
        }
        #endregion

        #region PRIVATE VARIABLES
        private static readonly ILogger _logger = LoggerManager.GetLogger();
        private string _duration;
        #endregion
    }
}
