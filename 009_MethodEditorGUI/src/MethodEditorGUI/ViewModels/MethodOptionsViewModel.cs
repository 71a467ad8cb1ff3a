/*
 * Backs the method options dialog: setting RunDegas marks the form changed, which re-evaluates
 * whether OkCommand may run, and Ok sets a true DialogResult before asking to close.
 */
using System.Windows;
using Taldarix.Common;
using Prism.Commands;

namespace MethodEditorGUI.ViewModels
{
    public class MethodOptionsViewModel : DialogViewModelBase
    {
        private bool _changesMade;
        /// <summary>
        /// Did any of the fields in the form receive changes
        /// </summary>
        public bool ChangesMade
        {
            get { return _changesMade; }
            set
            {
                _changesMade = value;
                // Makes bound OK buttons query CanOk again; OkCommand must already exist, so set
                // this only after construction.
                OkCommand.RaiseCanExecuteChanged();
            }
        }

        private bool _runDegas;
        public bool RunDegas
        {
            get
            {
                return _runDegas;
            }
            set
            {
                SetProperty(ref _runDegas, value, "RunDegas");
                // Set on every assignment, even one with the current value.
                ChangesMade = true;
            }
        }

        public DelegateCommand OkCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }

        public MethodOptionsViewModel() : base()
        {
            OkCommand = new DelegateCommand(Ok, CanOk);
            CancelCommand = new DelegateCommand(Cancel);
        }

        /// <summary>
        /// Check to see if data was changed in form
        /// </summary>
        private bool CanOk()
        {
            return ChangesMade;
        }

        /// <summary>
        /// Accept the form and close the dialog
        /// </summary>
        private void Ok()
        {
            // Set before RequestClose so the result is in place when the dialog closes.
            DialogResult = true;
            RequestClose();
        }

    }
}
