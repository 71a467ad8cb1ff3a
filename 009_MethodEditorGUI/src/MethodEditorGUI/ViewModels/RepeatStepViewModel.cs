/*
 * Backs a repeat step in the method editor: it holds child steps plus an iteration count, decides
 * which children it may accept, and builds the matching RepeatStep model. The count is kept as
 * trimmed text while the user edits it and is only turned into an integer in CreateStep. The
 * in-process queries are answered from the children. CanHaveChild and the add-step dialog options
 * both forbid nested repeats and limit treatment steps according to whether the repeat sits inside
 * a process. Copy keeps the same parent and copies both the count and the children.
 */
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab;
using Taldarix.SonoLab.MethodManager;
using Prism.Commands;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;

namespace MethodEditorGUI.ViewModels
{
    public class RepeatStepViewModel : CompositeStepViewModel
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();


        public override string DisplayName => "Repeat";


        /// <summary>
        /// Held as text so that whatever the user typed can be validated and shown before any
        /// conversion to a number.
        /// </summary>
        private string _iterationCount;
        [Parameter("Repeat.Iterations")]
        public string IterationCount
        {
            get => _iterationCount;
            set
            {
                ExceptionHandler.ExecuteLogAndDisplayException(() =>
                {
                    value = value.TrimIfNotNull();

                    // Validation and ChangesMade only happen when the trimmed value differs from
                    // the stored one, so setting "5 " after "5" trims to "5" and does nothing.
                    if (SetProperty(ref _iterationCount, value))
                    {
                        ValidateParameter(value, nameof(IterationCount));
                        RaisePropertyChanged(nameof(IterationCount));
                        ChangesMade = true;
                    }
                }, _logger);
            }
        }

        public SolidColorBrush PanelColor { get; set; }

        public SolidColorBrush BorderBrushColor { get; set; }

        public int Height { get; set; }
        
        

        public RepeatStepViewModel(CompositeStepViewModel parent)
            : base(parent)
        {
            // Starts from the default count for this step type; the RepeatStep constructor then
            // replaces it with the saved value.
            IterationCount = TagLookup.Singleton.GetDefault(this, nameof(IterationCount)).ToString();
        }

        public RepeatStepViewModel(RepeatStep step, CompositeStepViewModel parent)
            : this(parent)
        {
            IterationCount = step.Iterations.ToString();
        }

        public override bool CanBeInProcess()
        {
            // An empty repeat is allowed in a process; otherwise every child must be allowed
            // there.
            return StepViewModels.Count == 0 || StepViewModels.All(svm => svm.CanBeInProcess());
        }

        public override bool MustBeInProcess()
        {
            // One child that must run in a process is enough to make the whole repeat require a
            // process; an empty repeat requires none.
            return StepViewModels.Any(svm => svm.MustBeInProcess());
        }

        public override bool CanHaveChild(StepViewModel possibleChild)
        {
            // Repeats cannot be nested
            if (possibleChild is RepeatStepViewModel)
            {
                return false;
            }

            // Treatment Steps can not be embedded in repeat commands while Process
            // We assume that we are not inside a repeat within a repeat so we just need to check parent
            // anywhere else (other than inside a process) treatment steps are allowed, too
            return GetAncestor(typeof(ProcessStepViewModel)) == null
                ? !possibleChild.MustBeInProcess()
                : possibleChild.CanBeInProcess();
        }

        protected override Step CreateStep(IEnumerable<Step> children)
        {
            RepeatStep step = new RepeatStep(children.ToList());

            // This is the only place the text count becomes an integer, when the model step is
            // built.
            step.Iterations = IterationCount.ToInt32(0);
            return step;
        }

        protected override void AddChild()
        {
            // Tells the shared new-step dialog which composite receives the chosen step, so it
            // must be set before ShowDialog.
            MethodEditorUserControlViewModel.ParentStepVM = this;

            NewStepViewModel newStepVM = new NewStepViewModel();
            bool parentIsAMethod = Parent is MethodPseudoStepViewModel;
            bool parentInProcess = Parent is ProcessStepViewModel;
            // Hidden to match the no-nesting rule in CanHaveChild.
            newStepVM.IsRepeatVisible = false;
            // Process and scan steps are offered only when the repeat sits directly under the
            // method.
            newStepVM.IsProcessVisible = parentIsAMethod && InstrumentConfiguration.Instrument.CanHaveProcessSteps();
            newStepVM.IsScanVisible = parentIsAMethod && InstrumentHelpers.CanUseScanSteps();
            // Treatment is offered when the direct parent is a process, or when the instrument has
            // no process steps at all.
            newStepVM.IsTreatmentVisible = parentInProcess || !InstrumentConfiguration.Instrument.CanHaveProcessSteps();
            newStepVM.IsDelayVisible = true;
            newStepVM.IsPromptVisible = true;

            StaticDialogBoxManager.ShowDialog(newStepVM);
        }

        public override StepViewModel Copy()
        {
            // The constructor first sets the default count, and the next line overwrites it with
            // this step's text.
            RepeatStepViewModel svm = new RepeatStepViewModel(Parent);
            svm.IterationCount = IterationCount;
            svm.CopyStepViewModels(this);
            return svm;
        }
    }
}
