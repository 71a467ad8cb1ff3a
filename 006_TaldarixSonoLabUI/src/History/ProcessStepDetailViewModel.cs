/*
 * Represents a process start in the run history under the fixed label "Process Start".
 */
using Taldarix.SonoLab.History;

namespace Taldarix.SonoLab.UI.History
{
    public class ProcessStepDetailViewModel : StepDetailViewModel
    {
        public ProcessStepDetailViewModel(IStepDetail detail) : base(detail)
        {
        }
        public override string DisplayText
        {
            get => "Process Start";
        }
    }
}
