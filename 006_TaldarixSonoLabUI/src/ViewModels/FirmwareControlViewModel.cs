/*
 * Edits two ramp-up start times held by the instrument, one for PIP and one for DF. Editing is
 * allowed only while acoustics are connected, the configured instrument is of the 230 type and the
 * controller firmware meets a minimum version. Each switch of that condition from off to on
 * reloads both values from the instrument. Setters round, validate and re-evaluate the commands,
 * and nothing reaches the instrument until Save. ActivateTab opens the connection-change
 * subscription and DeactivateTab closes it.
 */
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Prism.Commands;
using Prism.Events;
using System;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class FirmwareControlViewModel : ViewModelBase
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        private const string N_A = "N/A";
        /// <summary>
        /// Lowest ControllerFirmwareVersionInt at which the ramp-up settings become editable.
        /// </summary>
        private const int RAMPUP_MIN_FIRMWARE_VERSION = 10827;
        private readonly IInstrument _instrument;
        private readonly IInstrumentStatus _instrumentStatus;

        #region UI Binding

        private bool _acousticConnectionStatus;
        public bool AcousticConnectionStatus
        {
            get { return _acousticConnectionStatus; }
            set
            {
                // A refresh runs only on the false-to-true edge of RampupIsEnabled, so values
                // being edited while already enabled are not overwritten.
                if (SetProperty(ref _acousticConnectionStatus, value))
                {
                    bool wasEnabled = RampupIsEnabled;
                    RampupIsEnabled = value && InstrumentConfiguration.Instrument.Is230Type() &&
                                      _instrument.ControllerFirmwareVersionInt >= RAMPUP_MIN_FIRMWARE_VERSION;
                    if (RampupIsEnabled && !wasEnabled)
                    {
                        DoRefesh();
                    }

                    UpdateUI();
                }
            }
        }
        
        private bool _rampupIsEnabled;
        public bool RampupIsEnabled
        {
            get { return _rampupIsEnabled; }
            set { SetProperty(ref _rampupIsEnabled, value); }
        }

        private float _startRampupTimePIP;
        [Parameter("Engineering.StartRampupTimePIP")]
        public float StartRampupTimePIP
        {
            get { return _startRampupTimePIP; }
            set
            {

                // Rounding comes before the comparison, so setting 1.26 after 1.3 is stored as 1.3
                // and raises no change or validation.
                value = (float)Math.Round(value, 1);
                if (SetProperty(ref _startRampupTimePIP, value))
                {
                    ValidateParameter(value);
                }

                // Runs even when the value is unchanged, so command states are re-checked after
                // every assignment.
                UpdateUI();
            }
        }

        private float _startRampupTimeDF;
        [Parameter("Engineering.StartRampupTimeDF")]
        public float StartRampupTimeDF
        {
            get { return _startRampupTimeDF; }
            set
            {
                value = (float)Math.Round(value, 1);
                if (SetProperty(ref _startRampupTimeDF, value))
                {
                    ValidateParameter(value);
                }

                UpdateUI();
            }
        }

        public DelegateCommand ResetCommand { get; }
        public DelegateCommand RefreshCommand { get; }
        public DelegateCommand SaveCommand { get; }

        #endregion

        public FirmwareControlViewModel(IInstrument instrument, IInstrumentStatus instrumentStatus)
        {
            _instrument = instrument;
            _instrumentStatus = instrumentStatus;

            if (_instrumentStatus.AcousticsConnected)
            {
                RampupIsEnabled = InstrumentConfiguration.Instrument.Is230Type() &&
                                  _instrument.ControllerFirmwareVersionInt >= RAMPUP_MIN_FIRMWARE_VERSION;
                if (RampupIsEnabled)
                {
                    DoRefesh();
                }
            }

            ResetCommand = new DelegateCommand(DoReset, CanRampup);
            RefreshCommand = new DelegateCommand(DoRefesh, CanRampup);
            // Save is also disabled while any validation error is recorded.
            SaveCommand = new DelegateCommand(DoSave, () => CanRampup() && !HasErrors);
        }

        private void DoSave()
        {
            _instrument.StartRampupTimeDF = StartRampupTimeDF;
            _instrument.StartRampupTimePIP = StartRampupTimePIP;
        }

        private void DoRefesh()
        {
            ExceptionHandler.ExecuteLogAndDisplayException(() =>
            {
                // Assigning through the rounding setters means the loaded values are rounded and
                // validated like typed ones; a failure is logged and displayed rather than thrown.
                StartRampupTimePIP = _instrument.StartRampupTimePIP;
                StartRampupTimeDF = _instrument.StartRampupTimeDF;
            }, _logger);
        }

        private void DoReset()
        {
            ExceptionHandler.ExecuteLogAndDisplayException(() =>
            {
                // Only the local values are zeroed; the instrument keeps its settings until Save.
                StartRampupTimePIP = 0;
                StartRampupTimeDF = 0;
            }, _logger);
        }

        private bool CanRampup()
        {
            return RampupIsEnabled;
        }

        private void UpdateUI()
        {
            // The null checks cover setter calls made from the constructor's refresh, before the
            // commands are assigned.
            ResetCommand?.RaiseCanExecuteChanged();
            RefreshCommand?.RaiseCanExecuteChanged();
            SaveCommand?.RaiseCanExecuteChanged();
        }

        private Prism.Events.SubscriptionToken _statusAcousticsConnectedChanged;

        public void ActivateTab()
        {
            // The current state is read first, so the tab is correct without waiting for a change
            // event.
            AcousticConnectionStatus = _instrumentStatus.AcousticsConnected;

            _statusAcousticsConnectedChanged = _eventAggregator
                .GetEvent<StatusAcousticsConnectedChanged>()
                .Subscribe(connection => AcousticConnectionStatus = connection, ThreadOption.UIThread, true);
        }

        public void DeactivateTab()
        {
            _eventAggregator.GetEvent<StatusAcousticsConnectedChanged>()
                .Unsubscribe(_statusAcousticsConnectedChanged);
        }
    }
}
