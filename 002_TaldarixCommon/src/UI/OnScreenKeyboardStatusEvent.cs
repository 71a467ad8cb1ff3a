namespace Taldarix.Common.UI
{
    /// <summary>
    /// Delegate for an event that raises the status of the onscreen keyboard when it's displayed or hidden
    /// </summary>
    public delegate void OnScreenKeyboardStatusEvent(object sender, OnscreenKeyboardStatusEventArgs e);
}
