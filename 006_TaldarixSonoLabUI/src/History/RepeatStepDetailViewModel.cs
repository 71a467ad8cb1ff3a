/*
 * Represents a repeat step in the run history under the fixed label "Repeat".
 */
using Taldarix.SonoLab.History;

namespace Taldarix.SonoLab.UI.History
{
    public class RepeatStepDetailViewModel : StepDetailViewModel
    {
        public RepeatStepDetailViewModel(IStepDetail detail) : base(detail)
        {
        }
        public override string DisplayText
        {
            get => "Repeat";
        }
    }
}
