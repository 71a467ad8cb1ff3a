/*
 * Base view model for method dialogs. Open sets IsOpen and shows the window through the dialog
 * manager, and the always-enabled CloseCommand clears the flag and requests closing.
 */
using Taldarix.Common;
using Prism.Commands;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class MethodDialogViewModelBase : DialogViewModelBase
    {
        #region Fields

        private bool _isOpen;

        #endregion

        #region Properties

        public bool IsOpen
        {
            get { return _isOpen; }

            // The setter is private, so only Open and the close command change the flag, and
            // SetProperty raises the change notification.
            private set { SetProperty(ref _isOpen, value); }
        }

        public DelegateCommand CloseCommand { get; private set; }

        #endregion

        #region Constructor

        public MethodDialogViewModelBase()
        {
            CloseCommand = new DelegateCommand(Exec_CloseCommand, CanExec_CloseCommand);
        }

        #endregion

        #region Methods

        public virtual void Open()
        {
            IsOpen = true;
            StaticDialogBoxManager.ShowWindow(this, false);
        }

        /// <summary>
        /// Overrides should keep both steps so that IsOpen matches the window.
        /// </summary>
        protected virtual void Exec_CloseCommand()
        {
            IsOpen = false;
            RequestClose();
        }

        protected virtual bool CanExec_CloseCommand()
        {
            return true;
        }

        #endregion
    }
}
