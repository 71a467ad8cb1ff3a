/*
 * Exposes the four float values of an AFAStep as read-only properties; each getter reads the
 * wrapped step on every access, so nothing is cached.
 */
using Taldarix.Common;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class AFAStepViewModel : StepViewModel
    {
        protected AFAStep _afaStep;

        #region Properties

        public float PIP { get { return _afaStep.PIP; } }
        public float DF { get { return _afaStep.DF; } }
        public float CPB { get { return _afaStep.CPB; } }
        public float AIP { get { return _afaStep.AIP; } }

        #endregion


        /// <summary>
        /// The step is stored as given without a null check, so any property read on a null step
        /// would throw.
        /// </summary>
        public AFAStepViewModel(AFAStep step)
        {
            _afaStep = step;
        }
    }

}
