/*
 * Backs the unlock dialog. Its two commands receive the dialog window as their parameter and
 * forward to it, unlocking or shutting down only when that window implements IUnlockScreen.
 * Version starts with a default text that the view can replace, while UnlockTitle is fixed.
 */
using System;
using System.Windows;

using Taldarix.Common;
using Taldarix.Common.Interfaces;

using Prism.Commands;
using Prism.Events;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class UnlockScreenDialogViewModel : DialogViewModelBase
    {
        private string _version = "SonoLab Instrument";
        private string _unlockTitle = "ManField";


        //Disabling the PolymorphicCommand issue for wpf WindowContent.
        public DelegateCommand<Window> ExitApplicationCommand { get; set; }
        public DelegateCommand<Window> UnlockApplicationCommand { get; set; }
        

        public UnlockScreenDialogViewModel()
        {
            this.ExitApplicationCommand = new DelegateCommand<Window>(Exec_ExitApplicationCommand);
            this.UnlockApplicationCommand = new DelegateCommand<Window>(Exec_UnlockApplicationCommand);
        }

        private void Exec_UnlockApplicationCommand(Window unlockDialog)
        {
            // Any other window, or a null parameter, makes the command do nothing.
            IUnlockScreen winUnlockScreen = unlockDialog as IUnlockScreen;
            if (winUnlockScreen != null)
            {
                winUnlockScreen.UnlockApplication();
            }
        }

        private void Exec_ExitApplicationCommand(Window unlockDialog)
        {
            IUnlockScreen winUnlockScreen = unlockDialog as IUnlockScreen;
            if (winUnlockScreen != null)
            {
                // Shutting down is left to the window's own PerformShutdown rather than ending the
                // application here.
                winUnlockScreen.PerformShutdown();
            }
        }

        public string Version
        {
            get { return _version; }
            set { this.SetProperty(ref _version, value); }
        }

        public string UnlockTitle
        {
            get { return _unlockTitle; }
        }

    }
}
