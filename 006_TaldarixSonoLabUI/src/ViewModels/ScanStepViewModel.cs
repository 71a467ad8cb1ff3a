using Taldarix.Common;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class ScanStepViewModel : AFAStepViewModel
    {
        private ScanStep ScanStep
        {
            get { return (ScanStep)_afaStep; }
        }

        public string Name { get { return "Scan"; } }
        public float Speed { get { return ScanStep.Speed; } }
        public ScanDirection ScanDirection { get { return ScanStep.ScanDirection; } }
        public HolderPosition StartPosition { get { return ScanStep.StartPosition; } }
        public HolderPosition EndPosition { get { return ScanStep.EndPosition; } }

        public ScanStepViewModel(ScanStep step)
            : base(step)
        {
        }
    }
}
