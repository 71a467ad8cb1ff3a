/*
 * Base for one step of a wizard. The step keeps its wizard, is initialized with it, is told when
 * the wizard enters and leaves it, and sets the wizard's subtitle and Can* flags in Update. By
 * default it leaves the choice of the neighbouring steps to the wizard.
 */
namespace Taldarix.Common.UI.Wizard
{
    public abstract class WizardStepViewModelBase : ViewModelBase
    {
        protected WizardViewModelBase _wizardViewModel;

        protected WizardStepViewModelBase(WizardViewModelBase wizardViewModel)
        {
            _wizardViewModel = wizardViewModel;
        }

        public virtual void Initialize()
        {
        }

        public virtual void Update()
        {
        }

        public virtual void Entering(bool firstTime)
        {
        }

        public virtual void Exiting()
        {
        }

        public virtual WizardStepViewModelBase GetNextStepViewModel()
        {
            return _wizardViewModel.GetNextStepViewModel();
        }

        public virtual WizardStepViewModelBase GetPreviousStepViewModel()
        {
            return _wizardViewModel.GetPreviousStepViewModel();
        }
    }
}
