using System;
using Prism.Events;
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;

namespace Taldarix.Common.Authentication
{
    /// <summary>
    /// The user now using SonoLab: the built-in Default user until someone logs in.
    /// </summary>
    public class CurrentUserManager : ICurrentUserManager
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        private readonly IUserRepository _userRepository;
        private readonly IEventAggregator _eventAggregator;
        private User _currentUser;

        public CurrentUserManager(IUserRepository userRepository, IEventAggregator eventAggregator)
        {
            _userRepository = userRepository;
            _eventAggregator = eventAggregator;
        }

        public User CurrentUser => _currentUser ?? _userRepository.FindUser(UserRepository.DEFAULT_BUILTIN_USERNAME);
        public string CurrentUsername => CurrentUser?.Username;
        public string CurrentUserFirstName => CurrentUser?.FirstName;
        public string CurrentUserLastName => CurrentUser?.LastName;
        public bool IsLoggedIn => _currentUser != null;

        public bool CanLogin(string username, string password)
        {
            User user = _userRepository.FindUser(username);
            return user != null && user.Password != null && user.Password == User.HashPassword(password);
        }

        /// <summary>
        /// Whether the named user's password was cleared (the admin's Clear Password): the user sets a new one before logging in.
        /// The built-in Default user has no password and is never cleared.
        /// </summary>
        public bool MustSetPassword(string username)
        {
            User user = _userRepository.FindUser(username);
            return user != null && user.Password == null && !UserRepository.IsBuiltInUsername(user.Username);
        }

        public bool Login(string username, string password)
        {
            if (!CanLogin(username, password))
            {
                _logger.Info($"Login failed for user {username}");
                return false;
            }
            SetCurrentUser(_userRepository.FindUser(username));
            return true;
        }

        /// <summary>
        /// Makes the named user current without a password (the Cluster Manager starts SonoLab for its logged-in user).
        /// </summary>
        public bool SwitchUser(string username)
        {
            User user = _userRepository.FindUser(username);
            if (user == null)
                return false;
            SetCurrentUser(user);
            return true;
        }

        public void Logout()
        {
            SetCurrentUser(null);
        }

        private void SetCurrentUser(User user)
        {
            _currentUser = user;
            _logger.Info($"Current user: {CurrentUsername}");
            _eventAggregator.GetEvent<UserCurrentUserChanged>().Publish(CurrentUser);
        }
    }
}
