/*
 * Gives code without injected dependencies a static way to show messages, error reports and
 * windows driven by view models, both modal and non-modal. Every member passes its arguments
 * unchanged to the IDialogBoxManager registered in the shared Unity container. The manager is
 * resolved again on each call and nothing is cached here, so a new registration affects all later
 * calls. A manager must be registered before the first call, and again after
 * UnityContainerSingleton.Initialize discards the container.
 */
using System;
using System.Windows;
using Taldarix.Common.Interfaces;
using Unity;

namespace Taldarix.Common
{
    public static class StaticDialogBoxManager
    {
        /// <summary>
        /// The getter and the setter each resolve the manager separately, so a value set here is
        /// read back only when the registration returns the same object every time.
        /// </summary>
        public static Window MainWindow
        {
            get { return GetDialogBoxManager().MainWindow; }
            set { GetDialogBoxManager().MainWindow = value; }
        }

        public static bool? ShowDialog(IDialogViewModel viewModel)
        {
            return GetDialogBoxManager().ShowDialog(viewModel);
        }

        public static bool? ShowDialog(IDialogViewModel viewModel, Type viewType)
        {
            return GetDialogBoxManager().ShowDialog(viewModel, viewType);
        }

        public static bool? ShowTimedMessage(string message, int countdownTime)
        {
            return GetDialogBoxManager().ShowTimedMessage(message, countdownTime);
        }

        public static MessageBoxResult ShowMessageWithApplyToAll(string message, out bool applyToAllResult, string title = "",
            MessageBoxButton buttons = MessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.None,
            string yesText = null, string noText = null, string cancelText = null)
        {
            return GetDialogBoxManager().ShowMessageWithApplyToAll(message, out applyToAllResult,
                title, buttons, image, yesText, noText, cancelText);
        }

        /// <summary>
        /// countdownTime and countdownResult go to the manager untouched; the countdown view models
        /// in this library start counting only when the seconds value is above zero.
        /// </summary>
        public static MessageBoxResult ShowMessage(string message, string title = "",
            MessageBoxButton buttons = MessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.None,
            int countdownTime = 0, MessageBoxResult countdownResult = MessageBoxResult.OK,
            string yesText = null, string noText = null, string cancelText = null)
        {
            return GetDialogBoxManager().ShowMessage(message, title,
                buttons, image, countdownTime, countdownResult, yesText, noText, cancelText);
        }

        /// <summary>
        /// Non-modal variants return the created Window instead of a result, so the caller can
        /// close it later or check it with UIHelpers.IsWindowOpen.
        /// </summary>
        public static Window ShowMessageNonModal(string message, string title = "",
            MessageBoxImage image = MessageBoxImage.None, bool showOKButton = true)
        {
            return GetDialogBoxManager().ShowMessageNonModal(message, title, image, showOKButton);
        }


        public static void ShowErrorDialog(string title, Exception exception, string exceptionDetailsMessage = null)
        {
            GetDialogBoxManager().ShowErrorDialog(title, exception, exceptionDetailsMessage);
        }

        public static Window ShowErrorDialogNonModal(string title, Exception exception, string exceptionDetailsMessage = null)
        {
            return GetDialogBoxManager().ShowErrorDialogNonModal(title, exception, exceptionDetailsMessage);
        }

        public static void ShowCriticalErrorDialog(string title, Exception exception, 
            string criticalErrorMessage = "", string exceptionDetailsMessage = null)
        {
            GetDialogBoxManager().ShowCriticalErrorDialog(title, exception, criticalErrorMessage, exceptionDetailsMessage);
        }

        public static Window ShowWindow(IDialogViewModel viewModel, bool topMost = false)
        {
            return GetDialogBoxManager().ShowWindow(viewModel, topMost);
        }

        public static Window ShowWindow(string title, IDialogViewModel viewModel, Type viewType = null, 
            bool setOwner = true, bool noFrame = false, bool topMost = false)
        {
            return GetDialogBoxManager().ShowWindow(title, viewModel, viewType, setOwner, noFrame, topMost);
        }

        public static bool? ShowDialog(string title, IDialogViewModel viewModel, Type viewType = null,
            bool setOwner = true, bool noFrame = false)
        {
            return GetDialogBoxManager().ShowDialog(title, viewModel, viewType, setOwner, noFrame);
        }

        /// <summary>
        /// Unity throws a ResolutionFailedException when no IDialogBoxManager mapping exists, so
        /// callers get that exception and never a null manager.
        /// </summary>
        private static IDialogBoxManager GetDialogBoxManager() => UnityContainerSingleton.Instance.Resolve<IDialogBoxManager>();
    }
}
