/*
 * Lets an operator set a new password for a named user, with the input checked in a fixed order
 * before anything is saved. Typing a username looks the user up, and the old-password field is
 * shown only when that user already has a password. Setting admin mode hides that field and skips
 * the reuse check. The command runs blank-name, credential, confirmation, rule and reuse checks in
 * turn, and each failing check shows its own message and stops there. Only when every check passes
 * is the password changed, the repository saved and the dialog closed.
 */
using System;
using System.Windows;

using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

using Prism.Commands;
using Prism.Events;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class SetPasswordViewModel : DialogViewModelBase
    {


        private IUserRepository _userRepository;
        private ICurrentUserManager _currentUserManager;
        private static Taldarix.Common.Interfaces.ILogger _logger = Taldarix.Common.LoggerManager.GetLogger();

        #region Public Properties

        private string _username;
        public string Username
        { 
            get 
            {
                return _username;
            }
            set
            {
                SetProperty(ref _username, value);
                // Every username edit repeats the lookup, so the old-password field follows the
                // typed name; a name with no matching user, or a user without a password, hides
                // the field.
                User user = FindUser(this.Username);
                IsOldPasswordVisible = !IsAdminMode && (user != null) && (user.Password != null);
                UpdateUI();
            }
        }

        private string _oldPassword;
        public string OldPassword
        {
            get
            {
                return _oldPassword;
            }
            set
            {
                SetProperty(ref _oldPassword, value);
                UpdateUI();
            }
        }
        private bool _isOldPasswordVisible;
        public bool IsOldPasswordVisible
        {
            get
            {
                return _isOldPasswordVisible;
            }
            set
            {
                SetProperty(ref _isOldPasswordVisible, value);
            }
        }

        private string _newPassword;
        public string NewPassword
        {
            get
            {
                return _newPassword;
            }
            set
            {
                SetProperty(ref _newPassword, value);
                UpdateUI();
            }
        }

        private string _confirmPassword;
        public string ConfirmPassword
        {
            get
            {
                return _confirmPassword;
            }
            set
            {
                SetProperty(ref _confirmPassword, value);
                UpdateUI();
            }
        }

        public DelegateCommand SetPasswordCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        private bool _isAdminMode;
        public bool IsAdminMode
        {
            get { return _isAdminMode; }
            set
            {
                SetProperty(ref _isAdminMode, value);
                // Admin mode only ever hides the field. Turning admin mode off does not show the
                // field again; that happens only when the username changes.
                if(IsAdminMode)
                {
                    this.IsOldPasswordVisible = false;
                }
            }
        }

        #endregion

        public SetPasswordViewModel(IUserRepository userRepository, ICurrentUserManager currentUserManager)
        {
            _userRepository = userRepository;
            _currentUserManager = currentUserManager;

            this.SetPasswordCommand = new DelegateCommand(SetPassword);
            this.CancelCommand = new DelegateCommand(Cancel);

            //Initialize password info
            this.Username = string.Empty;
            this.OldPassword = string.Empty;
            this.NewPassword = string.Empty;
            this.ConfirmPassword = string.Empty;
            // Set last because assigning the empty Username above hid the field, so the dialog
            // opens with the field shown.
            IsOldPasswordVisible = true; 
        }

        private void SetPassword()
        {
            // An exception thrown by the checks, the change or the save skips RequestClose, so the
            // dialog stays open; the exception is handed to ExceptionHandler together with this
            // class's logger.
            ExceptionHandler.ExecuteLogAndDisplayException(() =>
            {
                bool passwordReset = false;

                //Ensure that a user name was supplied
                if(string.IsNullOrEmpty(this.Username.Trim()))
                {
                    StaticDialogBoxManager.ShowMessage("Please provide a valid username", "Blank username", 
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else 
                {
                    //Ensure that user credentials are correct
                    User user = this.FindUser(this.Username);
                    // The old password is checked only while its field is shown, so a user without
                    // a password, or any user once admin mode is set, needs only an existing
                    // username. The username is trimmed but the passwords are not.
                    if ((user == null) || (IsOldPasswordVisible && !_currentUserManager.CanLogin(this.Username.Trim(), this.OldPassword)))
                    {
                        StaticDialogBoxManager.ShowMessage("The username and old password are not valid credentials.\n\n" +
                                                   "If you do not remember your password, ask your administrator to clear it.\n" +
                                                   "Then you'll be able to change it.", "Invalid credentials", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }//Ensure that new password and confirmation password match
                    else if (this.NewPassword != this.ConfirmPassword)
                    {
                        StaticDialogBoxManager.ShowMessage("The passwords are not the same", "Passwords don't match", MessageBoxButton.OK,
                            MessageBoxImage.Exclamation);
                    }
                    else if (!PasswordViewModelHelper.ValidatePassword(this.NewPassword))
                    {
                        // password was rejected, already handled by the validator
                    }
                    else if (!IsAdminMode && user.IsPasswordReused(this.NewPassword))
                    {
                        // Skipped in admin mode. The number shown in the message comes from
                        // InstrumentConfiguration, while the reuse comparison itself is made by
                        // the user object.
                        StaticDialogBoxManager.ShowMessage(String.Format("Cannot reuse any of your {0} previous passwords",
                            InstrumentConfiguration.UserManagement_NumberOfPasswordsThatCantBeReused),
                                          "Invalid Password", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    } 
                    else
                    {
                        //Change password
                        user.ChangePassword(NewPassword);

                        //Update user repository
                        _userRepository.Save();
                        // Only this branch sets the flag, so any failed check leaves the dialog
                        // open for another try.
                        passwordReset = true;
                    }

                    //If the password has been reset, close this dialog
                    if (passwordReset)
                    {
                        RequestClose();
                    }
                }
            }, _logger);
        }

        /// <summary>
        /// Looks for a user with a given username
        /// </summary>
        /// <param name="username">Username to search for</param>
        /// <returns>User object if the username is found, null otherwise</returns>
        private User FindUser(string username)
        {
            // Only a null argument is tested; the lookup uses the trimmed stored username, and a
            // name made only of whitespace returns null without querying the repository.
            User userFound = null;

            if (username != null)
            {
                username = this._username.Trim();
                if (!string.IsNullOrEmpty(username))
                {
                    userFound = _userRepository.FindUser(username);
                }
            }

            return userFound;
        }

        protected override void UpdateUI()
        {
            // Only re-queries whether the command can run; it is called after every field edit.
            this.SetPasswordCommand.RaiseCanExecuteChanged();
        }
    }
}
