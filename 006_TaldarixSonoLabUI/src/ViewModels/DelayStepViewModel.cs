/*
 * Wraps a DelayStep for display, giving a fixed name and the step's duration read live from it.
 */
using Taldarix.Common;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class DelayStepViewModel : StepViewModel
    {
        #region Data Members

        private DelayStep _step;

        #endregion

        #region Properties

        /// <summary>
        /// The name is the same constant for every delay step and is not read from the step.
        /// </summary>
        public string Name { get { return "Delay"; } }
        public float Duration { get { return _step.Duration; } }

        #endregion


        public DelayStepViewModel(DelayStep step)
        {
            _step = step;
        }
    }

}
