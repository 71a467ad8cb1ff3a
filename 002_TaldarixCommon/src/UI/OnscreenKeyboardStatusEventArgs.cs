/*
 * Carries to key-press handlers the edited text and whether Ctrl and Alt were held. The values are
 * set by the constructor, and their setters are internal, so only code in the same assembly can
 * change them afterwards.
 */
using System;

namespace Taldarix.Common.UI
{
    /// <summary>
    /// Used to allow access to where is cursor in text field, CTRL pressed, and ALT pressed status.
    /// </summary>
    /// <remarks>
    /// EG - allows backspace for example, to occur no where text is, plus determine if CTRL or ALT were
    /// held when a key was pressed.
    /// </remarks>
    public class OnscreenKeyboardStatusEventArgs : EventArgs
    {
        public OnscreenKeyboardStatusEventArgs(string currText, bool ctrlPressed, bool altPressed)
        {
            CurrText = currText;
            CtrlPressed = ctrlPressed;
            AltPressed = altPressed;
        }

        public string CurrText { get; internal set; }
        public bool CtrlPressed { get; internal set; }
        public bool AltPressed { get; internal set; }
    }
}
