/*
 * Backs the login dialog. The view copies the password box's text into Password; Login checks the
 * name and password through the current user manager and closes the dialog when they are
 * accepted, or shows why not and keeps it open. A user whose password was cleared first sets a new
 * one (the set-password dialog, not in admin mode) and is then logged in with it.
 */
using Prism.Commands;
using Taldarix.Common;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class LoginViewModel : DialogViewModelBase
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        private ICurrentUserManager _currentUserManager;
        private SetPasswordViewModel _setPasswordViewModel;
        private string _username = string.Empty;
        private string _password = string.Empty;
        private string _errorMessage = string.Empty;

        public LoginViewModel(ICurrentUserManager currentUserManager, SetPasswordViewModel setPasswordViewModel)
        {
            _currentUserManager = currentUserManager;
            _setPasswordViewModel = setPasswordViewModel;

            LoginCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Login, CanLogin, _logger, false);
            CancelCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Cancel, _logger);
        }

        public DelegateCommand LoginCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        public string Username
        {
            get => _username;
            set
            {
                if (SetProperty(ref _username, value))
                {
                    ErrorMessage = string.Empty;
                    LoginCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                if (SetProperty(ref _password, value))
                    ErrorMessage = string.Empty;
            }
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        private bool CanLogin() => !string.IsNullOrWhiteSpace(Username);

        private void Login()
        {
            UILogger.LogValue(UICommand.Login, Username);
            if (_currentUserManager.Login(Username.Trim(), Password ?? string.Empty) || SetClearedPasswordAndLogin())
            {
                Password = string.Empty;
                DialogResult = true;
                RequestClose();
            }
            else
            {
                ErrorMessage = "The user name or password is incorrect.";
            }
        }

        private bool SetClearedPasswordAndLogin()
        {
            string username = Username.Trim();
            if (!_currentUserManager.MustSetPassword(username))
                return false;

            _setPasswordViewModel.IsAdminMode = false;
            _setPasswordViewModel.Username = username;
            _setPasswordViewModel.OldPassword = string.Empty;
            _setPasswordViewModel.NewPassword = string.Empty;
            _setPasswordViewModel.ConfirmPassword = string.Empty;
            StaticDialogBoxManager.ShowDialog(_setPasswordViewModel);

            return _currentUserManager.Login(username, _setPasswordViewModel.NewPassword ?? string.Empty);
        }
    }
}
