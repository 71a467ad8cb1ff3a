/*
 * Forms the shared base for every step in the method tree. A step keeps a link to its composite
 * parent and reaches the editor through that parent, so Parent must be set before the editor is
 * used. Delete, Duplicate and the change tracking all act on the editor's shared state. Delete and
 * Duplicate hold the editor's step lock while they change the parent's StepViewModels collection.
 * Any property change, apart from a few that only affect the UI, marks the method as changed.
 * Changes to timing properties also make the editor recompute the treatment time.
 */
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using MethodEditorGUI.Helpers;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MethodEditorGUI.ViewModels
{
    public abstract class StepViewModel : MethodEditorMainViewModel, IClickable, IChangesMade
    {
        #region PROPERTIES
        public Guid Id { get; set; } = Guid.NewGuid(); // unique identifier

        private CompositeStepViewModel _parent;
        /// <summary>
        /// Virtual, so overrides run even while the base constructor is setting it.
        /// </summary>
        public virtual CompositeStepViewModel Parent
        {
            get
            {
                return _parent;
            }
            set
            {
                // A null parent is stored without any other effect.
                _parent = value;

                // If adding a new step, make sure the Save toolbar gets enabled,
                // or a save prompt will appear before we've done anything meaningful.
                if (_parent != null)
                {
                    _parent.MethodEditorUserControlViewModel.ChangesMade = true;
                }
            }
        }

        public abstract string DisplayName { get; }
        public DelegateCommand DeleteCommand { get; private set; }
        public DelegateCommand DuplicateCommand { get; private set; }

        private bool _isSelected;
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                SetProperty(ref _isSelected, value);
            }
        }

        /// <summary>
        /// A leaf step visits only itself and returns the callback's result.
        /// </summary>
        public virtual bool VisitStepVMs(Func<StepViewModel, bool> func)
        {
            // base impl
            return func(this);
        }

        public override MethodEditorUserControlViewModel MethodEditorUserControlViewModel
        {
            // Reads through Parent, so a step without a parent has no route to the editor.
            get { return Parent.MethodEditorUserControlViewModel; }
        }

        protected bool IsDirty { get; set; }
        #endregion

        #region CONSTRUCTOR
        public StepViewModel(CompositeStepViewModel parent)
        {
            Parent = parent;
            DeleteCommand = new DelegateCommand(Delete);
            DuplicateCommand = new DelegateCommand(Duplicate);

            // New step -> set ChangesMade to true, to enable Save toolbar.
            // Otherwise, the choice to save steps may not be offered in the next save prompt.
            if ((this.GetType().Name.Contains("ProcessStep") == true) || (this.GetType().Name.Contains("RepeatStep") == true) ||
                (this.GetType().Name.Contains("ScanStep") == true))
            {
                MethodEditorUserControlViewModel.ChangesMade = true;
            }

            // Subscribes after Parent is set, so changes raised while Parent is being set are not
            // handled here.
            this.PropertyChanged += StepViewModel_PropertyChanged;
        }
        #endregion

        #region PUBLIC METHODS
        public abstract Step ConvertToStep();

        public virtual bool CanBeInProcess()
        {
            return false;
        }

        public virtual bool MustBeInProcess()
        {
            return false;
        }

        public virtual bool HasChildren()
        {
            return false;
        }

        void StepViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var notSettableFromModel = (e.PropertyName == "IsSelected" || e.PropertyName == "PromptMessage" || e.PropertyName == "Cursor");
            if (!notSettableFromModel)
            {
                MethodEditorUserControlViewModel.ChangesMade = true;
                
                if (e.PropertyName == "Duration" || e.PropertyName == "Speed" || e.PropertyName == "IterationCount")
                {
                    MethodEditorUserControlViewModel.TreatmentTimeChanged();
                }
            }
        }

        public void StepViewModelPropertyChanged()
        {
            MethodEditorUserControlViewModel.ChangesMade = true;
        }

        public bool ChangesMade
        {
            get { return MethodEditorUserControlViewModel.ChangesMade; }
            set { MethodEditorUserControlViewModel.ChangesMade = value; }
        }

        public void Delete()
        {
            lock(MethodEditorUserControlViewModel.StepVMLockObject)
            {
                StepViewModel selectedStepViewModel = MethodEditorUserControlViewModel.SelectedStepViewModel;
                // Checks, before the step is removed, whether the selection is this step or one of
                // its descendants. Either case clears the selection.
                bool isAncestor = selectedStepViewModel != null &&
                    (selectedStepViewModel == this || selectedStepViewModel.HasAncestor(this));

                CompositeStepViewModel parent = Parent;
                parent.StepViewModels.Remove(this);

                if (isAncestor)
                {
                    MethodEditorUserControlViewModel.SelectedStepViewModel = null;
                }

                MethodEditorUserControlViewModel.ChangesMade = true;
                MethodEditorUserControlViewModel.RefreshSamplesDisplay();
                MethodEditorUserControlViewModel.TreatmentTimeChanged();
            }
        }

        public virtual void Click()
        {
        }

        /// <summary>
        /// Walks up the Parent chain one level at a time. For a scan step inside a repeat step
        /// inside the method, scan.HasAncestor(method) compares the repeat step, finds no match,
        /// then calls repeat.HasAncestor(method), which returns true.
        /// </summary>
        public bool HasAncestor(StepViewModel possibleAncestor)
        {
            if (possibleAncestor == null || Parent == null)
                return false;

            if (Parent == possibleAncestor)
                return true;

            return Parent.HasAncestor(possibleAncestor);
        }

        public StepViewModel GetAncestor(Type possibleAncestorType)
        {
            for (CompositeStepViewModel a = Parent; a != null; a = a.Parent)
            {
                // Matches the exact runtime type only, so subclasses of possibleAncestorType are
                // not found.
                if (a.GetType() == possibleAncestorType)
                    return a;
            }

            return null;
        }

        protected void Duplicate()
        {
            lock (MethodEditorUserControlViewModel.StepVMLockObject)
            {
                StepViewModel duplicate = Copy();
                CompositeStepViewModel parent = Parent;
                // Places the copy right after the original within the same parent.
                parent.StepViewModels.Insert(parent.StepViewModels.IndexOf(this) + 1, duplicate);

                RaisePropertyChanged("AIP");
                MethodEditorUserControlViewModel.TreatmentTimeChanged();
            }
        }

        /// <summary>
        /// True when the grandparent exists and accepts this step as a child, which is the
        /// condition for moving the step out one level.
        /// </summary>
        public bool CanDragLeft()
        {
            var parentsParent = Parent.Parent;
            return parentsParent != null && parentsParent.CanHaveChild(this);
        }

        public virtual bool CanHaveChild(StepViewModel possibleChild)
        {
            return false;
        }

        /// <summary>
        /// The base version throws, so Duplicate works only for step types that override Copy.
        /// </summary>
        public virtual StepViewModel Copy()
        {
            throw new Exception("Should not be called");
        }
        #endregion
    }
}
