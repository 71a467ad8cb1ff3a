/*
 * Drives a dialog that holds a run until the water tank has been filled by hand. Water-level,
 * door/cover and light-curtain events from the event aggregator update private flags, and each
 * change re-queries whether Resume may run. Resume publishes StatusWaterManualFillSatisfied with
 * true. Abort publishes it with false, aborts an executing method and publishes
 * StatusWaterManualFillAborted. Both then call RequestClose, and a flag that Abort sets lets it
 * run only once.
 */
using Taldarix.Common;
using System;
using OxyPlot.Series;
using System.Windows;
using Prism.Commands;
using Prism.Events;
using Taldarix.Common.Events;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class ManualFillRequiredViewModel : DialogViewModelBase
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        private const string ABORT_FILL_TEXT = "Abort Fill";
        private const string ABORT_METHOD_TEXT = "Abort Method";
        private const string RESUME_TEXT = "OK";
        private const string RESUME_METHOD_TEXT = "Resume Method";

        private IMethodRunner _methodRunner;
        private IInstrumentStatus _instrumentStatus;

        private bool _enoughWater = false;
        private bool _doorOpen = false;
        private bool _lightCurtainBreached = false;
        private bool _abortRequested = false;

        private double _minLevelRequired = 65; // in mm
        private double _millilitersRequired = 0;
        private double _currentLevel = 0; // in mm

        private string _actionBeforeRunningPrompt = "The water tank needs to be refilled before running.";
        private string _millilitersRequiredPrompt = "(Please add water to run method)";
        private Visibility _waterLevelStatsVisibility = Visibility.Visible;

        /// <summary>
        /// MaxValue marks that no settle wait has started; the level handler replaces it with the
        /// time the level first reached the minimum, and restores it when the level drops below.
        /// </summary>
        private DateTime _startWaitForSettle = DateTime.MaxValue;
        /// <summary>
        /// Set only when a level event arrives after the settle time has elapsed, and required by
        /// Resume.
        /// </summary>
        private bool _waterHasSettled = false;

        public ManualFillRequiredViewModel(double minLevelRequired, double litersRequired, IEventAggregator eventAggregator, IMethodRunner methodRunner, IInstrumentStatus instrumentStatus)
        : base()
        {
            _eventAggregator = eventAggregator;
            _methodRunner = methodRunner;
            _instrumentStatus = instrumentStatus;

            _minLevelRequired = minLevelRequired;
            _millilitersRequired = litersRequired;
            _currentLevel = _instrumentStatus.CurrentWaterLevel;

            MillilitersRequiredPrompt = $"(Please add approximately {_millilitersRequired:G} liters)";

            AbortCommand = new DelegateCommand(Exec_AbortCommand, CanExec_AbortCommand);
            ResumeCommand = new DelegateCommand(Exec_ResumeCommand, CanExec_ResumeCommand);

            _eventAggregator.GetEvent<StatusWaterLevelChanged>().Subscribe(HandleWaterLevelChanged);
            _eventAggregator.GetEvent<StatusDoorOrCoverOpenChanged>().Subscribe(HandleDoorOpenChanged);
            _eventAggregator.GetEvent<StatusLightCurtainCrossedChanged>().Subscribe(HandleLightCurtainBreached);

            // Runs the level logic once with the level read at construction, so the flags and
            // prompts reflect the tank before any event arrives; the cast matches the handler's
            // float parameter.
            HandleWaterLevelChanged((float)_currentLevel);
        }

        public string MinLevelRequired
        {
            // F1 keeps one decimal place, so 65 shows as "65.0 mm".
            get { return $"{_minLevelRequired:F1} mm"; }
        }

        public string CurrentWaterLevel
        {
            get { return $"{_currentLevel:F1} mm"; }
        }

        public string MaxWaterLevel
        {
            get { return $"{InstrumentConfiguration.Water_LevelMax:F1} mm"; }
        }

        public string AbortText
        {
            // The text follows the method state at each read; nothing here raises a change
            // notification for it.
            get { return _instrumentStatus.CurrentMethodState.IsExecuting() ? ABORT_METHOD_TEXT : ABORT_FILL_TEXT; }
        }

        public string ResumeText
        {
            get { return _instrumentStatus.CurrentMethodState.IsExecuting() ? RESUME_METHOD_TEXT : RESUME_TEXT; }
        }

        private void HandleWaterLevelChanged(float newLevel)
        {
            _currentLevel = newLevel;
            // The minimum is inclusive: with a minimum of 65, a level of 65.0 counts as enough and
            // 64.9 does not.
            _enoughWater = _currentLevel >= _minLevelRequired;
            
            UIHelpers.InvokeAsync(() => 
            {
                RaisePropertyChanged(nameof(CurrentWaterLevel));

                if (_enoughWater)
                {
                    // Only the first sufficient reading starts the settle clock; later sufficient
                    // readings keep that start time.
                    if (_startWaitForSettle == DateTime.MaxValue)
                    {
                        _startWaitForSettle = DateTime.Now;
                    }

                    // Settling is judged only when a level event arrives. With a settle time of
                    // 3000 ms, readings at 0, 1000 and 3200 ms after the start keep the wait for
                    // the first two and mark the water settled at the third; if no event comes
                    // after the time elapses, Resume stays disabled.
                    if (DateTime.Now.Subtract(_startWaitForSettle) < TimeSpan.FromMilliseconds(InstrumentConfiguration.Water_ManualFillSettleTime))
                    {
                        ActionBeforeRunningPrompt = "Tank door must be closed before continuing.";
                        MillilitersRequiredPrompt = "(Waiting for water level to settle.)";
                    }
                    else
                    {
                        _waterHasSettled = true;
                        ActionBeforeRunningPrompt = "Tank door must be closed before continuing.";
                        MillilitersRequiredPrompt = "(Tank has sufficient water to run method.)";
                    }
                }
                else
                {
                    // Any reading below the minimum discards settle progress, so the wait restarts
                    // from the next sufficient reading.
                    _waterHasSettled = false;
                    _startWaitForSettle = DateTime.MaxValue;
                    ActionBeforeRunningPrompt = "The water tank needs to be refilled before running.";
                    MillilitersRequiredPrompt = $"(Please add approximately {_millilitersRequired:G} liters)";
                }

                // Resume depends on both flags changed above, so its enabled state is re-queried
                // after every reading.
                ResumeCommand.RaiseCanExecuteChanged();
            });
        }

        private void HandleLightCurtainBreached(bool lightCurtainBreached)
        {
            _lightCurtainBreached = lightCurtainBreached;

            // The flag is written before the re-query is queued, so the CanExecute check sees the
            // new value.
            UIHelpers.InvokeAsync(() => ResumeCommand.RaiseCanExecuteChanged());
        }

        private void HandleDoorOpenChanged(bool doorOpen)
        {
            _doorOpen = doorOpen;

            UIHelpers.InvokeAsync(() => ResumeCommand.RaiseCanExecuteChanged());
        }

        public string ActionBeforeRunningPrompt
        {
            get { return _actionBeforeRunningPrompt; }
            set
            {
                _actionBeforeRunningPrompt = value;
                // The field is written immediately; only the change notification goes through
                // UIHelpers.InvokeAsync.
                UIHelpers.InvokeAsync(() => RaisePropertyChanged(nameof(ActionBeforeRunningPrompt)));
            }
        }

        public string MillilitersRequiredPrompt
        {
            get { return _millilitersRequiredPrompt; }
            set
            {
                _millilitersRequiredPrompt = value;
                UIHelpers.InvokeAsync(() => RaisePropertyChanged(nameof(MillilitersRequiredPrompt)));
            }
        }

        public Visibility WaterLevelStatsVisibility
        {
            get { return _waterLevelStatsVisibility; }
            set
            {
                _waterLevelStatsVisibility = value;
                UIHelpers.InvokeAsync(() => RaisePropertyChanged(nameof(WaterLevelStatsVisibility)));
            }
        }

        public DelegateCommand ResumeCommand { get; private set; }

        public DelegateCommand AbortCommand { get; private set; }

        private void Exec_AbortCommand()
        {
            ExceptionHandler.ExecuteLogAndDisplayException(() =>
            {
                // Repeated invocations return early, so the events and the method abort happen at
                // most once per dialog.
                if (_abortRequested)
                    return;

                _abortRequested = true;
                // Disables Abort, since CanExec_AbortCommand now returns false.
                UIHelpers.InvokeAsync(() => AbortCommand.RaiseCanExecuteChanged());

                // The not-satisfied result goes out before any method abort and before the aborted
                // event.
                _eventAggregator.GetEvent<StatusWaterManualFillSatisfied>().Publish(false);

                // manual fill will not be satisfied, so abort any current execution
                if (_instrumentStatus.CurrentMethodState.IsExecuting())
                {
                    _methodRunner.AbortMethod(true);
                }

                // Publish Event (let others know manual fill was aborted)
                _eventAggregator.GetEvent<StatusWaterManualFillAborted>().Publish();
                RequestClose();

            }, _logger, "SonoLab Error");
        }

        private bool CanExec_AbortCommand()
        {
            return !_abortRequested;
        }

        private void Exec_ResumeCommand()
        {
            ExceptionHandler.ExecuteLogAndDisplayException(() =>
            {
                // Resume only publishes the satisfied result and calls RequestClose; every
                // precondition sits in CanExec_ResumeCommand.
                _eventAggregator.GetEvent<StatusWaterManualFillSatisfied>().Publish(true);
                RequestClose();
            }, _logger, "SonoLab Error");
        }

        private bool CanExec_ResumeCommand()
        {
            // All four must hold: level at or above the minimum, settle wait passed, door or cover
            // closed, and light curtain clear.
            return _enoughWater && _waterHasSettled && !_doorOpen && !_lightCurtainBreached;
        }
    }
}
