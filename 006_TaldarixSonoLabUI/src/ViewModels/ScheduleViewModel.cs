/*
 * Connects the schedule tab to the schedule repository. The constructor loads the common-schedule
 * choice and the on/off flags. Each setter then either mirrors a stored value (while
 * _updatingFromDB is set) or writes a user change back to the repository, logs it and recomputes
 * which controls are enabled. Setting UseCommonSchedule reloads the fill interval and the per-day
 * settings, rebuilding ScheduleSettingViewModels. Reloads, accepted edits and method or plate
 * changes all end in ComputeAndPublishValidation, which publishes whether the Schedule tab is
 * valid. Event-aggregator subscriptions route changes made elsewhere (user, status, cluster
 * manager, method deletion) back through these same paths.
 */
using Taldarix.Common;
using Taldarix.Common.Database;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.Cluster;
using Taldarix.SonoLab.Scheduler;
using static MethodEditorGUI.Events;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Taldarix.SonoLab.UI.ViewModels
{
    /// <summary>
    /// View model for the schedule tab, holding the global on/off switches, the fill interval and
    /// one row view model per schedule setting.
    /// </summary>
    public class ScheduleViewModel : ViewModelBase     
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        private IScheduleRepository _scheduleRepository;
        private IMethodRepository _methodRepository;
        private IPermissionsManager _permissionsManager;
        private IMethodAndPlateInfoCache _methodAndPlateInfoCache;       
        private IClusterManagement _clusterManagment;
        private IInstrumentStatus _instrumentStatus;
        private Schedule _schedule;

        /// <summary>
        /// Bounds of the periodic fill interval in minutes, used to clamp every value given to
        /// PeriodicFillInterval.
        /// </summary>
        private const int PERIODIC_FILL_INTERVAL_MAX = 360;
        private const int PERIODIC_FILL_INTERVAL_MIN = 5;
       
        /// <summary>
        /// True only on a cluster instrument running SonoLab; this gates the common-schedule option
        /// and the cluster schedule subscription.
        /// </summary>
        private bool _sonoLabRunningInClusterMode = false;
        private ApplicationType _applicationType;
        private bool _canUseCommonSchedule;
        private bool _useCommonSchedule;
        private bool _periodicFillIsOnEnabled;
        private bool _periodicFillIsOn;
        private int _periodicFillInterval;
        private bool _scheduleIsOnEnabled;
        private bool _scheduleIsOn;
        private bool _canEditScheduleSettings;
        private bool _editScheduleEnabled;
        private bool _canEditFillSettings;

        /// <summary>
        /// While true, property setters only store the incoming value and skip the repository
        /// write, logging and cluster notification.
        /// </summary>
        private bool _updatingFromDB = false;
        /// <summary>
        /// While true, HandlePeriodicFillIsEnabledChanged does nothing, so a fill-state change made
        /// by this view model does not trigger a reload of itself.
        /// </summary>
        private bool _ignorePeriodicFillIsEnabledChanged = false;
        
        public bool ShowUseCommonScheduleSettings
        {
            get
            {
                return _sonoLabRunningInClusterMode;
            }
        }

        public bool CanUseCommonSchedule
        {
            get => _canUseCommonSchedule;          
            set => SetProperty(ref _canUseCommonSchedule, value); 
        }
        
        public bool UseCommonSchedule
        {
            get => _useCommonSchedule;
            set
            {
                // A value being loaded from the repository is stored as is; a user change is
                // written only if it differs from what the repository holds.
                if (_updatingFromDB)
                {
                    SetProperty(ref _useCommonSchedule, value);
                }
                else if (_scheduleRepository.UseCommonSchedule != value)
                {
                    UILogger.LogValue(UICommand.UseCommonSchedule, value);
                    _scheduleRepository.UseCommonSchedule = value;
                    SetProperty(ref _useCommonSchedule, value);
                }

                // Runs even when the value is unchanged, because the constructor relies on this
                // setter to build ScheduleSettingViewModels for the first time.
                UpdateScheduleSettingsFromDB();
                EnableControls();
            }
        }

        public bool ShowPeriodicFillIsOn
        {
            get
            {
                return _applicationType.IsSonoLab();
            }
        }

        public bool PeriodicFillIsOnEnabled
        {
            get => _periodicFillIsOnEnabled;
            set => SetProperty(ref _periodicFillIsOnEnabled, value);
        }

        public bool PeriodicFillIsOn
        {
            get => _periodicFillIsOn;
            set
            {
                if (_periodicFillIsOn != value)
                {
                    // Set before the repository write so that any PeriodicFillIsEnabledChanged
                    // event raised while writing is ignored; it is cleared again after
                    // EnableControls below.
                    _ignorePeriodicFillIsEnabledChanged = true;

                    if (_updatingFromDB)
                    {
                        SetProperty(ref _periodicFillIsOn, value);
                    }
                    else if (_scheduleRepository.PeriodicFillIsEnabled != value)
                    {
                        UILogger.LogValue(UICommand.PeriodicFillOn, value);
                        _scheduleRepository.PeriodicFillIsEnabled = value;
                        SetProperty(ref _periodicFillIsOn, value);
                    }                    
                }

                EnableControls();
                _ignorePeriodicFillIsEnabledChanged = false;
            }
        }
      
        public int PeriodicFillInterval
        {
            get => _periodicFillInterval;
            set
            {
                // Clamps into 5..360 minutes: for example, 2 becomes 5, 400 becomes 360 and 30
                // stays 30.
                value = Math.Min(PERIODIC_FILL_INTERVAL_MAX, Math.Max(PERIODIC_FILL_INTERVAL_MIN, value));
                                
                if (_periodicFillInterval != value)
                {
                    if (_updatingFromDB)
                    {
                        SetProperty(ref _periodicFillInterval, value);
                    }
                    else
                    {
                        UILogger.LogValue(UICommand.PeriodicFillInterval, value);
                        // Stored as a whole-minute TimeSpan; UpdateScheduleSettingsFromDB reads it
                        // back through TotalMinutes.
                        _scheduleRepository.PeriodicFillInterval = new TimeSpan(hours: 0, minutes: value, seconds: 0);
                        SetProperty(ref _periodicFillInterval, value);

                        // The cluster manager pushes the new interval to the cluster on a
                        // background task, so the setter does not wait for it.
                        if (_applicationType.IsClusterManager())
                        {
                            Task.Run(() => _clusterManagment.NotifyClusterScheduleChange());
                        }
                    }
                }
            }
        }

        public bool ShowScheduleIsOn
        {
            get
            {
                return _applicationType.IsSonoLab();
            }
        }

        public bool ScheduleIsOnEnabled
        {
            get => _scheduleIsOnEnabled;
            set => SetProperty(ref _scheduleIsOnEnabled, value);
        }

        public bool ScheduleIsOn
        {
            get => _scheduleIsOn;
            set
            {                
                if (_scheduleIsOn != value)
                {
                    if (_updatingFromDB)
                    {
                        SetProperty(ref _scheduleIsOn, value);
                    }
                    else if (_scheduleRepository.ScheduleIsEnabled != value)
                    {
                        UILogger.LogValue(UICommand.ScheduleOn, value);                        
                        _scheduleRepository.ScheduleIsEnabled = value;
                        SetProperty(ref _scheduleIsOn, value);
                    }
                }

                // Runs even when the value is unchanged: it recomputes the enabled controls and
                // clears every row selection.
                UpdateEditScheduleEnabled();                
            }
        }

        public bool CanEditScheduleSettings
        {
            get => _canEditScheduleSettings;
            set
            {
                // Combines the new permission with the current ScheduleIsOn, so ScheduleIsOn must
                // already hold its final value when this is set.
                EditScheduleEnabled = ScheduleIsOn && value;
                SetProperty(ref _canEditScheduleSettings, value);
            }
        }

        public bool EditScheduleEnabled
        {
            get => _editScheduleEnabled;
            set => SetProperty(ref _editScheduleEnabled, value);
        }

        public bool CanEditFillSettings
        {
            get => _canEditFillSettings;
            set => SetProperty(ref _canEditFillSettings, value);
        }

        /// <summary>
        /// Can-execute for EditCommand: editing must be allowed and at least one row must be
        /// selected.
        /// </summary>
        public bool EditSelectedScheduleAllowed()
        {
            return EditScheduleAllowed() && ScheduleSettingViewModels.Any(ssvm => ssvm.IsSelected);
        }

        public bool EditScheduleAllowed()
        {            
            // False only when SonoLab runs in cluster mode with the common schedule and this
            // application is not the cluster manager.
            bool commonScheduleIsAllowed = !_sonoLabRunningInClusterMode || !UseCommonSchedule || _applicationType.IsClusterManager();
            return CanEditScheduleSettings && EditScheduleEnabled && commonScheduleIsAllowed;
        }

        public List<ScheduleSettingViewModel> ScheduleSettingViewModels { get; private set; }

        public DelegateCommand EditCommand { get; private set; }
        public DelegateCommand SelectAllCommand { get; private set; }
        public DelegateCommand SelectWeekdaysCommand { get; private set; }
        public DelegateCommand UnselectAllCommand { get; private set; }

        public ScheduleViewModel(IScheduleRepository scheduleRepository, IMethodRepository methodRepository, IPermissionsManager permissionsManager, IMethodAndPlateInfoCache methodAndPlateInfoCache,
            IClusterManagement clusterManagment, IInstrumentStatus instrumentStatus)
        {
            _scheduleRepository = scheduleRepository;
            _methodRepository = methodRepository;
            _permissionsManager = permissionsManager;            
            _methodAndPlateInfoCache = methodAndPlateInfoCache;
            _clusterManagment = clusterManagment;
            _instrumentStatus = instrumentStatus;

            _applicationType = InstrumentConfiguration.ApplicationType;
            // Cluster mode needs both a cluster instrument configuration and a SonoLab application
            // type.
            _sonoLabRunningInClusterMode = InstrumentConfiguration.IsClusterInstrument && _applicationType.IsSonoLab();

            _eventAggregator.GetEvent<UserCurrentUserChanged>().Subscribe(HandleCurrentUserChanged);
            _eventAggregator.GetEvent<PeriodicFillIsEnabledChanged>().Subscribe(HandlePeriodicFillIsEnabledChanged);
            _eventAggregator.GetEvent<ScheduleIsEnabledChanged>().Subscribe(HandleScheduleIsEnabledChanged);            
            _eventAggregator.GetEvent<UIEvents.ViewModelsCreated>().Subscribe(HandleViewModelsCreated);
            _eventAggregator.GetEvent<DeletingMethod>().Subscribe(HandleMethodDeleting);
            _eventAggregator.GetEvent<UIEvents.MethodAndPlateListRefreshed>().Subscribe(HandleMethodAndPlateListRefreshed);
            // File-change notifications for methods and plate definitions are handled only by the
            // cluster manager.
            if (_applicationType.IsClusterManager())
            {
                _eventAggregator.GetEvent<MethodOrPlateDefFilesChanged>().Subscribe(HandleMethodOrPlateDefFilesChanged);
            }
            _eventAggregator.GetEvent<StatusWaterAdjustmentFailed>().Subscribe(HandleWaterAdjustmentFailed);

            #region Cluster instrument

            _eventAggregator.GetEvent<CheckUseClusterSettings>().Subscribe(HandleCheckUseClusterSchedule);

            // Only instruments in cluster mode react to schedule changes announced by the cluster
            // manager.
            if (_sonoLabRunningInClusterMode)
            {
                _eventAggregator.GetEvent<ClusterInstrumentScheduleChanged>().Subscribe(HandleClusterInstrumentScheduleChanged);
            }

            #endregion Cluster instrument

            // Edit needs a selected row, while the three selection commands only need editing to
            // be allowed.
            EditCommand = new DelegateCommand(Edit, EditSelectedScheduleAllowed);
            SelectAllCommand = new DelegateCommand(SelectAll, EditScheduleAllowed);
            SelectWeekdaysCommand = new DelegateCommand(SelectWeekdays, EditScheduleAllowed);
            UnselectAllCommand = new DelegateCommand(UnselectAll, EditScheduleAllowed);

            #region Update UI from DB

            // The common-schedule flag is loaded first because its setter builds
            // ScheduleSettingViewModels, which later steps and the commands enumerate.
            UpdateUsingCommonSchedueFromDB();
            UpdateEnabledSettingsFromDB();

            EnableControls();

            #endregion Update UI from DB
        }

        /// <summary>
        /// Loads the common-schedule choice without writing it back to the repository.
        /// </summary>
        private void UpdateUsingCommonSchedueFromDB()
        {
            _updatingFromDB = true;

            // Non-cluster instruments and the cluster manager always use the common schedule; only
            // a SonoLab cluster member takes the stored flag.
            bool forceCommon = !_sonoLabRunningInClusterMode || _applicationType.IsClusterManager();
            UseCommonSchedule = forceCommon || _scheduleRepository.UseCommonSchedule;

            _updatingFromDB = false;
        }

        /// <summary>
        /// Loads the periodic-fill and schedule switches without writing them back or reacting to
        /// the resulting fill event.
        /// </summary>
        private void UpdateEnabledSettingsFromDB()
        {
            _updatingFromDB = true;
            _ignorePeriodicFillIsEnabledChanged = true;

            // Periodic fill appears on only if it is stored as enabled and the instrument supports
            // water auto-fill.
            PeriodicFillIsOn = _scheduleRepository.PeriodicFillIsEnabled && InstrumentConfiguration.Water_AutoFillIsSupported;
            _ignorePeriodicFillIsEnabledChanged = false;            

            // The cluster manager always shows the schedule as on, whatever is stored.
            ScheduleIsOn = _applicationType.IsClusterManager() || _scheduleRepository.ScheduleIsEnabled;

            _updatingFromDB = false;
        }

        private void UpdateScheduleSettingsFromDB()
        {
            _updatingFromDB = true;
           
            // Fractional minutes are dropped by the int cast, so 90.5 minutes loads as 90, and the
            // setter then clamps the result into range.
            PeriodicFillInterval = (int)_scheduleRepository.PeriodicFillInterval.TotalMinutes;

            _updatingFromDB = false;

            _schedule = _scheduleRepository.Schedule;
            // Builds new row view models from the current schedule, so any previous row selection
            // is lost.
            ScheduleSettingViewModels = _schedule.Settings.Select(s => new ScheduleSettingViewModel(s , _methodRepository)).ToList();            
            
            ComputeAndPublishValidation();
        }

        /// <summary>
        /// Derives every enabled flag from the current user's schedule permission, the on/off
        /// switches and the cluster role, then refreshes the bindings.
        /// </summary>
        private void EnableControls()
        {
            bool canEditSchedule = _permissionsManager.CanEditSchedule();

            #region Schedule Settings           

            CanUseCommonSchedule = canEditSchedule;

            ScheduleIsOnEnabled = canEditSchedule;

            PeriodicFillIsOnEnabled = canEditSchedule && InstrumentConfiguration.Water_AutoFillIsSupported;

            bool commonScheduleIsAllowed = !_sonoLabRunningInClusterMode || !UseCommonSchedule || _applicationType.IsClusterManager();            
            CanEditScheduleSettings = canEditSchedule && ScheduleIsOn && commonScheduleIsAllowed;
            // The cluster manager may edit fill settings whenever permitted, even with periodic
            // fill off; others need fill on and the common-schedule check to pass.
            CanEditFillSettings = canEditSchedule && ((PeriodicFillIsOn && commonScheduleIsAllowed) || _applicationType.IsClusterManager());
          
            #endregion Schedule Settings

            UpdateUI();
        }        

        /// <summary>
        /// Raises change notifications for the derived flags and the row list, then re-evaluates
        /// the selection commands.
        /// </summary>
        protected override void UpdateUI()
        {            
            RaisePropertyChanged("CanUseCommonSchedule");
            RaisePropertyChanged("ScheduleIsOnEnabled");
            RaisePropertyChanged("PeriodicFillIsOnEnabled");
            RaisePropertyChanged("CanEditScheduleSettings");
            RaisePropertyChanged("CanEditFillSettings");
            RaisePropertyChanged("ScheduleSettingViewModels");

            RaiseSelectSchedulesCanExecute();
        }
        
        public void Edit()
        {            
            // Offers only methods whose cached info exists and whose instrument type is in the
            // same family as this instrument.
            var methodNames = _methodRepository.GetMethodNames().Where(methodName =>
            {
                var method = _methodAndPlateInfoCache.GetMethodInfo(methodName);
                return method != null && method.InstrumentType.IsInSameFamily(InstrumentConfiguration.Instrument);
            }).ToList();

            var selectedScheduleSettingViewModels = ScheduleSettingViewModels.Where(ssvm => ssvm.IsSelected).ToArray();
            // The dialog receives the ScheduleSetting objects of the selected rows only.
            var scheduleSettingsCopy = selectedScheduleSettingViewModels.Select(ssvm => ssvm.ScheduleSetting).ToList();         
            
            var viewModel = new ScheduleSettingsViewModel(scheduleSettingsCopy, methodNames, _scheduleRepository , _methodRepository);
            // Only a confirmed dialog (true) leads to revalidation and, on the cluster manager, a
            // background cluster notification.
            if (StaticDialogBoxManager.ShowDialog(viewModel) == true)
            {               
                ComputeAndPublishValidation();

                if (_applicationType.IsClusterManager())
                {
                    // notify cluster of schedule change
                    Task.Run(() => _clusterManagment.NotifyClusterScheduleChange());
                }
            }           
        }

        private void SelectAll()
        {
            foreach (var vm in ScheduleSettingViewModels)
            {
                vm.IsSelected = true;
            }            
        }   

        private void SelectWeekdays()
        {            
            foreach (var vm in ScheduleSettingViewModels)
            {                
                // DayOfWeek runs from Sunday (0) to Saturday (6), so the range Monday..Friday
                // selects the five weekdays and deselects the weekend.
                vm.IsSelected = vm.ScheduleSetting.DayOfTheWeek >= DayOfWeek.Monday && vm.ScheduleSetting.DayOfTheWeek <= DayOfWeek.Friday;
            }            
        }

        private void UnselectAll()
        {
            foreach (var vm in ScheduleSettingViewModels)
            {
                vm.IsSelected = false;
            }
        }

        #region Cluster instrument

        /// <summary>
        /// Clears the repository caches off the UI thread, then moves back to the UI thread to
        /// reload, but only if this instrument follows the common schedule.
        /// </summary>
        private void HandleClusterInstrumentScheduleChanged()
        {
            Task.Run(() =>
            {
                _logger.Info("Common schedule was updated from the cluster manager.");
                _scheduleRepository.ResetScheduleCaches();

                UIHelpers.Invoke(() =>
                {
                    if (_sonoLabRunningInClusterMode && UseCommonSchedule)
                    {
                        UpdateScheduleSettingsFromDB();
                        UpdateUI();
                    }
                });
            });
        }

        /// <summary>
        /// Answers a query for the schedule and methods keys: it supplies this instrument's cluster
        /// name when it uses its own schedule, and null otherwise. Other keys, and instruments
        /// outside cluster mode, leave the argument untouched.
        /// </summary>
        private void HandleCheckUseClusterSchedule(CheckUseClusterSettingsArg arg)
        {
            if (_sonoLabRunningInClusterMode)
            {
                switch (arg.DatabaseKey)
                {
                    case DatabaseKey.Schedule:
                    case DatabaseKey.Methods:
                        {
                            if (InstrumentConfiguration.IsClusterInstrument && !UseCommonSchedule)
                            {
                                arg.ClusterInstrumentName = InstrumentConfiguration.ClusterInstrumentName;
                            }
                            else
                            {
                                arg.ClusterInstrumentName = null;
                            }
                            break;
                        }     
                }
            }
        }

        #endregion Cluster instrument

        private void HandleWaterAdjustmentFailed()
        {
            // Fill is switched off only when no method is executing; the setter below writes the
            // change to the repository like a user action.
            if (_instrumentStatus.CurrentMethodState.IsntExecuting())
            {
                _logger.Warn("Turning off Periodic Fill after a water adjustment failure");
                PeriodicFillIsOn = false;
            }
        }

        private void HandleCurrentUserChanged(User c)
        {
            EnableControls();
        }

        private void UpdateEditScheduleEnabled()
        {
            // Recomputes the enabled flags before re-evaluating the commands, then clears all
            // selections.
            EnableControls();            
            RaiseSelectSchedulesCanExecute();           
            UnselectAll();
        }

        private void HandlePeriodicFillIsEnabledChanged(bool isEnabled)
        {
            // Only update model if something changed elsewhere (e.g. status)
            if (!_ignorePeriodicFillIsEnabledChanged)
            {
                // A reload of both switches happens only for changes this view model did not make
                // itself.
                UpdateEnabledSettingsFromDB();
            }
        }

        private void HandleScheduleIsEnabledChanged(bool isEnabled)
        {            
             // Every schedule on/off change, including this view model's own write, reloads both
             // switches from the repository.
             UpdateEnabledSettingsFromDB();
        }

        private void HandleViewModelsCreated()
        {
            ComputeAndPublishValidation();
        }

        private void HandleMethodDeleting(DeletingMethodArg arg)
        {
            // Reports back whether any ready-enabled schedule row uses the method that is about to
            // be deleted.
            arg.UsedInSchedule = IsMethodUsedInSchedule(arg.MethodName);
        }

        private void HandleMethodOrPlateDefFilesChanged(List<FileChangeEventArg> list)
        {
            ComputeAndPublishValidation();
        }

        private void HandleMethodAndPlateListRefreshed()
        {
            ComputeAndPublishValidation();
        }

        /// <summary>
        /// Validates each distinct method used by a ready-enabled row once, then assigns the result
        /// to each such row. Any invalid method, or any row whose ready and off times are invalid,
        /// marks the tab invalid. For example, rows using "Wash" and "wash" share one validation
        /// because names are compared case-insensitively.
        /// </summary>
        private void ComputeAndPublishValidation()
        {           
            IEnumerable<ScheduleSettingViewModel> enabledSettingVMs = ScheduleSettingViewModels.Where(scheduleSettingVM => scheduleSettingVM.ReadyEnabled);
            IEnumerable<string> methodNames = enabledSettingVMs.Select(scheduleSettingVM => scheduleSettingVM.MethodName).
                Distinct(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, MethodValidationResult> methodNameToValidationResult = new Dictionary<string, MethodValidationResult>(StringComparer.OrdinalIgnoreCase);
            bool isTabValid = true;

            foreach (string methodName in methodNames)
            {
                MethodValidationResult result = ComputeValidationResult(methodName);
                methodNameToValidationResult[methodName] = result;

                if (!result.IsValid())
                {
                    isTabValid = false;
                }
            }
           
            foreach (ScheduleSettingViewModel scheduleSettingVM in enabledSettingVMs)
            {
                // The lookup cannot miss, because every ready-enabled row's method name was added
                // under the same case-insensitive comparer.
                scheduleSettingVM.ValidationResult = methodNameToValidationResult[scheduleSettingVM.MethodName];
                if (scheduleSettingVM.ReadyAndOffTimesAreInvalid)
                {
                    isTabValid = false;
                }
            }

            // All rows raise their notifications, including rows that are not ready-enabled and so
            // received no new result.
            foreach (ScheduleSettingViewModel scheduleSettingVM in ScheduleSettingViewModels)
            {
                scheduleSettingVM.RaisePropertyChangedEvents();
            }

            UIEvents.SonoLabTabValidChangedArg arg = new UIEvents.SonoLabTabValidChangedArg()
            {
                Tab = SonoLabTabs.Schedule,
                IsValid = isTabValid
            };
            _eventAggregator.GetEvent<UIEvents.SonoLabTabValidChanged>().Publish(arg);            
        }

        private MethodValidationResult ComputeValidationResult(string methodName)
        {
            // A row with no method name gets NoMethod instead of a repository lookup.
            if (string.IsNullOrEmpty(methodName))
            {
                return MethodValidationResult.NoMethod;
            }

            // The repository's validation result is used; the method object itself is discarded.
            return _methodRepository.GetMethod(methodName, out _, false);
        }

        private bool IsMethodUsedInSchedule(string methodName)
        {
            // Method names match case-insensitively, and only ready-enabled rows count as using
            // the method.
            return ScheduleSettingViewModels.Any(scheduleSetting => scheduleSetting.ReadyEnabled && string.Equals(methodName, scheduleSetting.MethodName, StringComparison.OrdinalIgnoreCase));
        }        

        /// <summary>
        /// The three selection commands share the EditScheduleAllowed predicate, so they are
        /// refreshed together.
        /// </summary>
        private void RaiseSelectSchedulesCanExecute()
        {
            SelectAllCommand.RaiseCanExecuteChanged();
            SelectWeekdaysCommand.RaiseCanExecuteChanged();
            UnselectAllCommand.RaiseCanExecuteChanged();
        }        
    }
}
