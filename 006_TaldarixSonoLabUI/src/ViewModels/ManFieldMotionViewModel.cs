/*
 * Backs the Motion tab of the manual field-service screen: the motion commands (home, moves,
 * cover, stop), the jog panel and the soft-limit readouts, which follow the motion status only
 * while the tab is shown.
 */
using Prism.Commands;
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Unity;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class ManFieldMotionViewModel : ViewModelBase
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();
        private readonly IDialogBoxManager _dialogBoxManager;

        public ManFieldMotionViewModel(MotionControlViewModel motionControlVM, JogControlViewModel jogControlVM, LimitsViewModel limitsVM, IDialogBoxManager dialogBoxManager)
        {
            MotionControlVM = motionControlVM;
            JogControlVM = jogControlVM;
            LimitsVM = limitsVM;
            _dialogBoxManager = dialogBoxManager;
            SetCenterPositionCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(SetCenterPosition, _logger);
        }

        public DelegateCommand SetCenterPositionCommand { get; private set; }

        private void SetCenterPosition()
        {
            UILogger.LogCommand(UICommand.ManField_SetCenterPositionDialog);
            _dialogBoxManager.ShowDialog(UnityContainerSingleton.Instance.Resolve<CenterPositionSettingViewModel>());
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
