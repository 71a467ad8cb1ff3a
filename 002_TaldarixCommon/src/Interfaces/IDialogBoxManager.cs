/*
 * Shows dialogs and messages for view models; DialogBoxManager implements it and
 * StaticDialogBoxManager resolves it from the Unity container.
 */
using System;
using System.Windows;

namespace Taldarix.Common.Interfaces
{
    public interface IDialogBoxManager
    {
        Window MainWindow { get; set; }

        bool? ShowDialog(IDialogViewModel viewModel);

        bool? ShowDialog(IDialogViewModel viewModel, Type viewType);

        bool? ShowDialog(string title, IDialogViewModel viewModel, Type viewType = null, bool setOwner = true, bool noFrame = false);

        bool? ShowTimedMessage(string message, int countdownTime);

        MessageBoxResult ShowMessageWithApplyToAll(string message, out bool applyToAllResult, string title = "", MessageBoxButton buttons = MessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.None, string yesText = null, string noText = null, string cancelText = null, string applyToAllText = null);

        MessageBoxResult ShowMessage(string message, string title = "", MessageBoxButton buttons = MessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.None, int countdownTime = 0, MessageBoxResult countdownResult = MessageBoxResult.OK, string yesText = null, string noText = null, string cancelText = null);

        Window ShowMessageNonModal(string message, string title, MessageBoxImage image = MessageBoxImage.None, bool showOKButton = true);

        void ShowErrorDialog(string title, Exception exception, string exceptionDetailsMessage = null);

        Window ShowErrorDialogNonModal(string title, Exception exception, string exceptionDetailsMessage = null);

        void ShowCriticalErrorDialog(string title, Exception exception, string criticalErrorMessage = "", string exceptionDetailsMessage = null);

        Window ShowWindow(IDialogViewModel viewModel, bool topMost = false);

        Window ShowWindow(string title, IDialogViewModel viewModel, Type viewType = null, bool setOwner = true, bool noFrame = false, bool topMost = false);
    }
}
