/*
 * Backs the main window: its seven tabs (see SonoLabTabs), each with its view model, the title bar
 * (title, the logged-in user, log in and out, minimize, maximize and close) and the shutdown that
 * the window asks for. Which tabs show follows the current user's permissions and the tabs' own
 * validity (UIEvents.SonoLabTabValidChanged), but for the Schedule tab, which stays reachable while
 * its settings are invalid so they can be mended there; a tab that disappears while selected hands
 * the selection back to the Method tab. Closing asks the application (UIApplication.CancelShutdown)
 * whether to stay open, which runs the exit prompts.
 */
using System;
using System.Collections.Generic;
using Prism.Commands;
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.UI.ViewModels;
using Unity;

namespace Taldarix.SonoLab.UI
{
    public class MainWindowViewModel : ViewModelBase
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        private IPermissionsManager _permissionsManager;
        private ICurrentUserManager _currentUserManager;
        private readonly Dictionary<SonoLabTabs, bool> _tabIsValid = new Dictionary<SonoLabTabs, bool>();
        private int _selectedTabIndex = (int)SonoLabTabs.Method;

        public MainWindowViewModel(IPermissionsManager permissionsManager, ICurrentUserManager currentUserManager,
            MethodViewModel methodVM, ScheduleViewModel scheduleVM, HistoryViewModel historyVM, AdminViewModel adminVM,
            ManFieldViewModel manFieldVM, EngineeringViewModel engineeringVM, AboutViewModel aboutVM)
        {
            _permissionsManager = permissionsManager;
            _currentUserManager = currentUserManager;

            MethodVM = methodVM;
            ScheduleVM = scheduleVM;
            HistoryVM = historyVM;
            AdminVM = adminVM;
            ManFieldVM = manFieldVM;
            EngineeringVM = engineeringVM;
            AboutVM = aboutVM;

            CloseCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(() => CloseRequested?.Invoke(this, EventArgs.Empty), _logger);
            MinimizeCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Minimize, _logger);
            MaximizeCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Maximize, _logger);
            LoginCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Login, () => !_currentUserManager.IsLoggedIn, _logger, false);
            LogoutCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Logout, () => _currentUserManager.IsLoggedIn, _logger, false);

            _eventAggregator.GetEvent<UserCurrentUserChanged>().Subscribe(_ => UIHelpers.InvokeAsync(UpdateUI));
            _eventAggregator.GetEvent<LoginRequiredChanged>().Subscribe(_ => UIHelpers.InvokeAsync(UpdateUI));
            _eventAggregator.GetEvent<UIEvents.SonoLabTabValidChanged>().Subscribe(HandleTabValidChanged);
        }

        public event EventHandler CloseRequested;
        public event EventHandler MinimizeRequested;
        public event EventHandler MaximizeRequested;

        /// <summary>
        /// Set by UIApplication once it has created this view model; shutdown goes through it.
        /// </summary>
        public IUIApplication SonoLabApplication { get; set; }

        public MethodViewModel MethodVM { get; private set; }
        public ScheduleViewModel ScheduleVM { get; private set; }
        public HistoryViewModel HistoryVM { get; private set; }
        public AdminViewModel AdminVM { get; private set; }
        public ManFieldViewModel ManFieldVM { get; private set; }
        public EngineeringViewModel EngineeringVM { get; private set; }
        public AboutViewModel AboutVM { get; private set; }

        public DelegateCommand CloseCommand { get; private set; }
        public DelegateCommand MinimizeCommand { get; private set; }
        public DelegateCommand MaximizeCommand { get; private set; }
        public DelegateCommand LoginCommand { get; private set; }
        public DelegateCommand LogoutCommand { get; private set; }

        public string Title => Standards.Instance.ApplicationVersionFull +
            (InstrumentConfiguration.IsClusterInstrument ? " - " + InstrumentConfiguration.ClusterInstrumentName : "");

        public string CurrentUserName => _currentUserManager.IsLoggedIn ? _currentUserManager.CurrentUsername : string.Empty;

        public bool IsScheduleTabVisible => _permissionsManager.CanAccessMethod();
        public bool IsAdminTabVisible => IsTabValid(SonoLabTabs.Admin) && _permissionsManager.CanAccessAdmin();
        public bool IsManFieldTabVisible => IsTabValid(SonoLabTabs.ManField) && _permissionsManager.CanAccessManField();
        public bool IsEngineeringTabVisible => IsTabValid(SonoLabTabs.Engineering) && _permissionsManager.CanAccessEngineering();

        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set
            {
                if (SetProperty(ref _selectedTabIndex, value) && Enum.IsDefined(typeof(SonoLabTabs), value))
                    UILogger.LogValue(UICommand.SelectTab, (SonoLabTabs)value);
            }
        }

        /// <summary>
        /// True keeps the window open: the application's exit prompts were cancelled.
        /// </summary>
        public bool CancelShutdown() => SonoLabApplication != null && SonoLabApplication.CancelShutdown();

        public void Shutdown() => SonoLabApplication?.Shutdown();

        private bool IsTabValid(SonoLabTabs tab) => !_tabIsValid.TryGetValue(tab, out bool isValid) || isValid;

        private void HandleTabValidChanged(UIEvents.SonoLabTabValidChangedArg arg)
        {
            _tabIsValid[arg.Tab] = arg.IsValid;
            UIHelpers.InvokeAsync(UpdateUI);
        }

        private void Minimize()
        {
            UILogger.LogCommand(UICommand.MinimizeMainWindow);
            MinimizeRequested?.Invoke(this, EventArgs.Empty);
        }

        private void Maximize()
        {
            UILogger.LogCommand(UICommand.MaximizeMainWindow);
            MaximizeRequested?.Invoke(this, EventArgs.Empty);
        }

        private void Login()
        {
            UILogger.LogCommand(UICommand.Login);
            var loginVM = UnityContainerSingleton.Instance.Resolve<LoginViewModel>();
            StaticDialogBoxManager.ShowDialog(loginVM);
            UpdateUI();
        }

        private void Logout()
        {
            UILogger.LogCommand(UICommand.Logout);
            _currentUserManager.Logout();
            UpdateUI();
        }

        protected override void UpdateUI()
        {
            RaisePropertyChanged(nameof(CurrentUserName));
            RaisePropertyChanged(nameof(IsScheduleTabVisible));
            RaisePropertyChanged(nameof(IsAdminTabVisible));
            RaisePropertyChanged(nameof(IsManFieldTabVisible));
            RaisePropertyChanged(nameof(IsEngineeringTabVisible));
            LoginCommand.RaiseCanExecuteChanged();
            LogoutCommand.RaiseCanExecuteChanged();

            bool selectedTabVisible = (SonoLabTabs)SelectedTabIndex switch
            {
                SonoLabTabs.Schedule => IsScheduleTabVisible,
                SonoLabTabs.Admin => IsAdminTabVisible,
                SonoLabTabs.ManField => IsManFieldTabVisible,
                SonoLabTabs.Engineering => IsEngineeringTabVisible,
                _ => true
            };
            if (!selectedTabVisible)
                SelectedTabIndex = (int)SonoLabTabs.Method;
        }
    }
}
