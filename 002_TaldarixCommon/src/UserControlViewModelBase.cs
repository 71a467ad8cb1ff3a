/*
 * Lets a view model ask its UserControlViewBase to scroll into view; raising the request with no
 * subscriber does nothing.
 */
using System;

namespace Taldarix.Common
{
    public  class UserControlViewModelBase : ViewModelBase
    {
        public event EventHandler BringIntoViewRequested;

        public void RequestBringIntoView()
        {
            BringIntoViewRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
