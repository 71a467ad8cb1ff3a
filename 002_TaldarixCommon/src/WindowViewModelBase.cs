/*
 * Base for the view model of a main window: Close raises CloseRequested, and the window that
 * subscribed to it closes itself.
 */
using System;

namespace Taldarix.Common
{
    public class WindowViewModelBase : ViewModelBase
    {
        public event EventHandler CloseRequested;

        public void Close()
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
