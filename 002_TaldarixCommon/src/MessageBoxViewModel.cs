/*
 * Backs the generic message dialog: title, message, up to three buttons with editable captions, an
 * optional apply-to-all checkbox, an icon, a coloured header bar and debug details. The
 * constructor that takes a MessageBoxButton set fixes the captions, visibility and commands for
 * that set. The commands store DialogResult and request that the window close. DialogBoxManager
 * reads DialogResult, ApplyToAll and the countdown state after the dialog returns. Properties
 * raise change notifications, so bound views update when DialogBoxManager assigns them after
 * construction.
 */
using Prism.Commands;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Taldarix.Common
{
    public class MessageBoxViewModel : DialogViewModelBase
    {
        /// <summary>
        /// Created up front and updated from the MessageBoxIcon setter rather than replaced.
        /// </summary>
        private MessageBoxIconViewModel _messageBoxIconVM = new MessageBoxIconViewModel();
        public System.Windows.MessageBoxImage _messageBoxIcon;

        /// <summary>
        /// Default checkbox caption, kept unless a non-empty custom text is passed.
        /// </summary>
        private string _applyToAllText = "Apply choice for all items";
        /// <summary>
        /// Default header colour until DialogBoxManager assigns one from the image.
        /// </summary>
        private Brush _dialogTypeBackground = Brushes.DarkSlateGray;
        private bool _dialogBarVisible = false;

        public DelegateCommand YesCommand { get; private set; }
        public DelegateCommand NoCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        public MessageBoxIconViewModel MessageBoxIconVM
        {
            get { return _messageBoxIconVM; }
            set { SetProperty(ref _messageBoxIconVM, value); }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public bool IsTitleVisible => !string.IsNullOrEmpty(Title);

        private string _message;
        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        private bool _isDebugInfoVisible;
        public bool IsDebugInfoVisible
        {
            get { return _isDebugInfoVisible; }
            set { SetProperty(ref _isDebugInfoVisible, value); }
        }

        /// <summary>
        /// Empty when the application version is null.
        /// </summary>
        public string DebugInfo => Standards.Instance.ApplicationVersionFull ?? "";

        /// <summary>
        /// Taken from the local clock at each read rather than stored.
        /// </summary>
        public string DebugTimeStamp => DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();

        private string _yesText;
        /// <summary>
        /// Each assignment pads the new value, so the constructor's later "OK" replaces the padded
        /// "Yes" instead of being padded twice.
        /// </summary>
        public string YesText
        {
            get { return _yesText; }
            set
            {
                var paddedValue = "  " + value + "  ";       //add a little space around text so button not cramped.
                SetProperty(ref _yesText, paddedValue);
            }
        }

        private string _noText;
        public string NoText
        {
            get { return _noText; }
            set
            {
                var paddedValue = "  " + value + "  ";       //add a little space around text so button not cramped.
                SetProperty(ref _noText, paddedValue);
            }
        }

        private string _cancelText;
        public string CancelText
        {
            get { return _cancelText; }
            set
            {
                var paddedValue = "  " + value + "  ";       //add a little space around text so button not cramped.
                SetProperty(ref _cancelText, paddedValue);
            }
        }

        private bool _yesVisible;
        public bool YesVisible
        {
            get { return _yesVisible; }
            set { SetProperty(ref _yesVisible, value); }
        }

        private bool _noVisible;
        public bool NoVisible
        {
            get { return _noVisible; }
            set { SetProperty(ref _noVisible, value); }
        }

        private bool _cancelVisible;
        public bool CancelVisible
        {
            get { return _cancelVisible; }
            set { SetProperty(ref _cancelVisible, value); }
        }

        private bool _showApplyToAll;
        public bool ShowApplyToAll
        {
            get { return _showApplyToAll; }
            set { SetProperty(ref _showApplyToAll, value); }
        }

        private bool _applyToAll;
        public bool ApplyToAll
        {
            get { return _applyToAll; }
            set { SetProperty(ref _applyToAll, value); }
        }

        public string ApplyToAllText
        {
            get => _applyToAllText;
            set { SetProperty(ref _applyToAllText, value); }
        }

        public System.Windows.MessageBoxImage MessageBoxIcon
        {
            get { return _messageBoxIcon; }
            set
            {
                _messageBoxIcon = value;
                IsDebugInfoVisible = value == System.Windows.MessageBoxImage.Hand;      //Debug info visible when type is error
                _messageBoxIconVM.IconType = _messageBoxIcon;                           //Image for dialog type
            }
        }

        public Brush DialogTypeBackground
        {
            get { return _dialogTypeBackground; }
            set
            {
                _dialogTypeBackground = value;
                // Raised by hand because this setter assigns the field directly instead of using
                // SetProperty.
                RaisePropertyChanged(nameof(DialogTypeBackground));
            }
        }

        public bool DialogBarVisible
        {
            get { return _dialogBarVisible; }
            set
            {
                _dialogBarVisible = value;
                RaisePropertyChanged(nameof(DialogBarVisible));
            }
        }

        /// <summary>
        /// Indicates if the countdown timer should be displayed.
        /// </summary>
        public bool DisplayCountdown => CountdownSecondsRemaining > 0;

        /// <summary>
        /// Used for non-modal messages without buttons: everything stays hidden, and no commands or
        /// captions are set.
        /// </summary>
        public MessageBoxViewModel()
        {
            YesVisible = false;
            NoVisible = false;
            CancelVisible = false;
        }

        public MessageBoxViewModel(MessageBoxButton buttons)
        {
            // Yes is always visible because it doubles as OK; only its caption changes for the OK
            // sets.
            YesVisible = true;
            YesText = "Yes";
            NoText = "No";
            CancelText = "Cancel";

            // Commands are created only for the buttons of the chosen set, so hidden buttons have
            // none.
            switch (buttons)
            {
                case MessageBoxButton.OK:
                    YesCommand = new DelegateCommand(Yes);
                    YesText = "OK";
                    NoVisible = false;
                    CancelVisible = false;
                    break;
                case MessageBoxButton.OKCancel:
                    YesCommand = new DelegateCommand(Yes);
                    YesText = "OK";
                    CancelCommand = new DelegateCommand(Cancel);
                    NoVisible = false;
                    CancelVisible = true;
                    break;
                case MessageBoxButton.YesNo:
                    YesCommand = new DelegateCommand(Yes);
                    NoCommand = new DelegateCommand(No);
                    NoVisible = true;
                    CancelVisible = false;
                    break;
                case MessageBoxButton.YesNoCancel:
                    YesCommand = new DelegateCommand(Yes);
                    NoCommand = new DelegateCommand(No);
                    CancelCommand = new DelegateCommand(Cancel);
                    NoVisible = true;
                    CancelVisible = true;
                    break;
            }

            // Starts hidden; assigning Hand to MessageBoxIcon later turns it on.
            IsDebugInfoVisible = false;
        }

        private void Yes()
        {
            // DialogBoxManager maps true to OK or Yes, depending on the button set.
            DialogResult = true;
            RequestClose();
        }

        private void No()
        {
            // DialogBoxManager maps false to No for the YesNo and YesNoCancel sets.
            DialogResult = false;
            RequestClose();
        }
    }
}
