using System.Collections.Generic;
using Taldarix.Common.Interfaces;
using Taldarix.Common;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class ProcessStepViewModel : CompositeStepViewModel
    {
        #region Data Members

        private ProcessStep _step;
        private string _currentSample = string.Empty;

        #endregion

        #region Properties

        public string Name { get { return "Process"; } }
        public List<HolderInfo> SampleLocations { get { return _step.SampleLocations; } }

        /// <summary>
        /// The sample being treated, set by StepsViewModel as the motion niblets run.
        /// </summary>
        public string CurrentSample
        {
            get { return _currentSample; }
            set { SetProperty(ref _currentSample, value); }
        }

        #endregion


        public ProcessStepViewModel(ProcessStep step)
        {
            _step = step;
        }

        public override void Clear()
        {
            base.Clear();
            CurrentSample = string.Empty;
        }
    }

}
