/*
 * Acts as the invisible root of the step tree. It has no parent and an empty display name, and it
 * holds the editor view model that other steps reach through it. When the method is built, it
 * turns its children into a MethodPseudoStep, and it walks all nested steps for searches.
 */
using Taldarix.Common;
using System;
using System.Collections.Generic;

namespace MethodEditorGUI.ViewModels
{
    public class MethodPseudoStepViewModel : CompositeStepViewModel
    {
        private MethodEditorUserControlViewModel _methodEditorUserControlViewModel;

        public override string DisplayName
        {
            get { return ""; }
        }

        public override MethodEditorUserControlViewModel MethodEditorUserControlViewModel
        {
            get
            {
                return _methodEditorUserControlViewModel;
            }
        }

        public MethodPseudoStepViewModel(MethodEditorUserControlViewModel methodEditorUserControlViewModel) :
            base(null)
        {
            _methodEditorUserControlViewModel = methodEditorUserControlViewModel;
        }

        protected override Step CreateStep(IEnumerable<Step> children)
        {
            return new MethodPseudoStep(children);
        }

        /// <summary>
        /// Visits children depth-first and stops at the first child whose own visit returns true.
        /// The root itself is never passed to func.
        /// </summary>
        public override bool VisitStepVMs(Func<StepViewModel, bool> func)
        {
            foreach (var stepViewModel in StepViewModels)
            {
                if (stepViewModel.VisitStepVMs(func)) return true;
            }
            return false;
        }

        /// <summary>
        /// Rejects any step that can only exist inside a process, so such steps cannot sit at the
        /// top level.
        /// </summary>
        public override bool CanHaveChild(StepViewModel possibleChild)
        {
            return !possibleChild.MustBeInProcess();
        }

    }
}
