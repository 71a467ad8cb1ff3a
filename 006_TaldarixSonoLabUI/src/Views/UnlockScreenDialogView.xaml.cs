/*
 * Lock-screen window that closes itself in one of two ways: Ctrl+Alt+M unlocks and Ctrl+Alt+X
 * requests shutdown. Each path records its outcome in State before closing, so the caller can read
 * it once the window is gone. Physical keys arrive through the key-down handler. On-screen
 * keyboard state arrives as an event-aggregator event, subscribed in the constructor and
 * unsubscribed on close. Any key press without both Ctrl and Alt clears the input box. On touch
 * screens, becoming visible arms a one-time focus of the input box for the next activation.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Taldarix.Common.UI;
using Prism.Events;

namespace Taldarix.SonoLab.UI.Views
{
    public partial class UnlockScreenDialogView : Window, IUnlockScreen
    {
        #region [ Private Fields ]

        /// <summary>
        /// Used both to receive on-screen keyboard state and to ask the on-screen keyboard to
        /// close.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;
        private static readonly ILogger _logger = LoggerManager.GetLogger();
        //--Keyboard
        private bool _showOnScreenkeyboard = false;
        /// <summary>
        /// Makes the activation handler focus the input box only on the first qualifying
        /// activation, not each time the window is reactivated.
        /// </summary>
        private bool _keyboardHasBeenShown = false;

        #endregion [ Private Fields ]

        #region [ Constructor/Dispose ]

        /// <summary>
        /// UnlockScreen constructor.
        /// </summary>
        public UnlockScreenDialogView(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            _eventAggregator.GetEvent<OnscreenKeyboardInputChanged>().Subscribe(EvalKeyboardInput);
            // Drops the subscription when the window closes, so later keyboard events no longer
            // reach it.
            Closed += (s, e) => _eventAggregator.GetEvent<OnscreenKeyboardInputChanged>().Unsubscribe(EvalKeyboardInput);
            // State starts as Displayed and, within this class, changes only through
            // UnlockApplication or PerformShutdown.
            State = UnlockScreenState.Displayed;

            InitializeComponent();
        }

        #endregion [ Constructor/Dispose ]

        #region [ Private Members ]

        #region [ Control Events ]

        private void UnlockScreen_Activated(object sender, EventArgs e)
        {
            _logger.Info("UnlockScreen_Activated");

            if (_showOnScreenkeyboard && !_keyboardHasBeenShown)
            {
                _keyboardHasBeenShown = true;
                FocusManager.SetFocusedElement(this.txtUserInput, txtUserInput);
            }
        }

        private void UnlockScreen_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _logger.Info("UnlockScreen_IsVisibleChanged");

            // Only a change to visible arms the flag; hiding the window leaves it as it was.
            if (e.NewValue is bool isVisisble && isVisisble)
            {
                if (InstrumentConfiguration.Instrument_IsTouchScreen)
                {
                    _showOnScreenkeyboard = true;
                }
            }
        }

        private void EvalKeyboardInput(OnscreenKeyboardStatusEventArgs kbd)
        {
            // Allow Ctrl-Alt-M or Ctrl-Alt-X to bypass the lock screen
            bool isKeyCombinationPressed = kbd.AltPressed && kbd.CtrlPressed;

            // With Ctrl and Alt held, any text other than M or X falls through and is ignored, and
            // the input is left untouched.
            if (isKeyCombinationPressed)
            {
                // Allow unlocking via <Ctrl><Alt>M or shutdown via <Ctrl><Alt>X with the on-screen keyboard
                if (string.Compare(kbd.CurrText, "M", true) == 0)
                {
                    // The on-screen keyboard is asked to close before this window closes.
                    _eventAggregator.GetEvent<OnscreenKeyboardCloseRequested>().Publish();
                    UnlockApplication();
                }
                else if (string.Compare(kbd.CurrText, "X", true) == 0)
                {
                    _eventAggregator.GetEvent<OnscreenKeyboardCloseRequested>().Publish();
                    PerformShutdown();
                }
            }
            else
            {
                // Clears the box on every key that lacks the Ctrl+Alt combination, so typed
                // characters do not build up.
                txtUserInput.Clear();
            }
        }

        private void UnlockScreen_EvaluateKeyDown(object sender, KeyEventArgs e)
        {
            // Allow Ctrl-Alt-M or Ctrl-Alt-X to bypass the lock screen
            bool isKeyCombinationPressed = (Keyboard.Modifiers & (ModifierKeys.Alt | ModifierKeys.Control)) == (ModifierKeys.Alt | ModifierKeys.Control);

            if (isKeyCombinationPressed)
            {
                // handled here: the window's input bindings (the same keys) would close it a second time
                if (e.Key == Key.M)
                {
                    UnlockApplication();
                    e.Handled = true;
                }
                else if (e.Key == Key.X)
                {
                    PerformShutdown();
                    e.Handled = true;
                }
            }
            else
            {
                txtUserInput.Clear();
            }
        }

        #endregion [ Control Events ]

        #endregion [ Private Members ]

        #region [ Methods ]

        #region [ Public Members ]

        public void UnlockApplication()
        {
            // State is set before Close, so Closed handlers and the caller see the final outcome.
            State = UnlockScreenState.Unlock;
            Close();
        }

        public void PerformShutdown()
        {
            State = UnlockScreenState.Shutdown;
            Close();
        }

        #endregion [ Public Members ]

        #endregion [ Methods ]

        #region [ Public Properties ]

        public IInstrumentInitService InitInstrumentService { get; set; }

        public UnlockScreenState State { get; protected set; }

        #endregion
    }
}
