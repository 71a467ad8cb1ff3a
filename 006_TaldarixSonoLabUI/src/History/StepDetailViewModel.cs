/*
 * Base for every step entry in the run history. It keeps the step detail and captures the step's
 * ID so subclasses can pick its readings out of the measurement list. On selection it publishes a
 * HistorySelectionChanged event. Subclasses supply the display text and may override RefreshPower.
 */
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.History;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.History;
using System;

namespace Taldarix.SonoLab.UI.History
{
    public abstract class StepDetailViewModel : ViewModelBase
    {
        protected static readonly ILogger _logger = LoggerManager.GetLogger();

        protected Guid _stepGuid = Guid.Empty;

        protected bool _isSelected = false;
        public abstract string DisplayText
        { get; }

        public StepDetailViewModel(IStepDetail detail)
        {
            StepDetails = detail;
            // Steps that are not an IStep keep Guid.Empty as their ID.
            if (StepDetails.MethodStep is IStep)
            {
                _stepGuid = (StepDetails.MethodStep as IStep).ID;
            }
        }

        public virtual void RefreshPower()
        {
        }

        public IStepDetail StepDetails
        {
            get;
            protected set;
        }
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                // Only setting true publishes, and it publishes every time, even when the entry is
                // already selected. The cast requires MethodStep to be an IStep and throws
                // InvalidCastException otherwise. The event carries the VisitSteps result for a
                // ScanStep test, together with the sample positions.
                if (IsSelected)
                {
                    var s = (IStep)StepDetails.MethodStep;
                    var hasAScanStepInIt = s.VisitSteps(step => step is ScanStep );

                    _eventAggregator
                        .GetEvent<HistorySelectionChanged>()
                        .Publish(new HistorySelection(hasAScanStepInIt, StepDetails.SamplePositions));
                }
             }
        }
    }
}
