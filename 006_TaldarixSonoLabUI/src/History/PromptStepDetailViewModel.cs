/*
 * Shows a prompt step in the run history under the fixed label "Prompt" and exposes the message
 * configured on the step.
 */
using Taldarix.Common;
using Taldarix.SonoLab.History;

namespace Taldarix.SonoLab.UI.History
{
    public class PromptStepDetailViewModel : StepDetailViewModel
    {
        public PromptStepDetailViewModel(IStepDetail detail)
            : base(detail)
        {
        }
        public override string DisplayText
        {
            get => "Prompt";
        }
        public string PromptText
        {
            get
            {
                // Returns an empty string when the step is not a PromptStep.
                if (StepDetails.MethodStep is PromptStep)
                {
                    PromptStep ps = (PromptStep)StepDetails.MethodStep;
                    return ps.Message;
                }
                return string.Empty;
            }
        }
    }
}
