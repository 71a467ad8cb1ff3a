/*
 * Presents a treatment step to the UI with a fixed name and the step's duration, which is read
 * from the step held by the base class.
 */
using Prism.Commands;
using Taldarix.Common;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class TreatmentStepViewModel : AFAStepViewModel
    {
        private TreatmentStep TreatmentStep
        {
            // The cast relies on _afaStep holding the TreatmentStep that the constructor passed to
            // the base class.
            get { return (TreatmentStep)_afaStep; }
        }

        public string Name
        {
            get
            {
                return "Treatment";
            }
        }

        public float Duration
        {
            get
            {
                return TreatmentStep.Duration;
            }
        }

        public TreatmentStepViewModel(TreatmentStep step)
            : base(step)
        {

        }
    }
}
