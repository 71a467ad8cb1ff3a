using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Taldarix.MotionController;
using Prism.Events;

namespace Taldarix.SonoLab.UI.ViewModels
{
    /// <summary>
    /// Implements the ViewModel for the Limits UI.
    /// </summary>
    public class LimitsViewModel : ViewModelBase
    {
        private const string N_A = "N/A";
        private readonly ILogger _log = LoggerManager.GetLogger();

        private readonly IInstrument _instrument;
        private readonly IInstrumentStatus _instrumentStatus;
        private readonly MotionSystem _motionSystem;
        private List<double> _forwardSoftLimits;
        private List<double> _reverseSoftLimits;
        private bool _changeInitiatedByUI = false;
        private bool _isMethodRunning;
        private string _firstAxisLabel;
        private string _secondAxisLabel;
        private string _thirdAxisLabel;
        private string _fourthAxisLabel;
        private bool _softLimitsOn = true;
        private List<bool> _fLimitSwitches;
        private List<bool> _rLimitSwitches;
        private List<bool> _fLimitSwitchesActive;
        private List<bool> _rLimitSwitchesActive;
        private List<string> _fSoftLimits;
        private List<string> _rSoftLimits;
        private List<bool> _fSoftLimitsActive;
        private List<bool> _rSoftLimitsActive;

        private SubscriptionToken _statusLimitStateChanged;
        private SubscriptionToken _softLimitStateChanged;

        public LimitsViewModel(IInstrument instrument, IInstrumentStatus instrumentStatus)
        {
            _instrument = instrument;
            _instrumentStatus = instrumentStatus;
            _isMethodRunning = false;

            FirstAxisLabel = InstrumentConfiguration.Motion_FirstAxisName;
            SecondAxisLabel = InstrumentConfiguration.Motion_SecondAxisName;
            ThirdAxisLabel = InstrumentConfiguration.Motion_ThirdAxisName;
            FourthAxisLabel = InstrumentConfiguration.Motion_FourthAxisName;
            _motionSystem = InstrumentConfiguration.Motion_System;

            _eventAggregator.GetEvent<MethodStateChanged>().Subscribe(HandleMethodStateChange);

            _changeInitiatedByUI = true;

            HandleLimitStateChanged(_instrumentStatus.LimitStates);
        }

        /// <summary>
        /// Handles when the MethodState changes.
        /// </summary>
        /// <param name="state">The new method state</param>
        private void HandleMethodStateChange(MethodState state)
        {
            UIHelpers.InvokeAsync(() =>
            {
                IsMethodRunning = state.IsExecuting();
            });
        }

        public bool IsMethodRunning
        {
            get
            {
                return _isMethodRunning;
            }

            set
            {
                SetProperty(ref _isMethodRunning, value);
            }
        }

        /// <summary>
        /// Gets/sets a value indicating whether the soft limits are on or off
        /// </summary>
        public bool SoftLimitsOn
        {
            get
            {
                return _softLimitsOn;
            }

            set
            {
                if (_changeInitiatedByUI)
                {
                    UILogger.LogValue(UICommand.ManField_SoftLimitsOn, value);
                }

                SetProperty(ref _softLimitsOn, value);
                _instrument.SoftLimitsOn = _softLimitsOn;
                UpdateSoftLimits();
            }
        }

        public string FirstAxisLabel
        {
            get
            {
                return _firstAxisLabel;
            }

            set
            {
                SetProperty(ref _firstAxisLabel, value);
            }
        }

        public string SecondAxisLabel
        {
            get
            {
                return _secondAxisLabel;
            }

            set
            {
                SetProperty(ref _secondAxisLabel, value);
            }
        }

        public string ThirdAxisLabel
        {
            get
            {
                return _thirdAxisLabel;
            }

            set
            {
                SetProperty(ref _thirdAxisLabel, value);
            }
        }

        public string FourthAxisLabel
        {
            get
            {
                return _fourthAxisLabel;
            }

            set
            {
                SetProperty(ref _fourthAxisLabel, value);
            }
        }

        public List<bool> FLimitSwitches
        {
            get => _fLimitSwitches;
            set => SetProperty(ref _fLimitSwitches, value);
        }

        public List<bool> RLimitSwitches
        {
            get => _rLimitSwitches;
            set => SetProperty(ref _rLimitSwitches, value);
        }

