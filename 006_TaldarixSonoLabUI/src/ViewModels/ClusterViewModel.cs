/*
 * Backs the cluster administration screen by binding its toggle, buttons and instrument list to
 * the cluster repository, the permissions manager and the cluster management service. The
 * constructor wires the commands and subscribes to user, login and instrument-list events, then
 * loads the list and the stored mode and computes the enabled and visible flags. Changing the mode
 * runs through the ClusterModeOn setter, which saves it to the repository and publishes
 * ClusterModeChanged. UpdateUI recomputes every permission-dependent flag from current state, so
 * each event handler only needs to call it. Both launch commands share one busy flag that makes
 * each one refuse to start while the other is running.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.Cluster;
using Prism.Commands;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class ClusterViewModel : ViewModelBase
    {
        public ObservableCollection<ClusterInstrumentViewModel> ClusterInstruments { get => _clusterInstruments; set => _clusterInstruments = value; }

        public DelegateCommand AddInstrumentCommand { get; set; }
        public DelegateCommand SettingsCommand { get; set; }
        public DelegateCommand FindCommand { get; set; }
        public DelegateCommand<string> LaunchSonoLabCommand { get; set; }
        public DelegateCommand<string> LaunchManFieldCommand { get; set; }
        public DelegateCommand AboutCommand { get; set; }

        private static readonly ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// Shared by LaunchSonoLab and LaunchManField, so a launch of either kind blocks both until
        /// it returns.
        /// </summary>
        private bool _launchingSonoLab = false;
        
        private readonly IClusterRepository _clusterRepository;
        private readonly IPermissionsManager _permissionsManager;
        private readonly ICurrentUserManager _currentUserManager;
        private readonly IClusterManagement _clusterManagement;

        private ObservableCollection<ClusterInstrumentViewModel> _clusterInstruments = new ObservableCollection<ClusterInstrumentViewModel>();
        private bool _isManFieldButtonVisible = false;
        private bool _areClusterButtonsEnabled = false;
        private bool _isClusterModeToggleEnabled = false;
        private bool _clusterModeOn = false;

        public ClusterViewModel(IClusterRepository clusterRepository, IPermissionsManager permissionsManager, ICurrentUserManager currentUserManager, IClusterManagement clusterManagement)
        {
            _clusterRepository = clusterRepository;
            _permissionsManager = permissionsManager;
            _currentUserManager = currentUserManager;
            _clusterManagement = clusterManagement;

            AddInstrumentCommand = new DelegateCommand(AddInstrument);
            SettingsCommand = new DelegateCommand(Settings);
            FindCommand = new DelegateCommand(FindInstruments);
            AboutCommand = new DelegateCommand(About);

            LaunchSonoLabCommand = new DelegateCommand<string>(LaunchSonoLab, Can_LaunchSonoLab);
            LaunchManFieldCommand = new DelegateCommand<string>(LaunchManField, Can_LaunchManField);

            _eventAggregator.GetEvent<UserCurrentUserChanged>().Subscribe(HandleCurrentUserChanged);
            _eventAggregator.GetEvent<LoginRequiredChanged>().Subscribe(HandleLoginRequiredChanged);
            _eventAggregator.GetEvent<ClusterInstrumentsChanged>().Subscribe(UpdateClusterInstruments);

            _permissionsManager = permissionsManager;

            // Subscriptions are made first, so a list change published from here on also reaches
            // UpdateClusterInstruments.
            UpdateClusterInstruments();

            // The field is set directly rather than through the property, so startup skips the
            // setter's logging, running check, save and publish.
            _clusterModeOn = _clusterRepository.ClusterModeOn;

            // Must follow the field assignment, because AreClusterButtonsEnabled and the warning
            // both read ClusterModeOn.
            UpdateUI();
        }

        public bool IsManFieldButtonVisible
        {
            get
            {
                return _isManFieldButtonVisible;
            }
            set
            {
                SetProperty(ref _isManFieldButtonVisible, value);
            }
        }

        public bool AreClusterButtonsEnabled
        {
            get
            {
                return _areClusterButtonsEnabled;
            }
            set
            {
                SetProperty(ref _areClusterButtonsEnabled, value);
            }
        }

        public bool IsClusterModeToggleEnabled
        {
            get
            {
                return _isClusterModeToggleEnabled;
            }
            set
            {
                SetProperty(ref _isClusterModeToggleEnabled, value);
            }
        }

        public bool ClusterModeOn
        {
            get
            {
                return _clusterModeOn;
            }
            // The order matters: SetProperty must come before UpdateUI, because
            // AreClusterButtonsEnabled reads the new mode, and the repository is updated before
            // subscribers to ClusterModeChanged hear of the change.
            set
            {
                // Log the UI action.
                UILogger.LogValue(UICommand.ClusterManager_OnOff, value);

                // If there is an active instance of SonoLab running, do not change the cluster mode setting. Rather inform the user
                // that they need to quit all instance of SonoLab in order to change the setting.
                if (_clusterManagement.IsSonoLabRunning)
                {
                    string message = value ? "on" : "off";

                    StaticDialogBoxManager.ShowMessage("Cannot toggle Cluster Mode " + message + " while there are active instances of SonoLab running.\n\nQuit all instances of SonoLab in order to change the state of Cluster Mode.",
                                                            "Cannot change Cluster Mode setting", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                
                // Otherwise, update the cluster mode setting.
                SetProperty(ref _clusterModeOn, value);

                UpdateUI();

                _clusterRepository.ClusterModeOn = _clusterModeOn;

                _eventAggregator.GetEvent<ClusterModeChanged>().Publish(_clusterModeOn);
            }
        }

        /// <summary>
        /// Has no backing field; it is computed on each read and refreshed only through the
        /// notification raised in UpdateUI. For example, with the mode off and nobody logged in, it
        /// is true.
        /// </summary>
        public bool ClusterModeOffWarningVisible => !ClusterModeOn && !_currentUserManager.IsLoggedIn;

        private void HandleCurrentUserChanged(User user)
        {
            UpdateUI();
        }

        private void HandleLoginRequiredChanged(bool c)
        {
            UpdateUI();
        }

        /// <summary>
        /// Recomputes all three flags from scratch. For example, a user with admin rights who is
        /// logged in, with the mode off, gets an enabled toggle but disabled cluster buttons.
        /// </summary>
        protected override void UpdateUI()
        {
            IsManFieldButtonVisible = _permissionsManager.CanAccessManField() && _permissionsManager.IsLoggedInOrLoginNotRequired();

            IsClusterModeToggleEnabled = _permissionsManager.CanAccessAdmin() && _permissionsManager.IsLoggedInOrLoginNotRequired();

            AreClusterButtonsEnabled = _permissionsManager.CanAccessAdmin() && _permissionsManager.IsLoggedInOrLoginNotRequired() && ClusterModeOn;

            // ClusterModeOn and the warning have no setter call here, so they are notified
            // explicitly to keep the view current after a user or login change.
            RaisePropertyChanged("ClusterModeOn");
            RaisePropertyChanged("ClusterModeOffWarningVisible");
        }

        /// <summary>
        /// Runs at construction and on every ClusterInstrumentsChanged event. If the repository
        /// returns null, the shown list is left as it was.
        /// </summary>
        private void UpdateClusterInstruments()
        {
            var clusterInstruments = _clusterRepository.ClusterInstruments;

            if (clusterInstruments != null)
            {
                RaisePropertyChanged("ClusterInstruments");

                // The rebuild is passed as a delegate to UIHelpers.InvokeAsync and uses the list
                // captured above. Every item is a new view model, so IsSelected goes back to false
                // on each refresh.
                UIHelpers.InvokeAsync(new Action(() =>
                {
                    ClusterInstruments.Clear();
                    ClusterInstruments.AddRange(clusterInstruments.Select(instrument => new ClusterInstrumentViewModel(instrument)));
                }));
            }
        }

        private void AddInstrument()
        {
            // Log the UI action.
            UILogger.LogCommand(UICommand.ClusterManager_Add);

            // The limit is checked against the repository's list, not the displayed collection.
            // For example, with a maximum of 8, seven instruments opens the dialog and eight shows
            // the message.
            if (_clusterRepository.ClusterInstruments.Count() < InstrumentConfiguration.Cluster_MaxNumberOfInstruments)
            {
                AddInstrumentViewModel vm = new AddInstrumentViewModel(_clusterManagement, _clusterRepository);
                StaticDialogBoxManager.ShowDialog(vm);
            }
            else
            {
                StaticDialogBoxManager.ShowMessage(string.Format("The cluster already contains the maximum allowed number of instruments ({0})", InstrumentConfiguration.Cluster_MaxNumberOfInstruments), "Cannot Add Instrument to Cluster", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        private void Settings()
        {
            // Log the UI action.
            UILogger.LogCommand(UICommand.ClusterManager_Settings);

            // Each dialog gets a new view model built on the same management service and
            // repository as this screen.
            ClusterSettingsViewModel vm = new ClusterSettingsViewModel(_clusterManagement, _clusterRepository);
            StaticDialogBoxManager.ShowDialog(vm);
        }

        private void FindInstruments()
        {
            // Log the UI action.
            UILogger.LogCommand(UICommand.ClusterManager_Find);

            FindInstrumentsViewModel vm = new FindInstrumentsViewModel(_clusterManagement, _clusterRepository);
            StaticDialogBoxManager.ShowDialog(vm);
        }

        private void About()
        {
            // Log the UI action.
            UILogger.LogCommand(UICommand.ClusterManager_About);

            var sb = new System.Text.StringBuilder();
            sb.AppendLine(Standards.Instance.ApplicationVersionFull + InstrumentConfiguration.Version_SpecialInfo + System.Environment.NewLine);
            sb.AppendLine("Copyright © 2022 Taldarix Inc.,");
            sb.AppendLine("All Rights Reserved");

            StaticDialogBoxManager.ShowMessage(sb.ToString(), "About SonoLab 10 Cluster Manager", MessageBoxButton.OK, MessageBoxImage.None, 0);
        }

        private bool LaunchingSonoLab { get => _launchingSonoLab; set { _launchingSonoLab = value; } }

        private void LaunchSonoLab(string instrumentName)
        {
            // If already launching SonoLab, do not allow this operation to be performed again.
            if (LaunchingSonoLab) return;

            LaunchingSonoLab = true;

            // The finally block clears the flag even if RunSonoLab throws, so a failed launch does
            // not leave both launch commands refusing.
            try
            {
                // Log the UI action.
                UILogger.LogValue(UICommand.ClusterManager_LaunchSonoLab, instrumentName);

                RunSonoLab(instrumentName);
            }
            finally
            {
                LaunchingSonoLab = false;
            }
        }

        /// <summary>
        /// Reports the shared busy flag to the command. LaunchManField is gated the same way.
        /// </summary>
        private bool Can_LaunchSonoLab(string instrumentName)
        {
           return !LaunchingSonoLab;
        }

        private void LaunchManField(string instrumentName)
        {
            // If already launching SonoLab, do not allow this operation to be performed again.
            if (LaunchingSonoLab) return;

            LaunchingSonoLab = true;

            try
            {
                // Log the UI action.
                UILogger.LogValue(UICommand.ClusterManager_LaunchManField, instrumentName);

                // The second argument asks the cluster management service for service mode instead
                // of a normal run.
                RunSonoLab(instrumentName, true);
            }
            finally
            {
                LaunchingSonoLab = false;
            }
        }

        private bool Can_LaunchManField(string instrumentName)
        {
            return !LaunchingSonoLab;
        }

        private void RunSonoLab(string instrumentName, bool manfieldMode = false)
        {
            _clusterManagement.RunSonoLab(instrumentName, manfieldMode);
        }
    }
}
