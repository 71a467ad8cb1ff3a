/*
 * The Cluster Manager window: one view model per ClusterManagerTabs tab (the Test tab shows when
 * Taldarix_ShowClusterTestTab is set), the utilities menu, log in and log out.
 */
using Prism.Commands;
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.UI.ViewModels;
using Unity;

namespace Taldarix.SonoLab.ClusterManager
{
    public class ClusterManagerWindowViewModel : ViewModelBase
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        private readonly ICurrentUserManager _currentUserManager;
        private readonly ClusterManagerUtilitiesMenuViewModel _utilitiesMenuVM;

        public ClusterManagerWindowViewModel(ClusterViewModel clusterVM, ClusterTestViewModel clusterTestVM, ScheduleViewModel scheduleVM,
            HistoryViewModel historyVM, AdminViewModel adminVM, ClusterManagerUtilitiesMenuViewModel utilitiesMenuVM, ICurrentUserManager currentUserManager)
        {
            ClusterVM = clusterVM;
            ClusterTestVM = clusterTestVM;
            ScheduleVM = scheduleVM;
            HistoryVM = historyVM;
            AdminVM = adminVM;
            _utilitiesMenuVM = utilitiesMenuVM;
            _currentUserManager = currentUserManager;

            OpenUtilitiesMenuCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(OpenUtilitiesMenu, _logger);
            LoginCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Login, () => !_currentUserManager.IsLoggedIn, _logger, false);
            LogoutCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Logout, () => _currentUserManager.IsLoggedIn, _logger, false);

            _eventAggregator.GetEvent<UserCurrentUserChanged>().Subscribe(user =>
            {
                LoginCommand.RaiseCanExecuteChanged();
                LogoutCommand.RaiseCanExecuteChanged();
            }, Prism.Events.ThreadOption.UIThread);
        }

        public ClusterViewModel ClusterVM { get; private set; }
        public ClusterTestViewModel ClusterTestVM { get; private set; }
        public ScheduleViewModel ScheduleVM { get; private set; }
        public HistoryViewModel HistoryVM { get; private set; }
        public AdminViewModel AdminVM { get; private set; }

        public bool IsTestTabVisible => InstrumentConfiguration.Taldarix_ShowClusterTestTab;

        public DelegateCommand OpenUtilitiesMenuCommand { get; private set; }
        public DelegateCommand LoginCommand { get; private set; }
        public DelegateCommand LogoutCommand { get; private set; }

        private void OpenUtilitiesMenu()
        {
            UILogger.LogCommand(UICommand.ClusterManager_OpenUtilitiesMenu);
            StaticDialogBoxManager.ShowDialog(_utilitiesMenuVM);
        }

        private void Login()
        {
            UILogger.LogCommand(UICommand.ClusterManager_Login);
            StaticDialogBoxManager.ShowDialog(UnityContainerSingleton.Instance.Resolve<LoginViewModel>());
        }

        private void Logout()
        {
            UILogger.LogCommand(UICommand.ClusterManager_Logout);
            _currentUserManager.Logout();
        }
    }
}
