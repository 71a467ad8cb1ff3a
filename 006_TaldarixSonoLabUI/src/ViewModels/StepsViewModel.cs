/*
 * Mirrors the current method as a tree of step view models and shows its progress while it runs.
 * When the current method changes, the old tree is dropped and a new one is built asynchronously.
 * Each step is recorded in a map from step to view model as it is built. Begin-niblet events look
 * a step up in that map to select it, scroll it into view and show its current sample or repeat
 * iteration. End-niblet events and method completion clear the affected view models. Handlers run
 * their work through ExceptionHandler, so failures are logged rather than thrown back to the
 * publisher, and _lockObject guards the map across threads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class StepsViewModel : ViewModelBase
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        public StepsViewModel()
        {
            _eventAggregator.GetEvent<MethodCurrentMethodChanged>().Subscribe(HandleCurrentMethodChanged);
            _eventAggregator.GetEvent<MethodBeginNiblet>().Subscribe(HandleBeginNiblet);
            _eventAggregator.GetEvent<MethodEndNiblet>().Subscribe(HandleEndNiblet);
            _eventAggregator.GetEvent<MethodStateChanged>().Subscribe(HandleMethodStateChanged);
        }

        #region Event handling

        private void HandleMethodStateChanged(MethodState methodState)
        {
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                // Only Completed clears the view models; all other states are ignored. The lock
                // keeps a concurrent rebuild from changing the map during the loop.
                if (methodState == MethodState.Completed)
                {
                    // NOTE - this can also happen between steps if 
                    // we're doing re-zeroing in the middle of a method
                    // - we want to clear so that the time counters will be reset

                    lock (_lockObject)
                    {
                        foreach (var svm in _stepToViewModels.Values)
                        {
                            svm.Clear();
                        }
                    }
                }
            },
            _logger);
        }

        private void HandleBeginNiblet(INiblet niblet)
        {
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                // Throwing here is caught and logged by ExecuteAndLogException, so a bad niblet
                // never reaches the publisher.
                if (niblet == null)
                {
                    throw new SonoLabException("Niblet is null");
                }

                // A motion niblet only updates the sample text of its process step; it does not
                // change which step is selected.
                var motionNiblet = niblet as Taldarix.SonoLab.MethodManager.MotionNiblet;
                if (motionNiblet != null)
                {
                    if (niblet.Step == null)
                        throw new SonoLabException(string.Format("MotionNiblet has null step. Position={0}", motionNiblet.Position));

                    var procStepVM = (ProcessStepViewModel)GetViewModel(niblet.Step);
                    if (procStepVM == null)
                        throw new SonoLabException(string.Format("Can't find view model for MotionNiblet. Step={0}, Position={1}", motionNiblet.Step, motionNiblet.Position));

                    // On a Line transducer only the column number of the position is shown;
                    // otherwise the whole position's text is shown.
                    procStepVM.CurrentSample = (InstrumentConfiguration.Instrument_TransducerShape == TransducerShape.Line) ?
                        motionNiblet.Position.GetColumnNumber().ToString() :
                        motionNiblet.Position.ToString();
                }
                else if (
                    niblet is Taldarix.SonoLab.MethodManager.RepeatNiblet ||
                    niblet is Taldarix.SonoLab.MethodManager.ProcessNiblet ||
                    niblet is Taldarix.SonoLab.MethodManager.TreatmentNiblet ||
                    niblet is Taldarix.SonoLab.MethodManager.ScanNiblet ||
                    niblet is Taldarix.SonoLab.MethodManager.DelayNiblet ||
                    niblet is Taldarix.SonoLab.MethodManager.PromptNiblet)
                {
                    if (niblet.Step == null)
                        throw new SonoLabException(niblet.GetType().Name + " has null step.");

                    StepViewModel stepVM = GetViewModel(niblet.Step);
                    if (stepVM == null)
                        throw new SonoLabException(
                            string.Format("Can't find view model for {0}. Step={1}",
                                niblet.GetType().Name, niblet.Step));

                    // The step stays selected until HandleEndNiblet or method completion calls
                    // Clear on it.
                    stepVM.IsSelected = true;

                    if (InstrumentConfiguration.UI_KeepActiveStepInView)
                    {
                        stepVM.RequestBringIntoView();
                    }

                    var repeatNiblet = niblet as Taldarix.SonoLab.MethodManager.RepeatNiblet;
                    if (repeatNiblet != null)
                    {
                        // The cast relies on the repeat niblet's step having been built as a
                        // RepeatStep, so that CreateViewModelFromStep mapped it to a
                        // RepeatStepViewModel.
                        var theRepeatStepVM = (RepeatStepViewModel)stepVM;
                        theRepeatStepVM.CurrentIteration = repeatNiblet.Iteration.ToString();
                    }
                }
            },
    _logger);
        }

        private void HandleEndNiblet(INiblet niblet)
        {
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                // Repeat and process steps are cleared by their End niblets, while treatment,
                // scan, delay and prompt steps are cleared by the same niblet types that began
                // them. Unknown steps are skipped quietly here, unlike in HandleBeginNiblet.
                if (
                    niblet.Step != null &&
                    (
                    niblet is Taldarix.SonoLab.MethodManager.EndRepeatNiblet ||
                    niblet is Taldarix.SonoLab.MethodManager.EndProcessNiblet ||
                    niblet is Taldarix.SonoLab.MethodManager.TreatmentNiblet ||
                    niblet is Taldarix.SonoLab.MethodManager.ScanNiblet ||
                    niblet is Taldarix.SonoLab.MethodManager.DelayNiblet ||
                    niblet is Taldarix.SonoLab.MethodManager.PromptNiblet)
                    )
                {
                    StepViewModel stepVM = GetViewModel(niblet.Step);
                    if (stepVM != null)
                    {
                        stepVM.Clear();
                    }
                }
            },
    _logger);
        }

        /// <summary>
        /// Returns null for a step that is not part of the current tree, and each caller decides
        /// whether that is an error.
        /// </summary>
        StepViewModel GetViewModel(IStep step)
        {
            lock (_lockObject)
            {
                StepViewModel svm;
                if (_stepToViewModels.TryGetValue(step, out svm))
                    return svm;

                return null;
            }
        }

        #endregion

        #region Handle current method set or changed events

        /// <summary>
        /// Guards _stepToViewModels and the clear-and-rebuild sequence against the event handlers,
        /// which run on the publisher's thread.
        /// </summary>
        private object _lockObject = new object();
        /// <summary>
        /// Lookups use the IStep keys, so a niblet's Step must match a step taken from the current
        /// method's MethodSteps tree. Add throws on a duplicate key, so a step that appears twice
        /// makes the rebuild fail and be logged.
        /// </summary>
        private Dictionary<IStep, StepViewModel> _stepToViewModels = new Dictionary<IStep, StepViewModel>();

        private void HandleCurrentMethodChanged(IMethod iMethod)
        {
            // NOTE - this is executed on the Prism EventAggregator's thread, e.g. the MethodManager thread

            lock (_lockObject)
            {
                // The outer lock is held only while the work is queued. The queued work takes the
                // lock again when it actually runs.
                UIHelpers.InvokeAsync(() =>
                {
                    // A rebuild that runs longer than the 10000 limit given below is logged, but
                    // it is not stopped.
                    ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
                    {
                        ExceptionHandler.ExecuteAndLogException(() =>
                            {
                                lock (_lockObject)
                                {
                                    // A null iMethod casts to null, so the tree is cleared and no
                                    // new one is built.
                                    var method = (Common.Method)iMethod;

                                    // Clearing first keeps the map limited to the new method's
                                    // steps; otherwise setting the same method again would fail on
                                    // duplicate keys.
                                    ClearStepViewModels();

                                    if (method != null)
                                    {
                                        CreateStepViewModels(method);
                                    }
                                }
                            },
                        _logger);
                    }, "StepsViewModel.HandleCurrentMethodChanged", _logger, 10000);
                });
            }
        }

        private void ClearStepViewModels()
        {
            StepViewModels.Clear();
            _stepToViewModels.Clear();
        }

        private void CreateStepViewModels(Common.Method method)
        {
            // Select is lazy, so the view models and the map entries are created only while
            // AddRange enumerates the sequence.
            var createdStepsViewModels = method.MethodSteps.Select(s => CreateViewModelHierarchy(s));
            StepViewModels.AddRange(createdStepsViewModels);

            RaisePropertyChanged("StepViewModels");

            _logger.Info("Done creating StepViewModels for method " + method.Name);
        }

        /// <summary>
        /// Builds the tree depth first. For example, a repeat step holding two process steps yields
        /// a RepeatStepViewModel whose StepViewModels hold two ProcessStepViewModels, and all three
        /// are added to the map.
        /// </summary>
        private StepViewModel CreateViewModelHierarchy(Step step)
        {
            StepViewModel createdViewModel = CreateViewModelFromStep(step);

            // if this is a composite step, we created a ViewModel with empty inner view models
            // so we need to populate those too, e.g. build the whole-tree structure

            var compositeStep = step as CompositeStep;
            // A composite step's view model is created with no children, so its inner steps are
            // built recursively and appended here.
            if (compositeStep != null)
            {
                var innerStepsViewModels = compositeStep.InnerSteps.Select(s => CreateViewModelHierarchy(s));

                var stepVM = (CompositeStepViewModel)createdViewModel;
                if (stepVM != null)
                {
                    stepVM.StepViewModels.AddRange(innerStepsViewModels);
                }
            }

            return createdViewModel;
        }

        private StepViewModel CreateViewModelFromStep(Step step)
        {
            StepViewModel viewModel = null;
            // Type patterns are tested in order and the first match wins. An unmatched step type
            // throws, which abandons the rebuild part way and logs the error.
            switch (step)
            {
                case ProcessStep processStep:
                    viewModel = new ProcessStepViewModel(processStep);
                    break;

                case RepeatStep repeatStep:
                    viewModel = new RepeatStepViewModel(repeatStep);
                    break;

                case TreatmentStep treatmentStep:
                    viewModel = new TreatmentStepViewModel(treatmentStep);
                    break;

                case DelayStep delayStep:
                    viewModel = new DelayStepViewModel(delayStep);
                    break;

                case PromptStep promptStep:
                    viewModel = new PromptStepViewModel(promptStep);
                    break;

                case ScanStep scanStep:
                    viewModel = new ScanStepViewModel(scanStep);
                    break;

                default:
                    throw new Taldarix.Common.Exceptions.SonoLabException("Unexpected type of step: We shouldn't be here!");
            }

            // This lock is already held by HandleCurrentMethodChanged on this thread, and C# locks
            // can be re-entered by the thread that holds them.
            lock (_lockObject)
            {
                _stepToViewModels.Add(step, viewModel);
            }

            return viewModel;
        }

        #endregion

        /// <summary>
        /// The collection instance is never replaced; it is cleared and refilled in place for each
        /// method.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<StepViewModel> StepViewModels { get; private set; } = new System.Collections.ObjectModel.ObservableCollection<StepViewModel>();
    }
}
