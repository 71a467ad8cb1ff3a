/*
 * Represents a method's start in the run history under the fixed label "Method Start".
 */
using Taldarix.SonoLab.History;

namespace Taldarix.SonoLab.UI.History
{
    public class MethodStepDetailViewModel : StepDetailViewModel
    {
        public MethodStepDetailViewModel(IStepDetail detail) : base(detail)
        {
        }

        public override string DisplayText
        {
            get => "Method Start";
        }
    }
}
