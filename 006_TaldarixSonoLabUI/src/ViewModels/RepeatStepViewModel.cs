using Taldarix.Common;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class RepeatStepViewModel : CompositeStepViewModel
    {
        #region Data Members

        private RepeatStep _step;
        private string _currentIteration = string.Empty;

        #endregion

        #region Properties

        public string Name { get { return "Repeat"; } }
        public int Iterations { get { return _step.Iterations; } }

        /// <summary>
        /// The iteration being run, set by StepsViewModel as the repeat niblets begin.
        /// </summary>
        public string CurrentIteration
        {
            get { return _currentIteration; }
            set { SetProperty(ref _currentIteration, value); }
        }

        #endregion


        public RepeatStepViewModel(RepeatStep step)
        {
            _step = step;
        }

        public override void Clear()
        {
            base.Clear();
            CurrentIteration = string.Empty;
        }
    }

}
