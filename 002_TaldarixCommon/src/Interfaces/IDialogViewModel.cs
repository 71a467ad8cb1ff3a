/*
 * What DialogBoxManager and DialogViewBase need of a dialog's view model: the three-state result
 * read after the dialog closes, the request to close its window, and the call made once the window
 * has loaded.
 */
using System;

namespace Taldarix.Common.Interfaces
{
    public interface IDialogViewModel
    {
        bool? DialogResult { get; }

        event EventHandler CloseRequested;

        void OnLoaded();
    }
}
