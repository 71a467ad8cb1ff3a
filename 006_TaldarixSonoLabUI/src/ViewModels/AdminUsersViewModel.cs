/*
 * Lists users for administration and runs edit, create, delete, set-password and clear-password
 * commands on the ones marked selected. Selection is held in each UserViewModel's IsSelected flag.
 * SelectionChanged re-evaluates the commands' CanExecute, and nothing else here does, so it has to
 * be called whenever that flag changes. Delete and clear-password change users in the repository
 * and save. Edit and new hand over to a dialog and rebuild the list when it returns true. The list
 * is also rebuilt when the current user changes. Users with the Taldarix role are hidden unless
 * the current user has that role.
 */
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Taldarix.SonoLab.UI.ViewModels
{
	public class AdminUsersViewModel : ViewModelBase
	{
        private IUserRepository _userRepository;
        private ICurrentUserManager _currentUserManager;
        private EditUserViewModel _editUserViewModel;
        private SetPasswordViewModel _setPasswordViewModel;

        private static ILogger _logger = LoggerManager.GetLogger();

        private bool _isEnabled;
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { SetProperty(ref _isEnabled, value); }
        }

        public ObservableCollection<UserViewModel> UserViewModels { get; private set; }
        public DelegateCommand EditCommand { get; private set; }
        public DelegateCommand NewCommand { get; private set; }
        public DelegateCommand DeleteCommand { get; private set; }
        public DelegateCommand SetPasswordCommand { get; private set; }
        public DelegateCommand ResetPasswordCommand { get; private set; }

		public AdminUsersViewModel(IUserRepository userRepository, ICurrentUserManager currentUserManager,EditUserViewModel editUserViewModel, SetPasswordViewModel setPasswordViewModel)
        {
			this._userRepository = userRepository;
            this._currentUserManager = currentUserManager;
            _editUserViewModel = editUserViewModel;
            _setPasswordViewModel = setPasswordViewModel;

            // Starts enabled until a MethodStateChanged event reports that a method is executing.
            IsEnabled = true;

            _eventAggregator.GetEvent<MethodStateChanged>().Subscribe(HandleMethodStateChanged);
            _eventAggregator.GetEvent<UserCurrentUserChanged>().Subscribe(HandleCurrentUserChanged);

            // Every command gets the logger and false from the helper. Their CanExecute results
            // are raised again only by SelectionChanged.
            EditCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Edit, CanEdit, _logger, false);
            NewCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(New, CanNew, _logger, false);
            DeleteCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Delete, CanDelete, _logger, false);
            SetPasswordCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(SetPassword, CanSetPassword, _logger, false);
            ResetPasswordCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(ResetPassword, CanResetPassword, _logger, false);

            UserViewModels = new ObservableCollection<UserViewModel>();
            PopulateUserViewModels();
		}

        public void Edit()
        {
            _userRepository.ResetUsersCache();
            // Single() throws unless exactly one user is selected, which CanEdit enforces. The
            // list is rebuilt only when the dialog returns true.
            UserViewModel userViewModel = SelectedViewModels.Single();
            
            _editUserViewModel.InitializeEdit(userViewModel.Username);

            if (StaticDialogBoxManager.ShowDialog(_editUserViewModel) == true)
            {
                PopulateUserViewModels();
            }
        }

        public bool CanEdit()
        {
            return this.HasOneSelectedItem();
        }

        private void New()
        {
            _userRepository.ResetUsersCache();
            // The shared edit dialog is switched to new-user mode before it is shown.
            _editUserViewModel.InitializeNew();

            if (StaticDialogBoxManager.ShowDialog(_editUserViewModel) == true)
            {
                PopulateUserViewModels();
            }
        }

        private bool CanNew()
        {
            return true;
        }

        private void Delete()
        {
            UserViewModel[] userViewModelsToDelete = SelectedViewModels.ToArray();

            // Both this confirmation and the final message report the number of users selected.
            MessageBoxResult result = StaticDialogBoxManager.ShowMessage(
                "Deletion of users cannot be reversed.\n\n" +
                String.Format("Do you wish to delete the {0} selected users?", userViewModelsToDelete.Count()),
                "Delete User",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes)
            {
                // The cache is reset after confirmation, just before each user is looked up again
                // by username.
                _userRepository.ResetUsersCache();
                foreach (UserViewModel userViewModel in userViewModelsToDelete)
                {
                    User user = _userRepository.FindUser(userViewModel.Username);
                    // Users that cannot be found or whose CanDelete is false are skipped.
                    if (user != null && user.CanDelete)
                    {
                        _userRepository.Users.Remove(user);
                    }
                }
                // Save runs once after the loop, even if no user was removed.
                _userRepository.Save();
                PopulateUserViewModels();

                StaticDialogBoxManager.ShowMessage(String.Format("{0} users have been deleted", userViewModelsToDelete.Count()), "Delete User");
            }
        }

        private bool CanDelete()
        {
            // Every selected user must be deletable and none may be the current user, so the
            // logged-in user cannot delete their own account.
            return this.HasSelection() && SelectedViewModels.All(uvm => CanDeleteUser(uvm));
        }

        private bool CanDeleteUser(UserViewModel userViewModel)
        {
            return (userViewModel.CanDelete && userViewModel.Username != this._currentUserManager.CurrentUsername);
        }

        private void SetPassword()
        {
            _userRepository.ResetUsersCache();
            UserViewModel userViewModel = SelectedViewModels.Single();
            // The same SetPasswordViewModel instance is reused on each call, so its fields are
            // cleared and admin mode is set before every showing; otherwise earlier values would
            // remain.
            _setPasswordViewModel.Username = userViewModel.Username;
            _setPasswordViewModel.OldPassword = String.Empty;
            _setPasswordViewModel.NewPassword = String.Empty;
            _setPasswordViewModel.ConfirmPassword = String.Empty;
            _setPasswordViewModel.IsAdminMode = true;

            StaticDialogBoxManager.ShowDialog(_setPasswordViewModel);
        }

        private bool CanSetPassword()
        {
            if (!this.HasOneSelectedItem())
                return false;

            UserViewModel userViewModel = SelectedViewModels.Single();

            // The default user cannot have a password set.
            if (userViewModel.IsDefaultUser)
                return false;

            return true;
        }

        private void ResetPassword()
        {
            // Unlike Delete, the cache is reset before the confirmation, and the list is not
            // rebuilt afterwards.
            _userRepository.ResetUsersCache();
            UserViewModel[] userViewModelsToReset = SelectedViewModels.ToArray();

            MessageBoxResult result = StaticDialogBoxManager.ShowMessage(
                "When a password is cleared then the user must specify a new password before they can login.\n\n" +
                String.Format("Do you wish to clear passwords for the {0} selected users?", userViewModelsToReset.Count()),
                "Clear Password",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes)
            {
                foreach (UserViewModel userViewModel in userViewModelsToReset)
                {
                    User user = _userRepository.FindUser(userViewModel.Username);
                    if (user != null)
                    {
                        user.ResetPassword();
                    }
                }
                _userRepository.Save();

                StaticDialogBoxManager.ShowMessage(String.Format("Passwords have been cleared for {0} users", userViewModelsToReset.Count()), "Clear Password");
            }
        }

        private bool CanResetPassword()
        {
            // Allowed for any non-empty selection that contains no default user.
            return this.HasSelection() && SelectedViewModels.All(userViewModel => !userViewModel.IsDefaultUser);
        }


        public bool HasOneSelectedItem()
        {
            return (SelectedViewModels.Count() == 1);
        }

        private bool HasSelection()
        {
            return (SelectedViewModels.Any());
        }
        
        /// <summary>
        /// Re-enumerated on every access, so the checks above always reflect the current IsSelected
        /// flags.
        /// </summary>
        private IEnumerable<UserViewModel> SelectedViewModels
        {
            get { return this.UserViewModels.Where(uvm => uvm.IsSelected); }
        }

        public void SelectionChanged()
        {
            this.EditCommand.RaiseCanExecuteChanged();
            this.DeleteCommand.RaiseCanExecuteChanged();
            this.SetPasswordCommand.RaiseCanExecuteChanged();
            this.ResetPasswordCommand.RaiseCanExecuteChanged();
        }

        private void HandleMethodStateChanged(MethodState methodState)
        {
            IsEnabled = methodState.IsntExecuting();
        }

        private void HandleCurrentUserChanged(User user)
        {
            PopulateUserViewModels();
        }

        private void PopulateUserViewModels()
        {
            // The rebuild runs through UIHelpers.InvokeAsync, so it may finish after this method
            // returns. The collection is cleared and refilled, sorted by username, and the new
            // view models start with no selection.
            UIHelpers.InvokeAsync(() =>
            {
                UserViewModels.Clear();
                
                UserViewModels.AddRange(GetUsers().Select(user => new UserViewModel(user)).OrderBy(uvm => uvm.Username));
            });
        }

        private IEnumerable<User> GetUsers()
        {
            IEnumerable<User> results = _userRepository.Users;
            User currentUser = _currentUserManager.CurrentUser;
            // A user without the Taldarix role never sees Taldarix-role accounts; a Taldarix user
            // sees every account.
            if (currentUser.Role != Role.Taldarix)
            {
                results = results.Where(user => user.Role != Role.Taldarix);
            }

            return results;
        }
    }
}
