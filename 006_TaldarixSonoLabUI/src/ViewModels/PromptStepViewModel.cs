using Taldarix.Common;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class PromptStepViewModel : StepViewModel
    {
        #region Data Members

        private PromptStep _step;

        #endregion

        #region Properties

        public string Name { get { return "Prompt"; } }
        public string Message { get { return _step.Message; } }

        #endregion


        public PromptStepViewModel(PromptStep step)
        {
            _step = step;
        }
    }

}