        public List<bool> FLimitSwitchesActive
        {
            get => _fLimitSwitchesActive;
            set => SetProperty(ref _fLimitSwitchesActive, value);
        }

        public List<bool> RLimitSwitchesActive
        {
            get => _rLimitSwitchesActive;
            set => SetProperty(ref _rLimitSwitchesActive, value);
        }

        public List<string> FSoftLimits
        {
            get => _fSoftLimits;
            set => SetProperty(ref _fSoftLimits, value);
        }

        public List<string> RSoftLimits
        {
            get => _rSoftLimits;
            set => SetProperty(ref _rSoftLimits, value);
        }

        public List<bool> FSoftLimitsActive
        {
            get
            {
                return _fSoftLimitsActive;
            }

            set
            {
                SetProperty(ref _fSoftLimitsActive, value);
            }
        }

        public List<bool> RSoftLimitsActive
        {
            get
            {
                return _rSoftLimitsActive;
            }

            set
            {
                SetProperty(ref _rSoftLimitsActive, value);
            }
        }

        public Visibility ThirdAxisVisibility
        {
            get
            {
                return _motionSystem.ThirdAxisSupported() ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility FourthAxisVisibility
        {
            get
            {
                return _motionSystem.FourthAxisSupported() ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Handles the state for when this control is activated
        /// </summary>
        public void Activate()
        {
            try
            {
                _changeInitiatedByUI = false;
                SoftLimitsOn = _instrument.SoftLimitsOn;
                HandleLimitStateChanged(_instrumentStatus.LimitStates);

                if (_statusLimitStateChanged == null)
                {
                    _statusLimitStateChanged = _eventAggregator.GetEvent<StatusMotionLimitStateChanged>().Subscribe(HandleLimitStateChanged);
                }

                if (_softLimitStateChanged == null)
                {
                    _softLimitStateChanged = _eventAggregator.GetEvent<StatusMotionSoftLimitStateChanged>().Subscribe(HandleSoftLimitStateChanged);
                }
            }
            finally
            {
                _changeInitiatedByUI = true;
            }
        }

        /// <summary>
        /// Handles the state for when this control is deactivated.
        /// </summary>
        public void Deactivate()
        {
            _eventAggregator.GetEvent<StatusMotionLimitStateChanged>().Unsubscribe(_statusLimitStateChanged);
            _statusLimitStateChanged = null;
            _eventAggregator.GetEvent<StatusMotionSoftLimitStateChanged>().Unsubscribe(_softLimitStateChanged);
            _softLimitStateChanged = null;
        }

        private void HandleLimitStateChanged(List<LimitState> limitStates)
        {
            UIHelpers.InvokeAsync(() =>
            {
                FLimitSwitches = limitStates.Select(x => x.HasFlag(LimitState.FLimitSwitchOn)).ToList();
                RLimitSwitches = limitStates.Select(x => x.HasFlag(LimitState.RLimitSwitchOn)).ToList();

                FLimitSwitchesActive = limitStates.Select(x => x.HasFlag(LimitState.FLimitSwitchOn)).ToList();
                RLimitSwitchesActive = limitStates.Select(x => x.HasFlag(LimitState.RLimitSwitchOn)).ToList();

                FSoftLimitsActive = limitStates.Select(x => x.HasFlag(LimitState.FSoftLimitActive)).ToList();
                RSoftLimitsActive = limitStates.Select(x => x.HasFlag(LimitState.RSoftLimitActive)).ToList();
            });
        }

        private void HandleSoftLimitStateChanged()
        {
            UIHelpers.InvokeAsync(() =>
            {
                UpdateSoftLimits();
            });
        }

        private void UpdateSoftLimits()
        {
            _forwardSoftLimits = _instrument.ForwardSoftLimits;
            _reverseSoftLimits = _instrument.ReverseSoftLimits;

            FSoftLimits = MotionConversion.ConvertToMillimeters(_forwardSoftLimits, ConversionType.Absolute).Select(x => x >= int.MaxValue ? "INACTIVE" : $"{x:F2}").ToList();
            RSoftLimits = MotionConversion.ConvertToMillimeters(_reverseSoftLimits, ConversionType.Absolute).Select(x => x <= int.MinValue ? "INACTIVE" : $"{x:F2}").ToList();
        }
    }
}
