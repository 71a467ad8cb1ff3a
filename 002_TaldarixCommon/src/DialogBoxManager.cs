/*
 * Shows application dialogs by pairing a dialog view model with a view type. The view type is
 * either passed in or found by replacing "ViewModel" with "View" in the view model's type name.
 * Message, timed, error and critical-error helpers build a view model, set its header colour and
 * icon from a MessageBoxImage, and pass it to ShowDialog for modal display or ShowWindow for
 * non-modal display. UserControl views are wrapped in a draggable DialogViewBase window, owned by
 * MainWindow when that is set. Modal results come back through the view model's DialogResult and
 * are translated into MessageBoxResult values for the chosen buttons.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Unity;

namespace Taldarix.Common
{
    public class DialogBoxManager : IDialogBoxManager
    {
        /// <summary>
        /// Shared header colours for error, warning and notification dialogs, picked in
        /// ProcessMessageBoxImage.
        /// </summary>
        private static Brush ERROR_BACKGROUND = new SolidColorBrush(Color.FromRgb( 229, 20, 0 ));
        private static Brush WARNING_BACKGROUND = new SolidColorBrush(Color.FromRgb( 255, 204, 0 ));
        private static Brush NOTIFICATION_BACKGROUND = new SolidColorBrush(Color.FromRgb( 27, 161, 226 ));

        /// <summary>
        /// Set by the host so that dialog windows get it as their owner; when null, windows are
        /// created without one.
        /// </summary>
        public Window MainWindow { get; set; }

        public bool? ShowDialog(IDialogViewModel viewModel)
        {
            // Defaults used here: no title, view found by naming, centred on the owner, frameless.
            return ShowDialog(string.Empty, viewModel, null, true, true);
        }

        public bool? ShowDialog(IDialogViewModel viewModel, Type viewType)
        {
            return ShowDialog(string.Empty, viewModel, viewType, true, true);
        }

        public bool? ShowTimedMessage(string message, int countdownTime)
        {
            // The view is found by the naming rule, so a type named like TimedMessageViewModel
            // with View in place of ViewModel must exist in its assembly.
            var viewModel = new TimedMessageViewModel(message, countdownTime);
            //set up and launch 
            return ShowDialog(viewModel);
        }

        public MessageBoxResult ShowMessageWithApplyToAll(string message, out bool applyToAllResult, string title = "", MessageBoxButton buttons = MessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.None, string yesText = null, string noText = null, string cancelText = null, string applyToAllText = null)
        {
            // No countdown is used here, so the OK passed as countdown result never applies.
            return ProcessShowMessage(message, title, true, out applyToAllResult, buttons, image, 0, MessageBoxResult.OK, yesText, noText, cancelText, applyToAllText);
        }

        public MessageBoxResult ShowMessage (string message, string title = "", MessageBoxButton buttons = MessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.None, int countdownTime = 0, MessageBoxResult countdownResult = MessageBoxResult.OK, string yesText = null, string noText = null, string cancelText = null)
        {
            // The apply-to-all checkbox is not shown, and its result is discarded.
            return ProcessShowMessage(message, title, false, out var applyToAllResult, buttons, image, countdownTime, countdownResult, yesText, noText, cancelText, null);
        }

        public Window ShowMessageNonModal(string message, string title, MessageBoxImage image = MessageBoxImage.None, bool showOKButton = true)
        {
            MessageBoxViewModel viewModel;
            // Without the OK button, the parameterless constructor leaves every button hidden and
            // sets no commands. The returned window then has to be closed by the caller.
            if (showOKButton)
                viewModel = new MessageBoxViewModel(MessageBoxButton.OK) { Title = title, Message = message };
            else
                viewModel = new MessageBoxViewModel() { Title = title, Message = message };

            // Header colour and bar visibility come from the image, the same way as for modal
            // messages.
            ProcessMessageBoxImage(image, out var topBar, out var dialogBarVisible);

            viewModel.MessageBoxIcon = image;
            viewModel.DialogBarVisible = dialogBarVisible;
            viewModel.DialogTypeBackground = topBar;

            //set up and launch
            return ShowWindow(viewModel, false);
        }

        private MessageBoxResult ProcessShowMessage(string message, string title, bool showApplyToAll, out bool applyToAllResult, MessageBoxButton buttons, MessageBoxImage image, 
            int countdownTime, MessageBoxResult countdownResult, string yesText, string noText, string cancelText, string applyToAllText)
        {
            // The countdown starts from countdownTime. CountdownReachedZero starts false and is
            // read after the dialog closes.
            var viewModel = new MessageBoxViewModel(buttons)
            {
                Title = title,
                Message = message,
                CountdownSecondsRemaining = countdownTime,
                CountdownReachedZero = false,                
            };

            ProcessMessageBoxImage(image, out var topBar, out var dialogBarVisible);

            viewModel.MessageBoxIcon = image;
            viewModel.DialogBarVisible = dialogBarVisible;
            viewModel.DialogTypeBackground = topBar;

            // Custom button captions replace the defaults only when they are non-empty; the
            // setters pad whatever text they are given.
            if (!string.IsNullOrEmpty(yesText))
            {
                viewModel.YesText = yesText;
            }
            if (!string.IsNullOrEmpty(noText))
            {
                viewModel.NoText = noText;
            }
            if (!string.IsNullOrEmpty(cancelText))
            {
                viewModel.CancelText = cancelText;
            }

            viewModel.ShowApplyToAll = showApplyToAll;
            if (!string.IsNullOrEmpty(applyToAllText))
            {
                viewModel.ApplyToAllText = applyToAllText;
            }

            // Assigned before showing, so the out value is set even when apply-to-all is off.
            applyToAllResult = false;
            //set up and launch
            var boolResult = ShowDialog(viewModel);
            if (showApplyToAll)
            {
                applyToAllResult = viewModel.ApplyToAll;
            }

            // A countdown that ran out overrides whatever the buttons returned.
            if (countdownTime > 0 && viewModel.CountdownReachedZero)
                return countdownResult;

            // The nullable result is mapped per button set. With OK the answer is always OK,
            // however the window closed. The two-button sets treat anything but true as the
            // negative choice. YesNoCancel maps null to Cancel, true to Yes and false to No.
            switch (buttons)
            {
                case MessageBoxButton.OK:
                    return MessageBoxResult.OK;
                case MessageBoxButton.OKCancel:
                    return (boolResult.HasValue && boolResult.Value) ? MessageBoxResult.OK : MessageBoxResult.Cancel;
                case MessageBoxButton.YesNo:
                    return (boolResult.HasValue && boolResult.Value) ? MessageBoxResult.Yes : MessageBoxResult.No;
                case MessageBoxButton.YesNoCancel:
                    return !boolResult.HasValue ? MessageBoxResult.Cancel : (boolResult.Value ? MessageBoxResult.Yes : MessageBoxResult.No);
                default:
                    throw new Exception($"Unknown MessageBoxButton value: {buttons}");
            }
        }

        private void ProcessMessageBoxImage(MessageBoxImage image, out Brush topBar, out bool dialogBarVisible)
        {            
            // In WPF, Error and Stop share Hand's value, Warning shares Exclamation's, and
            // Information shares Asterisk's, so those names take the same branches. None and any
            // other value get a plain background with the bar hidden.
            switch (image)
            {
                case MessageBoxImage.Hand:
                    topBar = ERROR_BACKGROUND;
                    dialogBarVisible = true;
                    break;
                case MessageBoxImage.Exclamation:
                    topBar = WARNING_BACKGROUND;
                    dialogBarVisible = true;
                    break;
                case MessageBoxImage.Question:
                    topBar = NOTIFICATION_BACKGROUND;
                    dialogBarVisible = true;
                    break;
                case MessageBoxImage.Asterisk:
                    topBar = NOTIFICATION_BACKGROUND;
                    dialogBarVisible = true;
                    break;
                default:
                    topBar = Brushes.AliceBlue;
                    dialogBarVisible = false;
                    break;
            }
        }

        /// <summary>
        /// The reverse of the mapping in ProcessShowMessage: OK and Yes give true, Cancel gives
        /// null, and No or None give false.
        /// </summary>
        private bool? MessageBoxResultToNullableBool(MessageBoxResult result)
        {
            if (result == MessageBoxResult.OK || result == MessageBoxResult.Yes)
            {
                return true;
            }
            else if (result == MessageBoxResult.Cancel)
            {
                return null;
            }
            else
            {
                return false;
            }
        }

        public void ShowErrorDialog(string title, Exception exception, string exceptionDetailsMessage = null)
        {
            // If building or showing the exception dialog throws, the standard WPF message box
            // shows the formatted exception instead, so the error is still reported.
            try
            {
                var viewModel = new ExceptionDialogViewModel(title, exception, exceptionDetailsMessage);
                ShowDialog(viewModel);
            }
            catch
            {                
                var messageString = ExceptionHandler.CreateExceptionMessage(exception);
                System.Windows.MessageBox.Show(messageString, title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public Window ShowErrorDialogNonModal(string title, Exception exception, string exceptionDetailsMessage = null)
        {
            var viewModel = new ExceptionDialogViewModel(title, exception, exceptionDetailsMessage);
            // Non-modal, frameless and not topmost, with the view found by naming. The caller gets
            // the window back so it can close it.
            return ShowWindow(viewModel);
        }

        /// <summary>
        /// Displays the critical exception Dialog
        /// </summary>
        public void ShowCriticalErrorDialog(string title, Exception exception, string criticalErrorMessage = "", string exceptionDetailsMessage = null)
        {
            var viewModel = new ExceptionDialogViewModel(title, exception, exceptionDetailsMessage);
            // A custom message replaces the exception's message only when one is given.
            if(!string.IsNullOrEmpty(criticalErrorMessage))
               viewModel.ExceptionMessage = criticalErrorMessage;

            // Uses the dedicated critical view and a normal frame, so the window's title bar shows
            // the title.
            ShowDialog(title, viewModel, typeof(CriticalExceptionDialogView), true, false);
        }

        public Window ShowWindow(IDialogViewModel viewModel, bool topMost =false)
        {
            // Defaults used here: no title, view found by naming, owned, frameless.
            return ShowWindow(string.Empty, viewModel, null, true, true, topMost);
        }
        
        public Window ShowWindow(string title, IDialogViewModel viewModel, Type viewType = null, bool setOwner = true, bool noFrame = false, bool topMost = false)
        {
            if (viewModel == null)
                throw new ArgumentNullException(nameof(viewModel));

            DialogViewBase window = null;

            UIHelpers.UseDefaultCursor(() =>
            {
                // Type lookup runs inside UseDefaultCursor, so a missing view throws from here
                // before any window is made.
                viewType = GetViewType(viewModel, viewType);

                UIHelpers.Invoke(() =>
                {
                    //if the view is a UserControl then we have to wrap it 
                    //in a Window, otherwise we can just create and display it.
                    if (viewType.IsSubclassOf(typeof(UserControl)))
                    {
                        var view = (UserControl) Activator.CreateInstance(viewType);
                        window = CreateWindow(title, viewModel, view, setOwner, noFrame);
                        // The style is forced to None whatever noFrame was, while
                        // AllowsTransparency still follows noFrame as set in CreateWindow.
                        window.WindowStyle = WindowStyle.None;
                        window.ShowInTaskbar = false;
                        window.Topmost = topMost;
                        window.ShownModal = false;
                        window.Show();
                    }
                    else
                    {
                        // Only UserControl views can be shown non-modally; a view type that is
                        // itself a Window ends up here.
                        throw new NotSupportedException();
                    }
                });
            });

            // The window is assigned inside the delegates and returned after Show, so the caller
            // can close it later.
            return window;
        }

        public virtual bool? ShowDialog(string title, IDialogViewModel viewModel, Type viewType = null, bool setOwner = true, bool noFrame = false)
        {
            if (viewModel == null)
                throw new ArgumentNullException(nameof(viewModel));

            // Subscribers to BeforeShowDialog receive the view model before any window is made. If
            // there is no container or no aggregator, the publish is skipped.
            UnityContainerSingleton.Instance?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<Events.BeforeShowDialog>().Publish(viewModel);

            viewType = GetViewType(viewModel, viewType);

            UIHelpers.Invoke(() =>
            {
                //if the view is a UserControl then we have to wrap it 
                //in a Window, otherwise we can just create and display it.
                if (viewType.IsSubclassOf(typeof(UserControl)))
                {
                    var view = (UserControl)Activator.CreateInstance(viewType);
                    var window = CreateWindow(title, viewModel, view, setOwner, noFrame);
                    // Modal dialogs are always topmost.
                    window.Topmost = true;
                    window.ShownModal = true;
                    // ShowDialog blocks until the window closes, so DialogResult is read only
                    // after the user answers.
                    window.ShowDialog();
                }
                else
                {
                    // A view that is already a Window is shown as it is: no owner, no drag handler
                    // and no OnLoaded call, and setOwner has no effect.
                    var window = (Window)Activator.CreateInstance(viewType);
                    window.Title = title;
                    window.DataContext = viewModel;
                    window.WindowStyle = noFrame ? WindowStyle.None : WindowStyle.SingleBorderWindow;
                    window.Topmost = true;
                    window.ShowDialog();
                }
            });

            // The result comes from the view model, not from the WPF window, so the view model's
            // commands decide it.
            return viewModel.DialogResult;
        }

        private Type GetViewType(IDialogViewModel viewModel, Type viewType)
        {
            // An explicit view type always wins over the naming rule.
            if (viewType == null)
            {
                viewType = GetViewTypeFromViewModel(viewModel);       //try to determine the view by changing the viewmodel FullName namespace from ViewMode## to View##

                if (viewType == null)
                    throw new SonoLabException("Cannot find view for view model type " + viewModel.GetType().FullName);
            }
            return viewType;
        }

        private Type GetViewTypeFromViewModel(IDialogViewModel viewModel)
        {
            var fullVmName = viewModel.GetType().FullName;
            // Every occurrence is replaced, so "App.ViewModels.FooViewModel" becomes
            // "App.Views.FooView". Only the view model's own assembly is searched, and a miss
            // returns null.
            var fullViewName = fullVmName.Replace("ViewModel", "View");
            return viewModel.GetType().Assembly.GetType(fullViewName);
        }

        private DialogViewBase CreateWindow(string title, IDialogViewModel viewModel, UserControl view, bool setOwner = false, bool noFrame = false)
        {
            // In WPF, AllowsTransparency requires WindowStyle None. Both follow noFrame here, so
            // they stay in step.
            var window = new DialogViewBase
            {
                Title = title,
                Content = view,
                DataContext = viewModel,

                AllowsTransparency = noFrame,           //eliminates top part of frame if no title/border

                WindowStyle = noFrame ? WindowStyle.None : WindowStyle.SingleBorderWindow,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = setOwner ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen,
            };

            // The owner is set whenever MainWindow exists; setOwner only chooses between centring
            // on the owner and centring on the screen.
            if (MainWindow != null)
            {
                try { window.Owner = MainWindow; }  //not set for unit tests so ignore exception
                catch { }
            }

            if (noFrame)
            {
                // With no frame the window background is transparent, so only the view itself is
                // drawn.
                window.Background = Brushes.Transparent;
            }

            // Lets the user drag frameless windows, which have no title bar to grab.
            window.MouseDown += Window_MouseDown;
            window.Loaded += (sender, e) =>
            {
                // Hands the loaded event to the view model once the window has been displayed.
                viewModel.OnLoaded();
            };

            return window;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is only called for a left-button press, which is the case WPF requires for
            // it.
            if (e.ChangedButton == MouseButton.Left && sender is Window selectedWindow)
            {
                selectedWindow.DragMove();
            }
        }
    }
}
