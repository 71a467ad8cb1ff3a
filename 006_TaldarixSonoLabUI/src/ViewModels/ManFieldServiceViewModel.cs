/*
 * Backs the field-service tab with the preventive-maintenance visit history and next due date, a
 * reminder switch, a consumable usage-limit switch and a firewall status text. PM data lives in
 * the injected visit repository and is edited through modal dialogs, after which UpdateUI makes
 * the view re-read it. Both switches mirror global InstrumentConfiguration values, and the
 * reminder switch is also saved to the custom config file. The usage-limit flag is kept in step by
 * an event subscription, is reverted on a user change and is re-read in ActivateTab.
 */
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Helpers;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.Service;
using log4net;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using Unity;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class ManFieldServiceViewModel : ViewModelBase
    {
        /// <summary>
        /// Explanatory texts picked by ConsumableUsageLimitsEffects according to the usage-limit
        /// switch.
        /// </summary>
        const string CONSUMABLE_USAGE_ENABLED_EFFECTS = "Consumable usage limits are enforced. Usage counter for consumables will be incremented when method is run. If the usage count for the consumables is exceeded, method will fail.";
        const string CONSUMABLE_USAGE_DISABLED_EFFECTS = "Consumable usage limits are ignored. Usage counters for consumables are unaffected.";

        private readonly static ILogger _logger = LoggerManager.GetLogger();

        private IPMVisitRepository _pmVisitRepository;        
        private bool _isPMReminderOn;

        public ManFieldServiceViewModel(IPMVisitRepository pmPMVisitRepository, IEventAggregator eventAggregator)
        {
            // Set on the field, not the property, so construction neither logs a toggle nor writes
            // the configuration.
            _areConsumableUsageLimitsEnabled = true;

            _pmVisitRepository = pmPMVisitRepository;            
            _isPMReminderOn = InstrumentConfiguration.Service_ShowPMReminders;            
            _eventAggregator = eventAggregator;
            // With a null aggregator no subscriptions are made. The event assigns through the
            // property setter, so each event also logs a toggle and writes the configuration
            // value.
            _eventAggregator?.GetEvent<ConsumableUsageLimitsEnabledChanged>().Subscribe((isEnabled) => AreConsumableUsageLimitsEnabled = isEnabled);
            _eventAggregator?.GetEvent<UserCurrentUserChanged>().Subscribe(HandleCurrentUserChanged);

            OpenPMPerformedCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(OpenPMPerformed, _logger);
            // Enabled only while reminders are on; the IsPMReminderOn setter makes the view
            // re-query this.
            OpenSetNextPMDateCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(OpenSetNextPMDate, ()=> IsPMReminderOn, _logger, false);
            DisplayFirewallStatusCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(DisplayFirewallStatus, _logger);
        }

        bool _areConsumableUsageLimitsEnabled;
        public DelegateCommand OpenPMPerformedCommand { get; private set; }
        public DelegateCommand OpenSetNextPMDateCommand { get; private set; }
        public DelegateCommand DisplayFirewallStatusCommand { get; private set; }

        #region Bindables

        /// <summary>
        /// Short-date text of the stored next visit, or "--" when reminders are off.
        /// </summary>
        public string NextPMVisitDate => (_isPMReminderOn) ? _pmVisitRepository.NextPMVisitDate.ToString("d") : "--";

        /// <summary>
        /// Newest visit first, re-sorted on every read.
        /// </summary>
        public IEnumerable<PMVisit> PMVisits => _pmVisitRepository.Visits.OrderByDescending(pmVisit => pmVisit.Date);

        public bool IsPMReminderOn
        {
            get { return _isPMReminderOn; }
            set
            {
                // These steps run on every assignment, even when the value is unchanged, so the
                // config file is rewritten each time.
                SetProperty(ref _isPMReminderOn, value);
                RaisePropertyChanged(nameof(NextPMVisitDate));
                OpenSetNextPMDateCommand.RaiseCanExecuteChanged();
                UpdatePMReminderConfigSetting();
            }
        }

        private void OpenPMPerformed()
        {
            // The dialog gets the current reminder state; UpdateUI runs after it closes so the
            // date and the list show what it changed in the repository.
            PMPerformedViewModel vm = new PMPerformedViewModel(_pmVisitRepository, IsPMReminderOn);
            StaticDialogBoxManager.ShowDialog(vm);
            UpdateUI();
        }

        void OpenSetNextPMDate()
        {
            SetNextPMDateViewModel vm = new SetNextPMDateViewModel(_pmVisitRepository);
            StaticDialogBoxManager.ShowDialog(vm);
            UpdateUI();
        }

        void DisplayFirewallStatus()
        {
            // Each rule message becomes one line of the displayed status.
            List<NetworkHelpers.FirewallRuleMessage> messages = NetworkHelpers.CheckForFirewallRules(true);
            FirewallStatus = string.Join(Environment.NewLine, messages);
        }

        void UpdatePMReminderConfigSetting()
        {
            ICustomConfigFile customConfigFile = CustomConfigFile.CreateCustomConfigFile(Standards.Instance.SonoLab10ConfigFile);
            // If the file cannot be opened, the in-memory InstrumentConfiguration setting is left
            // unchanged as well.
            if (customConfigFile == null)
            {
                _logger.Error("Unable to open custom configuration file: " + Standards.Instance.SonoLab10ConfigFile);
                return;
            }

            InstrumentConfiguration.Service_ShowPMReminders = IsPMReminderOn;
            // Stored as the bool's text, "True" or "False".
            customConfigFile.UpdateSetting("Service_ShowPMReminders", IsPMReminderOn.ToString());
        }

        string _firewallStatus;
        public string FirewallStatus
        {
            get
            {
                return _firewallStatus;
            }
            set
            {
                SetProperty(ref _firewallStatus, value);
            }
        }

        public bool AreConsumableUsageLimitsEnabled
        {
            get { return _areConsumableUsageLimitsEnabled; }
            set
            {
                UILogger.LogCommand(UICommand.ManField_ToggleConsumableUsageLimits);
                // The global configuration is written before the backing field, then the dependent
                // effects text is refreshed.
                InstrumentConfiguration.Taldarix_ConsumableUsageLimit_Enabled = value;
                SetProperty(ref _areConsumableUsageLimitsEnabled, value);
                RaisePropertyChanged(nameof(ConsumableUsageLimitsEffects));
            }
        }
        public string ConsumableUsageLimitsEffects => (AreConsumableUsageLimitsEnabled) ? CONSUMABLE_USAGE_ENABLED_EFFECTS : CONSUMABLE_USAGE_DISABLED_EFFECTS;

        private void HandleCurrentUserChanged(User user)
        {
            // Resolved on each user change; with no manager returned, nothing is reverted.
            IPermissionsManager permissionsManager = UnityContainerSingleton.Instance.Resolve<IPermissionsManager>();
            if (permissionsManager != null)
            {
                // For a user without ManField access the global flag goes back to its initial
                // value; the bound property is not updated here but picks the value up in
                // ActivateTab.
                if (!permissionsManager.CanAccessManField())
                    InstrumentConfiguration.Taldarix_ConsumableUsageLimit_Enabled = InstrumentConfiguration.Taldarix_ConsumableUsageLimit_Enabled_InitialValue;
            }
        }
        #endregion

        protected override void UpdateUI()
        {
            RaisePropertyChanged(nameof(NextPMVisitDate));
            RaisePropertyChanged(nameof(PMVisits));
            RaisePropertyChanged(nameof(AreConsumableUsageLimitsEnabled));
            RaisePropertyChanged(nameof(ConsumableUsageLimitsEffects));            
        }

        #region IActivateTab Interface Implementation

        public bool ActiveControl { get; set; }

        /// <summary>
        /// Re-reads the global flag through the setter, so each activation also logs a toggle and
        /// writes the value back.
        /// </summary>
        public void ActivateTab()
        {
            AreConsumableUsageLimitsEnabled = InstrumentConfiguration.Taldarix_ConsumableUsageLimit_Enabled;
        }
        #endregion
    }
}
