/*
 * Backs the jog panel of the motion tab: each jog command moves the stage by the selected step
 * size along one axis (X, Y or Z), in the positive or negative direction, as a relative move run
 * as a Jog activity. Jogging is offered only while motion is connected and homed.
 */
using System.Collections.Generic;
using Prism.Commands;
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class JogControlViewModel : ViewModelBase
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        private IInstrument _instrument;
        private IInstrumentStatus _instrumentStatus;

        public JogControlViewModel(IInstrument instrument, IInstrumentStatus instrumentStatus)
        {
            _instrument = instrument;
            _instrumentStatus = instrumentStatus;

            StepSizeSelectorVM = new StepSizeSelectorViewModel(new List<float> { 0.01f, 0.1f, 0.5f, 1f, 5f, 10f }, defaultIndex: 3);
            JogCommand = new DelegateCommand<string>(Jog, _ => CanJog());
            _eventAggregator.GetEvent<StatusHomedChanged>().Subscribe(_ => UIHelpers.InvokeAsync(UpdateCanJog));
            _eventAggregator.GetEvent<StatusMotionConnectedChanged>().Subscribe(_ => UIHelpers.InvokeAsync(UpdateCanJog));
        }

        public StepSizeSelectorViewModel StepSizeSelectorVM { get; private set; }

        /// <summary>
        /// The parameter names the axis and direction: "X+", "X-", "Y+", "Y-", "Z+" or "Z-".
        /// </summary>
        public DelegateCommand<string> JogCommand { get; private set; }

        public bool CanJog() => _instrumentStatus.MotionConnected.MotionSubsystemConnected() && _instrumentStatus.IsHomeEstablished;

        private void Jog(string axisAndDirection)
        {
            int axis = "XYZ".IndexOf(char.ToUpper(axisAndDirection[0]));
            double step = axisAndDirection[1] == '-' ? -StepSizeSelectorVM.CurrentValue : StepSizeSelectorVM.CurrentValue;
            double[] offsets = new double[_instrumentStatus.Position.Length];
            offsets[axis] = step;

            UILogger.LogValue(UICommand.ManField_JogMotion, axisAndDirection + " " + StepSizeSelectorVM.CurrentValue);
            CurrentActivityManager.BeginActivityAsync(ActivityType.Jog, ActivityOrigin.ManFieldUI, () =>
            {
                ExceptionHandler.ExecuteLogAndDisplayException(() =>
                    _instrument.ExecuteMotion(() => _instrument.MoveRelative(new Coordinate(offsets)), "Jog " + axisAndDirection), _logger);
            });
        }

        public void UpdateCanJog()
        {
            JogCommand.RaiseCanExecuteChanged();
        }
    }
}
