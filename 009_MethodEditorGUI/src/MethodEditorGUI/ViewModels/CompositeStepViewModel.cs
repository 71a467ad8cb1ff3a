/*
 * Holds an ordered list of child steps as a tree, and visiting, conversion and copying recurse
 * through each child's own methods. Each copy inserted here gets this step as Parent.
 */
using Taldarix.Common;
using Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace MethodEditorGUI.ViewModels
{
    public abstract class CompositeStepViewModel : StepViewModel
    {
        private ObservableCollection<StepViewModel> _stepViewModels = new ObservableCollection<StepViewModel>();

        public ObservableCollection<StepViewModel> StepViewModels
        {
            get => _stepViewModels;
            set => SetProperty(ref _stepViewModels, value);
        }

        public DelegateCommand AddChildCommand { get; private set; }

        public CompositeStepViewModel(CompositeStepViewModel parent) : base(parent)
        {
            AddChildCommand = new DelegateCommand(AddChild);
        }

        /// <summary>
        /// The walk is pre-order and depth-first: this step is tested before its children, and the
        /// first true result stops the whole walk.
        /// </summary>
        public override bool VisitStepVMs(Func<StepViewModel, bool> func)
        {
            if (func(this)) { return true; }

            foreach (StepViewModel step in this.StepViewModels)
            {
                if (step.VisitStepVMs(func))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// This method is empty here. AddChildCommand calls it, so a subclass that overrides it
        /// defines what adding a child means.
        /// </summary>
        protected virtual void AddChild()
        {

        }

        public override Step ConvertToStep()
        {
            // Select is deferred, so each child is converted only when CreateStep enumerates the
            // sequence, and again on every later enumeration.
            var children = StepViewModels.Select(stepViewModel => stepViewModel.ConvertToStep());
            return CreateStep(children);
        }
        protected abstract Step CreateStep(System.Collections.Generic.IEnumerable<Step> children);

        public void CopyStepViewModels(CompositeStepViewModel source)
        {
            // Copies are appended after any existing children and keep the source's order.
            foreach (StepViewModel childViewModel in source.StepViewModels)
            {
                StepViewModel copy = childViewModel.Copy();
                StepViewModels.Add(copy);
                copy.Parent = this;
            }
        }
        public bool IsLast(StepViewModel stepViewModel)
        {
            // The check compares by reference and returns false when the list is empty.
            return (this.StepViewModels.Count > 0 && this.StepViewModels.Last() == stepViewModel);
        }

        public override bool HasChildren() => StepViewModels.Count > 0;

        public void CopyAfter(StepViewModel sourceViewModel, StepViewModel targetViewModel)
        {
            StepViewModel sourceViewModelCopy = sourceViewModel.Copy();
            sourceViewModelCopy.Parent = this;
            // If the target is not a child, IndexOf returns -1 and the copy goes first. A target
            // at index 2 puts the copy at index 3.
            int index = StepViewModels.IndexOf(targetViewModel);
            StepViewModels.Insert(index + 1, sourceViewModelCopy);
        }
        public void CopyToFirstChild(StepViewModel sourceViewModel)
        {
            StepViewModel sourceViewModelCopy = sourceViewModel.Copy();
            sourceViewModelCopy.Parent = this;
            StepViewModels.Insert(0, sourceViewModelCopy);
        }
        public void CopyToLastChild(StepViewModel sourceViewModel)
        {
            StepViewModel sourceViewModelCopy = sourceViewModel.Copy();
            sourceViewModelCopy.Parent = this;
            // Inserting at Count appends the copy at the end.
            StepViewModels.Insert(StepViewModels.Count, sourceViewModelCopy);
        }
    }
}
