/*
 * Backs a method options dialog, exposing the temperature and degas overrides, the
 * move-to-load-at-method-end flag, consumable-based method selection and a position restrictions
 * text field. Getters read live values from the instrument status, and setters write back to it.
 * Each setter then calls UpdateUI, which recomputes whether consumable selection may change and
 * raises change notifications for the bound properties. The constructor subscribes to status,
 * login, method-state, user and method events so the dialog refreshes when they fire. The
 * _changeInitiatedByUI flag separates user edits from assignments made by code, and the last
 * validation of the position restrictions text decides whether the dialog may close.
 */
using System;
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.APIClient.Interfaces;
using Taldarix.SonoLab.APIServer;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class MethodOptionsViewModel : MethodDialogViewModelBase
    {
        private readonly ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// True by default. It is cleared around assignments made by code, such as the database
        /// load and user changes, so that setters skip UI logging and, for MoveToLoadAtMethodEnd,
        /// skip writing the value back to the settings repository.
        /// </summary>
        private bool _changeInitiatedByUI = true;

        private IInstrumentStatus _instrumentStatus;
        private IPermissionsManager _permissionsManager;
        private ICurrentUserManager _currentUserManager;
        private ICurrentMethodManager _currentMethodManager;
        private ISonoLabSettingsRepository _sonoLabSettingsRepository;

        public MethodOptionsViewModel(IInstrumentStatus instrumentStatus, IPermissionsManager permissionsManager,
            ICurrentUserManager currentUserManager, ICurrentMethodManager currentMethodManager, ISonoLabSettingsRepository sonoLabSettingsRepository)
        {
            _instrumentStatus = instrumentStatus;
            _permissionsManager = permissionsManager;
            _currentUserManager = currentUserManager;
            _currentMethodManager = currentMethodManager;
            _sonoLabSettingsRepository = sonoLabSettingsRepository;

            // The persisted value is pushed into the instrument status before any subscription
            // exists; because the flag is cleared, it is not logged or written back.
            UpdateMoveToLoadAtMethodEndFromDB();

            // These four events carry different payload types; the generic handler ignores the
            // payload, so one method serves all of them.
            _eventAggregator.GetEvent<StatusWaterOverrideTempChanged>().Subscribe(HandleWithUpdateUI);
            _eventAggregator.GetEvent<StatusWaterOverrideDegasChanged>().Subscribe(HandleWithUpdateUI);
            _eventAggregator.GetEvent<LoginRequiredChanged>().Subscribe(HandleWithUpdateUI);
            _eventAggregator.GetEvent<MethodStateChanged>().Subscribe(HandleWithUpdateUI);
            _eventAggregator.GetEvent<UserCurrentUserChanged>().Subscribe(HandleCurrentUserChanged);
            _eventAggregator.GetEvent<MethodCurrentMethodChanged>().Subscribe(HandleCurrentMethodChanged);
        }

        private void UpdateMoveToLoadAtMethodEndFromDB()
        {
            // The flag is cleared so the setter treats this as a load rather than a user edit, and
            // it is restored straight afterwards.
            _changeInitiatedByUI = false;
            MoveToLoadAtMethodEnd = _sonoLabSettingsRepository.MoveToLoadAtMethodEnd;
            _changeInitiatedByUI = true;
        }

        /// <summary>
        /// The options are enabled only when login is satisfied and the user may also run methods.
        /// </summary>
        public bool IsEnabled => _permissionsManager.IsLoggedInOrLoginNotRequired() && _permissionsManager.CanRunMethods();

        public bool OverrideTemp
        {
            // The getter reports false while acoustics are disconnected, whatever override value
            // the status holds; the same rule applies to OverrideDegas.
            get { return _instrumentStatus.AcousticsConnected && _instrumentStatus.OverrideTemp; }
            set
            {
                // The exception helper receives the caption shown below, so a failure to apply the
                // override goes through it rather than out of the binding setter.
                ExceptionHandler.ExecuteLogAndDisplayExceptionAsync(() =>
                {
                    UILogger.LogValue(UICommand.OverrideTemperatureOn, value);
                    _instrumentStatus.OverrideTemp = value;
                    UpdateUI();
                }, _logger, caption: "Exception setting Override Temp");
            }
        }

        public bool ShowOverrideDegas => InstrumentConfiguration.Instrument.SupportsDegas();

        public bool OverrideDegas
        {
            get { return _instrumentStatus.AcousticsConnected && _instrumentStatus.OverrideDegas; }
            set
            {
                ExceptionHandler.ExecuteLogAndDisplayExceptionAsync(() =>
                {
                    UILogger.LogValue(UICommand.OverrideDegasOn, value);
                    _instrumentStatus.OverrideDegas = value;
                    UpdateUI();
                }, _logger, caption: "Exception setting Override Degas");
            }
        }

        /// <summary>
        /// The move option is hidden only when no motion system is configured.
        /// </summary>
        public bool ShowMove => InstrumentConfiguration.Motion_System != Taldarix.Common.Interfaces.MotionSystem.None;

        public bool MoveToLoadAtMethodEnd
        {
            get
            {
                return _instrumentStatus.MoveToLoadAtMethodEnd;
            }
            set
            {
                ExceptionHandler.ExecuteLogAndDisplayException(() =>
                {
                    // Only user edits are logged and persisted. A value loaded from the repository
                    // is applied to the instrument status without being written back to the
                    // repository it came from.
                    if (_changeInitiatedByUI)
                    {
                        UILogger.LogValue(UICommand.MoveToLoadAtMethodEndOn, value);
                        _sonoLabSettingsRepository.MoveToLoadAtMethodEnd = value;
                    }
                    UpdateUI();
                    _instrumentStatus.MoveToLoadAtMethodEnd = value;
                }, _logger, logMessage: "Exception setting Move To Load At Method End ");
            }
        }

        public bool DisplayConsumableBasedMethodSelection => InstrumentConfiguration.Method_ConsumableBasedMethodSelectionSupported;

        public bool ConsumableBasedMethodSelection
        {
            get { return _instrumentStatus.ConsumableBasedMethodSelection; }
            set
            {
                // The flag is copied into a local before the lambda captures it. If the helper
                // runs the work later, the lambda still sees the value from call time, not one
                // already reset by the finally in HandleCurrentUserChanged.
                var changeInitiatedByUI = _changeInitiatedByUI;
                ExceptionHandler.ExecuteLogAndDisplayExceptionAsync(() =>
                {
                    if (changeInitiatedByUI)
                    {
                        UILogger.LogValue(UICommand.ConsumableBasedMethodSelectionOn, value);
                    }
                    _instrumentStatus.ConsumableBasedMethodSelection = value;
                    UpdateUI();
                }, _logger, caption: "Exception setting ConsumableBasedMethodSelection");
            }
        }

        /// <summary>
        /// Recomputed on every UpdateUI by UpdateCanChangeConsumableBasedMethodSelection.
        /// </summary>
        private bool _canChangeConsumableBasedMethodSelection;
        public bool CanChangeConsumableBasedMethodSelection
        {
            get => _canChangeConsumableBasedMethodSelection;
            set => SetProperty(ref _canChangeConsumableBasedMethodSelection, value);
        }

        public bool CanControlInstrument => _instrumentStatus.CurrentMethodState.IsntExecuting() && _permissionsManager.CanControlInstrument();

        public bool HasMultipleColumns => InstrumentConfiguration.HasMultipleColumns;

        /// <summary>
        /// Starts true so an untouched, empty field never blocks closing.
        /// </summary>
        private bool ValidPositionRestrictions { get; set; } = true;
        private string _positionRestrictions;
        /// <summary>
        /// Blank or whitespace text is valid and clears the warning. Any other text is parsed
        /// against the current method with the parsed positions discarded; a non-Ok status becomes
        /// the warning through ToDescription, and the result is Failure. The warning therefore
        /// always reflects the latest validation.
        /// </summary>
        private ParameterValidationResult ValidatePositionRestrictionsText(string positionRestrictions)
        {
            if (string.IsNullOrWhiteSpace(positionRestrictions))
            {
                PositionRestrictionsWarning = "";
                return ParameterValidationResult.Success;
            }

            IMethod method = _currentMethodManager.CurrentMethod;
            StatusCode positionsStatus = MethodPositionsParser.TryParseMethodPositions(positionRestrictions,
                method, out _);

            if (positionsStatus == StatusCode.Ok)
            {
                PositionRestrictionsWarning = "";
                return ParameterValidationResult.Success;
            }
            PositionRestrictionsWarning = positionsStatus.ToDescription();
            return ParameterValidationResult.Failure;
        }

        public override ParameterValidationResult ComputeParameterValidation(string tagName, object value)
        {
            switch (tagName)
            {
                // This tag must match the Parameter attribute on PositionRestrictions.
                // Convert.ToString turns a null value into an empty string, which passes as blank.
                case "MethodOptionsView.PositionRestrictions":
                    return ValidatePositionRestrictionsText(Convert.ToString(value));
                default:
                    return base.ComputeParameterValidation(tagName, value);
            }
        }

        [Parameter("MethodOptionsView.PositionRestrictions")]
        public string PositionRestrictions
        {
            get => _positionRestrictions;
            set
            {
                // SetProperty returns false when the value is unchanged, so assigning the same
                // text neither revalidates nor republishes.
                if (SetProperty(ref _positionRestrictions, value))
                {
                    // Revalidating before RaiseCanExecuteChanged lets the close command see the
                    // new validity at once.
                    ValidPositionRestrictions = ValidateParameter(value, nameof(PositionRestrictions)) == ParameterValidationResult.Success;
                    CloseCommand.RaiseCanExecuteChanged();
                    // The raw text is published even when it failed validation.
                    _eventAggregator.GetEvent<PositionRestrictionsChanged>().Publish(_positionRestrictions);
                }
            }
        }

        public override void Open()
        {
            // A second Open on an already open dialog is ignored.
            if (!IsOpen)
            {
                base.Open();
            }
        }

        protected override bool CanExec_CloseCommand()
        {
            // Closing is allowed only when the last validation of the restrictions text succeeded.
            return ValidPositionRestrictions;
        }
        protected override void Exec_CloseCommand()
        {
            base.Exec_CloseCommand();
        }

        #region Event Handling

        /// <summary>
        /// Event Handler used for events that cause the UI to change.
        /// </summary>
        /// <typeparam name="T">Event type, used to allow any types in a Subscribe call</typeparam>
        /// <param name="payload">Unused parameter.  Used to allow any types in a Subscribe call</param>
        private void HandleWithUpdateUI<T>(T payload)
        {
            // UpdateUI is queued through UIHelpers.InvokeAsync instead of running inside the event
            // callback.
            UIHelpers.InvokeAsync(() => UpdateUI());
        }

        /// <summary>
        /// The selection is applied from the new user's policy with the flag cleared, so the setter
        /// does not log it as a user action. The finally block restores the flag even if the
        /// assignment throws.
        /// </summary>
        private void HandleCurrentUserChanged(User user)
        {
            ExceptionHandler.ExecuteLogAndDisplayException(() =>
            {
                try
                {
                    _changeInitiatedByUI = false;
                    if (InstrumentConfiguration.Method_ConsumableBasedMethodSelectionSupported
                        && _permissionsManager.IsLoggedInOrLoginNotRequired())
                    {
                        // AlwaysOn gives true, AlwaysOff gives false and Optional takes the
                        // configured default. Any other value leaves the selection as it was.
                        switch (user.ConsumableBasedMethodSelection)
                        {
                            case Taldarix.Common.Interfaces.ConsumableBasedMethodSelection.AlwaysOn:
                                ConsumableBasedMethodSelection = true;
                                break;
                            case Taldarix.Common.Interfaces.ConsumableBasedMethodSelection.AlwaysOff:
                                ConsumableBasedMethodSelection = false;
                                break;
                            case Taldarix.Common.Interfaces.ConsumableBasedMethodSelection.Optional:
                                ConsumableBasedMethodSelection = InstrumentConfiguration.Method_DefaultConsumableBasedMethodSelection;
                                break;
                        }
                    }
                    else
                    {
                        // The selection is forced off when the feature is unsupported or login is
                        // not satisfied.
                        ConsumableBasedMethodSelection = false;
                    }
                    UpdateUI();
                }
                finally
                {
                    _changeInitiatedByUI = true;
                }
            }, _logger, logMessage: "SonoLab Error");
        }

        /// <summary>
        /// Positions are parsed relative to the current method, so text that was valid for the
        /// previous method can fail for the new one and must be checked again.
        /// </summary>
        private void HandleCurrentMethodChanged(IMethod method)
        {
            ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
            {

                ExceptionHandler.ExecuteLogAndDisplayException(() =>
                {
                    // Null means the text was never set, so the current validity is left
                    // unchanged.
                    if (PositionRestrictions != null)
                    {
                        ValidPositionRestrictions = ValidateParameter(PositionRestrictions, nameof(PositionRestrictions)) == ParameterValidationResult.Success;
                    }
                    UpdateUI();

                }, _logger, logMessage: "SonoLab Error");
            }, "MethodOptionsViewModel.HandleCurrentMethodChanged", _logger, 10000);
        }

        /// <summary>
        /// While a method executes, the selection is locked. Otherwise it can be changed only when
        /// the feature is supported, login is satisfied and the current user's policy is Optional;
        /// AlwaysOn and AlwaysOff both lock it. An unlisted policy value keeps the previous result.
        /// </summary>
        private void UpdateCanChangeConsumableBasedMethodSelection()
        {
            if (_instrumentStatus.CurrentMethodState.IsExecuting())
            {
                CanChangeConsumableBasedMethodSelection = false;
                return;
            }

            if (InstrumentConfiguration.Method_ConsumableBasedMethodSelectionSupported
                && _permissionsManager.IsLoggedInOrLoginNotRequired())
            {
                User user = _currentUserManager.CurrentUser;
                switch (user.ConsumableBasedMethodSelection)
                {
                    case Taldarix.Common.Interfaces.ConsumableBasedMethodSelection.AlwaysOn:
                        CanChangeConsumableBasedMethodSelection = false;
                        break;
                    case Taldarix.Common.Interfaces.ConsumableBasedMethodSelection.AlwaysOff:
                        CanChangeConsumableBasedMethodSelection = false;
                        break;
                    case Taldarix.Common.Interfaces.ConsumableBasedMethodSelection.Optional:
                        CanChangeConsumableBasedMethodSelection = true;
                        break;
                }
                return;
            }

            CanChangeConsumableBasedMethodSelection = false;
        }

        protected override void UpdateUI()
        {
            // The flag is recomputed first so the notification raised below carries the new value.
            UpdateCanChangeConsumableBasedMethodSelection();
            RaisePropertyChanged(nameof(OverrideTemp));
            RaisePropertyChanged(nameof(OverrideDegas));
            RaisePropertyChanged(nameof(MoveToLoadAtMethodEnd));
            RaisePropertyChanged(nameof(IsEnabled));
            RaisePropertyChanged(nameof(ConsumableBasedMethodSelection));
            RaisePropertyChanged(nameof(CanChangeConsumableBasedMethodSelection));
            RaisePropertyChanged(nameof(DisplayConsumableBasedMethodSelection));
            // The close command is re-evaluated because validity can change after a method change.
            CloseCommand.RaiseCanExecuteChanged();
        }
        #endregion

        /// <summary>
        /// Plain auto-property, so its change is raised by hand. It is set true here and not reset
        /// by this class.
        /// </summary>
        public bool PositionRestrictionsFocused { get; set; }

        /// <summary>
        /// Opens the dialog only when it is closed, then asks the view to focus the restrictions
        /// field.
        /// </summary>
        public void OpenAndEditPositionRestrictions()
        {
            if (!IsOpen)
            {
                Open();
            }
            PositionRestrictionsFocused = true;
            RaisePropertyChanged(nameof(PositionRestrictionsFocused));
        }

        /// <summary>
        /// Starts empty and is written only by validation, which sets it to empty or to the parse
        /// status description.
        /// </summary>
        private string _positionRestrictionsWarning = "";
        public string PositionRestrictionsWarning
        {
            get => _positionRestrictionsWarning;
            set => SetProperty(ref _positionRestrictionsWarning, value);
        }
    }
}
