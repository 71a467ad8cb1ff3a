/*
 * Backs the Motion tab of the manual field-service screen: the motion commands (home, moves,
 * cover, stop), the jog panel and the soft-limit readouts, which follow the motion status only
 * while the tab is shown.
 */
using Taldarix.Common;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class ManFieldMotionViewModel : ViewModelBase
    {
        public ManFieldMotionViewModel(MotionControlViewModel motionControlVM, JogControlViewModel jogControlVM, LimitsViewModel limitsVM)
        {
            MotionControlVM = motionControlVM;
            JogControlVM = jogControlVM;
            LimitsVM = limitsVM;
        }

        public MotionControlViewModel MotionControlVM { get; private set; }
        public JogControlViewModel JogControlVM { get; private set; }
        public LimitsViewModel LimitsVM { get; private set; }

        public bool ActiveControl { get; set; }

        public void ActivateTab()
        {
            ActiveControl = true;
            LimitsVM.Activate();
            JogControlVM.UpdateCanJog();
        }

        public void DeactivateTab()
        {
            ActiveControl = false;
            LimitsVM.Deactivate();
        }
    }
}
