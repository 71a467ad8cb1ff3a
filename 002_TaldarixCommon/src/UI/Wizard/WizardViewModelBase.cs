/*
 * Base for a wizard shown as a dialog. Initialize starts at the step MoveFirst returns; Back and
 * Next ask the current step for its neighbour, call Exiting on the step left and Entering on the
 * step reached, and let that step Update the wizard's title, subtitle and Can* flags, which enable
 * the Back, Next and Finish commands. Finish closes the dialog with a true result; Cancel closes it
 * with none.
 */
using Prism.Commands;

namespace Taldarix.Common.UI.Wizard
{
    public abstract class WizardViewModelBase : DialogViewModelBase
    {
        protected WizardViewModelBase()
        {
            BackCommand = new DelegateCommand(MoveBack, () => CanMoveBack);
            NextCommand = new DelegateCommand(MoveNext, () => CanMoveNext);
            FinishCommand = new DelegateCommand(Finish, () => CanFinish);
            CancelCommand = new DelegateCommand(Cancel);
        }

        public DelegateCommand BackCommand { get; }
        public DelegateCommand NextCommand { get; }
        public DelegateCommand FinishCommand { get; }
        public DelegateCommand CancelCommand { get; }

        private string _title;
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        private string _subtitle;
        public string Subtitle
        {
            get => _subtitle;
            set => SetProperty(ref _subtitle, value);
        }

        private bool _canMoveBack;
        public bool CanMoveBack
        {
            get => _canMoveBack;
            set
            {
                if (SetProperty(ref _canMoveBack, value))
                    BackCommand.RaiseCanExecuteChanged();
            }
        }

        private bool _canMoveNext;
        public bool CanMoveNext
        {
            get => _canMoveNext;
            set
            {
                if (SetProperty(ref _canMoveNext, value))
                    NextCommand.RaiseCanExecuteChanged();
            }
        }

        private bool _canFinish;
        public bool CanFinish
        {
            get => _canFinish;
            set
            {
                if (SetProperty(ref _canFinish, value))
                    FinishCommand.RaiseCanExecuteChanged();
            }
        }

        private WizardStepViewModelBase _currentStepViewModel;
        public WizardStepViewModelBase CurrentStepViewModel
        {
            get => _currentStepViewModel;
            private set => SetProperty(ref _currentStepViewModel, value);
        }

        /// <summary>
        /// Called by subclasses after their steps are initialized.
        /// </summary>
        public virtual void Initialize()
        {
            DialogResult = null;
            CurrentStepViewModel = MoveFirst();
            CurrentStepViewModel.Update();
        }

        public abstract WizardStepViewModelBase MoveFirst();

        public abstract WizardStepViewModelBase GetNextStepViewModel();

        public abstract WizardStepViewModelBase GetPreviousStepViewModel();

        public virtual void Finish()
        {
            DialogResult = true;
            RequestClose();
        }

        private void MoveBack()
        {
            MoveTo(CurrentStepViewModel.GetPreviousStepViewModel(), false);
        }

        private void MoveNext()
        {
            MoveTo(CurrentStepViewModel.GetNextStepViewModel(), true);
        }

        private void MoveTo(WizardStepViewModelBase stepViewModel, bool forward)
        {
            // A step may return itself to page through its own items; it is then neither left
            // nor entered again.
            if (stepViewModel != CurrentStepViewModel)
            {
                CurrentStepViewModel.Exiting();
                stepViewModel.Entering(forward);
                CurrentStepViewModel = stepViewModel;
            }
            stepViewModel.Update();
        }
    }
}
